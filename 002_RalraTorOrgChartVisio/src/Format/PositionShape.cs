/*
 * Reads the formatting and field mapping of one position group shape. The constructor records the
 * names of the group's direct subshapes. GetFormattingInfo then works out which Shape Data rows
 * feed subshapes and wraps each such subshape. It gathers all their formatting cells, plus the
 * background fill and margin, into a single Page.GetResults call. Results come back in request
 * order and are handed out by position, so the order of adding and reading back must match.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.View;
using System.Collections.Generic;

namespace RalraTor.OrgChart.Visio.Format
{
    public class PositionShape
    {
        /// <summary>
        /// A User cell whose name starts with this prefix links a Shape Data row to a field, and
        /// that User row's name is also the name of the subshape showing the field.
        /// </summary>
        private const string UserCellNamePrefix = "owField";
        private const string BackgroundSubshapeName = "owBackground";
        private readonly Shape _visShp;
        private List<PositionSubshape> _fieldSubShapes;

        public List<FieldMappingInfo> MappedFields { get; private set; }
        public List<FieldMappingInfo> UnmappedFields { get; private set; }
        public int FieldCt { get; private set; }
        public double FillForegnd { get; set; }
        public double FillBkgnd { get; set; }
        public double FillPattern { get; set; }
        public double Margin { get; set; }
        private List<string> _subshapeList = new List<string>();

        public PositionShape(Shape visShp)
        {
            _visShp = visShp;
            _setSubshapeList();
        }

        public void GetFormattingInfo()
        {
            _getFieldMapping();
            
            // Get Formats 
            GetResultsCellCollection cellsToGet = new GetResultsCellCollection();

            _fieldSubShapes = new List<PositionSubshape>();

            foreach (FieldMappingInfo fmi in MappedFields)
            {
                // Only fields whose key appears in the subshape name list get a wrapper; the
                // others stay in MappedFields without formatting.
                if (_subshapeList.Contains(fmi.MappingKey))
                {
                    Shape visSubshp = _visShp.Shapes[fmi.MappingKey];
                    PositionSubshape positionSubshape = new PositionSubshape(visSubshp,fmi);
                    // Cells are appended subshape by subshape in MappedFields order, which is
                    // sorted by mapping key, and the readback loop below relies on that order.
                    cellsToGet.AddRange(positionSubshape.FormattingCells);
  				    _fieldSubShapes.Add(positionSubshape);
                }
            }

            // Get Formatting for group
            if (_subshapeList.Contains(BackgroundSubshapeName))
            {
                var bkgShp = _visShp.Shapes[BackgroundSubshapeName];
                short idBkg = (short)bkgShp.ID;
    			cellsToGet.AddItem(idBkg, Cells_SRC.FillForegnd, VisUnitCodes.visUnitsColor);
                cellsToGet.AddItem(idBkg, Cells_SRC.FillBkgnd, VisUnitCodes.visUnitsColor);
                cellsToGet.AddItem(idBkg, Cells_SRC.FillPattern, VisUnitCodes.visNoCast);

                // Get Margin from the Shape
                short row = _visShp.CellsU["User.owMargin"].Row;
                // The margin comes from the group's own User.owMargin row rather than from the
                // background subshape, and it is appended last.
                cellsToGet.AddItem((short)_visShp.ID, Cells_SRC.UserValue(row), VisUnitCodes.visNoCast);
            }

            int ct = cellsToGet.Count;
            // Visio expects four shorts per cell: shape ID, section, row and cell. For example, 2
            // subshapes of 12 cells plus the 4 group cells make 28 cells and 112 shorts.
            Array arrShapeIdsToGet = Array.CreateInstance(typeof(System.Int16), ct * 4);
            Array arrUnitCodes = Array.CreateInstance(typeof(object), ct);
                
            // Loop through to collect cell values
            for (int ind = 0; ind < ct; ind++)
            {
                int pos = ind * 4;
                arrShapeIdsToGet.SetValue(cellsToGet[ind].ShapeId, pos + 0);
                arrShapeIdsToGet.SetValue(cellsToGet[ind].Src.SectionIndex, pos + 1);
                arrShapeIdsToGet.SetValue(cellsToGet[ind].Src.RowIndex, pos + 2);
                arrShapeIdsToGet.SetValue(cellsToGet[ind].Src.CellIndex, pos + 3);
                arrUnitCodes.SetValue(cellsToGet[ind].UnitCode, ind);
            }
            
            Array arrResults;
            _visShp.ContainingPage.GetResults(ref arrShapeIdsToGet, 0, ref arrUnitCodes, out arrResults);
            
            var arrIndex = 0;
            // Each subshape takes the next FormattingCells.Count results; in the example, the
            // first takes results 0 to 11 and the second 12 to 23.
            foreach(PositionSubshape subShape in _fieldSubShapes)
            {
                int subCt =  subShape.FormattingCells.Count;
                for(int index = 0; index < subCt;index++)
                {
                    var subValue = (Double)arrResults.GetValue(arrIndex);
                    arrIndex++;
                    subShape.SetProperty(index,subValue);
                }
            }

            if (_subshapeList.Contains(BackgroundSubshapeName))
            {
                int length = arrResults.Length;
                // The group values are the last four results, in the order they were added; in the
                // example these are indices 24 to 27.
                FillForegnd = (Double)arrResults.GetValue(length - 4);
                FillBkgnd = (Double)arrResults.GetValue(length - 3);
                FillPattern = (Double)arrResults.GetValue(length - 2);
                Margin = (Double)arrResults.GetValue(length - 1);

            }
        }

        public PositionSubshape GetSubshape(string mappingKey)
        {
            return _fieldSubShapes.FirstOrDefault(item => item.FieldInfo.MappingKey == mappingKey);
        }

        /// <summary>
        /// GetFormattingInfo must run first, since it creates _fieldSubShapes. The key is the
        /// prefix plus FieldCt in two digits, such as "owField05" for a group with five subshapes.
        /// A wrapper is made only if a subshape of that name already exists; otherwise the method
        /// returns null.
        /// </summary>
        public PositionSubshape AddSubshape(string rowname, string label)
        {
            FieldMappingInfo newFieldInfo;
            newFieldInfo.IsMapped = true;
            newFieldInfo.Label = label;
            newFieldInfo.MappingKey = UserCellNamePrefix + FieldCt.ToString("00");
            newFieldInfo.RowName = rowname;
            newFieldInfo.IsHidden = false;

            if (_subshapeList.Contains(newFieldInfo.MappingKey))
            {
                Shape visSubshp = _visShp.Shapes[newFieldInfo.MappingKey];
                PositionSubshape positionSubshape = new PositionSubshape(visSubshp,newFieldInfo);
                _fieldSubShapes.Add(positionSubshape);
                return positionSubshape;
            }

            return null;
        }

        private void _getFieldMapping()
        {
            SortedList<string, FieldMappingInfo> mappedFieldsList = new SortedList<string, FieldMappingInfo>();
            SortedList<string, FieldMappingInfo> unmappedFieldsList = new SortedList<string, FieldMappingInfo>();

            // For each Shape Data row, the field counts as mapped if any cell depending on the
            // row's value is a User cell carrying the owField prefix; that cell's row name becomes
            // the mapping key.
            for (short ct = 0; ct < _visShp.ShapeDataCount(); ct++)
            {
                Cell propNameCell = _visShp.get_CellsSRC(Cells_SRC.PropValue(ct));

                FieldMappingInfo fmi;
                fmi.RowName = propNameCell.RowName;
                fmi.Label = _visShp.get_ResultString(Cells_SRC.PropLabel(ct));
                fmi.MappingKey = string.Empty;
                fmi.IsMapped = false;
                // Hidden rows are still mapped by dependency; the invisible flag only keeps them
                // out of UnmappedFields.
                fmi.IsHidden = (_visShp.get_CellsSRC(Cells_SRC.PropInvisible(ct)).ResultIU == 1.0);
                
                System.Array dependentCells = propNameCell.Dependents;

                string userCellNamePrefix = "User." + UserCellNamePrefix;

                foreach(Cell cell in dependentCells)
                {
                    if (cell.Name.StartsWithCurrentCultureIgnoreCase(userCellNamePrefix))
                    {
                        fmi.IsMapped = true;
                        fmi.MappingKey = cell.RowName;
                        break;
                    }
                }
                
                if (fmi.IsMapped)
                {
                    // SortedList.Add throws an ArgumentException if two rows resolve to the same
                    // key, so each mapping key must be fed by a single row.
                    mappedFieldsList.Add(fmi.MappingKey, fmi);
                }
                else
                {
                    // Unmapped fields are keyed by label followed by row name, so they sort by
                    // label, and rows sharing a label still get distinct keys.
                    string sortKey = fmi.Label + fmi.RowName;
                    unmappedFieldsList.Add(sortKey, fmi);
                }
            }

            MappedFields = new List<FieldMappingInfo>();
            UnmappedFields = new List<FieldMappingInfo>();

            foreach (FieldMappingInfo fmi in mappedFieldsList.Values)
            {
                MappedFields.Add(fmi);
            }

            List<string> ignoreRows = OwPositionShape.ShapeDataIgnoreList;

            foreach (FieldMappingInfo fmi in unmappedFieldsList.Values)
            {
                // The ignore list holds full Prop-prefixed cell names, hence the prefix added
                // here.
                if (!fmi.IsHidden && !ignoreRows.Contains("Prop." + fmi.RowName)) UnmappedFields.Add(fmi);
            }
        }

        private void _setSubshapeList()
        {
            List<string> subShapeList = new List<string>();

            foreach (Shape subShp in _visShp.Shapes)
            {
                subShapeList.Add(subShp.Name);
            }

            // The names are kept as a list, so a lookup matches a whole name.
            _subshapeList = subShapeList;
            FieldCt = subShapeList.Count;
        }
    }
}
