/*
 * Declares three Visio interop enumerations. Each is marked with TypeIdentifier, so the runtime
 * treats it as equivalent to the same-named type in that type library scope, and these values can
 * be passed where the interop expects them.
 */
namespace Microsoft.Office.Interop.Visio
{
    using System;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    [TypeIdentifier("00021a98-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Visio.VisConnectedShapesFlags")]
    public enum VisConnectedShapesFlags
    {
        /// <summary>
        /// Zero is this enum's default value, so an unassigned field of this type means all nodes.
        /// </summary>
        visConnectedShapesAllNodes = 0,
        visConnectedShapesIncomingNodes = 1,
        visConnectedShapesOutgoingNodes = 2
    }

    [TypeIdentifier("00021a98-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Visio.VisSelectMode")]
    [Guid("000D0C2F-0000-0000-C000-000000000046")]
    public enum VisSelectMode
    {
        /// <summary>
        /// Each value is its own bit, so modes can be OR-ed into one value, e.g. 0x100 | 0x400 =
        /// 0x500.
        /// </summary>
        visSelModeSkipSuper = 0x100,
        visSelModeOnlySuper = 0x200,
        visSelModeSkipSub = 0x400,
        visSelModeOnlySub = 0x800
    }

    [TypeIdentifier("00021a98-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Visio.VisSelectionTypes")]
    [Guid("000D0C41-0000-0000-C000-000000000046")]
    public enum VisSelectionTypes
    {
        visSelTypeEmpty = 0,
        visSelTypeAll = 1,
        visSelTypeSingle = 2,
        visSelTypeByLayer = 3,
        visSelTypeByType = 4,
        visSelTypeByMaster = 5,
        visSelTypeByDataGraphic = 6,
        visSelTypeByRole = 7
    }
}
