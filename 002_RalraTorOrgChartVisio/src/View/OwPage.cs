/*
 * Draws and expands organization charts on one Visio page from a tree of data nodes linked to a
 * data recordset. A full draw clears the page, drops one linked Position shape per data row down
 * to a given depth, and names the page after the top shape. An expand drops a node's subordinates
 * either beside the existing shape or onto a new page with a copy of it, then lays them out. Both
 * paths go through _dropLinkedShapes, which drops the shapes, connects managers to their reports,
 * fills extra data, draws dotted-line connectors and sets missing position types.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Tools;

namespace RalraTor.OrgChart.Visio.View
{
    // the object is created to control a visio page
   
    class OwPage
    {
        #region --- props/members ---
        /// <summary>
        /// Document wrapper supplying the data mapping, photo settings and tree used by the
        /// helpers.
        /// </summary>
        OwDocument _owDoc;
        Page _visPg;
        /// <summary>
        /// Arguments of the last DrawFromDataTree call, read by _drawDataFromTree.
        /// </summary>
        DataTreeNode _nodeToDraw;
        int _levelsToDraw;
        int _dataRecordSetIndex;
        #endregion
        #region --- ctor ---
        internal OwPage(Page visPg, OwDocument owDoc)
        {
            _visPg = visPg;
            _owDoc = owDoc;
        }
        #endregion
        #region --- main methods ---
        /// <summary>
        /// Stops at the first locked position shape; if enumerating fails, the error is reported
        /// and false is returned.
        /// </summary>
        internal bool ContainsLockedShapes()
        {
            Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.View.OwPage.ContainsLockedShapes");
            bool retVal = false;

            try
            {
                OwPositionShapes ops = OwPositionShapes.GetAllPositionShapesOnPage(_visPg);
                foreach (OwPositionShape opsv in ops)
                {
                    if (opsv.IsLocked)
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.View.OwPage.ContainsLockedShapes", ex);
            }
            return retVal;
        }
        /// <summary>
        /// Stores the request in fields before drawing, because _drawDataFromTree takes no
        /// parameters.
        /// </summary>
        internal OwPositionShape DrawFromDataTree(DataTreeNode nodeToDraw, int levelsToDraw, int dataRecordSetIndex)
        {
            _nodeToDraw = nodeToDraw;
            _levelsToDraw = levelsToDraw;
            _dataRecordSetIndex = dataRecordSetIndex;

            OwPositionShape retVal = _drawDataFromTree();
            if (retVal == null) return null; // nothing drawn: the page keeps its name

            // The page name comes from the top shape's tab name, or from the node's OrgId when
            // that is blank. It is made unique in the document with '-' as separator, and both the
            // local and universal names are set to it.
            string newPageName = retVal.TabName;
            if (newPageName.Trim().Length == 0) 
            {
                newPageName = nodeToDraw.OrgId;
            }
            newPageName = _visPg.Document.GetUniquePageName(newPageName, "-");
            _visPg.Name = newPageName;
            _visPg.NameU = newPageName;
            
            return retVal;
        }
         /// <summary>
         /// With expandOnNewPage, the subordinates are dropped on a new page named after opsRoot's
         /// tab name, together with a copy of the root. Otherwise they are dropped on this page and
         /// attached to opsRoot's existing shape. Returns the page used, even when a later step
         /// failed and was reported.
         /// </summary>
         internal Page Expand(OwPositionShape opsRoot, DataTreeNode nodeToDraw, int levelsToDraw, int dataRecordSetIndex, bool expandOnNewPage)
        { 
            Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.View.OwPage.Expand");
           Page retVal = null;
            try
            {  
                OwPositionShape opsNewRootPosition = null;
                retVal = expandOnNewPage ? _getTargetPageForExpand(opsRoot.TabName) : _visPg;

                Shape visShpRootOnNewPage = null;
                List<int> idsOfShapesDroppedAlready; 
                int retCount = _dropLinkedShapes(retVal, opsRoot.Shape, nodeToDraw, levelsToDraw, dataRecordSetIndex,
                    out visShpRootOnNewPage,
                    out idsOfShapesDroppedAlready);

                // Nothing is laid out or marked when no shapes were dropped.
                if (retCount > 0)
                {
                    if (expandOnNewPage)
                    {
                        // visShpRootOnNewPage is the first dropped shape: the copy of the root
                        // created by the full draw on the new page.
                        if (visShpRootOnNewPage != null)
                        {
                            opsNewRootPosition = new OwPositionShape(visShpRootOnNewPage);
                            LayoutManager lm = new LayoutManager(retVal);
                            lm.ForceLayout = true;
                            // Up to six direct reports are placed in a horizontal row; seven or
                            // more are laid out in four columns.
                            if (opsNewRootPosition.DirectReportCt <= 6) { lm.LayoutHorizontal(opsNewRootPosition); }
                           else { lm.Layout(opsNewRootPosition, LayoutStyleTypes.Columns_4); }
                            opsRoot.IsExpanded = true;
                            opsNewRootPosition.IsExpanded = true;
                            // The hyperlinks join the original root and its copy, so each page can
                            // be reached from the other.
                            if (visShpRootOnNewPage != null && opsRoot.Shape != null)
                            {
                                HyperlinkBuilder hb = new HyperlinkBuilder();
                                hb.AddPageLinksToShapes(opsRoot.Shape, visShpRootOnNewPage, "owHyperlink");
                            }
                            retVal.CenterAndViewFit();
                        }
                    }
                    else
                    {
                        // All new shapes were dropped at one spot, so the horizontal layout from
                        // opsRoot is what places them.
                        if (opsRoot != null)
                        {
                            opsRoot.IsExpanded = true;
                            LayoutManager lm = new LayoutManager(_visPg);
                            lm.LayoutHorizontal(opsRoot);    
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.View.OwPage.Expand", e);
            }
            return retVal;
        }
        #endregion
        #region --- helpers ---
        /// <summary>
        /// Returns a wrapper for the first dropped shape only when something was dropped and that
        /// shape is a position shape; otherwise returns null.
        /// </summary>
        private OwPositionShape _drawDataFromTree()
        {
            string[] keepTheseShapes = new string[] { "Position", "Dynamic connector" };
            // remove all shapes except position shapes and connectors on visPg
            _visPg.Clear(keepTheseShapes);
            
            // drop data from the entire data from the tree
            Shape visShpTopNode;
            List<int> idsOfShapesDroppedAlready; 
            // Passing a null root makes _dropLinkedShapes do a full draw from the Position master.
            int retCount = _dropLinkedShapes(_visPg, null, _nodeToDraw, _levelsToDraw, _dataRecordSetIndex,
                out visShpTopNode,
                out idsOfShapesDroppedAlready);

            if (retCount > 0 && visShpTopNode  != null && OwPositionShape.IsPositionShape(visShpTopNode))
            {

                return new OwPositionShape(visShpTopNode);
            }
            return null;
        }
        /// <summary>
        /// Drops one linked shape per data row under topNode, down to levelsToDraw, and returns
        /// what DropManyLinkedU returns; callers treat a value above zero as shapes dropped. The
        /// out values are set before any early return, so on zero rows the root is null and the id
        /// list is empty.
        /// </summary>
        private int _dropLinkedShapes(Page visPg,  Shape visShpRoot, DataTreeNode topNode, 
            int levelsToDraw, int dataRecordSetIndex, 
            out Shape visShpRootOnNewPage,
            out List<int> droppedShapeIds)
        {
              visShpRootOnNewPage = null;
              droppedShapeIds = new List<int>();
              // A full draw happens when dropping on another page or without a root shape; only
              // then is topNode's own row dropped too.
              bool fullDraw = visPg != _visPg || visShpRoot == null;
      
            DataRecordset vdr = visPg.Document.DataRecordsets[dataRecordSetIndex];
            
            // we cannot just use the VIsio API's Page.DropManyLinked method without creating a data recordset because this method 
            // requires us to specify the DataRecordSet Id.
            // It is true that we are calling it with the row id, but we cannot do this without knowing the data recordset to which it belongs.

            // to make sure we get the correct list of shapes and the Visio shape Ids, even when matching and data are not sequential, 
            // We need to use the node structure to find dataids to drop.
            var dataIds = topNode.GetDataRecordIdsToLevel(levelsToDraw);
               
            // An expand on this page removes the first id, which the code takes to be topNode's
            // own row, already shown by visShpRoot.
            if (!fullDraw)
                dataIds.RemoveAt(0); // this is already an existing shape so skipping
            if (dataIds.Count == 0)
                return 0;
              
            // create an array of dataIds since DropManyLinkedU requires an array (Array)
            Array droppingDataIds = Array.CreateInstance(typeof(Int32), dataIds.Count);
            for (int i = 0; i < dataIds.Count; i++)
            {
                droppingDataIds.SetValue(dataIds[i], i);
            }


            object droppingDataObject = null; 
            // Uses the Position master when there is no root shape; otherwise copies of the root
            // shape itself are dropped.
            if (fullDraw)
            {
                if (visShpRoot == null)
                    droppingDataObject =  visPg.Document.Masters["Position"];
                   
                else
                    droppingDataObject = visShpRoot;
            }
            else
                droppingDataObject = visShpRoot;

            
            // create an array of offsets since DropManyLinkedU also requires an array (Array)
            Array droppingOffsets = Array.CreateInstance(typeof(double), 2 * droppingDataIds.Length);
            Array shapeIDs = Array.CreateInstance(typeof(Int64), droppingDataIds.Length);
            Array shapesToDrop = Array.CreateInstance(typeof(Object), droppingDataIds.Length);
            // Every offset is zero, so all shapes land at the same spot; doAutoLayout is false and
            // placement is left to later layout calls.
            for (int i = 0; i < droppingDataIds.Length; i++)
            {
                shapesToDrop.SetValue(droppingDataObject, i);
                droppingOffsets.SetValue(0, 2 * i);
                droppingOffsets.SetValue(0, 2 * i + 1);

            }

            // shapeIDs comes back parallel to droppingDataIds, so entry i is the shape linked to
            // row i; for example, rows [12, 15] with shapes [40, 41] pair row 12 with shape 40.
            int retVal = visPg.DropManyLinkedU(
                ref shapesToDrop,   // rootShape or its master
                ref droppingOffsets,// droppingOffsets
                 vdr.ID,            // dataRecordSetId is the ID to use. 
                ref droppingDataIds,    //droppingRowIDs
                false,              //doAutoLayout
                out shapeIDs);      // returned shape ids

            int sourceShapeId;
            if (fullDraw)
            {
                // In a full draw, connections are made among the dropped shapes alone, and the
                // first shape, from topNode's row, becomes the root handed back to the caller.
                _connectMany(visPg, shapeIDs, droppingDataIds, vdr);
                sourceShapeId = (int)shapeIDs.GetValue(0);
                visShpRootOnNewPage = visPg.GetShapeByIdSafe(sourceShapeId);
            }
            else
            {
                // When expanding on this page, the existing root and its row are prepended so that
                // its direct reports can connect to it.
                _connectMany(visPg, visShpRoot.ID, topNode.DataRowId, shapeIDs, droppingDataIds, vdr);
            }

            // bring them to front otherwise connectors would be placed on top of position shapes.
           Selection visSel = visPg.CreateSelection(shapeIDs);
           visSel.BringToFront();

           // set extra data
           ExtraDataSetter extraDataSetter = new ExtraDataSetter(visPg, _owDoc);
           extraDataSetter.SetExtraData(shapeIDs, droppingDataIds);

           // this is because I am connecting sources and targets based upon to/from connnect list, which will forget about a dotted line source report
           // basically, i want all reports shown with a dashed line.
           _connectDottedLineReports(visPg, shapeIDs, droppingDataIds, vdr);
           
           //Now set the positiontypes for the new shapes. 
           String positionTypeFormula = "INDEX(2,Prop.owPositionType.Format)";

           // Shapes whose position type is blank get a formula that picks entry 2 of the row's
           // Format list; FormulaForceU writes it even if the cell is guarded. Every returned id
           // is recorded, including ids whose shape is not found on the page.
           foreach (Int32 visShpId in shapeIDs)
           {
               Shape shp = visPg.GetShapeByIdSafe(visShpId);
               if (shp != null)
               {
                   string positionType = shp.ResultStrOrNull("Prop.owPositionType");
                   if (string.IsNullOrEmpty(positionType))
                       shp.Cells["Prop.owPositionType"].FormulaForceU = positionTypeFormula;
               }
               droppedShapeIds.Add(visShpId);
           }
           return retVal;
        }
        /// <summary>
        /// Prepends the root to the dropped shapes before connecting; for example, root shape 5 on
        /// row 10 plus shapes [7, 8] on rows [11, 12] gives [5, 7, 8] and [10, 11, 12].
        /// </summary>
        private void _connectMany(Page visPg, long rootShapeId, int rootDataRecordId, Array allShpIds, Array allDrIds,
            DataRecordset vdr)
        {
            Array connectMeAllShpIds = Array.CreateInstance(typeof(int), allShpIds.Length + 1);
            Array connectMeAllDrIds = Array.CreateInstance(typeof(int), allDrIds.Length + 1);

            connectMeAllShpIds.SetValue((int)rootShapeId, 0);
            connectMeAllDrIds.SetValue(rootDataRecordId, 0);
            for (int i = 1; i < connectMeAllShpIds.Length; i++)
            {
                connectMeAllShpIds.SetValue(allShpIds.GetValue(i - 1), i);
                connectMeAllDrIds.SetValue(allDrIds.GetValue(i - 1), i);
            }
            _connectMany(visPg, connectMeAllShpIds, connectMeAllDrIds, vdr);
        }
        /// <summary>
        /// Connects each shape to the shapes of its subordinate rows, but only to subordinates
        /// present in the given arrays; other rows are ignored.
        /// </summary>
        private void _connectMany(Page visPg, Array allShpIds, Array allDrIds, DataRecordset vdr)
        {
            DataMapping dm = _owDoc.Mapping;
            Dictionary<int,int> idToShapeIdDictionary = new Dictionary<int,int>();
            // create a list of all dataIDs and shapeIDs mapping relationship 
            for (int i = 0; i < allShpIds.Length; i++)
            {
                // Row ids must be unique across allDrIds, because Dictionary.Add throws on a
                // repeated key.
                idToShapeIdDictionary.Add((int)allDrIds.GetValue(i), (int)allShpIds.GetValue(i));
            }
           
            ConnectorDropper cd = new ConnectorDropper(visPg);

            List<int> updatedShapes = new List<int>();
       
            for(int i = 0; i < allShpIds.Length; i++)
            {
                int shapeId = (int)allShpIds.GetValue(i); 
                Array obj = vdr.GetRowData((int)allDrIds.GetValue(i));
          
                // The row's id value is read at ColumnId - 1 because row data starts at 0, while
                // column ids start at 1.
                string positionId = obj.GetValue(dm.IdField.ColumnId-1).ToString();
                if (!string.IsNullOrEmpty(positionId))
                {
                    // determine matching records 
                    int[] mr;
                    // WBS mapping finds children from the id field itself; other mappings find the
                    // rows whose reports-to field equals this id.
                    if (dm.MappingType == DataMapping.enumMappingType.WBS)
                        mr = vdr.ChildRecords_WBS(positionId, dm.IdField.Name);
                    else
                        mr = vdr.MatchingRecords(positionId, dm.ReportsToField.Name);
                    foreach(int subordinateId in mr)
                    {  
                        int targetShapeId;    
                        if (idToShapeIdDictionary.TryGetValue(subordinateId, out targetShapeId))
                        {
                            bool isAsst = false;
                            
                            // set IsAssitant connector formatting i.e dotted V shaped connector indicating assistant
                            if (!dm.Assistant.IsEmptyDataField)
                            {
                                // A subordinate counts as an assistant only when its assistant
                                // field equals the configured value exactly, ignoring case; no
                                // wildcard handling applies here.
                                var dvs = vdr.GetRowData(subordinateId);
                                string assistantFieldValue = dvs.GetValue(dm.Assistant.ColumnId-1).ToString();
                                string isAssistantValue = dm.IsAssistantValue;
                                if (assistantFieldValue.EqualsCurrentCultureIgnoreCase(isAssistantValue))
                                    isAsst = true;
                            }

                            cd.AddFromToIdsAndRelationship(shapeId, targetShapeId, isAsst ? OwConnectorShape.RelationshipTypes.Assistant : OwConnectorShape.RelationshipTypes.DirectReport); // add pairing info
                            if (!updatedShapes.Contains(shapeId))
                                updatedShapes.Add(shapeId);
                            
                        }
                    }
                }
            }
             // Pairs are collected first and then connected in one ConnectMany call.
             cd.ConnectMany(); // connect all 

             // mark position shapes as expanded, to skip time consuming reconnecting process happend during layouting
             foreach (int shapeid in updatedShapes)
             {
                 // Only shapes that became the source of at least one connector are marked
                 // expanded, and only if they are still position shapes.
                 Shape s = visPg.GetShapeByIdSafe(shapeid);
                 if (OwPositionShape.IsPositionShape(s))
                 {
                     OwPositionShape ops = new OwPositionShape(s);
                     ops.IsExpanded = true;
                 }
             }
        }
        /// <summary>
        /// Dotted-line connectors are built separately from the rows of the dropped shapes, using
        /// the document's data mapping.
        /// </summary>
        private void _connectDottedLineReports(Page visPg, Array allShpIds, Array allDrIds, DataRecordset vdr)
        {
            DottedLineReportConnectorDropper dlrcd = new DottedLineReportConnectorDropper(visPg, allDrIds, vdr, _owDoc.DataMapping) ;
            dlrcd.ConnectMany();
        }
        
        /// <summary>
        /// Builds parent-to-child row pairs from the child side: each row's reports-to value is
        /// matched against the id field, and every matching row is added as a parent of that row.
        /// </summary>
        private void _addFromToIds(DataField reportsToField, Array allDrIds, FromToCollection<int> fromToDataRowIds, DataRecordset vdr, DataMapping dm)
        {
            for (int i = 0; i < allDrIds.Length; i++)
            {
                Array obj = vdr.GetRowData((int)allDrIds.GetValue(i));
                
                string reportsToId =  obj.GetValue(reportsToField.ColumnId-1).ToString();
                if (!string.IsNullOrEmpty(reportsToId))  
                {
                    // determine matching records 
                    int[] mr = vdr.MatchingRecords(reportsToId, dm.IdField.Name); 
                    foreach(int parentId in mr)
                    {
                        fromToDataRowIds.Add(parentId, (int)allDrIds.GetValue(i));
                    }
                }
            }
        }   
        /// <summary>
        /// Edits an open copy of the Position master, writing each mapped field's name into the
        /// matching position data row of its first shape. Closing the copy applies the edits to the
        /// master; Close is also called after a reported error so the copy is not left open.
        /// </summary>
        void _editMasterFields()
        {
            DataMapping dt = _owDoc.Mapping;
            Master master = _visPg.Document.Masters["Position"];
            Master masterEditable = master.Open();
            try
            {
                Shape master1 = masterEditable.Shapes[1];
                // set name is not empty
                if (!dt.NameField.IsEmptyDataField)
                {
                    master1.SetShapeData_LinkedRowNameAndLabel(OwRowNames.PositionData.RowName, dt.NameField.Name);   
                }
                if (!dt.IdField.IsEmptyDataField)
                {
                    master1.SetShapeData_LinkedRowNameAndLabel(OwRowNames.PositionData.RowId, dt.IdField.Name);   
                }
                if (!dt.ReportsToField.IsEmptyDataField)
                {
                    master1.SetShapeData_LinkedRowNameAndLabel(OwRowNames.PositionData.RowReportsTo, dt.ReportsToField.Name);   
                }
                if (!dt.DottedReportsTo1.IsEmptyDataField)
                {
                    master1.SetShapeData_LinkedRowNameAndLabel(OwRowNames.PositionData.RowDottedReportId1, dt.DottedReportsTo1.Name);   
                }
                if (!dt.DottedReportsTo2.IsEmptyDataField)
                {
                    master1.SetShapeData_LinkedRowNameAndLabel(OwRowNames.PositionData.RowDottedReportId2, dt.DottedReportsTo2.Name);   
                }
                if (!dt.DottedReportsTo3.IsEmptyDataField)
                {
                    master1.SetShapeData_LinkedRowNameAndLabel(OwRowNames.PositionData.RowDottedReportId3, dt.DottedReportsTo3.Name);   
                }
                if (!dt.SortByField.IsEmptyDataField)
                {
                    master1.SetShapeData_LinkedRowNameAndLabel(OwRowNames.PositionData.RowSortBy, dt.SortByField.Name);   
                }
                if (!dt.TabNameField.IsEmptyDataField)
                {
                    master1.SetShapeData_LinkedRowNameAndLabel(OwRowNames.PositionData.RowPageName, dt.TabNameField.Name);   
                }
            
               masterEditable.Close();
            }
            catch(Exception e)
            {
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Vew.OwPage._editMasterFields", e);
                masterEditable.Close();
            }
        }
        /// <summary>
        /// A blank name gets a new page with Visio's default name; otherwise the name is made
        /// unique with '-' as separator.
        /// </summary>
        private Page _getTargetPageForExpand(string desiredPageName)
        {
            Page retVal = null;

            // create a new page and draw?
            if (string.IsNullOrEmpty(desiredPageName))
            {
                retVal = _visPg.Document.Pages.Add();
            }
            else
            {
                retVal = _visPg.Document.AddPageWithUniqueName(desiredPageName, "-");
            }
            return retVal;
        }
        #endregion
    }

}
