/*
 * Turns the dotted reports-to columns of a linked data recordset into connectors between the
 * shapes linked to those rows. The constructor notes which of the three mapped dotted reports-to
 * fields are empty. ConnectMany reads each newly dropped row, finds the rows whose ID field
 * matches its dotted reports-to value, maps both rows to the page shapes linked to them, and hands
 * every from-to shape pair with its relationship to ConnectorDropper. Row pairs and relationships
 * are kept in parallel lists that must stay aligned by index, and the returned count accumulates
 * over calls on the same instance.
 */
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Tools;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.Extensions;
using System;
using System.Collections.Generic;

namespace RalraTor.OrgChart.Visio.View
{
    /// <summary>
    /// Responsible for converting dottedReportsTo fields to line connectors.
    /// It handles only one dottedReportsTo field at a time.
    /// </summary>
    public class DottedLineReportConnectorDropper
    {
        private Page _visPg;
        private DataRecordset _vdr;
        private DataMapping _dm;

        /// <summary>
        /// Running total of connector pairs handed over across all ConnectMany calls; it is never
        /// reset.
        /// </summary>
        private int _connsAddedCt;

        /// <summary>
        /// Newly added shape details that we redo each time a new test case is constructed.
        /// </summary>
        private System.Array _newlyDroppedShapeDataRowIds;

        // Used to see if we should ignore this.
        private bool _ignoreDlr1 = true;
        private bool _ignoreDlr2 = true;
        private bool _ignoreDlr3 = true;

        private bool _noDottedLinesMapped = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="visPg"></param>
        /// <param name="newlyDroppedShapeDataRowIds"></param>
        /// <param name="vdr"></param>
        /// <param name="dm"></param>
        public DottedLineReportConnectorDropper(Page visPg,
            System.Array newlyDroppedShapeDataRowIds,
            DataRecordset vdr, DataMapping dm)
        {
            _visPg = visPg;
            // Row IDs of the recordset whose shapes were just dropped; only these rows are scanned
            // for dotted reports-to values.
            _newlyDroppedShapeDataRowIds = newlyDroppedShapeDataRowIds;
            _vdr = vdr;
            _dm = dm;

            _ignoreDlr1 = _dm.DottedReportsTo1.IsEmptyDataField;
            _ignoreDlr2 = _dm.DottedReportsTo2.IsEmptyDataField;
            _ignoreDlr3 = _dm.DottedReportsTo3.IsEmptyDataField;

            // With all three fields empty, ConnectMany does no work and returns the current total.
            _noDottedLinesMapped = (_ignoreDlr1 && _ignoreDlr2 && _ignoreDlr3);
        }

