using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.ShapeSheetWrapper
{
    /// <summary>
    /// BoundingBox flags: upright width and height (1) with data graphics included (0x40).
    /// </summary>
    public enum BoundingBoxFlags : short
    {
        VisBoundingExtents = (short)(VisBoundingBoxArgs.visBBoxUprightWH | VisBoundingBoxArgs.visBBoxIncludeDataGraphics)
    }
}
