/*
 * Builds and fills Visio selections from shape IDs; callers start from an empty selection, so
 * SelectFromIDs and SelectFromIDsAdditive both add. IDs that no longer name a shape on the page
 * are skipped.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.Extensions
{
    public static class SelectionExtensions
    {
        public static Selection CreateEmptySelection(this Page visPage)
        {
            return visPage.CreateSelection(VisSelectionTypes.visSelTypeEmpty, VisSelectMode.visSelModeSkipSuper);
        }

        public static Selection CreateSelection(this Page visPage, System.Array shapeIds)
        {
            Selection sel = visPage.CreateEmptySelection();
            foreach (object id in shapeIds)
                sel.Select(visPage.GetShapeByIdSafe(System.Convert.ToInt32(id)));
            return sel;
        }

        public static void Select(this Selection visSel, Shape visShp)
        {
            if (visShp != null)
                visSel.Select(visShp, (short)VisSelectArgs.visSelect);
        }

        public static void SelectFromIDs(this Selection visSel, IEnumerable<int> shapeIds)
        {
            visSel.SelectFromIDsAdditive(shapeIds);
        }

        public static void SelectFromIDsAdditive(this Selection visSel, IEnumerable<int> shapeIds)
        {
            Page visPage = visSel.ContainingPage;
            foreach (int id in shapeIds)
                visSel.Select(visPage.GetShapeByIdSafe(id));
        }
    }
}
