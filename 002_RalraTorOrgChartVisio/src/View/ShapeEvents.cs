namespace RalraTor.OrgChart.Visio.View
{
    using Microsoft.Office.Interop.Visio;

    /// <summary>
    /// Contains static constants for the names of the org chart shape commands.
    /// </summary>
    public static class CommandStrings
    {
        /// <summary>The prefix applied to all shape-related command names.</summary>
        public const string ShapeCommandPrefix = "RalraTor.OrgChart.Visio.Commands.";
        /// <summary>Command name for showing the smart-clone tool dialog.</summary>
        public const string ShowSmartCloneToolDialog = ShapeCommandPrefix + "ShowSmartCloneToolDialog";
        /// <summary>Command name for expanding the org chart on the current page.</summary>
        public const string ExpandOnPage = ShapeCommandPrefix + "ExpandOnPage";
        /// <summary>Command name for expanding the org chart onto a new page.</summary>
        public const string ExpandOnNewPage = ShapeCommandPrefix + "ExpandOnNewPage";
        /// <summary>Command name for collapsing the org chart.</summary>
        public const string Collapse = ShapeCommandPrefix + "Collapse";
        /// <summary>Command name for resetting the connectors on the org chart.</summary>
        public const string ResetConnectors = ShapeCommandPrefix + "ResetConnectors";
    }

    /// <summary>Specifies points on a shape where connectors can attach.</summary>
    public enum ConnectionPoints
    {
        /// <summary>The top of the shape.</summary>
        Top,
        /// <summary>The top-left corner of the shape.</summary>
        TopLeft,
        /// <summary>The top-right corner of the shape.</summary>
        TopRight,
        /// <summary>The bottom of the shape.</summary>
        Bottom,
        /// <summary>The bottom-left corner of the shape.</summary>
        BottomLeft,
        /// <summary>The bottom-right corner of the shape.</summary>
        BottomRight,
        /// <summary>The left side of the shape.</summary>
        Left,
        /// <summary>The upper-left corner of the shape.</summary>
        UpperLeft,
        /// <summary>The lower-left corner of the shape.</summary>
        LowerLeft,
        /// <summary>The right side of the shape.</summary>
        Right,
        /// <summary>The upper-right corner of the shape.</summary>
        UpperRight,
        /// <summary>The lower-right corner of the shape.</summary>
        LowerRight
    }

    /// <summary>Specifies the layout style of an organization chart.</summary>
    public enum LayoutStyleTypes
    {
        /// <summary>Horizontal layout.</summary>
        Horizontal,
        /// <summary>Staggered layout.</summary>
        Staggered,
        /// <summary>Simple compact list layout.</summary>
        CompactListSimple,
        /// <summary>Two-column layout.</summary>
        Columns_2,
        /// <summary>Four-column layout.</summary>
        Columns_4,
        /// <summary>Six-column layout.</summary>
        Columns_6,
        /// <summary>Vertical layout to the left.</summary>
        VerticalLeft,
        /// <summary>Vertical layout to the right.</summary>
        VerticalRight
    }

    /// <summary>Specifies names of masters used in org chart shapes.</summary>
    internal static class MasterNames
    {
        internal const string Position = "Position";
        internal const string DynConnector = "Dynamic connector";
    }

    /// <summary>Specifies the position of the photo relative to the org chart shape.</summary>
    public enum PhotoDisplayPositions
    {
        /// <summary>Display the photo to the left.</summary>
        Left,
        /// <summary>Display the photo to the right.</summary>
        Right,
        /// <summary>Do not display a photo.</summary>
        None
    }
}
