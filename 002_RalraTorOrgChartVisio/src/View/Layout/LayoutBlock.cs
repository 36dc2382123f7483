using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Interop.Visio.VisioUtils;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.ShapeSheetWrapper;

namespace RalraTor.OrgChart.Visio.View.Layout {
	/// <summary>
	/// A LayoutBlock represents a position shape and its children (usually, although maybe not the descendants).  The block has a width 
	/// and height of the combined space required to fit the position and its children.  Two other properties of the block are the child 
	/// pin x and child pin y -- the joint xy point that will connect to its parent.
	/// </summary>
	public class LayoutBlock {
		#region Fields
		private OwPositionShape _opShp;
		private int _id;
		private List<int> _idAssistants;
		private List<int> _idDescendants;
		private double _originalPinX, _originalPinY;
		private double _deltaX, _deltaY;
		private double _dx_KeyAndAsstsBlockFromKeyLeft;
		private double _dx_KeyAndAsstsBlockFromKeyRight;
		private double _dy_KeyAndAsstsBlockFromKeyTop;
		private double _dy_KeyAndAsstsBlockFromKeyBottom;
		#endregion	//Fields

		#region Properties

		/// <summary>
		/// the width of the key shape by itself -- a shape with assistants will have a block width larger then the shape width.
		/// </summary>
		public double Width { get; private set; }

		/// <summary>
		/// the height of the key shape -- a shape with assistants will have a block height larger then the shape height.
		/// </summary>
		public double Height { get; private set; }

		/// <summary>
		/// In a top-down organization, the block pin x is the horizontal center of the block as shown by the Block property of 
		/// the PositionShape for a key shape by itself and including assistant shapes for a block with assistants
		/// </summary>
		public double PinX { get; private set; }

		/// <summary>
		/// In a top-down organization, the block pin y is the top of the key shape.
		/// </summary>
		public double PinY { get; private set; }

		/// <summary>
		/// the left side of key shape by itself
		/// </summary>
		public double Left { get; private set; }

		/// <summary>
		/// the top of the shape -- PinY of the Key shape (this is also the TOP of the BLOCK, because the block is the 
		/// key shape and the block are aligned on the top)
		/// </summary>
		public double Top { get; private set; }

		/// <summary>
		/// the right side of key shape by itself
		/// </summary>
		public double Right { get; private set; }

		/// <summary>
		/// the bottom of the shape by itself -- PinY minus Height of Key shape
		/// </summary>
		public double Bottom { get; private set; }

		/// <summary>
		/// the full width of the block -- if there are assistants, this is the width of the key shape and the assistants
		/// </summary>
		public double BlockWidth { get; private set; }

		/// <summary>
		/// the height of the block -- if there are assistants, this is the height of the key shape and the assistants
		/// NOTE:  this does not include height of children
		/// </summary>
		public double BlockHeight { get; private set; }

		/// <summary>
		/// the left side of the block -- if there are assistants, this is the left side of the key shape and the assistants
		/// </summary>
		public double BlockLeft { get; private set; }

		/// <summary>
		/// the top of the block -- if there are assistants, this is the top of the key shape and the assistants (note that this
		/// is the same as top because they are top aligned)
		/// </summary>
		public double BlockTop { get; private set; }

		/// <summary>
		/// the right side of the block -- if there are assistants, this is the right side of the key shape and the assistants
		/// </summary>
		public double BlockRight { get; private set; }

		/// <summary>
		/// the bottom of the block -- if there are assistants, this is the bottom of the key shape or the assistants (note that 
		/// this is the same as Bottom because they are top aligned)
		/// </summary>
		public double BlockBottom { get; private set; }

		/// <summary>
		/// the distance that the block extends leftward from the pin
		/// </summary>
		public double BlockLeftOfPin { get { return PinX - BlockLeft; } }

		/// <summary>
		/// the distance that the block extends rightward from the pin
		/// </summary>
		public double BlockRightOfPin { get { return BlockRight - PinX; } }

		/// <summary>
		/// The distance that the top of the block is above the pin -- probably zero.
		/// </summary>
		public double BlockAbovePin { get { return BlockTop - PinY; } }

		/// <summary>
		/// The distance that the bottom of the block is below the pin -- probably the heigt of the shape itself -- if there are 
		/// assistants, need the height of the key shape itself
		/// </summary>
		public double BlockBelowPin { get { return PinY - BlockBottom; } }

		/// <summary>
		/// Some blocks have assistants, which constitute a vertical list under the KeyShape.  The block pin xy marks the 
		/// location top-center of the key shape, and the assistant shapes are positioned under, and centered, 
		/// beneath the keyshape.  
		/// 
		/// Because the bounding box of the Key Shape differs from the bounding box of the key shape and its assistants as 
		/// a group, special width and height properties account for this information.
		/// </summary>
		public bool HasAssistants {
			get;
			private set;
		}

