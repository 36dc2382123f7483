using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.Extensions
{
    public static class CellExtensions
    {
        public static string ResultStrNoCast(this Cell visCell)
        {
            return visCell.get_ResultStrU(VisUnitCodes.visNoCast);
        }
        public static string ResultString(this Cell visCell)
        {
            return visCell.get_ResultStrU(VisUnitCodes.visUnitsString);
        }

        // Copies a User row (value and prompt formulas) from one shape, e.g. a master's, to another;
        // an existing row on the other shape is overwritten only when asked.
        public static void CopyRowToOtherShape(Shape fromShape, Shape toShape, string cellName, bool overwriteExisting)
        {
            if (toShape.get_UserRowExists(cellName) && !overwriteExisting)
                return;
            string rowName = cellName.Substring(cellName.IndexOf('.') + 1);
            if (!toShape.get_UserRowExists(cellName))
                toShape.AddNamedRow((short)VisSectionIndices.visSectionUser, rowName, (short)VisRowTags.visTagDefault);
            toShape.CellsU[cellName].FormulaForceU = fromShape.CellsU[cellName].Formula;
            toShape.CellsU[cellName + ".Prompt"].FormulaForceU = fromShape.CellsU[cellName + ".Prompt"].Formula;
        }

    }
}
