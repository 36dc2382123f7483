/*
 * Wraps a Visio shape of the owTeamFrame class and keeps it drawn around the org chart position
 * shapes it encloses. GetPositionShapes records the IDs of position shapes lying inside the frame
 * at that moment. UpdateTeamFrame later resizes and recentres the frame on the bounding box of
 * those same shapes, padded on every side by the border margin. UpdateTeamFrame does nothing until
 * GetPositionShapes has run, so frames follow the shapes they held when scanned rather than
 * whatever lies inside them later.
 */
namespace RalraTor.OrgChart.Visio.View
{
    using RalraTor.OrgChart.Visio.Extensions;
    using System.Collections.Generic;

    internal class OwTeamFrameShape : OwShapeBase
    {
        internal const string                   OwClassName                         = "owTeamFrame";

        internal static bool IsTeamFrameShape(Microsoft.Office.Interop.Visio.Shape visShape)
        {
            return IsOwClass(visShape, OwClassName);
        }

        /// <summary>
        /// Null until GetPositionShapes runs; UpdateTeamFrame relies on this to skip frames that
        /// were never scanned.
        /// </summary>
        List<int>                               _positionIds;

        /// <summary>
        /// Padding, in internal units, between the enclosed shapes' extents and the frame edge;
        /// OwTeamFrames supplies its own value through the second constructor.
        /// </summary>
        double                                  _borderMargin                       = 0.125;

        public OwTeamFrameShape(Microsoft.Office.Interop.Visio.Shape visShape)
            : base (visShape)
        {
        }

        public OwTeamFrameShape(Microsoft.Office.Interop.Visio.Shape visShape, double borderMargin)
            : base(visShape)
        {
            _borderMargin                       = borderMargin;
        }

        public void GetPositionShapes()
        {
            // Asks Visio for shapes contained by the frame with zero tolerance, with guides
            // included in the spatial test. Contained shapes that are not position shapes are
            // dropped, and each call replaces the earlier list.
            short therelationship               = (short)Microsoft.Office.Interop.Visio.VisSpatialRelationCodes.visSpatialContain;
            double range                        = 0.0;
            short type                          = (short)Microsoft.Office.Interop.Visio.VisSpatialRelationFlags.visSpatialIncludeGuides;
            Microsoft.Office.Interop.Visio.Selection neighbors          = _visShp.SpatialNeighbors[therelationship, range, type];

            _positionIds                        = new List<int>();

            foreach (Microsoft.Office.Interop.Visio.Shape nbr in neighbors)
            {
                if (OwPositionShape.IsPositionShape(nbr))
                {
                    _positionIds.Add(nbr.ID);
                }
            }
        }

        public void UpdateTeamFrame()
        {
            if (_positionIds == null)
            {
                return;
            }

            if (_positionIds.Count == 0)
            {
                return;
            }

            // If the selection built from the recorded IDs is empty, the frame is left as it is.
            Microsoft.Office.Interop.Visio.Selection selection      = _visShp.ContainingPage.CreateEmptySelection();
            selection.SelectFromIDs(_positionIds);

            if (selection.Count == 0)
            {
                return;
            }

            selection.SelectFromIDs(_positionIds);

            // visBBoxExtents measures the extents of the selected shapes. For example, left 1,
            // right 3, bottom 2 and top 5 with margin 0.125 give width 2.25, height 3.25 and pin
            // (2, 3.5).
            short boundingBoxFlags                                     = (short)Microsoft.Office.Interop.Visio.VisBoundingBoxArgs.visBBoxExtents;

            double left, bottom, right, top;

            selection.BoundingBox(boundingBoxFlags, out left, out bottom, out right, out top);

            _visShp.SetResultIuIfDifferent(Cells_SRC.Width, 
                                           right - left + 2.0 * _borderMargin);
            _visShp.SetResultIuIfDifferent(Cells_SRC.Height,
                                           top - bottom + 2.0 * _borderMargin);
            // The pin is placed at the box centre, which centres the frame only when its local pin
            // sits at the middle of the shape.
            _visShp.SetResultIuIfDifferent(Cells_SRC.PinX, 
                                           (left + right) * 0.5);
            _visShp.SetResultIuIfDifferent(Cells_SRC.PinY, (bottom + top) * 0.5);
        }

        /// <summary>
        /// Reads the frame's pin, local pin and size cells into locals, and fills a
        /// GetResultsCellCollection requesting those six cells of this shape with visNoCast.
        /// </summary>
        void _init()
        {
            double pinX                                     = _visShp.Cell_PinX().ResultIU;
            double pinY                                     = _visShp.Cell_PinY().ResultIU;
            double locPinX                                  = _visShp.Cell_LocPinX().ResultIU;
            double locPinY                                  = _visShp.Cell_LocPinY().ResultIU;
            double width                                    = _visShp.Cell_Width().ResultIU;
            double height                                   = _visShp.Cell_Height().ResultIU;

            GetResultsCellCollection resultsCollection      = new GetResultsCellCollection();
            short idThis                                    = (short)_visShp.ID;

            resultsCollection.Add(new GetResultsCell(idThis, Cells_SRC.Width,
                                                             Microsoft.Office.Interop.Visio.VisUnitCodes.visNoCast));
            resultsCollection.Add(new GetResultsCell(idThis, Cells_SRC.Height,
                                                             Microsoft.Office.Interop.Visio.VisUnitCodes.visNoCast));
            resultsCollection.Add(new GetResultsCell(idThis, Cells_SRC.PinX,
                                                             Microsoft.Office.Interop.Visio.VisUnitCodes.visNoCast));
            resultsCollection.Add(new GetResultsCell(idThis, Cells_SRC.PinY,
                                                             Microsoft.Office.Interop.Visio.VisUnitCodes.visNoCast));
            resultsCollection.Add(new GetResultsCell(idThis, Cells_SRC.LocPinX,
                                                             Microsoft.Office.Interop.Visio.VisUnitCodes.visNoCast));
            resultsCollection.Add(new GetResultsCell(idThis, Cells_SRC.LocPinY,
                                                             Microsoft.Office.Interop.Visio.VisUnitCodes.visNoCast));
        }
    }
}