		public bool HasChildren {
			get;
			private set;
		}

		public double KeyAndAsstsBlockLeftOfPin {
			get { return PinX - (Left + _dx_KeyAndAsstsBlockFromKeyLeft); }
		}
		public double KeyAndAsstsBlockRightOfPin {
			get { return (Right + _dx_KeyAndAsstsBlockFromKeyRight) - PinX; }
		}
		public double KeyAndAsstsBlockAbovePin {
			get { return (Top + _dy_KeyAndAsstsBlockFromKeyTop) - PinY; }
		}
		public double KeyAndAsstsBlockBelowPin {
			get { return PinY - (Bottom + _dy_KeyAndAsstsBlockFromKeyBottom); }
		}
		public double KeyAndAsstsBlockLeft {
			get { return Left + _dx_KeyAndAsstsBlockFromKeyLeft; }
		}
		public double KeyAndAsstsBlockRight {
			get { return Right + _dx_KeyAndAsstsBlockFromKeyRight; }
		}
		public double KeyAndAsstsBlockTop {
			get { return Top + _dy_KeyAndAsstsBlockFromKeyTop; }
		}
		public double KeyAndAsstsBlockBottom {
			get { return Bottom + _dy_KeyAndAsstsBlockFromKeyBottom; }
		}
		/// <summary>
		/// horizontal distance between the left-most point of the key shape and assistants and the left-most point 
		/// of the block (assistants and the descendants)
		/// </summary>
		public double BlockLeftOfKeyAndAssts {
			get { return Left + _dx_KeyAndAsstsBlockFromKeyLeft - BlockLeft; }
		}
		/// <summary>
		/// horizontal distance between the right-most point of the key shape and assistants and the right-most point of the block 
		/// (assistants and the descendants)
		/// </summary>
		public double BlockRightOfKeyAndAssts {
			get { return BlockRight - (Right + _dx_KeyAndAsstsBlockFromKeyRight); }
		}
		#endregion //Properties

		#region Ctors
		/// <summary>
		/// Builds the key-shape box first, then the whole block, then the key-and-assistants
		/// offsets; each step reads values the one before it sets. When getDescendantMetrics is
		/// false the assistant and descendant lists stay empty, so HasAssistants and HasChildren
		/// are false.
		/// </summary>
		public LayoutBlock(OwPositionShape opKeyShape, bool getDescendantMetrics) {
			_opShp = opKeyShape;
			_id = opKeyShape.Shape.ID;
			_idAssistants = new List<int>();
			_idDescendants = new List<int>();
			// Must come before the block metrics, because a block with no descendants copies the
			// key shape's box unchanged.
			_initKeyShapeMetrics();
			if (getDescendantMetrics) {
				_initBlockMetrics();
			} else {
				_initBlockMetricsForNoDescendants();
			}
			// These flags follow from the lists filled just above, so they have to be set after
			// the block metrics.
			HasAssistants = _idAssistants.Count > 0;
			HasChildren = _idDescendants.Count > 0;
			// Runs last because it needs the assistant ids and the key shape's Left, Right, Top
			// and Bottom.
			_setKeyAndAsstsMetrics();
		} 
		#endregion	//Ctors

		#region Public Methods
		/// <summary>
		/// Adds the x pin of this shape and shapes attached to it to the ss
		/// </summary>
		/// <param name="ms"></param>
		public void AddResultsToSetter(MultiSetter ms) {
			// Assistants get only the block's PinX, so they stay centred on the key shape while
			// keeping their own PinY. Descendants are not added here at all.
			ms.AddResult(new SSRC_Cell((short)_id, Cells_SRC.PinX), this.PinX);
			ms.AddResult(new SSRC_Cell((short)_id, Cells_SRC.PinY), this.PinY);
			foreach (int a in _idAssistants) {
				ms.AddResult(new SSRC_Cell((short)a, Cells_SRC.PinX), this.PinX);
			}
		}

		/// <summary>
		/// move all the stuff using visio selections and methods (kind of slowish)
		/// </summary>
		public void ReallyUpdatePositionsOnPageNstuff() {
			// The accumulated _deltaX and _deltaY are applied once to the key shape, its
			// assistants and its descendants together, so the whole subtree keeps its relative
			// layout.
			Selection selAll = _opShp.Shape.ContainingPage.CreateEmptySelection();
			selAll.Select(_opShp.Shape);
			selAll.SelectFromIDsAdditive(_idAssistants);
			selAll.SelectFromIDsAdditive(_idDescendants);
			selAll.Move(_deltaX, _deltaY);
		}

