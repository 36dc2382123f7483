/*
 * Lays out a position's direct children in two staggered rows below its key shape and assistants.
 * Children alternate between an upper and a lower row. A leaf child steps right of the previous
 * child in the other row, while a child with its own subtree is pushed past every earlier subtree.
 * The rows are then shifted to centre under the key shape and connection points are set. The
 * grandchildren of every child are moved down to one shared level beneath the lower row, and
 * positions are written out through ReallyUpdatePositionsOnPageNstuff.
 */
namespace RalraTor.OrgChart.Visio.View
{
    using RalraTor.OrgChart.Tools;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class LayoutStyleStaggered : LayoutStyleBase
    {
        /// <summary>
        /// Any exception is passed to Tools.HandleError as critical and ends the layout early.
        /// </summary>
        public override void Layout(OwPositionShape parent, PageLayoutSettings settings)
        {
            Tools.TraceMessage(Tools.enumTraceLevel.Detailed, "Visio.View.LayoutStyleStaggered.Layout");

            try
            {
                LayoutShape layoutParent     = new LayoutShape(parent);

                // A parent with neither assistants nor children is left untouched, and its
                // LayoutStyleObject is not set.
                if (layoutParent.AssistantBlocks.Count == 0 && layoutParent.ChildrenBlocks.Count == 0)
                {
                    return;
                }

                parent.LayoutStyleObject                                                    = this;

                // Assistants are laid out first, passing true for the side flag that
                // LayoutStyleVertical fills from ShapesToRight; the rows below are measured from
                // _yTopOfChildren.
                _layoutAssistants(layoutParent, settings, true);

                if (layoutParent.ChildrenBlocks.Count > 0)
                {
                    List<LayoutBlock> row1     = new List<LayoutBlock>();
                    List<LayoutBlock> row2     = new List<LayoutBlock>();

                    bool   inRow1               = true;
                    double maxHeightRow1        = 0.0;
                    double maxHeightRow2        = 0.0;

                    // Even indices (0, 2, 4, ...) go to the upper row and odd ones to the lower
                    // row, so five children give three above and two below.
                    foreach (LayoutBlock childBlk in layoutParent.ChildrenBlocks)
                    {
                        if (inRow1)
                        {
                            row1.Add(childBlk);
                            maxHeightRow1          = Math.Max(maxHeightRow1, childBlk.Height);
                        }
                        else
                        {
                            row2.Add(childBlk);
                            maxHeightRow2          = Math.Max(maxHeightRow2, childBlk.Height);
                        }
                        inRow1                  = !inRow1;
                    }

                    LayoutBlock prevBlk         = layoutParent.ChildrenBlocks[0];
                    LayoutBlock blk             = layoutParent.ChildrenBlocks[0];
                    double yRow                 = 0.0;
                    // Upper-row pins sit low enough that the tallest part above any upper pin
                    // reaches _yTopOfChildren; Visio y grows upward, so moving down means
                    // subtracting.
                    double yTopRow1             = _yTopOfChildren - row1.Max(b => b.KeyAndAsstsBlockAbovePin);
                    // Lower-row pins sit one ShapeSpaceY below the deepest upper-row part, plus
                    // room for the tallest lower-row part above its pin.
                    double YRow2                = yTopRow1
                                                  - settings.ShapeSpaceY
                                                  - row1.Max(b => b.KeyAndAsstsBlockBelowPin)
                                                  - row2.Select(b => b.KeyAndAsstsBlockAbovePin).DefaultIfEmpty().Max(); // one child: no second row
                    double xMin                 = 0.0;
                    double xRow1                = 0.0;
                    double xRow2                = 0.0;
                    // Half the horizontal avenue separates neighbouring blocks.
                    double xGap                 = settings.ShapeSpaceX * 0.5;
                    double minLeft              = double.MaxValue;

                    // rows flips on each pass, so the chosen row follows index parity and matches
                    // the row1/row2 split above.
                    int rows                    = 0;

                    for (int ix = 0; ix < layoutParent.ChildrenBlocks.Count; ix++)
                    {
                        blk                     = layoutParent.ChildrenBlocks[ix];

                        if (rows == 0)
                        {
                            yRow             = yTopRow1;
                            rows                = 1;
                        }
                        else
                        {
                            yRow             = YRow2;
                            rows                = 0;
                        }

                        // The first child is pinned at x = BlockLeftOfKeyAndAssts; the absolute x
                        // does not matter because all children are shifted together afterward.
                        if (ix == 0)
                        {
                            xRow1                = blk.BlockLeftOfKeyAndAssts;
                            blk.SetNewPin(xRow1, yRow);
                        }
                        else if (ix % 2 == 0)
                        {
                            if (blk.HasChildren)
                            {
                                xRow1         = xMin + blk.BlockLeftOfPin + xGap;
                            }
                            else
                            {
                                xRow1         = xRow2 + Math.Max(prevBlk.KeyAndAsstsBlockRightOfPin, blk.KeyAndAsstsBlockLeftOfPin) + xGap;
                            }
                            blk.SetNewPin(xRow1, yRow);
                        }
                        else
                        {
                            if (blk.HasChildren)
                            {
                                xRow2         = xMin + blk.BlockLeftOfPin + xGap;
                            }
                            else
                            {
                                xRow2         = xRow1 + Math.Max(prevBlk.KeyAndAsstsBlockRightOfPin, blk.KeyAndAsstsBlockLeftOfPin) + xGap;
                            }
                            blk.SetNewPin(xRow2, yRow);
                        }

                        // Only blocks with children advance xMin, to their right edge plus xGap;
                        // leaves are spaced from their neighbour alone.
                        if (blk.HasChildren)
                        {
                            xMin                        = Math.Max(xMin, blk.BlockRight + xGap);
                        }

                        minLeft                         = Math.Min(minLeft, blk.BlockLeft);

                        prevBlk                         = blk;
                    }

                    // xRange runs from the leftmost block edge to the last child's right edge. dx
                    // puts the first block's left edge half that range left of the key pin: key
                    // PinX 5, xRange 4 and first BlockLeft 0 give dx 3, so the span runs 3 to 7.
                    double xRange                   = layoutParent.ChildrenBlocks[layoutParent.ChildrenBlocks.Count - 1].BlockRight - minLeft;
                    double dx                       = layoutParent.KeyShapeBlock.PinX - xRange * 0.5 - layoutParent.ChildrenBlocks[0].BlockLeft;

                    for (int ix = 0; ix < layoutParent.ChildrenBlocks.Count; ix++)
                    {
                        layoutParent.ChildrenBlocks[ix].SetNewPinByChange(dx, 0.0);
                    }

                    // With assistants, or with an even child count, the lower-row child whose pin
                    // is nearest the key pin is moved exactly under it, and every child shifts by
                    // the same amount. On equal distances the earlier child wins because the
                    // comparison is strict.
                    if (layoutParent.AssistantBlocks.Count > 0 || layoutParent.ChildrenBlocks.Count % 2 == 0)
                    {
                        double centerPinX                               = layoutParent.KeyShapeBlock.PinX;
                        double minCenterDx                              = double.MaxValue;
                        double minDxValue                               = double.MaxValue;

                        foreach (LayoutBlock row2Block in row2)
                        {
                            dx                                          = centerPinX - row2Block.PinX;

                            if (Math.Abs(dx) < minCenterDx)
                            {
                                minCenterDx                             = Math.Abs(dx);
                                minDxValue                              = dx;
                            }
                        }

                        if (minDxValue != 0.0)
                        {
                            foreach (LayoutBlock b in layoutParent.ChildrenBlocks)
                            {
                                b.SetNewPinByChange(minDxValue, 0.0);
                            }
                        }
                    }

                    foreach (LayoutBlock b in layoutParent.ChildrenBlocks)
                    {
                        b.SetIncomingConnectionTop();
                        b.SetOutgoingConnectionPointBottom();
                        b.SetIncomingConnectorRouteStyleDefault();
                    }

                    // The lowest bottom edge of the lower row, or of the upper row when there is a
                    // single child, less ShapeSpaceY, becomes the shared top for all
                    // grandchildren.
                    double maxBottom                                = (row2.Count > 0 ? row2 : row1).Min(b => b.KeyAndAsstsBlockBottom)
                                                                      - settings.ShapeSpaceY;

                    // Each child's own children are shifted vertically so their highest top edge
                    // sits at maxBottom. That child's positions are then written, which lines up
                    // the subtrees of both rows at one level below the lower row.
                    foreach (OwPositionShape child in parent.GetChildren(false))
                    {
                        LayoutShape layoutChild                    = new LayoutShape(child);

                        if (layoutChild.ChildrenBlocks.Count > 0)
                        {
                            double dy                               = maxBottom 
                                                                      - layoutChild.ChildrenBlocks.Max(b => b.BlockTop);

                            foreach (LayoutBlock b in layoutChild.ChildrenBlocks)
                            {
                                b.SetNewPinByChange(0.0, dy);
                            }
                            layoutChild.ReallyUpdatePositionsOnPageNstuff();
                        }
                    }
                }

                // Written last, after every child block has been moved.
                layoutParent.ReallyUpdatePositionsOnPageNstuff();
            }
            catch (Exception exc)
            {
                Tools.HandleError(Tools.enumErrorLevel.Critical, "Visio.View.LayoutStyleStaggered.Layout", exc);
            }
        }
    }
}
