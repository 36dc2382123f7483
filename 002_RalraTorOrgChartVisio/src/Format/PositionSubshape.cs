/*
 * Wraps one field subshape of a position and holds its formatting. The constructor builds the
 * ordered list of cells to fetch, sizes the value and formula arrays to match, and reads whether
 * the field shows its label. PositionShape then fetches the cells in a batch and fills the values
 * by position through SetProperty(int). The Properties enum indexes the same slots, so its order
 * must match the order of _getFormattingCells.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.Format
{
    public class PositionSubshape
    {
        public enum Properties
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
            BottomMargin,
            /// <summary>
            /// Slot 12 exists only when the subshape has an IsPicture user row; otherwise the
            /// arrays hold 12 slots.
            /// </summary>
            IsPicture
        }

        private readonly Shape _visShp;
        private readonly double[] _cellValues;
        private readonly string[] _cellFormulas;

        public GetResultsCellCollection FormattingCells { get; private set; }
        public int ShapeId { get; private set; }
        public FieldMappingInfo FieldInfo { get; private set; }
        public bool ShowLabel { get; private set; }

        public PositionSubshape(Shape visShp, FieldMappingInfo fmi)
        {
            _visShp = visShp;
            ShapeId = _visShp.ID;
            FieldInfo = fmi;
            FormattingCells = _getFormattingCells();
            _cellValues = new double[FormattingCells.Count];
            _cellFormulas = new string[FormattingCells.Count];
            string formula = _visShp.ContainingShape.CellsU["User." + FieldInfo.MappingKey].Formula;
            // ShowLabel is true when the formula of the group's User cell for this field mentions
            // ".Label".
            ShowLabel = formula.Contains(".Label");
        }

        public void SetProperty(int index, double value)
        {
            // Out-of-range writes are dropped silently, for example IsPicture on a subshape
            // without that row.
            if (index >= _cellValues.Length) return;
            _cellValues[index] = value;
        }

        public void SetProperty(Properties prop, double value)
        {
            if ((int)prop >= _cellValues.Length) return;
            _cellValues[(int)prop] = value;
        }

        public void SetPropertyFormula(Properties prop, string value)
        {
            // The bounds check uses _cellValues because both arrays are created with the same
            // length.
            if ((int)prop >= _cellValues.Length) return;
            _cellFormulas[(int)prop] = value;
        }

        /// <summary>
        /// There is no range check here: reading IsPicture from a subshape without that row throws
        /// IndexOutOfRangeException, and values stay zero until the batch read fills them.
        /// </summary>
        public double GetProperty(Properties prop)
        {
            return _cellValues[(int)prop];
        }

        private GetResultsCellCollection _getFormattingCells()
        {
            short subShpId = (short)ShapeId;

            GetResultsCellCollection cellsToGet = new GetResultsCellCollection();
            cellsToGet.AddItem(subShpId, Cells_SRC.CharFont, VisUnitCodes.visUnitsPoint);
            cellsToGet.AddItem(subShpId, Cells_SRC.CharSize, VisUnitCodes.visUnitsPoint);
            cellsToGet.AddItem(subShpId, Cells_SRC.CharStyle, VisUnitCodes.visNoCast);
            cellsToGet.AddItem(subShpId, Cells_SRC.HorzAlign, VisUnitCodes.visNoCast);
            cellsToGet.AddItem(subShpId, Cells_SRC.CharColor, VisUnitCodes.visUnitsColor);
            cellsToGet.AddItem(subShpId, Cells_SRC.FillForegnd, VisUnitCodes.visUnitsColor);
            cellsToGet.AddItem(subShpId, Cells_SRC.FillBkgnd, VisUnitCodes.visUnitsColor);
            cellsToGet.AddItem(subShpId, Cells_SRC.FillPattern, VisUnitCodes.visNoCast);
            cellsToGet.AddItem(subShpId, Cells_SRC.LeftMargin, VisUnitCodes.visUnitsPoint);
            cellsToGet.AddItem(subShpId, Cells_SRC.TopMargin, VisUnitCodes.visUnitsPoint);
            cellsToGet.AddItem(subShpId, Cells_SRC.RightMargin, VisUnitCodes.visUnitsPoint);
            cellsToGet.AddItem(subShpId, Cells_SRC.BottomMargin, VisUnitCodes.visUnitsPoint);

            if (_visShp.get_UserRowExists("IsPicture"))
            {
                // Add IsPicture
                short row = _visShp["User.IsPicture"].Row;
                cellsToGet.AddItem((short)_visShp.ID, Cells_SRC.UserValue(row), VisUnitCodes.visNoCast);
            }

            return cellsToGet;
        }
    }
}
