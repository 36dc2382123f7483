/*
 * Repairs the connectors on one page so that each position is linked from the shapes its reporting
 * fields name. AnalyzeConnections must run first: it groups position shapes by OrgId, collects
 * every connector flagged IsIncorrect for deletion and records a ConnectorDefinition2 of superior
 * and subordinate shape IDs for each missing incoming link. Where possible it attaches an
 * incorrect connector to reuse. CorrectConnections then glues or drops a connector for each
 * definition and deletes the incorrect connectors that were not reused, with _incorrectConns and
 * _newOrModifiedConns carrying the state between the two steps.
 */
using RalraTor.OrgChart.Visio.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalraTor.OrgChart.Visio.View
{
    using Visio = Microsoft.Office.Interop.Visio;

    public class RefreshConnections
    {
        private Visio.Page _visPg;
        /// <summary>
        /// Position shapes grouped by OrgId, because one OrgId may be drawn by several shapes on
        /// the page.
        /// </summary>
        private RefreshPositions _allPositions;
        private OwConnectorShapes _allConns;
        /// <summary>
        /// Connectors to delete; entries are removed when a definition reuses them, so in the end
        /// it holds only the connectors nobody claimed.
        /// </summary>
        private OwConnectorShapes _incorrectConns;
        /// <summary>
        /// Links to create or repair, in the order found; each holds superior and subordinate shape
        /// IDs and, optionally, a connector to reuse.
        /// </summary>
        private ConnectorDefinitions2 _newOrModifiedConns;

        /// <summary>
        /// Valid only after AnalyzeConnections, because _incorrectConns is created there and is
        /// null until then.
        /// </summary>
        public bool AnythingToDo { get { return _incorrectConns.Count + _newOrModifiedConns.Count > 0; } }

        public RefreshConnections(Visio.Page visPg)
        {
            _visPg = visPg;
            _newOrModifiedConns = new ConnectorDefinitions2();
        }

        public void AnalyzeConnections()
        {
            // All positions are grouped before any is analysed, so a superior that comes later in
            // page order can still be found.
            OwPositionShapes opshps = OwPositionShapes.GetAllPositionShapesOnPage(_visPg);
            _allPositions = new RefreshPositions();
            foreach (OwPositionShape opshp in opshps) _allPositions.Add(opshp);

            // Connectors are read before the analysis so that _findConnectorForReuse and
            // _isSuperiorShapeConnectedToSubOrgId have data to check.
            _getExistingConnectors();

            foreach (OwPositionShape opshp in opshps) _analyzePosition(opshp);
        }

        public void CorrectConnections()
        {
            // Definitions are fixed before the deletion, and the connectors they reuse have
            // already been taken out of _incorrectConns, so those connectors survive.
            foreach (ConnectorDefinition2 errantConn in _newOrModifiedConns) _fixConnector(errantConn);

            if (_incorrectConns.Count > 0)
            {
                // The remaining connectors are deleted in one go through a selection built from
                // their IDs.
                var shapeids = new List<int>();
                foreach (OwConnectorShape conn in _incorrectConns) shapeids.Add(conn.Shape.ID);
                Visio.Selection visSel = _visPg.CreateEmptySelection();
                visSel.SelectFromIDs(shapeids);
                visSel.Delete();
            }
        }

        private void _fixConnector(ConnectorDefinition2 errantConn)
        {
            // With no connector to reuse, a new one is dropped from the document's "Dynamic
            // connector" master at (2,2); only the gluing below gives it its place.
            if (errantConn.Connector == null)
            {
                Visio.Shape visShp = _visPg.Drop(_visPg.Document.Masters["Dynamic connector"], 2, 2);
                OwConnectorShape conn = new OwConnectorShape(visShp);
                errantConn.Connector = conn;
            }
            // On a reused connector, only an end that is loose or on the wrong shape is moved: the
            // begin is glued to the superior's bottom point and the end to the subordinate's top.
            // The disconnected check comes first, so GetSuperiorPosition is not called for a loose
            // end.
            OwConnectorShape opconn = errantConn.Connector;
            //superior position
            if (opconn.IsDisconnectedFromSuperior || opconn.GetSuperiorPosition()?.Shape.ID != errantConn.SuperiorShapeId)
                opconn.MoveBeginGluePoint(errantConn.SuperiorShapeId, ConnectionPoints.Bottom);

            //subordinate position
            if (opconn.IsDisconnectedFromSubordinate || opconn.GetSubordinatePosition()?.Shape.ID != errantConn.SubordinateShapeId)
                opconn.MoveEndGluePoint(errantConn.SubordinateShapeId, ConnectionPoints.Top);
            opconn.SetDottedLine(!errantConn.NotDashed);

            // When the superior's layout style object is exactly LayoutStyleCompactListSimple (not
            // a subclass), the connector gets the compact-list route style and is sent behind
            // other shapes.
            if (opconn.GetSuperiorPosition() != null && opconn.GetSuperiorPosition().LayoutStyleObject.GetType() == typeof(LayoutStyleCompactListSimple))
            {
                //Incorrect connector may be on the object when added this way. Make it correct.
                opconn.SetRouteStyleForSingleColumnCompactList();
                opconn.Shape.SendToBack();
            }
        }

        /// <summary>
        /// Checks only inbound links: the reports-to link and up to three dotted links, all taken
        /// from the position's own fields.
        /// </summary>
        private void _analyzePosition(OwPositionShape pos)
        {
            ConnectorDefinitions conndefs = new ConnectorDefinitions(pos, true, false);
            var conns = pos.GetConnections(true, false);
            foreach (ConnectorDefinition conndef in conndefs)
            {
                // A link counts as present when any incoming connector comes from a shape with
                // that OrgId, whichever of its shapes it is.
                if (!conns.HasIncomingByOrgId(conndef.SuperiorOrgId))
                {
                    string superOrgId = conndef.SuperiorOrgId;
                    RefreshPosition rpSuperior = _allPositions.ItemByOrgId(superOrgId);
                    // A superior OrgId with no shape on the page yields no definition and is
                    // skipped.
                    if (rpSuperior != null)
                    {
                        OwPositionShape opSuperior = _getSuperior(rpSuperior, pos.OrgId, pos.Shape.ID);
                        if (opSuperior != null)
                        {
                            ConnectorDefinition2 conndef2 = new ConnectorDefinition2(opSuperior.Shape.ID, pos.Shape.ID, conndef.NotDashed);
                            // Removing the connector from _incorrectConns both spares it from
                            // deletion and stops a later definition from reusing it.
                            OwConnectorShape opconn = this._findConnectorForReuse(opSuperior.Shape.ID, pos.Shape.ID);
                            conndef2.Connector = opconn;
                            if (opconn != null) _incorrectConns.Remove(opconn);
                            _newOrModifiedConns.Add(conndef2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Iterates the page looking for incorrect connectors
        /// </summary>
        private void _getExistingConnectors()
        {
            // Every connector on the page stays in _allConns for the connection checks, while only
            // those flagged IsIncorrect go on the delete list.
            _allConns = OwConnectorShapes.GetAllConnectorShapesOnPage(_visPg);
            _incorrectConns = new OwConnectorShapes();
            _incorrectConns.AddRange(_allConns.Where(c => c.IsIncorrect));
        }

        /// <summary>
        /// Picks, in order of preference, an incorrect connector whose end is already on the
        /// subordinate, one whose begin is already on the superior, a fully disconnected one, and
        /// otherwise the first in the list, so that _fixConnector has fewer ends to move. For
        /// subordinate 7 and superior 3, a connector ending on 7 is taken even if one starting at 3
        /// is listed earlier.
        /// </summary>
        private OwConnectorShape _findConnectorForReuse(int shapeIdSuperior, int shapeIdSub)
        {
            if (_incorrectConns.Count == 0) return null;
            foreach (OwConnectorShape conn in _incorrectConns)
            {
                if (!conn.IsDisconnectedFromSubordinate && conn.GetSubordinatePosition()?.Shape.ID == shapeIdSub) return conn;
            }
            foreach (OwConnectorShape conn in _incorrectConns)
            {
                if (!conn.IsDisconnectedFromSuperior && conn.GetSuperiorPosition()?.Shape.ID == shapeIdSuperior) return conn;
            }
            foreach (OwConnectorShape conn in _incorrectConns)
            {
                if (conn.IsDisconnected) return conn;
            }
            return _incorrectConns[0];
        }

        /// <summary>
        /// Tries the shapes of the superior OrgId in the order they were grouped. It takes the
        /// first one that is a position, has no connector to any shape with the subordinate's
        /// OrgId, and is not already planned as superior of this subordinate shape. With OrgId "M"
        /// on shapes 5 and 9, where 5 already links to a shape of the subordinate's OrgId, shape 9
        /// is chosen.
        /// </summary>
        private OwPositionShape _getSuperior(RefreshPosition rpSuperior, string subOrgId, int shapeIdSub)
        {
            foreach (int id in rpSuperior.ShapeIds)
            {
                var opshp = OwPositionShapes.GetPositionByShapeId(id, _visPg);
                if (opshp != null && !_isSuperiorShapeConnectedToSubOrgId(id, subOrgId) && !_newOrModifiedConns.Contains(id, shapeIdSub)) return opshp; //the shapes for an orgid can be different shapes
            }
            return null;
        }

        /// <summary>
        /// Looks only at the connectors as read during the analysis, so links planned in
        /// _newOrModifiedConns are not seen here; _getSuperior covers those with Contains.
        /// </summary>
        private bool _isSuperiorShapeConnectedToSubOrgId(int superiorShapeId, string subordinateOrgId)
        {
            foreach (OwConnectorShape conn in _allConns.Where(c => !c.IsDisconnected))
            {
                // glued at both ends, an end may still be on a shape that is no position
                if (conn.GetSuperiorPosition()?.Shape.ID == superiorShapeId && conn.GetSubordinatePosition()?.OrgId.EqualsCurrentCultureIgnoreCase(subordinateOrgId) == true) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Turns a position's reporting fields into wanted inbound links: IdReportsTo gives a solid
    /// link (NotDashed true) and each non-empty dotted field gives a dashed one. Empty fields add
    /// nothing.
    /// </summary>
    internal class ConnectorDefinitions : List<ConnectorDefinition>
    {
        internal ConnectorDefinitions(OwPositionShape pos, bool getInbound, bool getOutbound)
        {
            if (getInbound)
            {
                if (!String.IsNullOrEmpty(pos.IdReportsTo))
                {
                    this.Add(pos.IdReportsTo, pos.OrgId, true);
                }
                if (!String.IsNullOrEmpty(pos.IdDottedReports1))
                {
                    this.Add(pos.IdDottedReports1, pos.OrgId, false);
                }
                if (!String.IsNullOrEmpty(pos.IdDottedReports2))
                {
                    this.Add(pos.IdDottedReports2, pos.OrgId, false);
                }
                if (!String.IsNullOrEmpty(pos.IdDottedReports3))
                {
                    this.Add(pos.IdDottedReports3, pos.OrgId, false);
                }
            }
        }

        internal void Add(string supOrgId, string subOrgId, bool notDashed)
        {
            ConnectorDefinition conndef = new ConnectorDefinition(supOrgId, subOrgId, notDashed);
            this.Add(conndef);
        }
    }

    internal class ConnectorDefinition
    {
        internal string SuperiorOrgId { get; private set; }
        internal string SubordinateOrgId { get; private set; }
        internal bool NotDashed { get; private set; }
        internal OwConnectorShape Connector { get; set; }



        internal ConnectorDefinition(string supOrgId, string subOrgId, bool notDashed)
        {
            this.SuperiorOrgId = supOrgId;
            this.SubordinateOrgId = subOrgId;
            this.NotDashed = notDashed;
            this.Connector = null;
        }
    }

    internal class ConnectorDefinitions2 : List<ConnectorDefinition2>
    {
        internal void Add(int shapeIdSuperior, int shapeIdSub, bool notDashed)
        {
            ConnectorDefinition2 conndef = new ConnectorDefinition2(shapeIdSuperior, shapeIdSub, notDashed);
            conndef.Connector = null;
            this.Add(conndef);
        }

        /// <summary>
        /// Matches on both shape IDs, so the same pair added twice is caught, while one superior
        /// with several subordinates is not treated as a match.
        /// </summary>
        internal bool Contains(int shapeIdSuperior, int shapeIdSub)
        {
            foreach (ConnectorDefinition2 conndef in this)
            {
                if (conndef.SuperiorShapeId == shapeIdSuperior && conndef.SubordinateShapeId == shapeIdSub) return true;
            }
            return false;
        }
    }

    internal class ConnectorDefinition2
    {
        internal int SuperiorShapeId { get; private set; }
        internal int SubordinateShapeId { get; private set; }
        internal bool NotDashed { get; private set; }
        internal OwConnectorShape Connector { get; set; }

        internal ConnectorDefinition2(int shapeIdSuperior, int shapeIdSub, bool notDashed)
        {
            this.SuperiorShapeId = shapeIdSuperior;
            this.SubordinateShapeId = shapeIdSub;
            this.NotDashed = notDashed;
            this.Connector = null;
        }

        /// <summary>
        /// Uses one report format when a new connector will be dropped, and another that includes
        /// the connector's shape ID when an existing one is reused.
        /// </summary>
        public override string ToString()
        {
            if (Connector == null) return string.Format(Resource.Dialog_RefreshReport_Connection1, SuperiorShapeId, SubordinateShapeId);
            return string.Format(Resource.Dialog_RefreshReport_Connection2, Connector.Shape.ID,SuperiorShapeId, SubordinateShapeId);
        }
    }


    /// <summary>
    /// Groups shapes by OrgId, ignoring case under the current culture: a matching OrgId adds the
    /// shape's ID to the existing entry, and otherwise a new entry starts. OrgIds "A", "a" and "B"
    /// give two entries, the first holding two IDs.
    /// </summary>
    internal class RefreshPositions : List<RefreshPosition>
    {
        internal void Add(OwPositionShape pos)
        {
            foreach (RefreshPosition item in this)
            {
                if (item.OrgId.EqualsCurrentCultureIgnoreCase(pos.OrgId))
                {
                    item.AddId(pos.Shape.ID);
                    return;
                }
            }
            this.Add(new RefreshPosition(pos));
        }

        internal RefreshPosition ItemByOrgId(string orgId)
        {
            foreach (RefreshPosition item in this)
            {
                if (item.OrgId.EqualsCurrentCultureIgnoreCase(orgId)) return item;
            }
            return null;
        }
    }

    /// <summary>
    /// One OrgId with the IDs of all shapes drawn for it, in the order they were added.
    /// </summary>
    internal class RefreshPosition
    {
        internal string OrgId { get; private set; }
        internal int Count { get { return ShapeIds.Count; } }
        internal List<int> ShapeIds { get; private set; }

        internal RefreshPosition(OwPositionShape pos)
        {
            this.OrgId = pos.OrgId;
            this.ShapeIds = new List<int>() { pos.Shape.ID };
        }

        internal void AddId(int id)
        {
            this.ShapeIds.Add(id);
        }
    }
}
