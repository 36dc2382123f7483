/*
 * Compares the position shapes on one Visio page with the organization data tree, then applies the
 * differences. Analyze loads every position shape and sorts each one into a relink, a deletion or
 * an add. Unlinked shapes are relinked or deleted, and deleted top-level shapes are reused for a
 * data parent when possible. Each expanded shape's children are then checked against its data
 * node. DoRefreshActions reads the _adds, _deletes and _relinks lists that Analyze fills; it
 * changes shapes, repairs connectors, rewrites extra data and then either lays out the page or
 * resets connector routing. GetStatsText reports the deletions and adds that were counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Tools;

namespace RalraTor.OrgChart.Visio.View
{
    public class RefreshPage
    {
        /// <summary>
        /// The page being refreshed; every shape lookup, deletion and drop happens on it.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Page _visPg;
        /// <summary>
        /// Taken from the document; its Recordset ID is what _isLinked, relinks and drops compare
        /// or link against.
        /// </summary>
        private DataTree _datatree;

        private OwDocument _owdoc;
        private TelroRio _owapp;

        /// <summary>
        /// Filled by _getAllShapes at the start of Analyze and null before that.
        /// </summary>
        private OwPositionShapes _allPositions;

        /// <summary>
        /// Data children that have no shape under their expanded parent shape; _dropMissingItems
        /// drops one shape for each entry.
        /// </summary>
        private List<AddItem> _adds;
        /// <summary>
        /// Keyed by Visio shape ID, so _addDelete queues a shape only once.
        /// </summary>
        private Dictionary<int, OwPositionShape> _deletes;
        /// <summary>
        /// Shapes that will be linked to another data row instead of being deleted.
        /// </summary>
        private List<RelinkShape> _relinks;
        /// <summary>
        /// OrgIds found on more than one position shape, each listed once.
        /// </summary>
        private List<string> _duplicateIds;

        /// <summary>
        /// Stays true until Analyze finds at least one position shape on the page.
        /// </summary>
        private bool _ignorePage = true;
        public bool IgnorePage
        {
            get { return _ignorePage; }
        }


        public string PageName
        {
            get { return _visPg.Name; }
        }


        public RefreshPage(Microsoft.Office.Interop.Visio.Page visPage, OwDocument owdoc, TelroRio owApp)
        {
            _visPg = visPage;

            _datatree = owdoc.OrganizationDataTree;

            _owdoc = owdoc;
            _owapp = owApp;

            _adds = new List<AddItem>();
            _deletes = new Dictionary<int, OwPositionShape>();
            _relinks = new List<RelinkShape>();
            _duplicateIds = new List<string>();
        }


        /// <summary>
        /// Order matters: _findTopLevelReplacements only looks at shapes already in _deletes, so
        /// _findUnlinkedShapes must run first, and _checkChildren reuses the relinks it queued.
        /// </summary>
        public void Analyze()
        {
            _getAllShapes();

            _ignorePage = _allPositions.Count == 0;
            _findUnlinkedShapes();
            _findTopLevelReplacements();

            foreach (OwPositionShape pshp in _allPositions)
            {
                _checkChildren(pshp);
            }

            // Copied to a list because entries are removed from _deletes inside the loop, and
            // changing a dictionary while enumerating it throws.
            List<OwPositionShape> toDelete = _deletes.Values.ToList();
            foreach (OwPositionShape opshp in toDelete)
            {
                // A queued shape that is still linked to the tree's recordset is kept when its
                // reports-to OrgId is on the page or among the planned adds.
                if (_isLinked(opshp))
                {
                    if (_isParentOnPageOrWillItBe(opshp.IdReportsTo))
                    {
                        _deletes.Remove(opshp.Shape.ID);
                    }
                }
            }
        }


        /// <summary>
        /// Deletions run first, then relinks, drops, connector repair and extra data. itemsUpdated
        /// records whether any step had work, and that decides the final layout or routing pass.
        /// </summary>
        private void _doUpdates()
        {
            bool itemsUpdated = false;

            //Deletions
            List<int> deletes = _deletes.Select(item => item.Key).ToList();
            // Builds one selection from all queued shape IDs and deletes them in a single call.
            var selTarget = _visPg.CreateEmptySelection();
            selTarget.SelectFromIDs(deletes);
            selTarget.Delete();
            itemsUpdated = itemsUpdated || _deletes.Count > 0;

            //Relinks
            foreach (RelinkShape item in _relinks)
            {
                // The third argument is false, so no data graphic is applied after linking.
                item.Shape.Shape.LinkToData(_datatree.Recordset.ID, item.DataNode.DataRowId, false);
            }
            itemsUpdated = itemsUpdated || _relinks.Count > 0;

            _dropMissingItems();
            itemsUpdated = itemsUpdated || _adds.Count > 0;

            //Connections
            RefreshConnections connReplacer = new RefreshConnections(_visPg);
            connReplacer.AnalyzeConnections();
            if (connReplacer.AnythingToDo)
            {
                connReplacer.CorrectConnections();
            }
            itemsUpdated = itemsUpdated || connReplacer.AnythingToDo;

            _refreshExtraData();

            if (itemsUpdated)
            {
                OwPage owpg = new OwPage(_visPg, _owdoc);
                // Auto layout runs only when the document enables it and the page has no locked
                // shapes. The page is made the window's active page and deselected before TidyUp,
                // and the routing pass below is skipped.
                if (LayoutManager.GetDocumentAutoLayout(_visPg.Document) && !owpg.ContainsLockedShapes())
                {
                    if (_visPg != _visPg.Application.ActiveWindow.Page)
                    {
                        _visPg.Application.ActiveWindow.Page = _visPg;
                    }
                    _visPg.Application.ActiveWindow.DeselectAll();
                    _owdoc.TidyUp(true);
                    return;
                }
                else
                {
                    // Otherwise every connector whose ShapeRouteStyle result is not 2 is
                    // remembered in ConnectorsToReset and set to 2.
                    foreach (Microsoft.Office.Interop.Visio.Shape item in _visPg.Shapes)
                    {
                        if (OwConnectorShape.IsOwConnectorShape(item))
                        {
                            Microsoft.Office.Interop.Visio.Cell cell = item.Cells["ShapeRouteStyle"];
                            if (cell.ResultIU != 2)
                            {
                                _owdoc.ConnectorsToReset.Add(item);
                                cell.ResultIU = 2;
                            }
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Asks the page, for each recordset row, which shapes are linked to it. The two lists stay
        /// parallel, so shapeIds[i] belongs to rowIds[i], and a row linked to two shapes adds two
        /// pairs.
        /// </summary>
        private void _refreshExtraData()
        {
            List<int> shapeIds = new List<int>();
            List<int> rowIds = new List<int>();
            int recSetId = _datatree.Recordset.ID;
            foreach (int rowId in _datatree.Recordset.GetDataRowIDs(""))
            {
                Array ar;
                _visPg.GetShapesLinkedToDataRow(recSetId, rowId, out ar);
                if (ar != null)
                {
                    foreach (int shapeId in ar)
                    {
                        shapeIds.Add(shapeId);
                        rowIds.Add(rowId);
                    }
                }
            }

            ExtraDataSetter setter = new ExtraDataSetter(_visPg, _owdoc);
            setter.SetExtraData(shapeIds, rowIds);
        }



        /// <summary>
        /// Applies the changes that Analyze collected.
        /// </summary>
        public void DoRefreshActions()
        {
            _doUpdates();
        }

        /// <summary>
        /// Lists each deleted shape's OrgId, followed by its Name in parentheses when the two
        /// differ ignoring case. For example, OrgId "A1" named "Sales" is written as "A1 (Sales)".
        /// The names of the added nodes follow.
        /// </summary>
        public string GetStatsText()
        {
            string stats = Resource.Dialog_RefreshReport_PositionsDeleted + _deletes.Count;

            string deletedIds = String.Empty;
            foreach (KeyValuePair<int, OwPositionShape> item in _deletes)
            {
                if (deletedIds.Length > 0) deletedIds += ", ";
                deletedIds += item.Value.OrgId;
                if (!item.Value.OrgId.EqualsCurrentCultureIgnoreCase(item.Value.Name))
                {
                    deletedIds += " (" + item.Value.Name + ")";
                }
            }

            stats += "\n\t" + deletedIds + "\n";
            stats +=  "\n" + Resource.Dialog_RefreshReport_PositionsAdded + _adds.Count + "\n\t";

            string newIds = String.Empty;
            foreach (AddItem item in _adds)
            {
                if (newIds.Length > 0) newIds += ", ";
                newIds += item.MissingNode.Name;
            }
            stats += "\n\t" + newIds;
            return stats;
        }





        /// <summary>
        /// Ignores a shape whose ID is already queued.
        /// </summary>
        private void _addDelete(OwPositionShape pshp)
        {
            if (!_deletes.ContainsKey(pshp.Shape.ID))
            {
                _deletes.Add(pshp.Shape.ID, pshp);
            }
        }

        /// <summary>
        /// Unlike _addDelete, this has no duplicate check; each call queues another drop.
        /// </summary>
        private void _addAddItem(OwPositionShape pshp, DataTreeNode nd)
        {
            _adds.Add(new AddItem(pshp, nd));
        }




        /// <summary>
        /// Only expanded shapes are compared. The data node comes from the shape's own OrgId or,
        /// when that is not in the tree, from a replacement. Child shapes missing from the node's
        /// children are queued for deletion, and data children with no child shape are queued for
        /// adding.
        /// </summary>
        private void _checkChildren(OwPositionShape pshp)
        {
            if (!pshp.IsExpandedOnPage)
                return;

            DataTreeNode dataNode = null;

            if (_dataRecordExists(pshp.OrgId))
            {
                dataNode = _datatree.GetNodeById(pshp.OrgId);
            }
            else
            {
                RelinkShape shape = null;

                if (pshp.GetSuperior() == null)
                {
                    // Reuses a relink already queued by _findTopLevelReplacements so the same
                    // shape is not added to _relinks twice.
                    shape = _relinks.FirstOrDefault(r => r.Shape == pshp);
                    if (shape == null)
                    {
                        shape = _findTopLevelReplacement(pshp);
                        if (shape != null) _relinks.Add(shape);
                    }
                    if (shape != null)
                    {
                        dataNode = shape.DataNode;
                    }
                }
                else
                {
                    // Only the node of this replacement is used; the replacement itself is not
                    // added to _relinks.
                    shape = _findReplacement(pshp);
                    if (shape != null)
                    {
                        dataNode = shape.DataNode;
                    }
                }
            }
            if (dataNode == null)
                return;

            OwPositionShapes children = pshp.GetChildren(true);

            foreach (OwPositionShape childShp in children)
            {
                if (!dataNode.HasChild(childShp.OrgId))
                {
                    _addDelete(childShp);
                }
            }

            foreach (DataTreeNode child in dataNode.Children)
            {
                if (children.GetItemById(child.OrgId) == null)
                {
                    // An add is skipped when a shape with the same OrgId already sits elsewhere on
                    // the page, as decided by _isMissingShapeNotConnected.
                    if (!_isMissingShapeNotConnected(pshp, child.OrgId))
                    {
                        _addAddItem(pshp, child);
                    }
                }
            }
        }



        /// <summary>
        /// Returns true as soon as a shape with this OrgId (current culture, ignoring case) has no
        /// connections or has a connection ending somewhere other than posSuperior. Returns false
        /// when no such shape exists or every one connects only to posSuperior.
        /// </summary>
        private bool _isMissingShapeNotConnected(OwPositionShape posSuperior, string subOrgId)
        {
            IEnumerable<OwPositionShape> allShapesLikeIt = _allPositions.Where(p => p.OrgId.EqualsCurrentCultureIgnoreCase(subOrgId));

            foreach (OwPositionShape pshp in allShapesLikeIt)
            {
                OwConnections conns = pshp.GetConnections(true, false);
                if (conns.Count == 0)
                {
                    return true;
                }
                if (conns.Any(c => c.PositionAtOtherEnd != posSuperior))
                {
                    return true;
                }
            }
            return false;
        }




        private bool _dataRecordExists(string id)
        {
            return (_datatree.GetNodeById(id) != null);
        }



        private void _dropMissingItems()
        {
            foreach (AddItem item in _adds)
            {
                _dropMissingItem(item);
            }
        }


        /// <summary>
        /// Copies the parent's first child shape, or the parent itself when it has no children, and
        /// drops the copy 0.25 right of and 0.75 below the parent's pin in internal units. For
        /// example, a pin at (4, 6) gives a drop at (4.25, 5.25). The new shape is then linked to
        /// the missing row.
        /// </summary>
        private void _dropMissingItem(AddItem item)
        {
            DataTreeNode nd = item.MissingNode;
            OwPositionShape pshp = item.ParentShape;

            OwPositionShapes children = pshp.GetChildren(true);

            Microsoft.Office.Interop.Visio.Shape shapeToDrop = null;
            bool isAsst = false;

            if (children.Count > 0)
            {
                shapeToDrop = children[0].Shape;
                isAsst = true;
            }
            else
            {
                shapeToDrop = pshp.Shape;
            }

            double x = pshp.Shape.Cell_PinX().ResultIU + .25;
            double y = pshp.Shape.Cell_PinY().ResultIU - .75;

            Microsoft.Office.Interop.Visio.Shape shp = _visPg.Drop(shapeToDrop, x, y);
            if (isAsst)
            {
                // The copy came from a child shape, so its User.owIsAsstFromUser formula is
                // cleared; a copy of the parent is left unchanged.
                shp["User.owIsAsstFromUser"].FormulaForceU = String.Empty;
            }

            shp.LinkToData(_datatree.Recordset.ID, nd.DataRowId, false);
        }




        /// <summary>
        /// An unlinked shape whose OrgId exists in the tree is queued for relinking to that node;
        /// any other unlinked shape is queued for deletion.
        /// </summary>
        private void _findUnlinkedShapes()
        {
            for (int i = _allPositions.Count - 1; 0 <= i; i--)
            {
                OwPositionShape pshp = _allPositions[i];

                if (!_isLinked(pshp))
                {
                    DataTreeNode missingNode = _datatree.GetNodeById(pshp.OrgId);
                    if (missingNode != null)
                    {
                        _relinks.Add(new RelinkShape(missingNode, pshp));
                    }
                    else
                    {
                        _addDelete(pshp);
                    }
                }
            }
        }



        /// <summary>
        /// Searches queued deletions that share pshp's superior for one with a child whose OrgId is
        /// a grandchild of the superior's data node. That deleted shape's own node becomes the
        /// relink. The first matching child ends the search, and null is returned if the deleted
        /// shape's node is missing.
        /// </summary>
        private RelinkShape _findReplacement(OwPositionShape pshp)
        {
            OwPositionShape posSuperior = pshp.GetSuperior();
            if (posSuperior == null)
                return null;

            DataTreeNode ndSuperior = _datatree.GetNodeById(posSuperior.OrgId);
            if (ndSuperior == null)
                return null;

            List<string> grandchildren = ndSuperior.GrandChildrenIds;

            foreach (OwPositionShape delshp in _deletes.Values)
            {
                if (delshp.GetSuperior() == posSuperior)
                {
                    foreach (OwPositionShape childshp in delshp.GetChildren(true))
                    {
                        if (grandchildren.Contains(childshp.OrgId))
                        {
                            DataTreeNode missingNode = _datatree.GetNodeById(delshp.OrgId);

                            if (missingNode != null)
                            {
                                return new RelinkShape(missingNode, delshp);
                            }
                            return null;
                        }
                    }
                }
            }

            return null;
        }



        /// <summary>
        /// For a planned add, finds a queued deletion under the same parent shape whose own OrgId
        /// is a grandchild of the parent's data node, and pairs it with the missing node.
        /// </summary>
        private RelinkShape _findReplacement(AddItem item)
        {
            OwPositionShape posSuperior = item.ParentShape;
            if (posSuperior == null)
                return null;

            DataTreeNode ndSuperior = _datatree.GetNodeById(posSuperior.OrgId);
            if (ndSuperior == null)
                return null;

            List<string> grandchildren = ndSuperior.GrandChildrenIds;

            foreach (OwPositionShape delshp in _deletes.Values)
            {
                if (delshp.GetSuperior() == posSuperior)
                {
                    if (grandchildren.Contains(delshp.OrgId))
                    {
                        return new RelinkShape(item.MissingNode, delshp);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only queued deletions without a superior are considered. The chosen shape IDs are
        /// removed after the loop, because _deletes is being enumerated inside it.
        /// </summary>
        private void _findTopLevelReplacements()
        {
            List<int> selected = new List<int>();
            foreach (OwPositionShape posDelete in _deletes.Values)
            {
                if (posDelete == null || posDelete.GetSuperior() != null)
                    continue;

                RelinkShape shape = _findTopLevelReplacement(posDelete);
                if (shape != null)
                {
                    _relinks.Add(shape);
                    selected.Add(shape.Shape.Shape.ID);
                }
            }

            foreach (int shapeId in selected)
            {
                _deletes.Remove(shapeId);
            }
        }


        /// <summary>
        /// Counts the data parents of the shape's children that exist in the tree, tries those
        /// parents from most to fewest votes, and returns the first one not already in a relink.
        /// For example, children A and B under X and C under Y try X (2 votes) before Y (1 vote).
        /// </summary>
        private RelinkShape _findTopLevelReplacement(OwPositionShape opshp)
        {
            OwPositionShapes children = opshp.GetChildren(true);
            if (children.Count == 0)
                return null;

            List<DataTreeNode> childrenNodes = new List<DataTreeNode>();
            foreach (OwPositionShape child in children)
            {
                DataTreeNode childDataNode = _datatree.GetNodeById(child.OrgId);
                if (childDataNode != null)
                {
                    childrenNodes.Add(childDataNode);
                }
            }

            Dictionary<DataTreeNode, int> parents = new Dictionary<DataTreeNode, int>();
            foreach (DataTreeNode orgchildNode in childrenNodes)
            {
                if (orgchildNode.ParentNode != null)
                {
                    if (parents.ContainsKey(orgchildNode.ParentNode))
                    {
                        parents[orgchildNode.ParentNode] += 1;
                    }
                    else
                    {
                        parents.Add(orgchildNode.ParentNode, 1);
                    }
                }
            }

            var orderedParents = parents.OrderByDescending(p => p.Value);

            foreach (KeyValuePair<DataTreeNode, int> pair in orderedParents)
            {
                if (!_relinks.Any(r => r.DataNode == pair.Key))
                {
                    return new RelinkShape(pair.Key, opshp);
                }
            }

            return null;
        }

        /// <summary>
        /// Also records repeated OrgIds; ids A, B, A, A give _duplicateIds = ["A"].
        /// </summary>
        private void _getAllShapes()
        {
            _allPositions = OwPositionShapes.GetAllPositionShapesOnPage(_visPg);

            List<string> allIds = new List<string>();
            foreach (OwPositionShape p in _allPositions)
            {
                string id = p.OrgId;
                if (allIds.Contains(id))
                {
                    if (!_duplicateIds.Contains(id))
                    {
                        _duplicateIds.Add(id);
                    }
                }
                allIds.Add(id);
            }
        }


        /// <summary>
        /// Lists the adds, the deletes, and the relinks as "shape OrgId--&gt;node name", with ", "
        /// after each entry.
        /// </summary>
        private string _getReportText()
        {
            StringBuilder bldr = new StringBuilder();
            bldr.AppendLine(Resource.Dialog_RefreshReport_Adds);
            foreach (AddItem add in _adds)
            {
                bldr.Append("\t" + add.MissingNode.OrgId + ", ");
            }
            bldr.AppendLine("");

            bldr.AppendLine(Resource.Dialog_RefreshReport_Deletes);
            foreach (KeyValuePair<int, OwPositionShape> del in _deletes)
            {
                bldr.Append("\t" + del.Value.OrgId + ", ");
            }
            bldr.AppendLine("");

            bldr.AppendLine(Resource.Dialog_RefreshReport_Relinks);
            foreach (RelinkShape rls in _relinks)
            {
                bldr.Append("\t" + rls.Shape.OrgId + "-->" + rls.DataNode.Name + ", ");
            }
            bldr.AppendLine("");


            return bldr.ToString();
        }



        /// <summary>
        /// Compares OrgIds under the current culture, ignoring case.
        /// </summary>
        private bool _hasChildAlready(OwPositionShape parent, string idChild)
        {
            foreach (OwPositionShape childShape in parent.GetChildren(true))
            {
                if (childShape.OrgId.EqualsCurrentCultureIgnoreCase(idChild))
                {
                    return true;
                }
            }
            return false;
        }




        /// <summary>
        /// True only when one of the shape's linked recordset IDs equals the tree's recordset ID; a
        /// shape with no links gives false.
        /// </summary>
        private bool _isLinked(OwPositionShape opshp)
        {
            Array ids;
            opshp.Shape.GetLinkedDataRecordsetIDs(out ids);
            if (ids.Length == 0) return false;
            int treeDataId = _datatree.Recordset.ID;

            foreach (int id in ids)
            {
                if (id == treeDataId)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Looks for a child of opshp whose OrgId is a grandchild of the superior's data node, and
        /// returns that child's data parent through newDataNode.
        /// </summary>
        private bool _isReplaceCandidate(OwPositionShape opshp, out DataTreeNode newDataNode)
        {
            newDataNode = null;

            OwPositionShape posSuperior = opshp.GetSuperior();
            if (posSuperior == null)
                return false;

            DataTreeNode ndSuperior = _datatree.GetNodeById(posSuperior.OrgId);

            if (ndSuperior == null)
                return false;

            List<string> grandChildrenIds = ndSuperior.GrandChildrenIds;

            foreach (OwPositionShape orgchild in opshp.GetChildren(true))
            {
                if (grandChildrenIds.Contains(orgchild.OrgId))
                {
                    DataTreeNode ndOrgChild = _datatree.GetNodeById(orgchild.OrgId);
                    newDataNode = ndOrgChild.ParentNode;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Matches under the invariant culture, ignoring case. _allPositions still holds shapes
        /// that are queued for deletion.
        /// </summary>
        private bool _isParentOnPageOrWillItBe(string idReportsTo)
        {
            if (_allPositions.Any(p => p.OrgId.EqualsInvariantCultureIgnoreCase(idReportsTo)))
            {
                return true;
            }
            if (_adds.Any(a => a.MissingNode.OrgId.EqualsInvariantCultureIgnoreCase(idReportsTo)))
            {
                return true;
            }
            return false;
        }
    }


    /// <summary>
    /// Pairs a data node that has no shape with the parent shape under which its new shape will be
    /// dropped.
    /// </summary>
    class AddItem
    {
        public DataTreeNode MissingNode { get; set; }
        public OwPositionShape ParentShape { get; set; }


        public AddItem(OwPositionShape parentShape, DataTreeNode nd)
        {
            ParentShape = parentShape;
            MissingNode = nd;
        }
    }


    /// <summary>
    /// Pairs a page shape with the data node it will be linked to.
    /// </summary>
    class RelinkShape
    {
        public DataTreeNode DataNode { get; set; }
        public OwPositionShape Shape { get; set; }


        public RelinkShape(DataTreeNode nd, OwPositionShape shape)
        {
            DataNode = nd;
            Shape = shape;
        }
    }

}
