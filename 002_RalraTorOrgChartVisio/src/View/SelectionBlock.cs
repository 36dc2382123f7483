/*
 * Wraps a Visio selection, either one position shape with its tree or a list of orphan shapes, and
 * caches the selection's bounding box. This lets the whole group be moved as one unit by its
 * top-center point. Bounds are measured once, at construction. After that, SetTopCenter moves the
 * shapes and shifts the cached centre and top.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.ShapeSheetWrapper;

namespace RalraTor.OrgChart.Visio.View
{
    public class SelectionBlock
    {
        private Selection _visSel;

        public double Width { get; private set; }
        public double Height { get; private set; }
        public double CenterX { get; private set; }
        public double TopY { get; private set; }

        public double Left { get { return CenterX - (Width * 0.5); } }
        public double Top { get { return TopY; } }
        public double Bottom { get { return TopY - Height; } }
        public double Right { get { return CenterX + (Width * 0.5); } }


        public SelectionBlock(OwPositionShape topOpShape)
        {
            _visSel = topOpShape.Shape.ContainingPage.CreateEmptySelection();
            // includeTop makes the selection hold the top shape as well as the ids gathered from
            // its tree.
            PositionShapeTreeNode masterNode = PositionShapeTreeNode.GetTreeFromPositionShape(topOpShape, true, short.MaxValue);
            _visSel.SelectFromIDs(masterNode.GetAllShapeIds(includeTop: true));

            _calculateBounds();
        }

        public SelectionBlock(OwPositionShapes orphans)
        {
            // The page comes from the first orphan, so the collection must not be empty.
            _visSel = orphans[0].Shape.ContainingPage.CreateEmptySelection();
            List<int> orphanIds = new List<int>();
            foreach(OwPositionShape o in orphans)
            {
                orphanIds.Add(o.Shape.ID);
            }
            _visSel.SelectFromIDs(orphanIds);

            _calculateBounds();
        }

        public void SetTopCenter(double x, double y)
        {
            // The move is relative. For example, with CenterX 5 and TopY 10, a target of (3, 12)
            // moves the shapes by (-2, +2). Width and Height stay the same.
            double dX = x - CenterX;
            double dY = y - TopY;
            _visSel.Move(dX, dY);
            CenterX += dX;
            TopY += dY;
        }

        private void _calculateBounds()
        {
            short ptFlags = (short)BoundingBoxFlags.VisBoundingExtents;
            double left, bottom, right, top;
            _visSel.BoundingBox(ptFlags, out left, out bottom, out right, out top);
            Width = right - left;
            Height = top - bottom;
            CenterX = (left + right) * 0.5;
            TopY = top;
        }
    }
}
