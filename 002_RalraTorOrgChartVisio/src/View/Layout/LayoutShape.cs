using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using System.Windows;

namespace RalraTor.OrgChart.Visio.View.Layout {
  /// <summary>A lightweight wrapper around an OwPositionShape instance that 
  /// holds size and coordinate information about the OwPositionShape and 
  /// its descendant trees, and on how to layout the tree (as well as serves 
  /// as a spacer that prevents node collisions)</summary>
  public class LayoutShape {

    #region Public Properties

    public LayoutBlock KeyShapeBlock { get; private set; }
    public List<LayoutBlock> AssistantBlocks { get; private set; }
    public List<LayoutBlock> ChildrenBlocks { get; private set; }

    #endregion // Public Properties



    #region Constructor

    /// <summary>
    /// Assistants and children are sorted by Name, so block order, and with it the layout, stays
    /// the same however the page returns the shapes.
    /// </summary>
    public LayoutShape(OwPositionShape opShape) {

      this.KeyShapeBlock = new LayoutBlock(opShape, false);

      this.AssistantBlocks = new List<LayoutBlock>();
      foreach (OwPositionShape assty in opShape.GetAssistants().OrderBy(o => o.Name)) {
        this.AssistantBlocks.Add(new LayoutBlock(assty, true));
      }

      this.ChildrenBlocks = new List<LayoutBlock>();
      foreach (OwPositionShape child in opShape.GetChildren(false).OrderBy(o => o.Name)) {
        this.ChildrenBlocks.Add(new LayoutBlock(child, true));
      }
    }



    #endregion // Constructor



    #region Properties



    /// <summary>Layout block width needed by widest assistant</summary>
    public double WidestAssistant {
      get {
        // Max throws on an empty sequence, so a shape with no assistants reports 0 instead.
        if (this.AssistantBlocks.Count == 0) {
          return 0;
        }
        return this.AssistantBlocks.Max(b => b.BlockWidth);
      }
    }

    /// <summary>Layout block height needed by tallest assistant block</summary>
    public double TallestAssistant {
      get {
        // An empty list gives 0 here because Max would throw on it.
        if (this.AssistantBlocks.Count == 0) {
          return 0;
        }
        return this.AssistantBlocks.Max(b => b.BlockHeight);
      }
    }

    /// <summary>Layout block width needed by widest child layout block</summary>
    public double WidestChild {
      get {
        // With no children the width is 0 rather than an exception from Max.
        if (this.ChildrenBlocks.Count == 0) {
          return 0;
        }
        return this.ChildrenBlocks.Max(b => b.BlockWidth);
      }
    }

    /// <summary>Layout block height needed by tallest child layout block</summary>
    public double TallestChild {
      get {
        // With no children the height is 0 rather than an exception from Max.
        if (this.ChildrenBlocks.Count == 0) {
          return 0;
        }
        return this.ChildrenBlocks.Max(b => b.BlockHeight);
      }
    }
    #endregion // Properties



    #region Apply Positioning recursively

    /// <summary>Responsible for moving the shape to the coordinates targetted by
    /// the layout blocks to produce the actual layout on a Visio page; only really
    /// needs to be performed on the top block, since it is recursive.</summary>
    /// <remarks>Since position cells of all the blocks (shapes) in a layout tree 
    /// depend in some way on the positions of several other LayoutBlocks in the tree,
    /// together with allowance for connectors that do not have shapes in the LayoutBlock
    /// objects in memory, these shape positions (visio.cells.x and .y) are updated 
    /// recursively, after the memory-based layout decisions have been made.</remarks>
    public void ReallyUpdatePositionsOnPageNstuff() {
      // The key shape is placed first, then the assistants, then the children, each block applying
      // its own stored target coordinates.
      this.KeyShapeBlock.ReallyUpdatePositionsOnPageNstuff();

      foreach (LayoutBlock lb in this.AssistantBlocks) {
        lb.ReallyUpdatePositionsOnPageNstuff();
      }
      foreach (LayoutBlock lb in this.ChildrenBlocks) {
        lb.ReallyUpdatePositionsOnPageNstuff();
      }
    }
    #endregion // Apply Positioning recursively



  }

}
