using System;
using System.Collections.Generic;
using System.Linq;

namespace RalraTor.OrgChart.Visio.View
{
    public class LayoutShape
    {
        public LayoutBlock KeyShapeBlock { get; private set; }
        public List<LayoutBlock> AssistantBlocks { get; private set; }
        public List<LayoutBlock> ChildrenBlocks { get; private set; }

        public LayoutShape(OwPositionShape opShape)
        {
            // create the key block
            KeyShapeBlock = new LayoutBlock(opShape, getDescendantMetrics: false);

            // create the assistant blocks
            AssistantBlocks = new List<LayoutBlock>();
            foreach (OwPositionShape assistant in opShape.GetAssistants().OrderBy(o => o.SortValue))
            {
                AssistantBlocks.Add(new LayoutBlock(assistant, getDescendantMetrics: true));
            }

            // create the child blocks
            ChildrenBlocks = new List<LayoutBlock>();
            foreach (OwPositionShape child in opShape.GetChildren(includeAssistants: false).OrderBy(o => o.SortValue))
            {
                ChildrenBlocks.Add(new LayoutBlock(child, getDescendantMetrics: true));
            }
        }

        public double WidestAssistant
        {
            get
            {
                if (AssistantBlocks.Count == 0)
                {
                    return 0.0;
                }

                return AssistantBlocks.Max(b => b.BlockWidth);
            }
        }

        public double TallestAssistant
        {
            get
            {
                if (AssistantBlocks.Count == 0)
                {
                    return 0.0;
                }

                return AssistantBlocks.Max(b => b.BlockHeight);
            }
        }

        public double WidestChild
        {
            get
            {
                if (ChildrenBlocks.Count == 0)
                {
                    return 0.0;
                }

                return ChildrenBlocks.Max(b => b.BlockWidth);
            }
        }

        public double TallestChild
        {
            get
            {
                if (ChildrenBlocks.Count == 0)
                {
                    return 0.0;
                }

                return ChildrenBlocks.Max(b => b.BlockHeight);
            }
        }

        public void ReallyUpdatePositionsOnPageNstuff()
        {
            KeyShapeBlock.ReallyUpdatePositionsOnPageNstuff();

            foreach (LayoutBlock asst in AssistantBlocks)
            {
                asst.ReallyUpdatePositionsOnPageNstuff();
            }

            foreach (LayoutBlock child in ChildrenBlocks)
            {
                child.ReallyUpdatePositionsOnPageNstuff();
            }
        }
    }

    public abstract class LayoutStyleBase
    {
        protected double _yTopOfChildren;

        public abstract void Layout(OwPositionShape parent, PageLayoutSettings settings);

        protected void _layoutAssistants(LayoutShape key, PageLayoutSettings settings, bool toRight)
        {
            if (key.AssistantBlocks.Count > 0)
            {
                double xStart;

                double yBottomToUse = key.KeyShapeBlock.Bottom + (key.KeyShapeBlock.Height / 4) - key.AssistantBlocks.Max(b => b.BlockAbovePin);

                if (toRight) // place immediately to the right of the block
                {
                    xStart = key.KeyShapeBlock.Right + settings.ShapeSpaceX;
                    foreach (LayoutBlock asst in key.AssistantBlocks)
                    {
                        xStart += asst.BlockLeftOfPin;
                        asst.SetNewPin(xStart, yBottomToUse);
                        asst.SetIncomingConnectionTop();
                        asst.SetOutgoingConnectionPointRight();
                        xStart += (asst.BlockRightOfPin + settings.ShapeSpaceX);
                    }
                }
                else // place immediately to the left of the block
                {
                    xStart = key.KeyShapeBlock.Left - settings.ShapeSpaceX;
                    foreach (LayoutBlock asst in key.AssistantBlocks)
                    {
                        xStart -= asst.BlockRightOfPin;
                        asst.SetNewPin(xStart, yBottomToUse);
                        asst.SetIncomingConnectionTop();
                        asst.SetOutgoingConnectionPointLeft();
                        xStart -= (asst.BlockLeftOfPin + settings.ShapeSpaceX);
                    }
                }

                _yTopOfChildren = key.AssistantBlocks.Min(b => b.BlockBottom) - settings.ShapeSpaceY;
            }
            else // there are no assistants, just find where the children go...
            {
                _yTopOfChildren = key.KeyShapeBlock.Bottom - settings.ShapeSpaceY;
            }
        }
    }

    public class LayoutStyleColumns : LayoutStyleBase
    {
        public short ColumnCt { get; set; }

        #region Inner Classes
        private class BlockMatrix
        {
            private List<BlockLine> _cols;
            public List<BlockLine> Rows { get { return _rows; } }
            public List<BlockLine> Cols { get { return _cols; } }
            private List<BlockLine> _rows;

            public int ColumnCt { get { return _cols.Count; } }
            public BlockLine Row(int iRow) { return _rows[iRow]; }

