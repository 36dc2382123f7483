/*
 * Extension methods that tidy a Visio page after drawing. CenterAndViewFit shifts all content to a
 * fixed margin and shrinks the page only when the page auto-sizes, then always centers the drawing
 * and zooms the active window to it. It calls PositionContentsFromLeftBottom and ViewFit as its
 * first and last steps. Clear removes either every selected shape or only the instances of named
 * masters. GetShapeByIdSafe looks a shape up by ID and returns null instead of throwing.
 */
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Tools;
using RalraTor.OrgChart.Visio.Extensions;
using System;
using System.Linq;
using System.Reflection;

namespace RalraTor.OrgChart.Visio.Extensions
{
    static class PageExtensions
    {
        public static void CenterAndViewFit(this Page visPage)
        {
            // Only auto-sized pages have their content moved to a 0.25 margin from the bottom-left
            // and the page resized; fixed-size pages keep their size and are only centered.
            if (visPage.AutoSize)
            {
                visPage.PositionContentsFromLeftBottom(0.25, 0.25);
                visPage.AutoSizeDrawing();
            }
            visPage.CenterDrawing();
            visPage.ViewFit();
        }

        public static void Clear(this Page visPage)
        {
            Selection sel = visPage.CreateSelection(VisSelectionTypes.visSelTypeAll, VisSelectMode.visSelModeSkipSuper, Missing.Value);
            // Convert.ToInt16(false) is 0, passed as the flags argument of DeleteEx.
            short deleteFlags = Convert.ToInt16(false);

            try
            {
                sel.DeleteEx(deleteFlags);
            }
            catch (Exception ex)
            {
                // Failures are handed to HandleError at Critical level rather than rethrown, so
                // the caller carries on.
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Extensions.PageExtensions.Clear", ex);
            }
        }

        public static void Clear(this Page visPage, string[] masterNamesU)
        {
            Master m;
            foreach (string masterNameU in masterNamesU)
            {
                // Matching is on the universal name NameU, case-sensitive, and only the first
                // master with that name is used; names with no matching master are skipped.
                m = visPage.Document.Masters.Cast<Master>().FirstOrDefault(master => master.NameU == masterNameU);
                if (m != null)
                {
                    Selection sel = visPage.CreateSelection(VisSelectionTypes.visSelTypeByMaster, VisSelectMode.visSelModeSkipSuper, m);
                    sel.Delete();
                }
            }
        }

        public static Shape GetShapeByIdSafe(this Page visPage, int shapeId)
        {
            // An empty page returns null at once; otherwise a failing lookup, such as an unknown
            // ID, is caught and also gives null.
            if (visPage.Shapes.Count == 0)
            {
                return null;
            } 
            try
            {
                return visPage.Shapes.ItemFromID[shapeId];
            }
            catch
            {
                return null;
            }
        }

        public static void PositionContentsFromLeftBottom(this Page visPage, double leftMargin, double bottomMargin)
        {
            Selection sel = visPage.CreateSelection(VisSelectionTypes.visSelTypeAll, VisSelectMode.visSelModeSkipSuper, Missing.Value);
            double left, right, top, bottom;

            // Example: with an upright box whose left is 2.0 and bottom is 3.0, and margins of
            // 0.25, the selection moves by -1.75 and -2.75.
            sel.BoundingBox((short)VisBoundingBoxArgs.visBBoxUprightWH, out left, out bottom, out right, out top);
            sel.Move(leftMargin - left, bottomMargin - bottom, Missing.Value);
        }

        public static void ViewFit(this Page visPage)
        {
            Window visWin = visPage.Application.ActiveWindow;
            // Zooms only when the active window is a drawing window showing this very page, so the
            // view of another page is left alone.
            if(visWin.IsDrawingPageWindow())
            {
                if(visWin.Page is Page p && p == visPage)
                {
                    visWin.ViewFit = 1;
                }
            }
        }

    }
}
