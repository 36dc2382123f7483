/*
 * Orders shape-data row descriptors: SortByLabel returns them ordered by Label, with ties broken
 * by RowName, and evaluated lazily when enumerated.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalraTor.OrgChart.Visio.Extensions
{
    public static class SectionExtensions
    {
        public static IEnumerable<ShapeData_SRC_Cell> SortByLabel(this IEnumerable<ShapeData_SRC_Cell> sdrows) =>
         sdrows.OrderBy(s => s.Label).ThenBy(s => s.RowName);

        public static IEnumerable<ShapeData_SRC_Cell> SortByRowName(this IEnumerable<ShapeData_SRC_Cell> cells) =>
            cells.OrderBy(c => c.RowName);
    }
}