		/// <summary>
		/// Moves every edge by the same offset so the key box and the block box keep their size.
		/// The offset also adds to the pending delta that ReallyUpdatePositionsOnPageNstuff
		/// applies. For example, with PinX 3 and a new x of 4, Left, Right, BlockLeft and
		/// BlockRight each grow by 1 and _deltaX grows by 1.
		/// </summary>
		public void SetNewPin(double x, double y) {
			double dx = x - PinX;
			double dy = y - PinY;
			_deltaX += dx;
			_deltaY += dy;
			PinX = x;
			PinY = y;
			Left += dx;
			Right += dx;
			Top += dy;
			Bottom += dy;
			BlockLeft += dx;
			BlockRight += dx;
			BlockTop += dy;
			BlockBottom += dy;
		}

		public void SetNewPinByChange(double dx, double dy) {
			double x = PinX + dx;
			double y = PinY + dy;
			SetNewPin(x, y);
		}

		/// <summary>
		/// Horizontal-only form of SetNewPin. The vertical edges and _deltaY are left as they are.
		/// </summary>
		public void SetNewPinX(double x) {
			double dx = x - PinX;
			_deltaX += dx;
			PinX = x;
			Left += dx;
			Right += dx;
			BlockLeft += dx;
			BlockRight += dx;
		}

		/// <summary>
		/// Vertical-only form of SetNewPin. The horizontal edges and _deltaX are left as they are.
		/// </summary>
		public void SetNewPinY(double y) {
			double dy = y - PinY;
			_deltaY += dy;
			PinY = y;
			Top += dy;
			Bottom += dy;
			BlockTop += dy;
			BlockBottom += dy;
		}

		public void SetIncomingConnectionLeft() {
			_moveIncomingConnector(ConnectionPoints.Left);
		}
		public void SetIncomingConnectionTop() {
			_moveIncomingConnector(ConnectionPoints.Top);
		}
		public void SetIncomingConnectionRight() {
			_moveIncomingConnector(ConnectionPoints.Right);
		}
		public void SetOutgoingConnectionPointBottom() {
			_moveOutgoingConnector(ConnectionPoints.Bottom);
		}
		public void SetOutgoingConnectionPointLeft() {
			_moveOutgoingConnector(ConnectionPoints.Left);
		}
		public void SetOutgoingConnectionPointRight() {
			_moveOutgoingConnector(ConnectionPoints.Right);
		}
		/// <summary>
		/// Does nothing when the shape has no solid incoming connection.
		/// </summary>
		public void SetIncomingConnectorRouteStyleDefault() {
			OwConnection oc = _getFirstConnectionNotDotted(OwConnection.ConnectionDirection.In);
			if (oc != null) {
				oc.Connector.SetRouteStyleDefault();
			}
		}

		public void SetIncomingConnectorRouteStyleStraight() {
			OwConnection oc = _getFirstConnectionNotDotted(OwConnection.ConnectionDirection.In);
			if (oc != null) {
				oc.Connector.SetRouteStyleForSingleColumnCompactList();
			}
		}

		/// <summary>
		/// Returns the first connection that is incoming and not dotted, or null when there is none
		/// or the shape has no connections.
		/// </summary>
		private OwConnection _getFirstConnectionNotDotted(OwConnection.ConnectionDirection direction) {
			OwConnections ocs = _opShp.GetConnections();
			if (ocs == null) {
				return null;
			}
			foreach (OwConnection oc in ocs) {
				if (oc.Direction == OwConnection.ConnectionDirection.In && !oc.IsDottedLine) {
					return oc;
				}
			}
			return null;
		}

		/// <summary>
		/// The connector's end is re-glued at the point cp on this block's own position shape.
		/// </summary>
		private void _moveIncomingConnector(ConnectionPoints cp) {
			OwConnection oc = _getFirstConnectionNotDotted(OwConnection.ConnectionDirection.In);
			if (oc != null) {
				oc.Connector.MoveEndGluePoint(oc.PositionShape.Shape.ID, cp);
			}
		}

		/// <summary>
		/// The connector's begin is re-glued at the point cp on the shape at the other end of the
		/// connection.
		/// </summary>
		private void _moveOutgoingConnector(ConnectionPoints cp) {
			OwConnection oc = _getFirstConnectionNotDotted(OwConnection.ConnectionDirection.In);
			if (oc != null) {
				oc.Connector.MoveBeginGluePoint(oc.PositionAtOtherEnd.Shape.ID, cp);
			}
		}
		#endregion //Public

