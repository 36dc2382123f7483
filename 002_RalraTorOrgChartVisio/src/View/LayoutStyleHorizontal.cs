using System;
using System.Linq;

namespace RalraTor.OrgChart.Visio.View
{
    public class LayoutStyleHorizontal : LayoutStyleBase
    {
        public override void Layout(OwPositionShape parent, PageLayoutSettings settings)
        {
            // create a LayoutShape
            LayoutShape key = new LayoutShape(parent);
            if (key.AssistantBlocks.Count == 0 && key.ChildrenBlocks.Count == 0) return; // nothing to do here...

            // set the layout 'style' on the Master for repeatability...
            parent.LayoutStyleObject = this;

            // Assistants are always to the right (in this style)
            _layoutAssistants(key, settings, toRight: true);

            // only if there are children
            if (key.ChildrenBlocks.Count > 0)
            {
                // pack all the child blocks
                _packChildren(key, settings);

                // set incoming, outgoing connection points to all blocks
                foreach (LayoutBlock child in key.ChildrenBlocks)
                {
                    child.SetIncomingConnectionTop();
                    child.SetOutgoingConnectionPointBottom();
                    child.SetIncomingConnectorRouteStyleDefault();
                }
            }

            key.ReallyUpdatePositionsOnPageNstuff();
        }

        private void _packChildren(LayoutShape key, PageLayoutSettings settings)
        {
            // keep track of all right, left extents of the child box
            double left = 0.0; // when a child has it's own children, they may extend farther left
            double right = 0.0;

            // keep track of the right-most extent of block that has children
            double lastBranchRight = 0.0; // this determines if the next block that has children packs tightly...

            double yTop = _yTopOfChildren - key.ChildrenBlocks.Max(b => b.BlockAbovePin);

            // for each child, check to see if extents overlap.
            for(int i = 0; i < key.ChildrenBlocks.Count; i++)
            {
                LayoutBlock block = key.ChildrenBlocks[i];

                // if the block has children, we need to determine how to position using smaller pack (if possible)
                if (block.HasChildren)
                {
                    double diff = right - lastBranchRight;

                    // if the amount remaining to the right of the last branch is enough to take the next branch in whole, take it:
                    // (column 4 has enough space to take all of the next branch, which has children: block (column 5)
                    // Col 0    Col 1     Col 2     Col 3     Col 4
                    // -----------------------------                        
                    // |branch1| |branch2| |branch3| |branch4| |branch5|      
                    // -----------------------------
                    if (diff >= block.BlockLeftOfKeyAndAssts)
                    {
                        if (i != 0) right += settings.ShapeSpaceX;
                        block.SetNewPin(right + block.KeyAndAsstsBlockLeftOfPin, yTop);
                    }
                    // if the last branch extends farther right than the current right extent,
                    // start the next block after the last branch
                    else if (lastBranchRight > right)
                    {
                        if (i != 0) lastBranchRight += settings.ShapeSpaceX;
                        block.SetNewPin(lastBranchRight + block.BlockLeftOfPin, yTop);
                    }
                    // otherwise just tack it on and update extents
                    else
                    {
                        if (i != 0) right += settings.ShapeSpaceX;
                        block.SetNewPin(right + block.BlockLeftOfPin, yTop);
                    }
                    // update the right
                    right = block.KeyAndAsstsBlockRight;

                    // always update the lastBranchRight
                    lastBranchRight = Math.Max(lastBranchRight, block.BlockRight);
                }
                // no children...
                else
                {
                    if (i != 0) right += settings.ShapeSpaceX;
                    block.SetNewPin(right + block.KeyAndAsstsBlockLeftOfPin, yTop);
                    right = block.BlockRight;
                }
            }

            // The width of the shape that contains all children is widest deal with Right - left
            // HOWEVER, never assume that the direction is left to right. In rare cases, you may have
            // children with more shapes to their left - As such, we use the max of:
            // lastBranchRight - right or right - left

            double widestX = Math.Max(lastBranchRight - right, right - left);

            // now we have all the children starting at PinX=0 each next block being to the right of the start...
            // get a new starting point by dividing by 2.0 to indicate where the center of the extent goes
            // then, adjust the displacement left by the offset created by extenders to the left
            double startX = key.KeyShapeBlock.PinX - (widestX * 0.5) - Math.Min(left, 0.0);

            // now reposition all the children blocks such that they start after the SourceBlock...
            foreach (LayoutBlock block in key.ChildrenBlocks)
            {
                block.SetNewPinByChange(startX, 0.0);
            }
        }
    }
}
