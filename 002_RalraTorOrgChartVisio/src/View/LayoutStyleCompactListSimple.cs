namespace RalraTor.OrgChart.Visio.View
{
    public class LayoutStyleCompactListSimple : LayoutStyleBase
    {
        public override void Layout(OwPositionShape parent, PageLayoutSettings settings)
        {
            // create a LayoutShape
            LayoutShape key = new LayoutShape(parent);
            if (key.AssistantBlocks.Count == 0 && key.ChildrenBlocks.Count == 0) return; // nothing to do here...

            // set the layout 'style' on the LayoutShape for repeatability...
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
                    child.SetIncomingConnectorRouteStyleStraight();
                }

                key.ReallyUpdatePositionsOnPageNstuff();
                var conns = parent.GetConnections(false, true);
                foreach (var c in conns)
                {
                    c.Connector.Shape.SendToBack();
                }
            }
        }

        protected void _layoutAssistants(LayoutShape key, PageLayoutSettings settings, bool toRight)
        {
            if (key.AssistantBlocks.Count > 0)
            {
                double xStart, xToSet;

                double yBottomToUse = key.KeyShapeBlock.Bottom - settings.ShapeSpaceY / 2; // for the first

                if (toRight) // place immediately to the right of the block
                {
                    xStart = key.KeyShapeBlock.PinX + settings.ShapeSpaceX;
                    foreach (LayoutBlock asst in key.AssistantBlocks)
                    {
                        xToSet = xStart + asst.BlockLeftOfPin;
                        asst.SetNewPin(xToSet, yBottomToUse - asst.BlockAbovePin); // yBottomToUse is the top of the block

                        // set connection points immediately!
                        asst.SetIncomingConnectionLeft();
                        asst.SetOutgoingConnectionPointBottom();

                        yBottomToUse = asst.BlockBottom;
                    }
                }
                else // place immediately to the left of the block
                {
                    xStart = key.KeyShapeBlock.PinX - settings.ShapeSpaceX;
                    foreach (LayoutBlock asst in key.AssistantBlocks)
                    {
                        xToSet = xStart - asst.BlockRightOfPin;
                        asst.SetNewPin(xToSet, yBottomToUse - asst.BlockAbovePin); // yBottomToUse is the top of the block

                        // set connection points immediately!
                        asst.SetIncomingConnectionRight();
                        asst.SetOutgoingConnectionPointBottom();

                        yBottomToUse = asst.BlockBottom;
                    }
                }
                _yTopOfChildren = yBottomToUse - (settings.ShapeSpaceY / 2);
            }
            else // there are no assistants, just find where the children go...
            {
                _yTopOfChildren = key.KeyShapeBlock.Bottom - settings.ShapeSpaceY;
            }
        }

        private void _packChildren(LayoutShape key, PageLayoutSettings settings)
        {
            double left = key.KeyShapeBlock.PinX;
            double yTop = _yTopOfChildren;

            // for each child block by index (int i)
            for (int i = 0; i < key.ChildrenBlocks.Count; i++)
            {
                LayoutBlock block = key.ChildrenBlocks[i];
                yTop -= block.BlockAbovePin; // yTop now represents the PinY value to set on the block we're trying to layout
                block.SetNewPin(left, yTop);
                yTop -= block.BlockBelowPin;
            }
        }
    }
}