		#region Private Methods
		/// <summary>
		/// get the key shape metrics -- used individually if there are no descendants, and used in determinging the whole block 
		/// metrics if there are descendants
		/// </summary>
		private void _initKeyShapeMetrics() {
			// The pin is taken as the top-centre of the key shape, which is why Top equals PinY
			// and Bottom is PinY minus Height.
			Shape shp = _opShp.Shape;
			this.PinX = shp.Cell_PinX().ResultIU;
			this.PinY = shp.Cell_PinY().ResultIU;
			this._originalPinX = PinX;
			this._originalPinY = PinY;
			// A shape with a data graphic takes its box from BoundingBox, so the graphic's extent
			// is counted in the key shape's size.
			if (shp.DataGraphic == null) {
				this.Width = shp.Cell_Width().ResultIU;
				this.Height = shp.Cell_Height().ResultIU;
				this.Left = PinX - (this.Width * 0.5);
				this.Right = PinX + (this.Width * 0.5);
				this.Top = this.PinY;
				this.Bottom = this.PinY - this.Height;
			} else {
				short flgs = (short)BoundingBoxFlags.VisBoundingExtents;
				double left, bottom, right, top;
				shp.BoundingBox(flgs, out left, out bottom, out right, out top);
				this.Width = Math.Abs(right - left);
				this.Height = Math.Abs(top - bottom);
				this.Left = left;
				this.Right = right;
				this.Top = top;
				this.Bottom = bottom;
			}
		}

		/// <summary>
		/// Fills the assistant and descendant id lists as a side effect, and both lists are read
		/// after this call. The block box covers the key shape and all of them.
		/// </summary>
		private void _initBlockMetrics() {
			Selection descendants = _opShp.Shape.ContainingPage.CreateEmptySelection();
			foreach (OwPositionShape opshp in _opShp.GetDescendants(false)) {
				Shape shp = opshp.Shape;
				descendants.Select(shp);
				if (opshp.IsAssistant) {
					_idAssistants.Add(shp.ID);
				} else {
					_idDescendants.Add(shp.ID);
				}
			}
			// With nothing below the key shape, the block is just the key shape.
			if (descendants.Count == 0) {
				_initBlockMetricsForNoDescendants();
			} else {
				// also add myself
				descendants.Select(_opShp.Shape);
				_setBoundsFromSelection(descendants, this);
			}
		}

		private void _setBoundsFromSelection(Selection sel, LayoutBlock blk) {
			short flags = (short)BoundingBoxFlags.VisBoundingExtents;
			double left, bottom, right, top;
			sel.BoundingBox(flags, out left, out bottom, out right, out top);
			blk.BlockWidth = right - left;
			blk.BlockHeight = top - bottom;
			blk.BlockLeft = left;
			blk.BlockTop = top;
			blk.BlockRight = right;
			blk.BlockBottom = bottom;
		}


		private void _initBlockMetricsForNoDescendants() {
			BlockWidth = Width;
			BlockHeight = Height;
			BlockLeft = Left;
			BlockTop = Top;
			BlockRight = Right;
			BlockBottom = Bottom;
		}

		/// <summary>
		/// Stores the key-and-assistants box as offsets from the key shape's edges rather than as
		/// absolute values. This lets the KeyAndAssts properties follow the shape after SetNewPin
		/// moves Left, Right, Top and Bottom. For example, an assistant box reaching 0.5 further
		/// left gives _dx_KeyAndAsstsBlockFromKeyLeft = -0.5.
		/// </summary>
		private void _setKeyAndAsstsMetrics() {
			if (_idAssistants.Count > 0) {
				Selection keyAndAssts = _opShp.Shape.ContainingPage.CreateEmptySelection();
				keyAndAssts.SelectFromIDs(_idAssistants);
				keyAndAssts.Select(_opShp.Shape);
				short flags = (short)BoundingBoxFlags.VisBoundingExtents;
				double left, bottom, right, top;
				keyAndAssts.BoundingBox(flags, out left, out bottom, out right, out top);
				_dx_KeyAndAsstsBlockFromKeyLeft = (left - Left);
				_dx_KeyAndAsstsBlockFromKeyRight = (right - Right);
				_dy_KeyAndAsstsBlockFromKeyTop = (top - Top);
				_dy_KeyAndAsstsBlockFromKeyBottom = (bottom - Bottom);
			} else {
				// With no assistants the key-and-assistants box is the key shape's own box.
				_dx_KeyAndAsstsBlockFromKeyLeft = 0;
				_dx_KeyAndAsstsBlockFromKeyRight = 0;
				_dy_KeyAndAsstsBlockFromKeyTop = 0;
				_dy_KeyAndAsstsBlockFromKeyBottom = 0;
			}
		}
		#endregion //Private
	}
}
