using System;
using System.Collections.Generic;
using System.Linq;
using RalraTor.OrgChart.Visio.Extensions;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.View.Layout;
using System.Linq.Expressions;

namespace RalraTor.OrgChart.Visio.View.Layout {
	/// <summary>
	/// Lays out the children of a position in a grid of ColumnCt columns, filled row by row, with
	/// the grid centred under the parent's pin.
	/// </summary>
	public class LayoutStyleColumns : LayoutStyleBase {
		#region Fields
		#endregion //Fields

		#region Properties
		/// <summary>
		/// defines how many columns the descendants are laid out into.
		/// </summary>
		public short ColumnCt { get; set; }
		#endregion //Properties

		#region Ctors
		public LayoutStyleColumns()
			: base() {
			this.ColumnCt = 2;
		} 
		#endregion	//Ctors

		#region Public Methods
		/// <summary>
		/// Does nothing for a position with no assistants and no children. The page is changed only
		/// once, by the final ReallyUpdatePositionsOnPageNstuff call.
		/// </summary>
		public override void Layout(OwPositionShape parent, PageLayoutSettings settings) {
			LayoutShape lineShape = new LayoutShape(parent);
			if (lineShape.AssistantBlocks.Count == 0 && lineShape.ChildrenBlocks.Count == 0) {
				//don't layout an object didn't have any descendants.
				return;
			}
			parent.LayoutStyleObject = this;
			// Keeps the column count from exceeding the number of children, so a position with one
			// child gets a single column.
			short cols = (short)Math.Min(this.ColumnCt, parent.GetChildren(false).Count);
			// block the assistants out ... no changes are made to the assistants
			_layoutAssistants(lineShape, settings, true);
			BlockMatrix bm = new BlockMatrix(lineShape.ChildrenBlocks, cols);
			// The grid starts to the left of the parent's pin by the widths of the left half of
			// the columns plus half a gap for each column after the first. For example, with 2
			// columns, a left column 2 wide and ShapeSpaceX 0.5, x = PinX - 2.25.
			double width = bm.LeftWidth() + ((bm.ColumnCt - 1) * settings.ShapeSpaceX * 0.5);
			double x = lineShape.KeyShapeBlock.PinX - width;
			double y = _yTopOfChildren;
			foreach (BlockLine row in bm.Rows) {
				if (row.Count == 0) continue; // assistants but no children: the one row is empty
				// Steps down by the tallest part of the row above its pins, so every block in the
				// row shares the same PinY.
				y -= row.Max(b => b.BlockAbovePin);
				short iCol = 0;
				double xx = x;
				foreach (LayoutBlock lb in row) {
					BlockLine col = bm.Cols[iCol];
					// Each block is centred on the pin of its column's widest block, so the
					// columns line up from one row to the next.
					xx += col.WidestBlock().BlockLeftOfPin;
					lb.SetNewPin(xx, y);
					_setConnectionPoints(lb, iCol);
					iCol++;
					xx += col.WidestBlock().BlockRightOfPin + settings.ShapeSpaceX;
				}
				// Moves from the pins below the lowest block bottom in the row plus the vertical gap
				// before starting the next row.
				y -= row.Max(b => b.BlockBelowPin) + settings.ShapeSpaceY;
			}
			lineShape.ReallyUpdatePositionsOnPageNstuff();
		}

		private void _setConnectionPoints(LayoutBlock b, short colIndex) {
			// With two columns the connectors enter from the inner side: the right side for column
			// 0 and the left side for column 1. Any other column count enters from the top.
			if (this.ColumnCt == 2) {
				if (colIndex == 0) {
					b.SetIncomingConnectionRight();
				} else {
					b.SetIncomingConnectionLeft();
				}
			} else {
				b.SetIncomingConnectionTop();
			}
			b.SetOutgoingConnectionPointBottom();
			b.SetIncomingConnectorRouteStyleDefault();
		}
		#endregion	//Public Methods

		class BlockMatrix {
			#region Fields
			private List<BlockLine> _cols;
			private List<BlockLine> _rows;
			#endregion //Fields

			#region Ctors
			/// <summary>
			/// Places blocks row by row. For example, 5 blocks in 2 columns give rows
			/// [0,1],[2,3],[4] and columns [0,2,4],[1,3]. The last row can be shorter than the
			/// others.
			/// </summary>
			public BlockMatrix(List<LayoutBlock> blocks, short columns) {
				_cols = new List<BlockLine>();
				_rows = new List<BlockLine>();
				short iColCur = 0;
				for (int i = 0; i < columns; i++) {
					_cols.Add(new BlockLine());
				}
				short iRowCur = 0;
				_rows.Add(new BlockLine());
				foreach (LayoutBlock lb in blocks) {
					_cols[iColCur].Add(lb);
					if (_rows.Count < iRowCur + 1) {
						_rows.Add(new BlockLine());
					}
					_rows[iRowCur].Add(lb);
					iColCur++;
					if (iColCur == columns) {
						iColCur = 0;
						iRowCur++;
					}
				}
			} 
			#endregion //Ctors

			#region Properties
			public List<BlockLine> Rows {
				get { return _rows; }
			}

			public List<BlockLine> Cols {
				get { return _cols; }
			}

			public int ColumnCt {
				get { return _cols.Count; }
			}

			public BlockLine Row(int iRow) {
				return _rows[iRow];
			}
			#endregion //Properties

			#region Public Methods
			public double TotalWidth() {
				return _cols.Sum(c => c.Widest());
			}
			/// <summary>
			/// Sums the widest block of the columns left of the middle, and half of the centre
			/// column when the count is odd: with 3 columns column 0 and half of column 1.
			/// </summary>
			public double LeftWidth() {
				double total = 0.0;
				int iMid = (int)(this.ColumnCt * 0.5);
				for (int i = 0; i < iMid; i++) {
					total += _cols[i].Widest();
				}
				if (this.ColumnCt % 2 == 1) total += _cols[iMid].Widest() * 0.5;
				return total;
			} 
			#endregion //Public Methods

		}

		class BlockLine : List<LayoutBlock> {
			/// <summary>
			/// Max throws on an empty line. The rows and columns built by BlockMatrix are only
			/// empty when there are no blocks.
			/// </summary>
			public double Tallest() {
				return this.Max(b => b.BlockHeight);
			}
			public double Widest() {
				return this.Max(b => b.BlockWidth);
			}
			/// <summary>
			/// Returns null for an empty line. On ties the earliest block wins.
			/// </summary>
			public LayoutBlock WidestBlock() {
				if (this.Count == 0) {
					return null;
				}
				LayoutBlock lbRet = this[0];
				foreach (LayoutBlock lb in this) {
					if (lb.BlockWidth > lbRet.BlockWidth) {
						lbRet = lb;
					}
				}
				return lbRet;
			}

		}
	}
}
