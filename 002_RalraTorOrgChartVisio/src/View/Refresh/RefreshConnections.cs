/*
 * Reconciles the connector shapes on a Visio page with the reporting lines stored on position
 * shapes. AnalyzeConnections groups position shapes by org id, compared case-insensitively, so one
 * org id may own several shapes. It collects the connectors flagged incorrect, then for each
 * position lists its solid and dotted superiors. Every missing inbound link is recorded as a
 * shape-id pair, reusing an incorrect connector where one exists. CorrectConnections glues each
 * recorded pair, dropping a new Dynamic connector when nothing was reused, then deletes the
 * incorrect connectors left unclaimed. AnalyzeConnections must run before AnythingToDo or
 * CorrectConnections, since it creates the collections they read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Office.Interop.Visio;

using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View.Refresh
{
   public class RefreshConnections
   {
      #region Fields

      Page _visPg;
      RefreshPositions _allPositions;
      OwConnectorShapes _allConns;
      OwConnectorShapes _incorrectConns;
      ConnectorDefinitions2 _newOrModifiedConns;

      #endregion

      #region Properties

      /// <summary>
      /// True when any link needs creating or repairing, or any unclaimed incorrect connector needs
      /// deleting; _incorrectConns is null until AnalyzeConnections has run.
      /// </summary>
      public bool AnythingToDo
      {
         get
         {
            return (_incorrectConns.Count + _newOrModifiedConns.Count > 0);
         }
      }

      #endregion

      #region Methods

      public RefreshConnections(Page visPg)
      {
         _visPg = visPg;
         _newOrModifiedConns = new ConnectorDefinitions2();
      }

      public void AnalyzeConnections()
      {
         OwPositionShapes posShps = OwPositionShapes.GetAllPositionShapesOnPage(_visPg);
         
         // Rebuilt on each analysis. Every position is grouped before any is analyzed, because
         // superiors are looked up by org id across all shapes on the page.
         _allPositions = new RefreshPositions();

         foreach (var posShp in posShps)
         {
            _allPositions.Add(posShp);
         }

         // Must come before _analyzePosition, which reads _allConns and removes reused connectors
         // from _incorrectConns.
         _getExistingConnectors();

         foreach (var posShp in posShps)
         {
            _analyzePosition(posShp);
         }
      } 

      public void CorrectConnections()
      {
         // First pass fixes new or modified connections
         foreach (ConnectorDefinition2 errantConn in _newOrModifiedConns)
         {
            // Fixing comes first; connectors reused here were already taken out of
            // _incorrectConns, so the delete pass leaves them alone.
            _fixConnector(errantConn);
         }

         // Second pass deletes the remaining incorrect connections
         // The list was culled by _analyzePosition(), as appropriate
         if (_incorrectConns.Count > 0)
         {
            // Delete remaining connector shapes from the page
            List<int> shapeIds = new List<int>();
            foreach (var conn in _incorrectConns)
            {
               shapeIds.Add(conn.Shape.ID);
            }
            // All leftovers are deleted through one Selection built from their shape ids.
            Selection connectionsToDelete = _visPg.CreateEmptySelection();
            connectionsToDelete.SelectFromIDs(shapeIds);
            connectionsToDelete.Delete();
         }
      }
      #endregion

      #region support methods

      private void _fixConnector(ConnectorDefinition2 errantConn)
      {
         Shape visConn;
         OwConnectorShape conn;
         if (errantConn.Connector == null)
         {
            // A new connector is dropped at page coordinates (2, 2) from the document's Dynamic
            // connector master and glued below; errantConn keeps the new wrapper.
            visConn = _visPg.Drop(_visPg.Document.Masters["Dynamic connector"], 2, 2);
            conn = new OwConnectorShape(visConn);
            errantConn.Connector = conn;
         }
         OwConnectorShape theConn = errantConn.Connector;

         // Each end is re-glued only when it is loose or attached to a different shape than the
         // definition names: the begin end to the superior's Bottom point, the end to the
         // subordinate's Top point. The || short-circuit stops the position lookup from running on
         // a loose end.
         if (theConn.IsDisconnectedFromSuperior ||
            theConn.GetSuperiorPosition().Shape.ID != errantConn.SuperiorShapeId)
         {
            theConn.MoveBeginGluePoint(errantConn.SuperiorShapeId, ConnectionPoints.Bottom);
         }

         if (theConn.IsDisconnectedFromSubordinate ||
            theConn.GetSubordinatePosition().Shape.ID != errantConn.SubordinateShapeId)
         {
            theConn.MoveEndGluePoint(errantConn.SubordinateShapeId, ConnectionPoints.Top);
         }
         // NotDashed is true for the solid reports-to line, so the dotted flag is its negation.
         theConn.SetDottedLine(!errantConn.NotDashed);
      }


      private void _analyzePosition(OwPositionShape pos)
      {
         // Get all possible inbound connections
         ConnectorDefinitions supersAccordingToPos = new ConnectorDefinitions(pos, true, false);

         // Get all inbound connector shapes for this pos
         OwConnections incomingConns = pos.GetConnections(true, false);


         foreach (ConnectorDefinition item in supersAccordingToPos)
         {
            // Only superiors with no incoming connector from that org id are handled, and an org
            // id not found among the page's positions is skipped.
            if (!incomingConns.HasIncomingByOrgId(item.SuperiorOrgId))
            {
               string supOrgId = item.SuperiorOrgId;
               RefreshPosition rpSuperior = _allPositions.ItemByOrgId(supOrgId);
               if (rpSuperior != null)
               {
                  // Picks one of the superior's shapes that is not yet linked to this org id and
                  // not already queued with this subordinate shape; when none qualifies, nothing
                  // is queued.
                  var opSuperior = _getSuperior(rpSuperior, pos.OrgId, pos.Shape.ID);
                  if (opSuperior != null)
                  {
                     ConnectorDefinition2 conndef2 = new ConnectorDefinition2(
                        opSuperior.Shape.ID, pos.Shape.ID, item.NotDashed);
                     // When no closer match exists, the result can be any incorrect connector.
                     // Removing it from _incorrectConns stops it being claimed twice or deleted.
                     OwConnectorShape reuseableIncorrectConn = _findConnectorForReuse(opSuperior.Shape.ID, pos.Shape.ID);
                     conndef2.Connector = reuseableIncorrectConn; // could be null
                     if (reuseableIncorrectConn != null)
                     {
                        _incorrectConns.Remove(reuseableIncorrectConn);
                     }
                     _newOrModifiedConns.Add(conndef2);
                  }
               }
            }
         }
      }

      private void _getExistingConnectors()
      {
         // _allConns keeps every connector for the already-linked check. _incorrectConns starts as
         // only those flagged IsIncorrect and shrinks as they are reused.
         _allConns = OwConnectorShapes.GetAllConnectorShapesOnPage(_visPg);
         _incorrectConns = new OwConnectorShapes();
         _incorrectConns.AddRange(
            _allConns.Where(c => c.IsIncorrect));
      }

      private OwConnectorShape _findConnectorForReuse(int shapeIdSuperior, int shapeIdSub)
      {
         // The preference order is: attached to this subordinate, then attached to this superior,
         // then fully loose, then simply the first in the list. Null is returned only when the
         // list is empty.
         if (_incorrectConns.Count == 0) 
            return null;

         // First attempt -- find an incorrect connector connected to the sub
         foreach (var item in _incorrectConns)
         {
            if (!item.IsDisconnectedFromSubordinate)
            {
               if (item.GetSubordinatePosition().Shape.ID == shapeIdSub)
               {
                  return item;
               }
            }
         }

         // Second attempt -- find an incorrect connector connected to the superior
         foreach (var item in _incorrectConns)
         {
            if (!item.IsDisconnectedFromSuperior)
            {
               if (item.GetSuperiorPosition().Shape.ID == shapeIdSuperior)
               {
                  return item;
               }
            }
         }

         // Third attempt -- find a fully disconnected connector
         foreach (var item in _incorrectConns)
         {
            if (item.IsDisconnected)
            {
               return item;
            }
         }

         // Otherwise just find the first incorrect connector
         return _incorrectConns[0];
      }

      private OwPositionShape _getSuperior(RefreshPosition rpSuperior, string subOrgId, int shapeIdSub)
      {
         // Returns the first of the superior org id's shapes that still resolves to a position
         // shape, has no connector to any shape of subOrgId, and is not already queued with
         // shapeIdSub; otherwise null.
         foreach (var id in rpSuperior.ShapeIds)
         {
            OwPositionShape posShp = OwPositionShapes.GetPositionByShapeId(id, _visPg);
            if (posShp != null)
            {
               if (!_isSuperiorShapeConnectedToSubOrgId(id, subOrgId))
               {
                  if (!_newOrModifiedConns.Contains(id, shapeIdSub))
                  {
                     return posShp;
                  }
               }
            }
         }
         return null;
      }

      private bool _isSuperiorShapeConnectedToSubOrgId(int superiorShapeId, string subordinateOrgId)
      {
         // Connectors flagged IsDisconnected are skipped; subordinate org ids are compared
         // case-insensitively in the current culture.
         foreach (var conn in _allConns.Where(c => !c.IsDisconnected))
         {
            if (conn.GetSuperiorPosition().Shape.ID == superiorShapeId)
            {
               if (conn.GetSubordinatePosition().OrgId.EqualsCurrentCultureIgnoreCase(subordinateOrgId))
                  return true;
            }
         }
         return false;
      }

      #endregion

   }

   #region support classes
   /// <summary>
   /// Builds one position's possible inbound links: its reports-to id as a solid link and up to
   /// three dotted-line ids, skipping any that are null or empty.
   /// </summary>
   class ConnectorDefinitions : List<ConnectorDefinition>
   {
      internal ConnectorDefinitions(OwPositionShape pos, bool getInbound, bool getOutbound)
      {
         if (getInbound)
         {
            if(!string.IsNullOrEmpty(pos.IdReportsTo))
               this.Add(pos.IdReportsTo, pos.OrgId, true);
            if(!string.IsNullOrEmpty(pos.IdDottedReports1))
               this.Add(pos.IdDottedReports1, pos.OrgId, false);
            if(!string.IsNullOrEmpty(pos.IdDottedReports2))
               this.Add(pos.IdDottedReports2, pos.OrgId, false);
            if(!string.IsNullOrEmpty(pos.IdDottedReports3))
               this.Add(pos.IdDottedReports3, pos.OrgId, false);
         }
      }

      internal void Add(string supOrgId, string subOrgId, bool notDashed)
      {
         ConnectorDefinition cd = new ConnectorDefinition(supOrgId, subOrgId, notDashed);
         this.Add(cd);
      }

   }

   /// <summary>
   /// One link by org ids; NotDashed marks the solid reports-to line, and Connector starts as null.
   /// </summary>
   class ConnectorDefinition
   {
      internal string SuperiorOrgId { get; private set; }
      internal string SubordinateOrgId { get; private set; }
      internal bool NotDashed { get; private set; }
      internal OwConnectorShape Connector { get; set; }

      internal ConnectorDefinition(string supOrgId, string subOrgId, bool notDashed)
      {
         SuperiorOrgId = supOrgId;
         SubordinateOrgId = subOrgId;
         NotDashed = notDashed;
         Connector = null;
      }
   }

   /// <summary>
   /// Pending links by shape id; Contains matches only the superior and subordinate pair, ignoring
   /// NotDashed.
   /// </summary>
   class ConnectorDefinitions2 : List<ConnectorDefinition2>
   {
      internal void Add(int shapeIdSuperior, int shapeIdSub, bool notDashed)
      {
         ConnectorDefinition2 cd = new ConnectorDefinition2(shapeIdSuperior, shapeIdSub, notDashed);
         cd.Connector = null;
         this.Add(cd);
      }

      internal bool Contains(int shapeIdSuperior, int shapeIdSub)
      {
         foreach (var item in this)
         {
            if (item.SuperiorShapeId == shapeIdSuperior && item.SubordinateShapeId == shapeIdSub)
               return true;
         }
         return false;
      }
   }

   /// <summary>
   /// A link to create or repair between two shape ids; Connector stays null until a reused or
   /// newly dropped connector is assigned.
   /// </summary>
   class ConnectorDefinition2
   {
      internal int SuperiorShapeId { get; private set; }
      internal int SubordinateShapeId { get; private set; }
      internal bool NotDashed { get; private set; }
      internal OwConnectorShape Connector { get; set; }

      internal ConnectorDefinition2(int shapeIdSuperior, int shapeIdSub, bool notDashed)
      {
         SuperiorShapeId = shapeIdSuperior;
         SubordinateShapeId = shapeIdSub;
         NotDashed = notDashed;
         Connector = null;
      }

      /// <summary>
      /// Yields the connector's shape id, or a new-connector marker when none is assigned, followed
      /// by the superior and subordinate shape ids, e.g. 57 from 12 to 34.
      /// </summary>
      internal string ToString()
      {
         string connId = "<new connector> from ";
         if (Connector != null)
         {
            connId = Connector.Shape.ID + " from ";
         }
         return connId + SuperiorShapeId + " to " + SubordinateShapeId;
      }
   }

   /// <summary>
   /// Groups position shapes by org id. A shape whose org id matches an existing entry, ignoring
   /// case, adds its id there; otherwise a new entry starts. Add and ItemByOrgId both scan the list
   /// linearly.
   /// </summary>
   class RefreshPositions : List<RefreshPosition>
   {
      internal void Add(OwPositionShape pos)
      {
         foreach (var item in this)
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
         foreach (var item in this)
         {
            if (item.OrgId.EqualsCurrentCultureIgnoreCase(orgId))
            {
               return item;
            }
         }
         return null;
      }
   }

   /// <summary>
   /// One org id with every shape id that carries it, in the order added; Count mirrors ShapeIds.
   /// </summary>
   class RefreshPosition
   {
      internal string OrgId { get; private set; }
      internal int Count { get { return ShapeIds.Count; } }
      internal List<int> ShapeIds { get; private set; }

      internal RefreshPosition(OwPositionShape pos)
      {
         OrgId = pos.OrgId;
         ShapeIds = new List<int> { pos.Shape.ID };
      }

      internal void AddId(int id)
      {
         ShapeIds.Add(id);
      }
   }
   #endregion
}
