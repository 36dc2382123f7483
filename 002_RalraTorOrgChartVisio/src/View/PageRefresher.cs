/*
 * Brings a Visio org chart page back in line with its organization data, comparing against the
 * document's first data recordset. TestRefreshPage runs fixed steps that share state through the
 * fields. Position shapes not linked to that recordset are marked and highlighted, and the
 * remaining position and connector shapes are gathered. Shapes are then dropped for unrepresented
 * child rows and wired to their superiors, extra data is set on linked shapes, and each position's
 * incoming connectors are checked. Relationships found missing are drawn, and the connectors of
 * marked shapes are deleted last. Shapes dropped during the run are not in the gathered list, so
 * they get their connectors from the dropping step and not from the connection check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.Data;

namespace RalraTor.OrgChart.Visio.View
{
    using Visio = Microsoft.Office.Interop.Visio;

    public class PageRefresher
    {
        //////////////
        // Member Variables
        //////////////
        private Visio.Page _visPg;
        private OwDocument _owDoc;
        /// <summary>
        /// Created once per refresher. _addMissingShape queues superior-to-new-shape connectors on
        /// it, and they are drawn by one ConnectMany call.
        /// </summary>
        private ConnectorDropper _connDropper;
        private DottedLineReportConnectorDropper _dlConnDropper;
        /// <summary>
        /// Pending relationships as (subordinate OrgId, superior OrgId, type). _checkConnections
        /// fills this list and _addMissingConnectors turns each entry into a connector drawn from
        /// the superior to the subordinate.
        /// </summary>
        private List<Tuple<string, string, OwConnectorShape.RelationshipTypes>> _subIdSuperIdRelList;
        private int _ctReroutedConnectors;
        private int _ctDeletedConnectors;
        private int _ctDeletedPositions;
        private int _ctAddedPositions;
        private int _ctAddedConnectors;
        /// <summary>
        /// Set at the start of TestRefreshPage from DataRecordsets[1], the first entry of Visio's
        /// 1-based collection. Every link check and every new link uses this ID.
        /// </summary>
        private int _datarecordsetId;
        private Visio.DataRecordset _dataRecordset;
        /// <summary>
        /// Position shapes as (OrgId, shape) pairs, leaving out marked ones. Lookups by OrgId take
        /// the first match, so a duplicate OrgId hides the shapes after it.
        /// </summary>
        private List<Tuple<string, OwPositionShape>> _opShapes;
        private List<OwConnectorShape> _ocConns;
        /// <summary>
        /// Position shapes not linked to the active recordset. This list is built before
        /// _getAllShapes, which needs it to be non-null to filter those shapes out.
        /// </summary>
        private List<Visio.Shape> _shpsToDelete;
        /// <summary>
        /// While true, unlinked position shapes are only highlighted and kept, and only the
        /// connectors glued to them are removed. When false, the shapes themselves are deleted as
        /// well.
        /// </summary>
        private bool _bHighlightUnlinkedOnly = true;


        //////////////
        // Constructors
        //////////////
        public PageRefresher(Visio.Page visPage, OwDocument owDoc)
        {
            _visPg = visPage;
            _owDoc = owDoc;
            _connDropper = new ConnectorDropper(_visPg);
        }



        //////////////////
        // Public Methods
        /////////////////
        public void TestRefreshPage()
        {
            // The data tree is refreshed first so that the lookups by data row in
            // _addMissingShapes see current rows.
            _owDoc.RefreshDataTree();
            // Without any recordset there is nothing to compare against, and the page is left as
            // it is.
            if (_visPg.Document.DataRecordsets.Count == 0) { return; }

            _dataRecordset = _visPg.Document.DataRecordsets[1];
            _datarecordsetId = _dataRecordset.ID;

            // Marking must run before _getAllShapes, which filters by the marked list. Deletion of
            // the marked shapes' connectors is the final step.
            _markUnlinkedShapesForDeletion();
            _getAllShapes();
            _addMissingShapes();
            _setExtraData();

            // Reset on every run, because _checkConnections only ever appends to this list.
            _subIdSuperIdRelList = new List<Tuple<string, string, OwConnectorShape.RelationshipTypes>>();
            _checkAllConnections();
            _addMissingConnectors();
            _deleteUnlinkedShapes();
        } // end TestRefreshPage()


        /////////////////
        // Private Methods
        /////////////////
        private void _addMissingConnectors()
        {
            // Uses a fresh dropper, separate from _connDropper, so this batch draws only the
            // relationships found by the connection check.
            ConnectorDropper dropper = new ConnectorDropper(_visPg);
            foreach (Tuple<string, string, OwConnectorShape.RelationshipTypes> rel in _subIdSuperIdRelList)
            {
                OwPositionShape subShp = _getPositionById(rel.Item1);
                OwPositionShape superShp = _getPositionById(rel.Item2);
                // Both ends are looked up by OrgId among the gathered shapes, and a pair with
                // either end not found is skipped.
                if (subShp != null && superShp != null)
                {
                    dropper.AddFromToIdsAndRelationship(superShp.Shape.ID, subShp.Shape.ID, rel.Item3);
                }
            }
            dropper.ConnectMany();
        } // end _addMissingConnectors()

        /// <summary>
        /// Collects child data rows that have no shape on the page. For each linked shape whose
        /// data node has children, every child row with no linked shape on this page is recorded as
        /// (parent data node, parent page-tree node, child data node).
        /// </summary>
        private void _addMissingShapes()
        {
            List<Tuple<DataTreeNode, PositionShapeTreeNode, DataTreeNode>> missingNodes = new List<Tuple<DataTreeNode, PositionShapeTreeNode, DataTreeNode>>();

            PositionShapeTree posTree = new PositionShapeTree();
            List<PositionShapeTreeNode> pageTree = posTree.PageTree(_visPg);
            int drsId = _visPg.Document.DataRecordsets[1].ID;

            Array shapeIds;
            _visPg.GetShapesLinkedToData(drsId, out shapeIds);
            // A page with no linked shapes gets nothing added.
            if (shapeIds.Length == 0) { return; }

            foreach (int shapeId in shapeIds)
            {
                Visio.Shape shp = _visPg.GetShapeByIdSafe(shapeId);
                int dataRowId = shp.GetLinkedDataRow(drsId);
                DataTreeNode dataNode = _owDoc.OrganizationDataTree.GetNodeByDataRowId(dataRowId);
                if (dataNode.ChildCount > 0)
                {
                    PositionShapeTreeNode posNode = _getPosShapeTreeNodeByShapeId(pageTree, shapeId);
                    // New children are added only under a superior that already shows at least one
                    // child on the page. A manager drawn with no subordinates gets none added.
                    if (posNode != null && posNode.Children.Count > 0)
                    {
                        foreach (DataTreeNode childNode in dataNode.Children)
                        {
                            // A row linked to a shape on another page still counts as missing
                            // here, because the lookup is limited to this page.
                            if (!_isDataRowLinkedToShape(childNode.DataRowId))
                            {
                                missingNodes.Add(new Tuple<DataTreeNode, PositionShapeTreeNode, DataTreeNode>(dataNode, posNode, childNode));
                            }
                        }
                    }
                }
            }
            if (missingNodes.Count > 0) { _addMissingShapes(missingNodes); }
        } // end _addMissingShapes()

        /// <summary>
        /// Drops every missing shape first, then draws all queued direct-report connectors in one
        /// ConnectMany call. Dotted-line connectors are then built only for the newly linked data
        /// rows.
        /// </summary>
        private void _addMissingShapes(List<Tuple<DataTreeNode, PositionShapeTreeNode, DataTreeNode>> missingNodes)
        {
            List<int> newShpIds = new List<int>();
            List<int> newDataRowIds = new List<int>();
            foreach (Tuple<DataTreeNode, PositionShapeTreeNode, DataTreeNode> missingNode in missingNodes)
            {
                _addMissingShape(missingNode, newShpIds, newDataRowIds);
            }
            _connDropper.ConnectMany();

            _dlConnDropper = new DottedLineReportConnectorDropper(_visPg, newDataRowIds.ToArray(), _dataRecordset, _owDoc.DataMapping);
            _dlConnDropper.ConnectMany();
        } // end _addMissingShapes()

        private void _addMissingShape(Tuple<DataTreeNode, PositionShapeTreeNode, DataTreeNode> missingNode, List<int> newShpIds, List<int> newDataRowIds)
        {
            PositionShapeTreeNode superNode = missingNode.Item2;
            DataTreeNode newDataNode = missingNode.Item3;

            // The new shape is copied from the superior's first existing child so that it matches
            // its siblings, or from the superior itself when it has no child.
            Visio.Shape masterShp = null;
            if (superNode.Children.Count > 0)
            {
                masterShp = superNode.Children[0].PositionShape.Shape;
            }
            else
            {
                masterShp = superNode.PositionShape.Shape;
            }

            // Dropped at page coordinates 2, 2, then linked to the child's data row with false
            // passed for applying a data graphic after the link.
            Visio.Shape newShp = _visPg.Drop(masterShp, 2d, 2d);
            newShp.LinkToData(_datarecordsetId, newDataNode.DataRowId, false);
            newShpIds.Add(newShp.ID);
            newDataRowIds.Add(newDataNode.DataRowId);

            // Only queued here; the connector is drawn when the caller runs ConnectMany after all
            // drops.
            _connDropper.AddFromToIdsAndRelationship(superNode.PositionShape.Shape.ID, newShp.ID, OwConnectorShape.RelationshipTypes.DirectReport);
            _ctAddedConnectors++;
        } // end _addMissingShape()

        private void _checkAllConnections()
        {
            foreach (Tuple<string, OwPositionShape> opShape in _opShapes)
            {
                _checkConnections(opShape.Item2);
            }
        } // end _checkAllConnections()

        /// <summary>
        /// Checks one position's incoming connectors against its data. An incorrect connector is
        /// moved to the right superior, or deleted if that superior is not on the page. Any
        /// required relationship that no good connector matches is then appended to
        /// _subIdSuperIdRelList.
        /// </summary>
        private void _checkConnections(OwPositionShape opshp)
        {
            List<OwConnection> badConns = new List<OwConnection>();
            List<OwConnection> goodConns = new List<OwConnection>();

            OwConnections conns = OwConnections.GetConnections(opshp);
            foreach (OwConnection conn in conns)
            {
                // Only incoming connections are judged, which matches connectors being drawn from
                // the superior to the subordinate.
                if (conn.Direction == OwConnection.ConnectionDirection.In)
                {
                    if (conn.Connector.IsIncorrect) { badConns.Add(conn); }
                    else { goodConns.Add(conn); }
                }
            }

            foreach (OwConnection conn in badConns)
            {
                // A rerouted connector counts as good in the matching below. One that cannot be
                // rerouted is deleted at once.
                if (_updateBadConnector(conn)) { goodConns.Add(conn); }
                else { conn.Connector.Shape.Delete(); }
            }

            // relationships this position should have to shapes on the page
            List<Tuple<string, string, OwConnectorShape.RelationshipTypes>> required = new List<Tuple<string, string, OwConnectorShape.RelationshipTypes>>();

            string idReportsTo = opshp.IdReportsTo;
            // A relationship is required only when the target id is set and a gathered, unmarked
            // position shape has that OrgId. Dotted-line relationships also need their mapping
            // field to be non-empty.
            if (!string.IsNullOrEmpty(idReportsTo) && _opShapes.Any(t => t.Item1 == idReportsTo))
            {
                required.Add(new Tuple<string, string, OwConnectorShape.RelationshipTypes>(opshp.OrgId, idReportsTo, OwConnectorShape.RelationshipTypes.DirectReport));
            }

            DataMapping mapping = _owDoc.DataMapping;
            if (!mapping.DottedReportsTo1.IsEmptyDataField)
            {
                string idDlr1 = opshp.IdDottedReports1;
                if (!string.IsNullOrEmpty(idDlr1) && _opShapes.Any(t => t.Item1 == idDlr1))
                {
                    required.Add(new Tuple<string, string, OwConnectorShape.RelationshipTypes>(opshp.OrgId, idDlr1, OwConnectorShape.RelationshipTypes.DottedLineReport1));
                }
            }
            if (!mapping.DottedReportsTo2.IsEmptyDataField)
            {
                string idDlr2 = opshp.IdDottedReports2;
                if (!string.IsNullOrEmpty(idDlr2) && _opShapes.Any(t => t.Item1 == idDlr2))
                {
                    required.Add(new Tuple<string, string, OwConnectorShape.RelationshipTypes>(opshp.OrgId, idDlr2, OwConnectorShape.RelationshipTypes.DottedLineReport2));
                }
            }
            if (!mapping.DottedReportsTo3.IsEmptyDataField)
            {
                string idDlr3 = opshp.IdDottedReports3;
                if (!string.IsNullOrEmpty(idDlr3) && _opShapes.Any(t => t.Item1 == idDlr3))
                {
                    required.Add(new Tuple<string, string, OwConnectorShape.RelationshipTypes>(opshp.OrgId, idDlr3, OwConnectorShape.RelationshipTypes.DottedLineReport3));
                }
            }

            // drop the relationships that already have a connector
            if (goodConns.Count > 0)
            {
                // Walks backwards so that RemoveAt never shifts entries not yet visited, and the
                // inner break removes each entry at most once. Example: required [direct, dotted1]
                // plus one good direct connector leaves only [dotted1].
                for (int i = required.Count - 1; i >= 0; i--)
                {
                    Tuple<string, string, OwConnectorShape.RelationshipTypes> rel = required[i];
                    foreach (OwConnection conn in goodConns)
                    {
                        if (conn.PositionShape != null && conn.PositionShape.OrgId == rel.Item1
                            && conn.PositionAtOtherEnd != null && conn.PositionAtOtherEnd.OrgId == rel.Item2
                            && conn.Connector.Relationship == rel.Item3)
                        {
                            required.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            foreach (Tuple<string, string, OwConnectorShape.RelationshipTypes> rel in required)
            {
                _subIdSuperIdRelList.Add(rel);
            }
        } // end _checkConnections()

        /// <summary>
        /// Collects the connectors glued to each marked shape, and the marked shapes themselves
        /// when not in highlight-only mode, then removes them all in one selection delete.
        /// </summary>
        private void _deleteUnlinkedShapes()
        {
            if (_shpsToDelete == null) { return; }
            if (_shpsToDelete.Count == 0) { return; }

            Visio.Selection visSel = _visPg.CreateEmptySelection();
            List<int> ids = new List<int>();
            foreach (Visio.Shape shp in _shpsToDelete)
            {
                if (!_bHighlightUnlinkedOnly)
                {
                    ids.Add(shp.ID);
                    _ctDeletedPositions++;
                }
                // FromConnects lists the connections other shapes make to this one. FromSheet is
                // the connector shape, so its ID is what gets queued.
                foreach (Visio.Connect visConnect in shp.FromConnects)
                {
                    ids.Add(visConnect.FromSheet.ID);
                    _ctDeletedConnectors++;
                }
            }
            visSel.SelectFromIDs(ids);
            visSel.Delete();
        } // end _deleteUnlinkedShapes()

        /// <summary>
        /// Marks a position shape when none of its linked recordset IDs equals the active one. That
        /// includes a shape with no links at all and a shape linked only to another recordset.
        /// </summary>
        private void _markUnlinkedShapesForDeletion()
        {
            _shpsToDelete = new List<Visio.Shape>();
            foreach (Visio.Shape shp in _visPg.Shapes)
            {
                if (OwPositionShape.IsPositionShape(shp))
                {
                    Array drsIds;
                    shp.GetLinkedDataRecordsetIDs(out drsIds);
                    bool bUnlinked = true;
                    if (drsIds.Length > 0)
                    {
                        foreach (int drsId in drsIds)
                        {
                            if (drsId == _datarecordsetId) { bUnlinked = false; }
                        }
                    }
                    if (bUnlinked) { _shpsToDelete.Add(shp); }
                }
            }

            // In highlight-only mode the marked shapes are flagged through HighlightShape and are
            // not deleted later.
            if (_bHighlightUnlinkedOnly)
            {
                HighlightShape highlighter = new HighlightShape(_visPg, true);
                highlighter.HighlightTargetShapes(_shpsToDelete);
            }
        } // end _markUnlinkedShapesForDeletion()

        /// <summary>
        /// Rebuilds both lists from the page's current shapes. This runs before any shapes are
        /// dropped, so new shapes are not included.
        /// </summary>
        private void _getAllShapes()
        {
            _opShapes = new List<Tuple<string, OwPositionShape>>();
            _ocConns = new List<OwConnectorShape>();

            foreach (Visio.Shape shp in _visPg.Shapes)
            {
                if (OwPositionShape.IsPositionShape(shp))
                {
                    OwPositionShape opShp = new OwPositionShape(shp);
                    // Compared by the underlying Visio shape against the marked list.
                    if (!_shpsToDelete.Contains(opShp.Shape))
                    {
                        _opShapes.Add(new Tuple<string, OwPositionShape>(opShp.OrgId, opShp));
                    }
                }
                if (OwConnectorShape.IsOwConnectorShape(shp))
                {
                    OwConnectorShape ocShp = new OwConnectorShape(shp);
                    _ocConns.Add(ocShp);
                }
            }
        } // end _getAllShapes()

        /// <summary>
        /// Linear search that returns the first position with this OrgId, or null when no gathered
        /// shape has it.
        /// </summary>
        private OwPositionShape _getPositionById(string id)
        {
            foreach (Tuple<string, OwPositionShape> opShape in _opShapes)
            {
                if (opShape.Item1 == id) { return opShape.Item2; }
            }
            return null;
        } // end _getPositionById()

        /// <summary>
        /// True when at least one shape on this page is linked to the row. A null result array
        /// counts as not linked.
        /// </summary>
        private bool _isDataRowLinkedToShape(int dataRowId)
        {
            Array shapeIds = null;
            _visPg.GetShapesLinkedToDataRow(_datarecordsetId, dataRowId, out shapeIds);
            if (shapeIds == null) { return false; }
            return shapeIds.Length > 0;
        } // end _isDataRowLinkedToShape()

        /// <summary>
        /// Searches each root's subtree in turn and returns the first node holding the shape, or
        /// null.
        /// </summary>
        private PositionShapeTreeNode _getPosShapeTreeNodeByShapeId(List<PositionShapeTreeNode> pagetree, int idShp)
        {
            foreach (PositionShapeTreeNode rootNode in pagetree)
            {
                PositionShapeTreeNode node = rootNode.GetNodeByShapeId(idShp);
                if (node != null) { return node; }
            }
            return null;
        } // end _getPosShapeTreeNodeByShapeId()

        /// <summary>
        /// Moves the connector's begin point to the given position shape and counts one reroute. It
        /// passes the connector's own dotted-line flag, the shape's assistant flag and the
        /// MultiSetter through.
        /// </summary>
        private void _rerouteConnector(Tuple<OwConnectorShape, OwPositionShape> connPosPair, Visio.VisioUtils.MultiSetter ms)
        {
            OwConnectorShape ocShp = connPosPair.Item1;
            OwPositionShape opShp = connPosPair.Item2;
            if (ocShp.IsDottedLine())
            {
                ocShp.SetBeginPoint(opShp.Shape.ID, true, opShp.IsAssistant, ms);
            }
            else
            {
                ocShp.SetBeginPoint(opShp.Shape.ID, false, opShp.IsAssistant, ms);
            }
            _ctReroutedConnectors++;
        } // end _rerouteConnector()

        /// <summary>
        /// Builds two parallel lists with one entry per shape-row link, so a row linked to two
        /// shapes appears twice. Example: row 7 on shapes 12 and 30 gives shapeIds [12, 30] and
        /// dataRowIds [7, 7]. ExtraDataSetter receives both lists together.
        /// </summary>
        private void _setExtraData()
        {
            List<int> shapeIds = new List<int>();
            List<int> dataRowIds = new List<int>();

            Array rowIds = _dataRecordset.GetDataRowIDs("");
            foreach (int rowId in rowIds)
            {
                Array linkedIds;
                _visPg.GetShapesLinkedToDataRow(_datarecordsetId, rowId, out linkedIds);
                if (linkedIds != null)
                {
                    foreach (int shapeId in linkedIds)
                    {
                        shapeIds.Add(shapeId);
                        dataRowIds.Add(rowId);
                    }
                }
            }

            ExtraDataSetter setter = new ExtraDataSetter(_visPg, _owDoc);
            setter.SetExtraData(shapeIds, dataRowIds);
        } // end _setExtraData()

        private bool _updateBadConnector(OwConnection conn)
        {
            bool bDotted = true;
            string idSuper;
            switch (conn.Connector.Relationship)
            {
                case OwConnectorShape.RelationshipTypes.DirectReport:
                    idSuper = conn.PositionShape.IdReportsTo;
                    bDotted = false;
                    break;
                case OwConnectorShape.RelationshipTypes.DottedLineReport1:
                    idSuper = conn.PositionShape.IdDottedReports1;
                    break;
                case OwConnectorShape.RelationshipTypes.DottedLineReport2:
                    idSuper = conn.PositionShape.IdDottedReports2;
                    break;
                case OwConnectorShape.RelationshipTypes.DottedLineReport3:
                    idSuper = conn.PositionShape.IdDottedReports3;
                    break;
                default:
                    idSuper = conn.PositionShape.IdReportsTo;
                    bDotted = false;
                    break;
            }

            OwPositionShape superShp = _getPositionById(idSuper);
            // Returning false makes _checkConnections delete the connector.
            if (superShp == null) { return false; }

            // The begin point change goes through a MultiSetter on the shape's page and is written
            // by SetFormulasAndResults before true is returned.
            Visio.VisioUtils.MultiSetter ms = new Visio.VisioUtils.MultiSetter(conn.PositionShape.Shape.ContainingPage);
            conn.Connector.SetBeginPoint(superShp.Shape.ID, bDotted, conn.PositionShape.IsAssistant, ms);
            ms.SetFormulasAndResults();
            return true;
        } // end _updateBadConnector()

    } // end public class PageRefresher
}
