/*
 * Reads a shape's Shape Data section row by row. ValueCellsFromShape lazily yields one
 * ShapeData_SRC_Cell per row, pairing the row name and label text with the section, row and
 * value-cell indices that address that row's value. ShapeDataLabels eagerly collects only the
 * label strings and returns an empty list when the section is absent.
 */
using Microsoft.Office.Interop.Visio;
using System;
using System.Collections.Generic;

namespace RalraTor.OrgChart.Visio.Extensions
{
    public static class ShapeDataSection
    {
        const short SecProp = (short)VisSectionIndices.visSectionProp;
        const short CellPropVal = (short)VisCellIndices.visCustPropsValue;
        const short CellPropLabel = (short)VisCellIndices.visCustPropsLabel;


        public static IEnumerable<ShapeData_SRC_Cell> ValueCellsFromShape(Shape visShp)
        {
            // Passing 1 tests only for a section held locally by the shape, not one inherited from
            // its master.
            if (visShp.SectionExists[SecProp, 1] == Convert.ToInt16(false))
            {
                yield break;
            }

            Section visPropSec = visShp.Section[SecProp];


            // Rows are read by index from 0 to Count-1, so descriptors come out in section order;
            // the label is taken as its string result, not its formula.
            for (short n = 0; n < visPropSec.Count; n++)
            {
                var sd = new ShapeData_SRC_Cell
                {
                    RowName = visShp.CellsSRC[SecProp, n, CellPropVal].RowName,
                    Label = visShp.CellsSRC[SecProp, n, CellPropLabel].get_ResultStr(VisUnitCodes.visUnitsString),
                    SectionIndex = SecProp,
                    RowIndex = n,
                    CellIndex = CellPropVal
                };
                yield return sd;
            }
        }

        public static List<string> ShapeDataLabels(this Shape visShp)
        {
            List<string> labels = new List<string>();
            if (visShp.SectionExists[SecProp, 1] == Convert.ToInt16(false))
                return labels;

            Section visPropSec = visShp.Section[SecProp];

            for (short n = 0; n < visPropSec.Count; n++)
            {
                // Labels are added in row order, so list position n matches row index n.
                labels.Add(visShp.CellsSRC[SecProp, n, CellPropLabel].ResultStr[VisUnitCodes.visUnitsString]);
            }

            return labels;
        }
    }
}
