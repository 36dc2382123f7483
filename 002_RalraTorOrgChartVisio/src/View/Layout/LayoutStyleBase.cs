/*
 * Provides the base for layout styles that place a position shape's assistants and children around
 * it. Each subclass's Layout builds a LayoutShape from the parent and returns early when there are
 * neither assistants nor children. It then places assistants with _layoutAssistants, which also
 * records in _yTopOfChildren the y where children begin. Finally it positions the children and
 * commits the pins with ReallyUpdatePositionsOnPageNstuff. LayoutStyleVertical stacks the children
 * in one column, offset one horizontal gap to the right or left of the key shape's pin.
 */
using System.Linq;

namespace RalraTor.OrgChart.Visio.View.Layout
{
   public abstract class LayoutStyleBase
   {
      #region Fields

      /// <summary>
      /// Y where the children start: one vertical gap below the key shape, or below the lowest
      /// assistant if there are any. Written by _layoutAssistants and read by subclasses
      /// afterwards, so it is only meaningful after that call.
      /// </summary>
      protected double _yTopOfChildren;

      #endregion

      #region Methods

      public abstract void Layout(OwPositionShape parent, PageLayoutSettings settings);

      #endregion

      #region Support methods

      protected void _layoutAssistants(LayoutShape key, 
         PageLayoutSettings settings, bool toRight)
      {
         if (key.AssistantBlocks.Count > 0)
         {
            // All assistants share one pin y, chosen so the tallest assistant's top sits a quarter
            // of the key shape's height above the key's bottom. Example: key bottom 5, height 2,
            // largest BlockAbovePin 0.75 gives y = 5 + 0.5 - 0.75 = 4.75.
            double yVal = key.KeyShapeBlock.Bottom + (key.KeyShapeBlock.Height * 0.25) -
               key.AssistantBlocks.Max(b => b.BlockAbovePin);

            double xVal;
            if (toRight)
            {

               // Going right, xVal is a cursor: each pin goes at the cursor plus the block's left
               // extent, then the cursor moves past its right extent and one gap. Example: key
               // right 4, gap 0.5, extents 1 and 1 give the pin at 5.5 and the next cursor at 7.
               xVal = key.KeyShapeBlock.Right + settings.ShapeSpaceX;

               foreach (var block in key.AssistantBlocks)
               {
                  // (2) Set the assistant's pin pos: Horizontal direction to the right;
                  //     vertical direction is aligned with the keyshape.
                  xVal = xVal + block.BlockLeftOfPin;
                  block.SetNewPin(xVal, yVal);
                  block.SetIncomingConnectionTop();
                  block.SetOutgoingConnectionPointRight();
                  xVal = xVal + block.BlockRightOfPin + settings.ShapeSpaceX;
               }
            }
            else // to the left
            {
               // Mirror of the rightward walk: the cursor starts one gap left of the key shape,
               // and each block's right extent is subtracted before its pin is set.
               xVal = key.KeyShapeBlock.Left - settings.ShapeSpaceX;

               foreach (var block in key.AssistantBlocks)
               {
                  xVal = xVal - block.BlockRightOfPin;
                  block.SetNewPin(xVal, yVal);
                  block.SetIncomingConnectionTop();  // Blocks going left get Top as their InConnPoint
                  block.SetOutgoingConnectionPointLeft();
                  xVal = xVal - block.BlockLeftOfPin - settings.ShapeSpaceX;
               }
            }
            // Children start one vertical gap below the lowest assistant bottom, whichever
            // assistant that is.
            _yTopOfChildren = key.AssistantBlocks.Min(b => b.BlockBottom) - settings.ShapeSpaceY;
         }
         else
         {
            _yTopOfChildren = key.KeyShapeBlock.Bottom - settings.ShapeSpaceY;
         }
      }

      #endregion

   }

   #region LayoutStyleNewVertical
   /// <summary>
   /// Single-column layout; ShapesToRight is true by default and picks which side of the key shape
   /// the column and the assistants go on.
   /// </summary>
   public class LayoutStyleVertical : LayoutStyleBase
   {
      #region Properties

      public bool ShapesToRight { get; set; }

      #endregion

      #region Constructor

      public LayoutStyleVertical()
         : base()
      {
         ShapesToRight = true;
      }

      #endregion

      #region Methods

      public override void Layout(OwPositionShape parent, PageLayoutSettings settings)
      {

         LayoutShape key = new LayoutShape(parent);

         // A shape with nothing under it keeps its position and does not get LayoutStyleObject
         // set.
         if ((key.AssistantBlocks.Count == 0) && (key.ChildrenBlocks.Count == 0))
            return;

         parent.LayoutStyleObject = this;

         // Figure out the positions of the AssistantBlocks, if any
         _layoutAssistants(key, settings, ShapesToRight);

         ///////// deal with the ChildrenBlocks /////////////
         if (key.ChildrenBlocks.Count > 0)
         {
            double xCenterChildrenLocation;
            if (ShapesToRight)
            {
               // The column's reference x is one horizontal gap beside the key shape's pin, not
               // beside its edge.
               xCenterChildrenLocation = key.KeyShapeBlock.PinX + settings.ShapeSpaceX;
            }
            else
            {
               xCenterChildrenLocation = key.KeyShapeBlock.PinX - settings.ShapeSpaceX;
            }

            double yVal = _yTopOfChildren;
            double xVal;
            foreach (var block in key.ChildrenBlocks)
            {
               // Each child's pin sits its above-pin extent below the running y. Afterwards y
               // drops by its below-pin extent plus half a vertical gap, so the children stack
               // without overlapping. Example: y 10, above 1, below 1, gap 0.5 gives the pin at 9
               // and the next y at 7.75.
               yVal -= block.BlockAbovePin;
               xVal = xCenterChildrenLocation;
               if (ShapesToRight)
               {
                  // Right-hand children align their left edge to the reference x; in the else
                  // branch, left-hand children align their right edge to it.
                  xVal = xVal + block.BlockLeftOfPin;
                  block.SetIncomingConnectionLeft();
               }
               else
               {
                  xVal = xCenterChildrenLocation - block.BlockRightOfPin;
                  block.SetIncomingConnectionRight();
               }
               block.SetNewPin(xVal, yVal);
               block.SetOutgoingConnectionPointBottom();
               block.SetIncomingConnectorRouteStyleDefault();
               yVal -= block.BlockBelowPin + (settings.ShapeSpaceY * 0.5);
            }
         }
         // Called last, once every block has its new pin.
         key.ReallyUpdatePositionsOnPageNstuff();
      }

      
      #endregion
   }
   #endregion
}
