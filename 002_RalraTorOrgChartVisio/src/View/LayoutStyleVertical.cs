/*
 * Stacks a position's children in a single column beside the key shape, to the right by default or
 * to the left when ShapesToRight is false, after laying out its assistants on the same side. Each
 * child block's near edge is aligned to a vertical line one avenue away from the key pin. Blocks
 * go downward, separated by half the vertical avenue.
 */
namespace RalraTor.OrgChart.Visio.View
{
    using RalraTor.OrgChart.Tools;
    using System.Linq;

    public class LayoutStyleVertical : LayoutStyleBase
    {
        /// <summary>
        /// Picks the side for both the assistants and the children column; each child's incoming
        /// connection is put on the side facing the key shape.
        /// </summary>
        public bool ShapesToRight
        {
            get;
            set;
        }

        public LayoutStyleVertical()
        {
            ShapesToRight                                               = true;
        }

        /// <summary>
        /// Exceptions are not caught here and reach the caller.
        /// </summary>
        public override void Layout(OwPositionShape parent, PageLayoutSettings settings)
        {
            LayoutShape layoutParent                                    = new LayoutShape(parent);

            if (layoutParent.AssistantBlocks.Count == 0 && layoutParent.ChildrenBlocks.Count == 0)
            {
                return;
            }

            parent.LayoutStyleObject                                    = this;

            _layoutAssistants(layoutParent, settings, ShapesToRight);

            if (layoutParent.ChildrenBlocks.Count > 0)
            {
                double x;

                if (ShapesToRight)
                {
                    x = layoutParent.KeyShapeBlock.PinX + settings.ShapeSpaceX;
                }
                else
                {
                    x = layoutParent.KeyShapeBlock.PinX - settings.ShapeSpaceX;
                }

                double y        = _yTopOfChildren;

                foreach (LayoutBlock blk in layoutParent.ChildrenBlocks)
                {
                    // Each pin drops by the block's part above the pin, and afterward y drops by
                    // its part below plus half ShapeSpaceY. From _yTopOfChildren 10, with 0.5
                    // above, 0.5 below and ShapeSpaceY 0.5, the pin lands at 9.5 and the next
                    // block starts at 8.75.
                    y                                                  -= blk.BlockAbovePin;

                    double xShp;

                    if (ShapesToRight)
                    {
                        // The block's left edge lands on x; on the left side its right edge lands
                        // on x instead.
                        xShp                = x + blk.BlockLeftOfPin;
                        blk.SetIncomingConnectionLeft();
                    }
                    else
                    {
                        xShp                = x - blk.BlockRightOfPin;
                        blk.SetIncomingConnectionRight();
                    }

                    blk.SetNewPin(xShp, y);
                    blk.SetOutgoingConnectionPointBottom();
                    blk.SetIncomingConnectorRouteStyleDefault();

                    y                                                  -= blk.BlockBelowPin + settings.ShapeSpaceY * 0.5;
                }
            }

            layoutParent.ReallyUpdatePositionsOnPageNstuff();
        }
    }
}
