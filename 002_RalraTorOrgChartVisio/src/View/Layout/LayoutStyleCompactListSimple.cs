/*
 * Lays out the subordinates of one position shape as a single vertical column under the parent's
 * pin, with any assistants stacked in a column to the right of the parent first. Layout wraps the
 * parent in a LayoutShape and returns at once when there are neither assistants nor children.
 * Otherwise it marks the parent with this style and runs _layoutAssistants, which sets the
 * _yTopOfChildren field that _packChildren then reads. Finally it sets connection points and
 * straight routing on each child block and pushes the new positions to the page.
 */
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View.Layout
{
    public class LayoutStyleCompactListSimple : LayoutStyleBase
    {
        public override void Layout(OwPositionShape parent, PageLayoutSettings settings)
        {
            LayoutShape layshape = new LayoutShape(parent);
            if (layshape.AssistantBlocks.Count == 0 && layshape.ChildrenBlocks.Count == 0)
            {
                return;
            }

            //Mark this shape so we will not attempt to lay it out
            parent.LayoutStyleObject = this;
            _layoutAssistants(layshape, settings, true);
            if (layshape.ChildrenBlocks.Count > 0)
            {
                _packChildren(layshape, settings);
                foreach (LayoutBlock block in layshape.ChildrenBlocks)
                {
                    block.SetIncomingConnectionTop();
                    block.SetOutgoingConnectionPointBottom();
                    block.SetIncomingConnectorRouteStyleStraight();
                }
                layshape.ReallyUpdatePositionsOnPageNstuff();
            }
        }

        protected void _layoutAssistants(LayoutShape key, PageLayoutSettings settings, bool toRight)
        {
            if (key.AssistantBlocks.Count > 0)
            {
                double x;
                double xPin;
                double y;
                // The first assistant's top sits half an avenue below the key shape's bottom. For
                // example, a bottom of 5 with ShapeSpaceY 0.5 gives y = 4.75.
                y = key.KeyShapeBlock.Bottom - settings.ShapeSpaceY * .5;
                if (toRight)
                {
                    x = key.KeyShapeBlock.PinX + settings.ShapeSpaceX;
                    foreach (LayoutBlock block in key.AssistantBlocks)
                    {
                        // Adding the block's extent left of its pin puts the block's left edge at
                        // x, one avenue right of the key's pin.
                        xPin = x + block.BlockLeftOfPin;
                        block.SetNewPin(xPin, y - block.BlockAbovePin); // y is the top of the block
                        block.SetIncomingConnectionLeft();
                        block.SetOutgoingConnectionPointBottom();
                        // Each next assistant starts where the previous block ends, so the
                        // assistants stack with no gap between them.
                        y = block.BlockBottom;
                    }
                }
                else
                {
                    x = key.KeyShapeBlock.PinX - settings.ShapeSpaceX;
                    foreach (LayoutBlock block in key.AssistantBlocks)
                    {
                        xPin = x - block.BlockRightOfPin;
                        block.SetNewPin(xPin, y - block.BlockAbovePin); // y is the top of the block
                        block.SetIncomingConnectionRight();
                        block.SetOutgoingConnectionPointBottom();
                        y = block.BlockBottom;
                    }
                }
                _yTopOfChildren = y - settings.ShapeSpaceY * .5;

            }
            else
            {
                // With no assistants, the children start a full avenue below the key shape, the
                // same total as the two half avenues placed around an assistant stack.
                _yTopOfChildren = key.KeyShapeBlock.Bottom - settings.ShapeSpaceY;
            }
        }

        private void _packChildren(LayoutShape key, PageLayoutSettings settings)
        {
            double x = key.KeyShapeBlock.PinX;
            double y = _yTopOfChildren;
            for (int i = 0; i < key.ChildrenBlocks.Count; i++)
            {
                LayoutBlock block = key.ChildrenBlocks[i];
                // Each pin goes its above-pin extent below the running top, and the top then drops
                // by the below-pin extent, so the blocks touch end to end. For example, a top of 4
                // with 0.5 above and 1 below gives a pin at 3.5 and a next top of 2.5.
                y -= block.BlockAbovePin;
                block.SetNewPin(x, y);
                y -= block.BlockBelowPin;
            }
        }
    }
}