        /// <summary>
        /// This method assumes that the DataRecordset has already been rebuilt with fresh items
        /// in the Visio document.
        /// </summary>
        public int ConnectMany()
        {
            if (_noDottedLinesMapped)
            {
                return _connsAddedCt;
            }

            List<Tuple<int, int>> fromToDatarowIds = new List<Tuple<int, int>>();
            List<OwConnectorShape.RelationshipTypes> relationshipsToDr = new List<OwConnectorShape.RelationshipTypes>();

            // Get dotted reports-to lines
            if ( !_ignoreDlr1 )
            {
                _addFromToIds(_dm.DottedReportsTo1, 
                    fromToDatarowIds, relationshipsToDr, OwConnectorShape.RelationshipTypes.DottedLineReport1);
            }
            if ( !_ignoreDlr2 )
            {
                _addFromToIds(_dm.DottedReportsTo2, 
                    fromToDatarowIds, relationshipsToDr, OwConnectorShape.RelationshipTypes.DottedLineReport2);
            }
            if ( !_ignoreDlr3 )
            {
                _addFromToIds(_dm.DottedReportsTo3, 
                    fromToDatarowIds, relationshipsToDr, OwConnectorShape.RelationshipTypes.DottedLineReport3);
            }

            // Calculate the Visio shape IDs from the dataRowIds
            System.Array fromShapeIds;
            System.Array toShapeIds;
            FromToCollection<int> fromToShapeIds = new FromToCollection<int>();
            List<OwConnectorShape.RelationshipTypes> relationships 
                = new List<OwConnectorShape.RelationshipTypes>();
            OwConnectorShape.RelationshipTypes rel;
            int relCt = 0;
            foreach (Tuple<int, int> fromToDrs in fromToDatarowIds)
            {
                // The first row of each pair is the manager's and the second the reporting
                // person's; each may be linked to several shapes or to none.
                _visPg.GetShapesLinkedToDataRow(_vdr.ID, fromToDrs.Item1, out fromShapeIds); // Get the manager.
                _visPg.GetShapesLinkedToDataRow(_vdr.ID, fromToDrs.Item2, out toShapeIds);
                rel = relationshipsToDr[relCt];
                // If either lookup yields no array, the pair is dropped, but relCt still advances
                // so that later pairs keep their own relationships.
                if (fromShapeIds != null && toShapeIds != null)
                {
                    // Every from shape is paired with every to shape, so a manager row on 2 shapes
                    // and a report row on 3 shapes give 6 connectors, all with the same
                    // relationship.
                    foreach (int fromShapeId in fromShapeIds)
                    {
                        foreach (int toShapeId in toShapeIds)
                        {
                            fromToShapeIds.Add(fromShapeId, toShapeId);
                            relationships.Add(rel);
                        }
                    }
                }
                relCt++;
            }

            ConnectorDropper connectorDropper = new ConnectorDropper(_visPg);
            for (int i = 0; i < fromToShapeIds.Count; i++)
            {
                connectorDropper.AddFromToIdsAndRelationship(fromToShapeIds[i].FromInfo,
                    fromToShapeIds[i].ToInfo, relationships[i]);
            }
            connectorDropper.ConnectMany();
            // Counts the pairs handed over, not connectors confirmed on the page.
            _connsAddedCt += fromToShapeIds.Count;

            return _connsAddedCt;
        }

        /// <summary>
        /// For one dottedReportsTo field, adds the pairs of Visio datarow ids to
        /// fromToDatarowIds.
        /// </summary>
        /// <param name="reportsToField"></param>
        /// <param name="fromToDatarowIds"></param>
        private void _addFromToIds(DataField reportsToField,
            List<Tuple<int, int>> fromToDatarowIds,
            List<OwConnectorShape.RelationshipTypes> reltypes,
            OwConnectorShape.RelationshipTypes rel)
        {
            // Each newly dropped row is read in full, once for every field that is processed.
            for (int i = 0; i < _newlyDroppedShapeDataRowIds.Length; i++)
            {
                // Linearly search through all dataRows of the recordset. We only have a few dataRows
                // and there aren't likely to be too many thousands. In most cases there will also be 
                // only one match. The only possible exception to that case is where people with the
                // same names report to one of several people with that same name. So let's not worry
                // about that but simply consider it to be a setup issue for the user.
                System.Array dr = _vdr.GetRowData((int)_newlyDroppedShapeDataRowIds.GetValue(i));
                // The column ID is shifted down by one to index the row data array, so ColumnId 3
                // reads element 2.
                string repToId = dr.GetValue(reportsToField.ColumnId - 1).ToString();
                // Rows with an empty dotted reports-to value produce no pairs.
                if (!string.IsNullOrEmpty(repToId))
                {
                    // See discussion above about the return of multiple matches. This should copy
                    // only one item in most cases.
                    int[] matchingDrIds = _vdr.MatchingRecords(repToId, _dm.IdField.Name);
                    // Each record whose ID field equals the value yields a pair, so duplicate IDs
                    // produce several managers for one person, and no match produces nothing.
                    foreach (int matchingDrId in matchingDrIds)
                    {
                        // The matched row is the from side and the current row the to side, so
                        // connectors run from manager to report.
                        Tuple<int, int> fromToDr = new Tuple<int, int>(matchingDrId,
                            (int)_newlyDroppedShapeDataRowIds.GetValue(i));

                        fromToDatarowIds.Add(fromToDr);
                        reltypes.Add(rel);
                    }
                }
            }
        }
    }
}
