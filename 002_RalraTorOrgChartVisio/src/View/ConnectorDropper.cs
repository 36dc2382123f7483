/*
 * Draws many connectors between existing shapes on one page, using the document's "Dynamic
 * connector" master. Callers queue (from, to, relationship) entries. ConnectMany then drops all
 * connectors at once through MultiDropper and glues each one through OwConnectorShape, collecting
 * every cell write in a single MultiSetter that is sent at the end. Queued pairs, relationships
 * and dropped IDs are matched purely by index.
 */
using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Interop.Visio.VisioUtils;
using RalraTor.OrgChart.Tools;
using RalraTor.OrgChart.Visio.Extensions;
using System;
using System.Collections.Generic;
using System.Windows;


namespace RalraTor.OrgChart.Visio.View
{
    /// <summary>
    /// Takes care of dropping one or more connectors on a page.
    /// </summary>
    public class ConnectorDropper
    {
        private Page _visPg;
        private Object _connObjectToDrop;

        private List<int[]> _fromToShapeIdPairs;
        private List<int> _droppedConnShapeIds;
        private List<OwConnectorShape.RelationshipTypes> _relationships;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="visPg"></param>
        public ConnectorDropper(Page visPg)
        {
            _visPg = visPg;
            // The master is looked up by universal name in the page's own document.
            _connObjectToDrop = _visPg.Document.Masters.ItemU["Dynamic connector"];
            _fromToShapeIdPairs = new List<int[]>();
            _relationships = new List<OwConnectorShape.RelationshipTypes>();
        }

        public void AddFromToIdsAndRelationship(int fromShapeID, int toShapeID,
            OwConnectorShape.RelationshipTypes rel)
        {
            // Stored as a two-element array with from at index 0 and to at index 1, and the
            // relationship at the same position in its own list.
            int[] pair = new int[2] { fromShapeID, toShapeID };
            _fromToShapeIdPairs.Add(pair);
            _relationships.Add(rel);
        }

        public void ConnectMany()
        {
            // Drop as many connectors as we need in one fell swoop.
            _dropMany();

            // Connect each of the one-by-one. Cannot be a multi-set job, but this code is fast
            // enough for the purposes to which it's being put.
            _connectMany();
        }

        private void _dropMany()
        {
            // This should never occur.
            if (_fromToShapeIdPairs.Count == 0)
            {
                return;
            }

            MultiDropper multiDropper = new MultiDropper(_visPg);
            // All connectors land at (2.0, 2.0) in page units; their real positions come from the
            // begin and end points set later.
            multiDropper.AddMany(_fromToShapeIdPairs.Count, _connObjectToDrop, 2.0, 2.0);
            multiDropper.Drop();
            // Keeps MultiDropper's ID list, whose order matches the queued pairs.
            _droppedConnShapeIds = multiDropper.DroppedShapeIds;
        }

        private void _connectMany()
        {
            MultiSetter multiSetter = new MultiSetter(_visPg);

            // When nothing was queued, the drop is skipped and this field stays null, so
            // connecting stops here.
            if (_droppedConnShapeIds == null)
            {
                return;
            }
            if( _droppedConnShapeIds.Count == 0 )
            {
                return;
            }
            int fromShapeId;
            int toShapeId;
            int numConns = _droppedConnShapeIds.Count;
            // There may be some connectors that have different formats depending on whether they are
            // dotted reports-to lines or not, so the code allows for that possibility.
            bool dottedReportLine;
            bool assistant;
            for (int connCt = 0; connCt < numConns; connCt++)
            {
                // Set different formats depending on what type of relationship it is.
                dottedReportLine = false;
                if (    _relationships[connCt] == OwConnectorShape.RelationshipTypes.DottedLineReport1
                     || _relationships[connCt] == OwConnectorShape.RelationshipTypes.DottedLineReport2
                     || _relationships[connCt] == OwConnectorShape.RelationshipTypes.DottedLineReport3)
                {
                    dottedReportLine = true;
                }

                assistant = false;
                if( _relationships[connCt] == OwConnectorShape.RelationshipTypes.Assistant)
                {
                    assistant = true;
                }

                // A connector whose ID does not resolve is skipped, and its pair and relationship
                // are passed over with it.
                var visOwConn = _visPg.GetShapeByIdSafe(_droppedConnShapeIds[connCt]);
                if (visOwConn != null)
                {
                    OwConnectorShape owConn = new OwConnectorShape(visOwConn);

                    fromShapeId = _fromToShapeIdPairs[connCt][0];
                    toShapeId = _fromToShapeIdPairs[connCt][1];
                    owConn.SetBeginEndPoints(fromShapeId, toShapeId, 
                            dottedReportLine, assistant, multiSetter);
                }
            }

            // Sends the writes that SetBeginEndPoints queued on multiSetter as one batch.
            multiSetter.SetFormulasAndResults();
        }
    }
}
