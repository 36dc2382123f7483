/*
 * Writes computed organization data onto dropped Visio position shapes: level, direct and total
 * report counts, the manager's name, an assistant flag and refreshed photos. Each shape id is
 * paired by index with a data row id. For each pair, the code finds the tree node, looks up which
 * named cells the shape has, and queues values in a MultiSetter; one SetFormulasAndResults call
 * then applies them all. Photo shapes replaced during the pass are collected and deleted only
 * after the batch has been written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Interop.Visio.VisioUtils; // MultiSetter
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.View;
using RalraTor.OrgChart.Visio.Extensions;
namespace RalraTor.OrgChart.Visio.View
{
    public class ExtraDataSetter
    {
        /// <summary>
        /// Values are indexes into _cellnames, so each name must stay at the position of its
        /// member.
        /// </summary>
        private enum ExtraDataCells
        {
            OrgLevel=0,
            DirectReportCt=1,
            SubordinatesCt=2,
            ReportsToName=3,
            IsAssistantUserCell=4
        }
        #region --- props/members ---
        Page _visPg;
        OwDocument _owDoc = null;
        /// <summary>
        /// Cell names read through NamedCellCoords.FromCellNames; a shape lacking one of these
        /// cells gets a null entry, and that value is skipped.
        /// </summary>
        string[] _cellnames = null;
        /// <summary>
        /// Batch writer recreated on every SetExtraData call; values added by _doItem take effect
        /// only when _doItems flushes it.
        /// </summary>
        MultiSetter _ms = null;
        List<Shape> _photoShapesToDelete; // during photo updates, I need to cache these shapes for deletion after uses.
        #endregion
        #region --- constructor ---
        public ExtraDataSetter(Page visPg, OwDocument owDoc)
        {
            _visPg = visPg;
            _owDoc = owDoc;
            _cellnames = new string[5];
            _cellnames[(int)ExtraDataCells.OrgLevel] = "Prop.owLevel";
            _cellnames[(int)ExtraDataCells.DirectReportCt] = "Prop.owDirectReportCt";
            _cellnames[(int)ExtraDataCells.SubordinatesCt] = "Prop.owSubordinateCt";
            _cellnames[(int)ExtraDataCells.ReportsToName] = "Prop.owReportsToName";
            _cellnames[(int)ExtraDataCells.IsAssistantUserCell] = "User.owIsAsstFromData";
        }
        #endregion
        #region -- main methods ---
        /// <summary>
        /// Overload for the arrays returned by Visio drop calls; elements are cast to int, so both
        /// arrays must hold boxed Int32 values or the cast throws.
        /// </summary>
        public void SetExtraData(Array shpIds, Array dataRowIds)
        {
            List<int> lshpIds = shpIds.Cast<int>().ToList();
            List<int> ldataRowIds = dataRowIds.Cast<int>().ToList();
            _ms = new MultiSetter(_visPg);
            _doItems(lshpIds, ldataRowIds);
            // Must follow _doItems, which creates the list this step reads.
            _deleteShapes();
        }
        public void SetExtraData(List<int> shpIds, List<int> dataRowIds)
        {
            _ms = new MultiSetter(_visPg);
            _doItems(shpIds, dataRowIds);
            _deleteShapes();
        }
        #endregion
        #region --- helpers ---

        /// <summary>
        /// shpIds and dataRowIds are parallel, so entry i of each describes the same shape;
        /// dataRowIds needs at least as many entries as shpIds.
        /// </summary>
        void _doItems(List<int> shpIds, List<int> dataRowIds)
        {
            // Reset for each batch so that photo shapes from an earlier call are not deleted
            // again.
            _photoShapesToDelete = new List<Shape>();
            for (int i = 0; i < shpIds.Count; i++)
            {
                _doItem(shpIds, dataRowIds, i);
            }
            _ms.SetFormulasAndResults(); // must call at the end to actually set the values!
        }
        /// <summary>
        /// Shapes no longer on the page and rows with no tree node are skipped without writing
        /// anything.
        /// </summary>
        void _doItem(List<int> shpIds, List<int> dataRowIds, int i)
        {
            int visShpId = shpIds[i];
            Shape visShape = _visPg.GetShapeByIdSafe(visShpId);
            if (visShape != null)
            {
                var onode = _owDoc.OrganizationDataTree.GetNodeByDataRowId(dataRowIds[i]);
                if (onode != null)
                {
                    // Looks up every name in _cellnames at once; entries come back in the same
                    // order, indexed by ExtraDataCells.
                    NamedCellCoords ncc = NamedCellCoords.FromCellNames(_cellnames, visShape);
                    // set level
                    if (ncc[(int)ExtraDataCells.OrgLevel] != null)
                        _ms.AddResult(ncc[(int)ExtraDataCells.OrgLevel].Ssrc, onode.Level);
                    // set direct and total subordinate counts
                    if (ncc[(int)ExtraDataCells.DirectReportCt] != null) // set child count
                        _ms.AddResult(ncc[(int)ExtraDataCells.DirectReportCt].Ssrc, onode.ChildCount);
                    if (ncc[(int)ExtraDataCells.SubordinatesCt] != null) // set total subordinates count
                        _ms.AddResult(ncc[(int)ExtraDataCells.SubordinatesCt].Ssrc, onode.DescendantCount);
                    // set reports to name
                    if (onode.ParentNode == null)
                    {
                        // A root node has no parent, so its reports-to cell gets an empty formula
                        // instead of a name.
                        if (ncc[(int)ExtraDataCells.ReportsToName] != null)
                            _ms.AddFormula(ncc[(int)ExtraDataCells.ReportsToName].Ssrc, "");
                    }
                    else
                    {
                        // The parent's name is passed through ToFormulaText before it is written
                        // as the cell formula.
                        if (ncc[(int)ExtraDataCells.ReportsToName] != null)
                            _ms.AddFormula(ncc[(int)ExtraDataCells.ReportsToName].Ssrc, onode.ParentNode.Name.ToFormulaText());
                    }
                    // update photo only if photo field is mapped
                    OwPositionShape opsv = null;
                    if (_owDoc.DataMapping.IsPhotoFieldMapped)
                    {
                        // UpdatePhoto adds its cell writes to the same MultiSetter and appends
                        // replaced photo shapes to the shared list for _deleteShapes.
                        opsv = new OwPositionShape(visShape);
                        opsv.UpdatePhoto(_owDoc.PhotoFolderPath, _ms, _photoShapesToDelete);
                    }
                    // set user is assistant cell
                    if (_owDoc.DataMapping.IsAssistantFieldMapped && ncc[(int)ExtraDataCells.IsAssistantUserCell] != null)
                    {
                        // ISASSISTANTVALUE* includes wildcards
                        string val = _owDoc.DataMapping.IsAssistantValue;
                        // A value containing '*' means substring matching: the outer asterisks are
                        // trimmed and inner ones become spaces, so '*Assist*' becomes 'Assist' and
                        // 'Exec*Asst' becomes 'Exec Asst'.
                        bool  hasWildCard = val.Contains('*');
                        if (hasWildCard)
                        {
                            val = val.Trim(new char[] { '*' });
                            val = val.Replace('*', ' ');
                        }

                        // match value
                        var dr = _owDoc.Document.DataRecordsets[1].GetRowData(onode.DataRowId);
                        // DataRecordsets[1] is the document's first recordset, because Visio
                        // collections start at 1; ColumnId is shifted by one because the row array
                        // starts at 0.
                        var ds = dr.GetValue(_owDoc.DataMapping.Assistant.ColumnId - 1);
                        string str = string.Empty;
                        // Null or DBNull cells count as an empty string, which is then matched
                        // like any other value.
                        if (ds != null && ds.GetType() != typeof(DBNull))
                            str = (string)ds;
                        int isAssistant = 0;
                        // With a wildcard, matching is a case-insensitive contains, so 'Assist'
                        // matches 'Executive Assistant'; without one, the whole value is compared,
                        // ignoring case.
                        if (hasWildCard)
                        {
                            if (str.ToLower().Contains(val.ToLower()))
                                isAssistant = 1;
                        }
                        else
                        {
                            if (str.EqualsCurrentCultureIgnoreCase(val))
                                isAssistant = 1;
                        }
                        // Writes 1 or 0 as the cell result.
                        _ms.AddResult(ncc[(int) ExtraDataCells.IsAssistantUserCell].Ssrc, isAssistant);
                    }
                }
            }
        }

        /// <summary>
        /// Returns early when no photo shapes were collected, so no empty selection is created.
        /// </summary>
        void _deleteShapes()
        {
            if (_photoShapesToDelete.Count == 0)
                return;
            Selection visSel = _visPg.CreateSelection(VisSelectionTypes.visSelTypeEmpty, VisSelectMode.visSelModeSkipSuper, System.Reflection.Missing.Value);
        
            foreach (Shape visShape in _photoShapesToDelete)
            {
                // Each photo is sub-selected inside its containing shape, which is selected first,
                // so shapes inside groups can be removed together by one Delete call.
                visSel.Select(visShape.ContainingShape, (short)VisSelectArgs.visSelect); 
                visSel.Select(visShape, (short)VisSelectArgs.visSubSelect); 
            }
            if (visSel.Count > 0)
                visSel.Delete();
        }
        #endregion
    }
}
