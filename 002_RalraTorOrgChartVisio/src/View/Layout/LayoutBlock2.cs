/*
 * Wraps a group of Position shapes in one Visio selection so they can be measured and moved as a
 * single block. Either constructor fills the selection and then caches the group's bounding
 * extents. SetTopCenter shifts the whole selection and adds the same delta to the cached center
 * and top, so the edge properties stay consistent without measuring again.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.ShapeSheetWrapper;

namespace RalraTor.OrgChart.Visio.View.Layout {
  public class LayoutBlock2 {
    Selection _visSel;


    public double Width { get; private set; }
    public double Height { get; private set; }
    public double CenterX { get; private set; }
    public double TopY { get; private set; }

    public double Left { get { return this.CenterX - (this.Width * .5); } }
    public double Top { get { return this.TopY; } }
    public double Bottom { get { return this.TopY - this.Height; } }
    public double Right { get { return this.CenterX + (this.Width * 0.5); } }


    public LayoutBlock2(OwPositionShape topOpShape) {
      this._visSel = topOpShape.Shape.ContainingPage.CreateEmptySelection();

      PositionShapeTreeNode pstn = PositionShapeTreeNode.GetTreeFromPositionShape(topOpShape, true,
        short.MaxValue);
      
      this._visSel.SelectFromIDs(pstn.GetAllShapeIds(true));
      
      this._calculateBounds();
    }

    public LayoutBlock2(OwPositionShapes orphans) {
      // The page comes from the first orphan, so the collection must hold at least one shape.
      this._visSel = orphans[0].Shape.ContainingPage.CreateEmptySelection();

      List<int> idList = new List<int>();
      foreach (OwPositionShape op in orphans) {
        idList.Add(op.Shape.ID);
      }

      this._visSel.SelectFromIDs(idList);

      this._calculateBounds();
    }
    

    public void SetTopCenter(double x, double y) {
      // Example: with CenterX 3 and TopY 8, SetTopCenter(4, 10) moves the selection by 1 and 2 and
      // caches CenterX 4 and TopY 10.
      double deltaX = x - this.CenterX;
      double deltaY = y - this.TopY;

      this._visSel.Move(deltaX, deltaY);

      this.CenterX += deltaX;
      this.TopY += deltaY;
    }


    private void _calculateBounds() {
      short boundingBoxOption = (short)BoundingBoxFlags.VisBoundingExtents;

      double left = 0;
      double bottom = 0;
      double right = 0;
      double top = 0;

      // Example: extents left 1, bottom 6, right 5, top 8 give Width 4, Height 2, CenterX 3 and
      // TopY 8, so Left is 3 - 2 = 1 and Bottom is 8 - 2 = 6.
      this._visSel.BoundingBox(boundingBoxOption, out left, out bottom, out right, out top);

      this.Width = right - left;
      this.Height = top - bottom;
      this.CenterX = (left + right) * .5;
      this.TopY = top;
    }
    

  }
}
