/*
 * Reconciles the position shapes on one Visio page with the organization data tree in two phases.
 * Analyze, which must run before DoRefreshActions, reads the page's positions and fills three work
 * lists: shapes to relink to a data row, shapes to delete keyed by shape ID, and data nodes to add
 * under an existing parent shape. It compares each expanded position's child shapes with its data
 * node's children, and tries to rescue unmatched shapes by matching them through their children
 * before deleting them. DoRefreshActions then deletes, relinks, drops new shapes, repairs
 * connectors and refreshes extra data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View.Refresh
{
    public class RefreshPage
    {
        private Page _visPg;
        private DataTree _datatree;
        private OwDocument _owdoc;

        /// <summary>
        /// Every position shape on the page, filled by _getAllShapes; every later step of Analyze
        /// depends on it.
        /// </summary>
        private OwPositionShapes _allPositions;
        private List<AddItem> _adds;
        /// <summary>
        /// Keyed by Visio shape ID, so a shape scheduled by several checks is deleted and counted
        /// only once.
        /// </summary>
        private Dictionary<int, OwPositionShape> _deletes;
        private List<RelinkShape> _relinks;
        /// <summary>
        /// Org IDs carried by more than one shape on the page, each listed once.
        /// </summary>
        private List<String> _duplicateIds;
        /// <summary>
        /// Stays true until Analyze runs, so a page that was never analyzed, or that has no
        /// positions, is left out of the document report.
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

        public RefreshPage(Page visPage, OwDocument owdoc)
        {
            _visPg = visPage;
            _datatree = owdoc.OrganizationDataTree;
            _owdoc = owdoc;
            _adds = new List<AddItem>();
            _deletes = new Dictionary<int, OwPositionShape>();
            _relinks = new List<RelinkShape>();
            _duplicateIds = new List<String>();
        }

        public void Analyze()
        {
            // _findTopLevelReplacements works on the deletions recorded by _findUnlinkedShapes,
            // and _checkChildren reuses the relinks made before it, so these calls must keep this
            // order.
            _getAllShapes();
            _ignorePage = _allPositions.Count == 0;
            _findUnlinkedShapes();
            _findTopLevelReplacements();
            foreach (OwPositionShape pshp in _allPositions)
            {
                _checkChildren(pshp);
            }
            //Remove delete if the "parent" shape is to be added or is on the page
            List<OwPositionShape> toDelete = _deletes.Values.ToList();

            // This loop iterates a copied list because it removes entries from _deletes, and
            // changing the dictionary while enumerating it would throw.
            foreach (OwPositionShape pshpDelete in toDelete)
            {
                if (_isParentOnPageOrWillItBe(pshpDelete.IdReportsTo))
                {
                    _deletes.Remove(pshpDelete.Shape.ID);
                }
            }

        }

        private void _doUpdates()
        {
            // All deletions go through one selection, so the shapes are removed by a single Delete
            // call before any relink or drop happens.
            List<int> deleteIds = _deletes.Select(item => item.Key).ToList();
            var selToDelete = _visPg.CreateEmptySelection();
            selToDelete.SelectFromIDs(deleteIds);
            selToDelete.Delete();

            foreach (RelinkShape rls in _relinks)
            {
                // Links the existing shape to the chosen node's row in the tree's recordset
                // instead of creating a new shape.
                rls.Shape.Shape.LinkToData(_datatree.Recordset.ID, rls.DataNode.DataRowId, false);
            }
            _dropMissingItems();

            // Connectors are analyzed after shapes were deleted and dropped, and are corrected
            // only when the analysis found work.
            RefreshConnections rfrshcons = new RefreshConnections(_visPg);
            rfrshcons.AnalyzeConnections();
            if (rfrshcons.AnythingToDo)
            {
                rfrshcons.CorrectConnections();
            }

            // Runs last so that shapes relinked or dropped above are included.
            _refreshExtraData();
        }

        private void _refreshExtraData()
        {
            List<int> shpIds = new List<int>();
            List<int> dataIds = new List<int>();
            int rstId = _datatree.Recordset.ID;
            // Asks the page which shapes are linked to each row of the tree's recordset; a null
            // result adds nothing.
            var dataRowIds = _datatree.Recordset.GetDataRowIDs("");
            foreach (int dataRowId in dataRowIds)
            {
                Array ids;
                _visPg.GetShapesLinkedToDataRow(rstId, dataRowId, out ids);
                if (ids != null)
                {
                    // The two lists stay index-aligned, with one entry per linked shape paired
                    // with its row. For example, row 7 linked to shapes 12 and 30 appends 12, 30
                    // to shpIds and 7, 7 to dataIds.
                    foreach (int shpId in ids)
                    {
                        shpIds.Add(shpId);
                        dataIds.Add(dataRowId);
                    }
                }
            }
            ExtraDataSetter eds = new ExtraDataSetter(_visPg, _owdoc);
            eds.SetExtraData(shpIds, dataIds); 
        }

        public void DoRefreshActions()
        {
            _doUpdates();
        }

        /// <summary>
        /// Lists each deleted org ID, adding the shape name in parentheses when it differs from the
        /// ID ignoring case, then the names of the added nodes. For example, deletes E1 named E1
        /// and E2 named Lead give "E1, E2 (Lead)".
        /// </summary>
        public string GetStatsText()
        {
            string results = "Positions deleted: " + _deletes.Count;
            string temp = string.Empty;
            foreach (KeyValuePair<int, OwPositionShape> item in _deletes)
            {
                if (temp.Length > 0)
                {
                    temp += ", ";
                }
                temp += item.Value.OrgId;
                if (!item.Value.OrgId.EqualsCurrentCultureIgnoreCase(item.Value.Name))
                {
                    temp += " (" + item.Value.Name + ")";
                }
            }
            results += "\n\t" + temp + "\n";

            results += "\nPositions added: " + _adds.Count + "\n\t";
            temp = string.Empty;
            foreach (AddItem item in _adds)
            {
                if (temp.Length > 0)
                {
                    temp += ", ";
                }
                temp += item.MissingNode.Name;
            }
            results += "\n\t" + temp;

            return results;
        }

        /// <summary>
        /// A shape already recorded is ignored, so the delete count stays one per shape.
        /// </summary>
        private void _addDelete(OwPositionShape pshp)
        {
            if (!_deletes.ContainsKey(pshp.Shape.ID))
            {
                _deletes.Add(pshp.Shape.ID, pshp);
            }
        }
        /// <summary>
        /// Each call appends a new entry without checking for an existing one.
        /// </summary>
        private void _addAddItem(OwPositionShape pshp, DataTreeNode nd)
        {
            _adds.Add(new AddItem(pshp, nd));
        }

        /// <summary>
        /// Skips positions not expanded on the page, then finds the data node this shape stands
        /// for. That is its own record when its org ID exists; otherwise it is a relinked node for
        /// a top position, or a replacement found through a deleted shape under the same superior.
        /// </summary>
        private void _checkChildren(OwPositionShape pshp)
        {
            if (!pshp.IsExpandedOnPage)
            {
                return;
            }

            DataTreeNode nd = null;

            if (!_dataRecordExists(pshp.OrgId))
            {
                RelinkShape rls = null;
                if (pshp.GetSuperior() == null)
                {
                    //It is one of the top positions so say that this one gets relinked
                    rls = _relinks.FirstOrDefault(r => r.Shape == pshp);
                    if (rls == null)
                    {
                        rls = _findTopLevelReplacement(pshp);
                        if (rls != null) _relinks.Add(rls);
                    }
                    if (rls != null)
                    {
                        nd = rls.DataNode;
                    }
                }
                else
                {
                    // For lower positions, the replacement only supplies a node for the comparison
                    // below; it is not added to _relinks.
                    rls = _findReplacement(pshp);
                    if (rls != null)
                    {
                        nd = rls.DataNode;
                    }
                }
            }
            else
            {
                nd = _datatree.GetNodeById(pshp.OrgId);
            }

            // With no matching node, this position's children are left untouched: none are deleted
            // and none are added.
            if (nd == null)
            {
                return;
            }

            var pshpKids = pshp.GetChildren(true);

            foreach (OwPositionShape pckid in pshpKids)
            {
                if (!nd.HasChild(pckid.OrgId))
                {
                    _addDelete(pckid);
                }
            }

            foreach (DataTreeNode ndKid in nd.Children)
            {
                // A data child becomes an add only when no child shape has its org ID and
                // _isMissingShapeNotConnected is false for it.
                if (pshpKids.GetItemById(ndKid.OrgId) == null && !_isMissingShapeNotConnected(pshp, ndKid.OrgId))
                {
                    _addAddItem(pshp, ndKid);
                }
            }

        }

        /// <summary>
        /// Returns true when some shape with this org ID, matched ignoring case, either has no
        /// connections from GetConnections(true, false) or has one whose far end is a different
        /// position. With no shape for the ID it returns false, which lets the add go ahead.
        /// </summary>
        private bool _isMissingShapeNotConnected(OwPositionShape posSuperior, string subOrgId)
        {
            var shapes = _allPositions.Where(p => p.OrgId.EqualsCurrentCultureIgnoreCase(subOrgId));
            foreach (OwPositionShape pshp in shapes)
            {
                var conns = pshp.GetConnections(true, false);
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
            return _datatree.GetNodeById(id) != null;
        }

        /// <summary>
        /// Add records to the page for missing items
        /// </summary>
        private void _dropMissingItems()
        {
            foreach (AddItem item in _adds)
            {
                _dropMissingItem(item);
            }
        }

        /// <summary>
        /// The dropped shape is a copy of the parent's first child when there is one, and of the
        /// parent itself otherwise.
        /// </summary>
        private void _dropMissingItem(AddItem item)
        {
            DataTreeNode nd = item.MissingNode;
            OwPositionShape pshp = item.ParentShape;
            OwPositionShapes children = pshp.GetChildren(true);
            Shape vshpDrop = null;
            if (children.Count > 0)
            {
                vshpDrop = children[0].Shape;
            }
            else
            {
                vshpDrop = pshp.Shape;
            }
            //Drop next to the parent
            double x = pshp.Shape.Cell_PinX().ResultIU + .25;
            double y = pshp.Shape.Cell_PinY().ResultIU - .75;
            Shape vshpNew = _visPg.Drop(vshpDrop, x, y);
            // The copy is linked to the missing node's row, and _refreshExtraData later finds it
            // through that link.
            vshpNew.LinkToData(_datatree.Recordset.ID, nd.DataRowId, false);

        }

        /// <summary>
        /// A shape not linked to the tree's recordset is relinked when its org ID has a node in the
        /// tree, and is scheduled for deletion otherwise. Linked shapes are left to _checkChildren.
        /// </summary>
        private void _findUnlinkedShapes()
        {
            for (int i = _allPositions.Count - 1; i >= 0; i--)
            {
                OwPositionShape pshp = _allPositions[i];
                if (!_isLinked(pshp))
                {
                    DataTreeNode nd = _datatree.GetNodeById(pshp.OrgId);
                    if (nd != null)
                    {
                        _relinks.Add(new RelinkShape(nd, pshp));
                    }
                    else
                    {
                        _addDelete(pshp);
                    }
                }
            }
        }

        /// <summary>
        /// Searches scheduled deletions under the same superior for one with a child whose org ID
        /// lies two levels below the superior's node. The first such child settles the result: the
        /// candidate paired with the node of its own org ID, or null if that node does not exist.
        /// </summary>
        private RelinkShape _findReplacement(OwPositionShape pshp)
        {
            OwPositionShape posParent = pshp.GetSuperior();
            if (posParent == null)
            {
                return null;
            }
            DataTreeNode ndParent = _datatree.GetNodeById(posParent.OrgId);
            if (ndParent == null)
            {
                return null;
            }
            var orglist = ndParent.GrandChildrenIds; //All the people that are two layers down

            foreach (OwPositionShape pshpCandidate in _deletes.Values)
            {
                if (pshpCandidate.GetSuperior() == posParent)
                {
                    var children = pshpCandidate.GetChildren(true);
                    foreach (OwPositionShape child in children)
                    {
                        if (orglist.Contains(child.OrgId))
                        {
                            DataTreeNode newDataNode = _datatree.GetNodeById(pshpCandidate.OrgId);
                            if (newDataNode != null)
                            {
                                return new RelinkShape(newDataNode, pshpCandidate);
                            }
                            return null;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Pairs the missing node with a scheduled deletion under the item's parent whose own org
        /// ID lies two levels below the parent's node.
        /// </summary>
        private RelinkShape _findReplacement(AddItem item)
        {
            OwPositionShape posParent = item.ParentShape;
            if (posParent == null)
            {
                return null;
            }
            DataTreeNode ndParent = _datatree.GetNodeById(posParent.OrgId);
            if (ndParent == null)
            {
                return null;
            }
            var orglist = ndParent.GrandChildrenIds; //All the people that are two layers down

            foreach (OwPositionShape pshpCandidate in _deletes.Values)
            {
                if (pshpCandidate.GetSuperior() == posParent && orglist.Contains(pshpCandidate.OrgId))
                {
                        return new RelinkShape(item.MissingNode, pshpCandidate);
                }
            }
            return null;
        }

        /// <summary>
        /// Finds top level items that may have been inserted or 
        /// relinked into the data and tries to link them back up.
        /// If it does succeed, they are removed from the deletion list
        /// and added to the relink list.
        /// </summary>
        private void _findTopLevelReplacements()
        {
            // The keys are gathered here and removed after the loop, because changing _deletes
            // while enumerating its Values would throw.
            List<int> deleteKeys = new List<int>();
            foreach (OwPositionShape posDelete in _deletes.Values)
            {
                if (posDelete != null && posDelete.GetSuperior() == null)
                {
                    RelinkShape rls = _findTopLevelReplacement(posDelete);
                    if (rls != null)
                    {
                        _relinks.Add(rls);
                        deleteKeys.Add(rls.Shape.Shape.ID);
                    }
                }
            }
            foreach (int itemKey in deleteKeys)
            {
                _deletes.Remove(itemKey);
            }
        }

        /// <summary>
        /// Picks the data node that is the tree parent of most of this shape's children. For
        /// example, children with parents X, X and Y count X twice and Y once, so X wins unless a
        /// relink already uses it, in which case Y is chosen. Returns null when there are no
        /// children or every counted parent is taken.
        /// </summary>
        private RelinkShape _findTopLevelReplacement(OwPositionShape opshp)
        {

            OwPositionShapes posChildren = opshp.GetChildren(true);
            if (posChildren.Count == 0)
            {
                return null;
            }
            List<DataTreeNode> dataChildren = new List<DataTreeNode>();
            DataTreeNode childDataNode;
            foreach (OwPositionShape child in posChildren)
            {
                childDataNode = _datatree.GetNodeById(child.OrgId);
                if (childDataNode != null)
                {
                    dataChildren.Add(childDataNode);
                }
            }

            Dictionary<DataTreeNode, int> counts = new Dictionary<DataTreeNode,int>();
            foreach (DataTreeNode item in dataChildren)
            {
                // Children that are root nodes in the tree have no parent to count.
                if (item.ParentNode != null)
                {
                    if (counts.ContainsKey(item.ParentNode))
                    {
                        counts[item.ParentNode]++;
                    }
                    else
                    {
                        counts.Add(item.ParentNode, 1);
                    }
                }
            }
            var countsSorted = from pair in counts
                               orderby pair.Value descending
                               select pair;
            //Have to make sure the parent isn't already in fact being used
            foreach (var item in countsSorted)
            {
                if (!_relinks.Any(r => r.DataNode == item.Key))
                {
                    return new RelinkShape(item.Key, opshp);
                }
            }

            return null;
        }

        /// <summary>
        /// Loads the page's position shapes, and records once in _duplicateIds each org ID that
        /// appears on more than one shape.
        /// </summary>
        private void _getAllShapes()
        {
            _allPositions = OwPositionShapes.GetAllPositionShapesOnPage(_visPg);
            List<string> idsSeen = new List<string>();
            string idTemp = null;
            foreach (OwPositionShape item in _allPositions)
            {
                idTemp = item.OrgId;
                if (idsSeen.Contains(idTemp))
                {
                    if (!_duplicateIds.Contains(idTemp))
                    {
                        _duplicateIds.Add(idTemp);
                    }
                }
                idsSeen.Add(idTemp);
            }
        }

        /// <summary>
        /// Lists the org IDs of the adds and deletes, and each relink as the shape's org ID
        /// followed by an arrow and the node's name, with every entry followed by a comma.
        /// </summary>
        private string _getReportText()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("Adds: ");
            foreach (AddItem item in _adds)
            {
                sb.Append("\t" + item.MissingNode.OrgId + ", ");
            }
            sb.AppendLine("");
            sb.AppendLine("Deletes: ");
            foreach (var item in _deletes)
            {
                sb.Append("\t" + item.Value.OrgId + ", ");
            }
            sb.AppendLine("");
            sb.AppendLine("Relinks: ");
            foreach (RelinkShape rshp in _relinks)
            {
                sb.Append("\t" + rshp.Shape.OrgId + "-->" + rshp.DataNode.Name + ", ");
            }
            sb.AppendLine("");

            return sb.ToString();
        }

        /// <summary>
        /// True when any child shape of parent has org ID idChild, ignoring case under the current
        /// culture.
        /// </summary>
        private bool _hasChildAlready(OwPositionShape parent, string idChild)
        {
            foreach (OwPositionShape posShp in parent.GetChildren(true))
            {
                if (posShp.OrgId.EqualsCurrentCultureIgnoreCase(idChild))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A shape linked only to other recordsets counts as unlinked; only the tree's recordset ID
        /// makes this return true.
        /// </summary>
        private bool _isLinked(OwPositionShape opshp)
        {
            Array linkIds;
            opshp.Shape.GetLinkedDataRecordsetIDs(out linkIds);
            if (linkIds.Length == 0)
            {
                return false;
            }
            int linkId = _datatree.Recordset.ID;
            foreach (int id in linkIds)
            {
                if (id == linkId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when a child of this shape lies two levels below the superior's node. newDataNode
        /// is then that child's parent in the tree, the node this shape could stand for.
        /// </summary>
        private bool _isReplaceCandidate(OwPositionShape opshp, out DataTreeNode newDataNode)
        {
            newDataNode = null;
            OwPositionShape opshpSuperior = opshp.GetSuperior();
            if (opshpSuperior == null)
            {
                return false;
            }
            DataTreeNode ndSuper = _datatree.GetNodeById(opshpSuperior.OrgId);
            if (ndSuper == null)
            {
                return false;
            }
            List<string> subIds = ndSuper.GrandChildrenIds;

            foreach (OwPositionShape opshpChild in opshp.GetChildren(true))
            {
                if (subIds.Contains(opshpChild.OrgId))
                {
                    DataTreeNode ndChild = _datatree.GetNodeById(opshpChild.OrgId);
                    newDataNode = ndChild.ParentNode;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches ignore case under the invariant culture, and a pending add counts the same as a
        /// shape already on the page.
        /// </summary>
        private bool _isParentOnPageOrWillItBe(string idReportsTo)
        {
            //Is the manager already on the page
            if (_allPositions.Any(p=>p.OrgId.EqualsInvariantCultureIgnoreCase(idReportsTo)))
            {
                return true;
            }
            //Is the manager to be added later
            if (_adds.Any(a => a.MissingNode.OrgId.EqualsInvariantCultureIgnoreCase(idReportsTo))) 
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Item to add in the page refresh
    /// </summary>
    class AddItem
    {
        /// <summary>
        /// Data node that has no shape under ParentShape. _dropMissingItem links the dropped copy
        /// to its row, and GetStatsText reports its name.
        /// </summary>
        public DataTreeNode MissingNode { get; set; }
        public OwPositionShape ParentShape { get; set; }
        /// <summary>
        /// Constructor
        /// </summary>
        public AddItem(OwPositionShape parentShape, DataTreeNode nd)
        {
            ParentShape = parentShape;
            MissingNode = nd;
        }
    }

    /// <summary>
    /// Pairs a shape with the data node it will be linked to in _doUpdates. _checkChildren and
    /// _findTopLevelReplacement check the existing entries so that the same shape or node is not
    /// paired twice.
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
