/*
 * Writes the label cell of an existing row in a shape's Shape Data section, and in one variant
 * also renames that row. Each method returns without changing anything when rowIndex is at or
 * beyond the section's row count, so it never adds rows.
 */
using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.Extensions
{
    public static class ShapeDataExtensions
    {
        const short SecProp = (short)VisSectionIndices.visSectionProp;
        const short CellPropVal = (short)VisCellIndices.visCustPropsValue;
        const short CellPropLabel = (short)VisCellIndices.visCustPropsLabel;

        public static void SetShapeDataLabel(this Shape visShp,
                                                      short rowIndex,
                                                      string label)
        {

            // With 3 rows, valid indices are 0 to 2, so a rowIndex of 3 or more exits here.
            if (visShp.RowCount[SecProp] <= rowIndex)
                return;

            Cell c = visShp.CellsSRC[SecProp, rowIndex, CellPropLabel];
            // The label is wrapped in quotes so that the formula evaluates to that text;
            // FormulaForceU writes it even where the cell is guarded.
            c.FormulaForceU = label.ToFormulaText();

        }

        public static void SetShapeDataRowNameAndLabel(this Shape visShp,
                                                                short rowIndex,
                                                                string rowName,
                                                                string label)
        {

            if (visShp.RowCount[SecProp] <= rowIndex)
                return;

            Cell c = visShp.CellsSRC[SecProp, rowIndex, CellPropLabel];
            c.FormulaForceU = label.ToFormulaText();
            // The new name is set through the label cell's RowName, which renames the whole row
            // that the cell belongs to.
            c.RowName = rowName;

        }

        public static void SetShapeData_LinkedRowNameAndLabel(this Shape visShp,
                                                                               short rowIndex,
                                                                               string label)
        {

            if (visShp.RowCount[SecProp] <= rowIndex)
                return;

            Cell c = visShp.CellsSRC[SecProp, rowIndex, CellPropLabel];
            c.FormulaForceU = label.ToFormulaText();

        }


    }
}