            public BlockMatrix(List<LayoutBlock> blocks, short columns)
            {
                _cols = new List<BlockLine>();
                _rows = new List<BlockLine>();

                short colIx = 0;
                // init the cols in the matrix to the # of columns
                for (int i = 0; i < columns; i++)
                {
                    _cols.Add(new BlockLine());
                }

                short rowIx = 0;
                _rows.Add(new BlockLine());

                foreach (LayoutBlock block in blocks)
                {
                    // add the block to its appropriate column
                    _cols[colIx].Add(block);

                    // init the required # of rows
                    if (_rows.Count < (rowIx + 1))
                    {
                        _rows.Add(new BlockLine());
                    }
                    
                    // add the block to its appropriate row...
                    _rows[rowIx].Add(block);

                    // advance column for the next block...
                    colIx++;

                    // when colIx = Columns, goto next column 0 and advance to next row
                    if (colIx == columns)
                    {
                        colIx = 0;
                        rowIx++;
                    }
                }
            }

            // returns a double indicating the total width for all the columns
            public double TotalWidth()
            {
                return _cols.Sum(c => c.Widest());
            }

            // Example of how TotalWidth is determined:
            //
            //  Width0 + Width1 + Width2 + Width3 + Width4 + Width5 = TotalWidth
            //       2 +      5 +      6 +      2 +     10 +      3 = 28 <-- sample values
            //
            // Returns the sum of half the width for the middle of the line.
            // In this instance, because we know there are 6 columns
            // this function will return the sum of the width of the first 3 columns:
            // 2 + 5 + 6 = 13, col0 + col1 + col2 = result
            public double LeftWidth()
            {
                double total = 0.0;
                int iHalf = (int)(ColumnCt * 0.5);
                for (int i = 0; i < iHalf; i++)
                {
                    total += _cols[i].Widest();
                }
                if (ColumnCt % 2 == 1) total += _cols[iHalf].Widest() * 0.5; // odd count (fewer children than columns): the middle line runs through the middle column
                return total;
            }
        }

        private class BlockLine : List<LayoutBlock>
        {
            public double Tallest()
            {
                return this.Max(b => b.BlockHeight);
            }

            public double Widest()
            {
                return this.Max(b => b.BlockWidth);
            }

            public LayoutBlock WidestBlock()
            {
                if (this.Count == 0) return null;

                LayoutBlock widest = this[0];
                foreach(LayoutBlock b in this)
                {
                    if (b.BlockWidth > widest.BlockWidth)
                    {
                        widest = b;
                    }
                }
                return widest;
            }
        }
        #endregion

        public LayoutStyleColumns()
        {
            // set defaults
            ColumnCt = 2;
        }

        public override void Layout(OwPositionShape parent, PageLayoutSettings settings)
        {
            // create a LayoutShape
            LayoutShape key = new LayoutShape(parent);
            if (key.AssistantBlocks.Count == 0 && key.ChildrenBlocks.Count == 0) return; // nothing to do here...

            // set the layout 'style' on the Master for repeatability...
            parent.LayoutStyleObject = this;

            // cannot have more columns than children!
            short columns = (short)Math.Min(ColumnCt, parent.GetChildren(false).Count);

            // Assistants are always to the right (in this style)
            _layoutAssistants(key, settings, toRight: true);

            // create a matrix from the nodes
            BlockMatrix matrix = new BlockMatrix(key.ChildrenBlocks, columns); 

            // total width / 2 == half width
            double halfWidth = matrix.LeftWidth() + (matrix.ColumnCt - 1) * (settings.ShapeSpaceX * 0.5); // -1 because there are n-1 spaces between n widths !!
            double left = key.KeyShapeBlock.PinX - halfWidth;
            double yTop = _yTopOfChildren; // assign from layoutAssistants
            
            // for each row
            foreach (BlockLine row in matrix.Rows)
            {
                if (row.Count == 0) continue;

                yTop -= row.Max(b => b.BlockAbovePin); // yTop now represents the PinY value to set on the block we're trying to layout
                // for each block in the current row...
                short colIx = 0;
                double x = left; // start on the left
                foreach (LayoutBlock block in row)
                {
                    // get the column that this block uses for widths
                    BlockLine col = matrix.Cols[colIx];

                    // add the colWidth. This is the total width accounting for the 'exvelope' block
                    x += col.WidestBlock().BlockLeftOfPin;

                    block.SetNewPin(x, yTop);

                    _setConnectionPoints(block, colIx, matrix.ColumnCt);

                    colIx++;

                    x += (col.WidestBlock().BlockRightOfPin + settings.ShapeSpaceX);
                }
                // when we're all done with the sub-row we need to advance to the next row start
                // the lowest bottom below the pins determines the y of the topmost point of the next sub-row
                yTop -= (row.Max(b => b.BlockBelowPin) + settings.ShapeSpaceY);
            }

            key.ReallyUpdatePositionsOnPageNstuff();
        }

        private void _setConnectionPoints(LayoutBlock b, short colIndex, int columnsLaidOut)
        {
            if (columnsLaidOut == 2) // the columns actually used: a lone child is entered from the top
            {
                if (colIndex == 0)
                {
                    b.SetIncomingConnectionRight();
                }
                else
                {
                    b.SetIncomingConnectionLeft();
                }
            }
            else
            {
                b.SetIncomingConnectionTop();
            }

            b.SetOutgoingConnectionPointBottom();
            b.SetIncomingConnectorRouteStyleDefault();
        }
    }
}
