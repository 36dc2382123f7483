/*
 * Cell and row names of the Position master used when its shape data is rewritten for a data
 * mapping. The names are those OwPositionShape already holds; the Prop row numbers are the row
 * order of the Position master in the org-chart template.
 */
using RalraTor.OrgChart.Visio.View;

namespace RalraTor.OrgChart.Visio.Extensions
{
    /// <summary>
    /// Full ShapeSheet cell names. Most alias OwPositionShape.ShapeDataCellNames, so a rename there
    /// reaches every user of these constants; owField01, owField02 and InvisibleCellSuffix are
    /// literals kept only here.
    /// </summary>
    internal static class UserProps
    {
        public const string owKey = OwPositionShape.ShapeDataCellNames.OrgId;
        public const string owParentKey = OwPositionShape.ShapeDataCellNames.OrgReportsToId;
        public const string owName = OwPositionShape.ShapeDataCellNames.Name;
        public const string owLevel = OwPositionShape.ShapeDataCellNames.OrgLevel;
        public const string owDefaultField2 = OwPositionShape.ShapeDataCellNames.DefaultField2;
        public const string owDefaultField3 = OwPositionShape.ShapeDataCellNames.DefaultField3;
        public const string owDlr1 = OwPositionShape.ShapeDataCellNames.DottedReport1;
        public const string owDlr2 = OwPositionShape.ShapeDataCellNames.DottedReport2;
        public const string owDlr3 = OwPositionShape.ShapeDataCellNames.DottedReport3;
        public const string owSortBy = OwPositionShape.ShapeDataCellNames.SortBy;
        public const string owTabName = OwPositionShape.ShapeDataCellNames.TabName;
        public const string owImageFilePath = OwPositionShape.ShapeDataCellNames.PicturePath;
        public const string owPositionType = OwPositionShape.ShapeDataCellNames.PositionType;
        public const string owGridRow = OwPositionShape.ShapeDataCellNames.GridRow;
        public const string owGridColumn = OwPositionShape.ShapeDataCellNames.GridColumn;
        public const string owGridColor = OwPositionShape.ShapeDataCellNames.GridColor;
        public const string owGridUseColor = OwPositionShape.ShapeDataCellNames.GridUseColor;
        /// <summary>
        /// Two User-section cells named in full; unlike the aliases above, nothing ties them to
        /// OwPositionShape.
        /// </summary>
        public const string owField01 = "User.owField01";
        public const string owField02 = "User.owField02";
        /// <summary>
        /// A suffix, not a cell name: joined to a row name such as "Prop.X" it gives
        /// "Prop.X.Invisible".
        /// </summary>
        public const string InvisibleCellSuffix = ".Invisible";
    }

    internal static class VisioNames
    {
        /// <summary>
        /// Joined to a shape-data row name to form its cell name: "Prop." + "Name" gives
        /// "Prop.Name".
        /// </summary>
        public const string PropPrefix = "Prop.";
        public const string owUnusedField = OwPositionShape.UserCellNames.UnusedField;
    }

    /// <summary>
    /// Row indexes inside the Prop section, counted from 0; they are short because Visio's
    /// section-row-cell calls take short indexes. They hold only while the master keeps its row
    /// order, and rows 3 to 5 have no constant here.
    /// </summary>
    internal static class OwRowNames
    {
        public static class PositionData
        {
            public const short RowId = 0;
            public const short RowReportsTo = 1;
            public const short RowName = 2;
            /// <summary>
            /// The three dotted-report rows are consecutive, 6 to 8.
            /// </summary>
            public const short RowDottedReportId1 = 6;
            public const short RowDottedReportId2 = 7;
            public const short RowDottedReportId3 = 8;
            public const short RowSortBy = 9;
            public const short RowPageName = 10;
        }
    }
}
