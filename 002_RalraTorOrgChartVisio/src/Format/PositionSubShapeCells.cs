/*
 * Maps each CellNames value to its Visio cell reference through a lookup array that is filled on
 * first use.
 */
using RalraTor.OrgChart.Visio.Extensions;
using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.Format
{
    public static class PositionSubShapeCells
    {
        /// <summary>
        /// Same order as the first twelve PositionSubshape.Properties values, so one ordinal is
        /// valid in both.
        /// </summary>
        public enum CellNames
        {
            CharFont,
	        CharSize,
	        CharStyle,
            ParaHorzAlign,
	        CharColor,
	        FillForegnd,
	        FillBkgnd,
	        FillPattern,
	        LeftMargin,
	        TopMargin,
	        RightMargin,
	        BottomMargin
        }

        private static SRC_Cell[] _cells;

        public static SRC_Cell GetCell(CellNames cellToGet)
        {
            if (_cells == null) _setCells();
            // The enum ordinal is the array index, and the array has exactly twelve slots, one per
            // enum value.
            return _cells[(short)cellToGet];
        }

        private static void _setCells()
        {
            _cells = new SRC_Cell[12];
            _cells[(short)CellNames.CharFont] = Cells_SRC.CharFont;
            _cells[(short)CellNames.CharSize] = Cells_SRC.CharSize;
            _cells[(short)CellNames.CharStyle] = Cells_SRC.CharStyle;
            // ParaHorzAlign maps to the HorzAlign cell; every other slot uses the cell of the same
            // name.
            _cells[(short)CellNames.ParaHorzAlign] = Cells_SRC.HorzAlign;
            _cells[(short)CellNames.CharColor] = Cells_SRC.CharColor;
            _cells[(short)CellNames.FillForegnd] = Cells_SRC.FillForegnd;
            _cells[(short)CellNames.FillBkgnd] = Cells_SRC.FillBkgnd;
            _cells[(short)CellNames.FillPattern] = Cells_SRC.FillPattern;
            _cells[(short)CellNames.LeftMargin] = Cells_SRC.LeftMargin;
            _cells[(short)CellNames.TopMargin] = Cells_SRC.TopMargin;
            _cells[(short)CellNames.RightMargin] = Cells_SRC.RightMargin;
            _cells[(short)CellNames.BottomMargin] = Cells_SRC.BottomMargin;
        }

    }
}
