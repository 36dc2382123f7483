/*
 * Shortcut accessors that each return one Cell of a shape by handing the matching Cells_SRC entry
 * to get_CellsSRC. Callers then read or write the value, formula or result through the returned
 * Cell. They cover endpoints, pin and size, rotation, fill, and page layout.
 */
using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.Extensions
{

    public static class ShapeCellExtensions
    {
        /// <summary>
        /// BeginX through EndY hold the endpoints of one-dimensional shapes such as connectors.
        /// </summary>
        public static Cell Cell_BeginX(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.BeginX);
        public static Cell Cell_BeginY(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.BeginY);
        public static Cell Cell_EndX(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.EndX);
        public static Cell Cell_EndY(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.EndY);
        /// <summary>
        /// PinX and PinY place the shape's pin in the parent's coordinates, while LocPinX and
        /// LocPinY place the pin inside the shape, so moving a shape means writing PinX and PinY.
        /// </summary>
        public static Cell Cell_PinX(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.PinX);
        public static Cell Cell_PinY(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.PinY);
        public static Cell Cell_LocPinX(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.LocPinX);
        public static Cell Cell_LocPinY(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.LocPinY);
        public static Cell Cell_Width(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.Width);
        public static Cell Cell_Height(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.Height);
        /// <summary>
        /// Angle is the rotation about the pin.
        /// </summary>
        public static Cell Cell_Angle(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.Angle);
        /// <summary>
        /// Foreground and background colors are combined according to the pattern in FillPattern.
        /// </summary>
        public static Cell Cell_FillForegnd(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.FillForegnd);
        public static Cell Cell_FillBkgnd(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.FillBkgnd);
        public static Cell Cell_FillPattern(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.FillPattern);
        /// <summary>
        /// PageWidth, PageHeight and the avenue sizes are page-sheet cells, so the shape passed to
        /// these should be a page's PageSheet.
        /// </summary>
        public static Cell Cell_PageWidth(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.PageWidth);
        public static Cell Cell_PageHeight(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.PageHeight);
        public static Cell Cell_PageAvenueSizeX(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.AvenueSizeX);
        public static Cell Cell_PageAvenueSizeY(this Shape visShape) => visShape.get_CellsSRC(Cells_SRC.AvenueSizeY);

    }
}
