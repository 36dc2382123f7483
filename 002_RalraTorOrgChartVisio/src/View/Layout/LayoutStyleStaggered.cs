/*
 * Lays out a position shape's children in two staggered rows and places its assistants to the
 * right of the key shape. Children alternate between an upper and a lower rank in list order. A
 * child without children of its own is spaced from its neighbor in the other rank; a child with a
 * subtree is pushed past the rightmost subtree seen so far. The rows are then centered under the
 * key shape, and may be shifted again so that a lower-rank child sits under the key. Finally each
 * child's own children are moved down to clear both ranks. Pins are committed per child's subtree,
 * then for the key block last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalraTor.OrgChart.Visio.View.Layout
{
   public class LayoutStyleStaggered : LayoutStyleBase
   {
      #region Methods

      public override void Layout(OwPositionShape parent, PageLayoutSettings settings)
      {

         LayoutShape key = new LayoutShape(parent);

         if ((key.AssistantBlocks.Count == 0) && (key.ChildrenBlocks.Count == 0))
            return;

         parent.LayoutStyleObject = this;

         // Figure out the positions of the AssistantBlocks, if any
         _layoutAssistants(key, settings, true);

         ///////// deal with the ChildrenBlocks /////////////
         if (key.ChildrenBlocks.Count > 0)
         {
            List<LayoutBlock> upperRank = new List<LayoutBlock>();
            List<LayoutBlock> lowerRank = new List<LayoutBlock>();

            double upperRankHeight;
            double lowerRankHeight;

            // Index 0 goes to the upper rank, 1 to the lower, 2 to the upper, and so on; the
            // placement loop below alternates the same way, so rank membership and row y stay in
            // step.
            bool putInUpperRank = true;

            upperRankHeight = 0;
            lowerRankHeight = 0;

            foreach (var block in key.ChildrenBlocks)
            {
               if (putInUpperRank)
               {
                  upperRank.Add(block);
                  upperRankHeight = Math.Max(upperRankHeight, block.Height);
               }
               else
               {
                  lowerRank.Add(block);
                  lowerRankHeight = Math.Max(lowerRankHeight, block.Height);
               }
               putInUpperRank = !putInUpperRank;  // flip flop the rank to which the blocks are assigned
            }

            LayoutBlock priorBuddy = key.ChildrenBlocks[0];
            LayoutBlock block2 = key.ChildrenBlocks[0];

            double layoutWidth;
            double yVal, yUpper, yLower;
            // Upper pins sit so the tallest upper block (key plus assistants) reaches
            // _yTopOfChildren. Lower pins sit one vertical gap below the deepest upper block,
            // lowered further by the largest lower above-pin extent. Example: top 10, upper above
            // 1, upper below 2, gap 0.5, lower above 1 gives yUpper 9 and yLower 5.5.
            yUpper = this._yTopOfChildren -
               upperRank.Max(b => b.KeyAndAsstsBlockAbovePin);
            yLower = yUpper - settings.ShapeSpaceY -
               upperRank.Max(b => b.KeyAndAsstsBlockBelowPin) -
               lowerRank.Select(b => b.KeyAndAsstsBlockAbovePin).DefaultIfEmpty().Max(); // one child: no lower rank
            double xUpper = 0, xLower = 0, minX;
            double maxRight = double.MinValue;
            // The gap between neighbors in the staggered rows is half the page's horizontal
            // spacing.
            double betweenHSpace = settings.ShapeSpaceX * 0.5;
            minX = double.MaxValue;

            bool useUpperRank = true;

            for (int i = 0; i < key.ChildrenBlocks.Count; i++)
            {
               block2 = key.ChildrenBlocks[i];

               if (useUpperRank)
                  yVal = yUpper;
               else
                  yVal = yLower;
               useUpperRank = !useUpperRank;

               if (i == 0)
               {
                  // The first child gets a provisional x equal to its own left extent; the
                  // centering pass below shifts every child afterwards.
                  xUpper = block2.BlockLeftOfKeyAndAssts;
                  block2.SetNewPin(xUpper, yVal);
               }
               else if (i % 2 == 0)
               {
                  // A leaf child steps from the previous child, which is in the other rank. The
                  // step is the larger of that child's right extent and this child's left extent,
                  // plus half a gap, so neighbors in different rows may overlap horizontally. A
                  // child with a subtree starts past maxRight instead. Example: xLower 3, prior
                  // right 1, this left 0.8, half gap 0.25 gives xUpper 5.05.
                  if (block2.HasChildren)
                     xUpper = maxRight + block2.BlockLeftOfPin + betweenHSpace;
                  else
                     xUpper = xLower + Math.Max(priorBuddy.KeyAndAsstsBlockRightOfPin,
                        block2.KeyAndAsstsBlockLeftOfPin) + betweenHSpace;
                  block2.SetNewPin(xUpper, yVal);
               }
               else
               {
                  if (block2.HasChildren)
                     xLower = maxRight + block2.BlockLeftOfPin + betweenHSpace;
                  else
                     xLower = xUpper + Math.Max(priorBuddy.KeyAndAsstsBlockRightOfPin,
                       block2.KeyAndAsstsBlockLeftOfPin) + betweenHSpace;
                  block2.SetNewPin(xLower, yVal);
               }

               if (block2.HasChildren)
               {
                  // maxRight is the right edge of the furthest-reaching subtree so far plus half a
                  // gap; it stays at double.MinValue until a child with children is met.
                  maxRight = Math.Max(maxRight, block2.BlockRight + betweenHSpace);
               }

               minX = Math.Min(minX, block2.BlockLeft);

               priorBuddy = block2;
            }

            // Measured from the leftmost block edge to the last child's right edge.
            layoutWidth = key.ChildrenBlocks[key.ChildrenBlocks.Count - 1].BlockRight -
               minX;
            // This relative shift moves the children's span so its midpoint lands on the key
            // shape's pin x. Example: key pin 10, width 6, first child's left 0 gives a shift of
            // 7, moving the span 0..6 to 7..13.
            double xCenter = key.KeyShapeBlock.PinX - (layoutWidth * 0.5) - key.ChildrenBlocks[0].BlockLeft;
            for (int i = 0; i < key.ChildrenBlocks.Count; i++)
            {
               key.ChildrenBlocks[i].SetNewPinByChange(xCenter, 0);
            }

            // True when there are assistants or an even number of children; otherwise the
            // centering above is final.
            bool bMultipleRanks = (key.AssistantBlocks.Count > 0) || (key.ChildrenBlocks.Count % 2 == 0);
            if (bMultipleRanks)
            {
               double keyShapeXVal = key.KeyShapeBlock.PinX;
               double smallestDiff = double.MaxValue;
               double bestXDiff = double.MaxValue;
               // Finds the lower-rank child whose pin is nearest the key shape's pin x, keeping
               // the signed difference, so that shifting every child by it puts that child
               // directly under the key.
               foreach (LayoutBlock lb in lowerRank)
               {
                  double xDiff = keyShapeXVal - lb.PinX;
                  if (Math.Abs(xDiff) < smallestDiff)
                  {
                     smallestDiff = Math.Abs(xDiff);
                     bestXDiff = xDiff;
                  }
               }
               if (bestXDiff != 0)
               {
                  foreach (var lb in key.ChildrenBlocks)
                  {
                     lb.SetNewPinByChange(bestXDiff, 0);
                  }
               }
            }
            foreach (LayoutBlock tb in key.ChildrenBlocks)
            {
               // Every child takes its incoming link at the top and its outgoing link at the
               // bottom, whichever rank it is in.
               tb.SetIncomingConnectionTop();
               tb.SetOutgoingConnectionPointBottom();
               tb.SetIncomingConnectorRouteStyleDefault();
            }

            // Grandchildren of each child are moved down so their top is one vertical gap below
            // the lowest lower-rank block (upper-rank, for a lone child). This keeps them clear of both ranks.
            double yValCur = (lowerRank.Count > 0 ? lowerRank : upperRank).Min(b => b.KeyAndAsstsBlockBottom) -
               settings.ShapeSpaceY;

            // Each child gets a fresh LayoutShape so its own children's pins can be moved
            // independently of the blocks above.
            foreach (OwPositionShape childPos in parent.GetChildren(false))
            {
               var grandKid = new LayoutShape(childPos);
               if (grandKid.ChildrenBlocks.Count > 0)
               {
                  double smallestDiff;
                  // This vertical shift puts the highest grandchild top exactly at yValCur.
                  // Example: yValCur 4 and highest top 6 give -2, moving the grandchildren down by
                  // 2.
                  smallestDiff = yValCur - grandKid.ChildrenBlocks.Max(b => b.BlockTop);
                  foreach (var blkOfThisSubRank in grandKid.ChildrenBlocks)
                  {
                     blkOfThisSubRank.SetNewPinByChange(0, smallestDiff);
                  }
                  // Each child's subtree is committed separately, before the key block is
                  // committed at the end.
                  grandKid.ReallyUpdatePositionsOnPageNstuff();
               }
            }
         }
         key.ReallyUpdatePositionsOnPageNstuff();
      }


      #endregion
   }
}
