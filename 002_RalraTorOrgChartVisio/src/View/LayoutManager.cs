/*
 * Lays out org chart position shapes on a Visio page. LayoutBlock measures a key shape, its
 * assistants and its descendants, and tracks pin moves. LayoutBlock2 measures and moves a whole
 * selection as one unit. LayoutManager runs the layout styles over shapes, selections, trees or
 * the whole page, then lays out the affected superiors again and updates team frames. Every public
 * layout entry point except LayoutPage does nothing unless ForceLayout is set or the document's
 * auto-layout flag is on; LayoutPage relies on LayoutWholeTree for that check. The flag is cached
 * per Document in a static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Interop.Visio.VisioUtils;
using RalraTor.OrgChart.Visio.ShapeSheetWrapper;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Tools;

namespace RalraTor.OrgChart.Visio.View
{
	/// <summary>
	/// Holds the measured extents of one key shape, of its whole block (the key plus all its
	/// descendants) and of its key-plus-assistants box. It lets callers move the pin in memory
	/// while an accumulated delta is kept for a later page move.
	/// </summary>
	public class LayoutBlock
	{
		#region Fields & Properties

		/// <summary>
		/// Key shape whose pin, connectors and descendants this block describes.
		/// </summary>
		private OwPositionShape _opShp;
		private int _id;
		/// <summary>
		/// Shape IDs of assistant descendants, kept apart from other descendants because
		/// AddResultsToSetter writes only PinX for them.
		/// </summary>
		private List<int> _idAssistants;
		private List<int> _idDescendants;
		private double _originalPinX;
		private double _originalPinY;
		/// <summary>
		/// Running totals of every pin change since construction; ReallyUpdatePositionsOnPageNstuff
		/// moves the shapes by these amounts.
		/// </summary>
		private double _deltaX;
		private double _deltaY;					
		/// <summary>
		/// Offsets of the key-plus-assistants bounding box from the key's own edges, all zero when
		/// there are no assistants. They are relative, so the KeyAndAssts properties stay correct
		/// after the pin moves.
		/// </summary>
		private double _dx_KeyAndAsstsBlockFromKeyLeft;
		private double _dx_KeyAndAsstsBlockFromKeyRight;
		private double _dy_KeyAndAsstsBlockFromKeyTop;
		private double _dy_KeyAndAsstsBlockFromKeyBottom;
		
		
		public double Width { get; private set; }
		public double Height { get; private set; }
		public double PinX { get; private set; }
		public double PinY { get; private set; }

		public double Left { get; private set; }
		public double Top { get; private set; }
		public double Right { get; private set; }
		public double Bottom { get; private set; }

		public double BlockWidth { get; private set; }
		public double BlockHeight { get; private set; }
		public double BlockLeft { get; private set; }
		public double BlockTop { get; private set; }
		public double BlockRight { get; private set; }
		public double BlockBottom { get; private set; }
		
		/// <summary>
		/// Distance from the pin to the block's left edge; for example, with PinX 5 and BlockLeft 3
		/// this gives 2.
		/// </summary>
		public double BlockLeftOfPin { get { return PinX - BlockLeft; } }
		public double BlockRightOfPin { get { return BlockRight - PinX; } }
		public double BlockAbovePin { get { return BlockTop - PinY; } }
		public double BlockBelowPin { get { return PinY - BlockBottom; } }

		public bool HasAssistants { get; private set; }
		public bool HasChildren { get; private set; }

		/// <summary>
		/// Edges of the key-plus-assistants box: the key's current edge plus the stored offset,
		/// taken relative to the pin where the name says so. For example, Left 2 with offset -0.5
		/// gives KeyAndAsstsBlockLeft 1.5.
		/// </summary>
		public double KeyAndAsstsBlockLeftOfPin { get { return PinX - (this.Left + _dx_KeyAndAsstsBlockFromKeyLeft); }}
		public double KeyAndAsstsBlockRightOfPin { get { return (this.Right + _dx_KeyAndAsstsBlockFromKeyRight) - PinX; }}
		public double KeyAndAsstsBlockAbovePin { get { return (this.Top + this._dy_KeyAndAsstsBlockFromKeyTop) - PinY; } }
		public double KeyAndAsstsBlockBelowPin { get { return PinY - (this.Bottom + this._dy_KeyAndAsstsBlockFromKeyBottom); } }
		public double KeyAndAsstsBlockLeft { get { return this.Left + _dx_KeyAndAsstsBlockFromKeyLeft; } }
		public double KeyAndAsstsBlockRight { get { return this.Right + _dx_KeyAndAsstsBlockFromKeyRight; } }
		public double KeyAndAsstsBlockTop { get { return this.Top + _dy_KeyAndAsstsBlockFromKeyTop; } }
		public double KeyAndAsstsBlockBottom { get { return this.Bottom + _dy_KeyAndAsstsBlockFromKeyBottom; } }
		/// <summary>
		/// Space in the full block that lies outside the key-plus-assistants box, on the left and
		/// on the right.
		/// </summary>
		public double BlockLeftOfKeyAndAssts { get { return Left + _dx_KeyAndAsstsBlockFromKeyLeft - BlockLeft; } }
		public double BlockRightOfKeyAndAssts { get { return BlockRight - (Right + _dx_KeyAndAsstsBlockFromKeyRight); } }

		#endregion
		
		/// <summary>
		/// Key metrics must be read first, because the no-descendant block metrics copy them and
		/// the assistant offsets are measured from them. The Has flags are set from the ID lists
		/// that _initBlockMetrics fills.
		/// </summary>
		public LayoutBlock(OwPositionShape opKeyShape, bool getDescendantMetrics)
		{
			_opShp = opKeyShape;			
			_id = opKeyShape.Shape.ID;
			_idAssistants = new List<int>();
			_idDescendants = new List<int>();
			_initKeyShapeMetrics();
			if (getDescendantMetrics)
			{
				_initBlockMetrics();
			}
			else
			{
				_initBlockMetricsForNoDescendants();
			}

			HasAssistants = _idAssistants.Count > 0;
			HasChildren = _idDescendants.Count > 0;
			_setKeyAndAsstsMetrics();
		}

		/// <summary>
		/// Queues the new pins into a MultiSetter so they can be written in one batch: PinX and
		/// PinY for the key, and only PinX for each assistant, so assistants line up horizontally
		/// with the key and keep their own Y.
		/// </summary>
		public void AddResultsToSetter(MultiSetter ms)
		{
			ms.AddResult(new SSRC_Cell((short)_id, Cells_SRC.PinX), PinX);
			ms.AddResult(new SSRC_Cell((short)_id, Cells_SRC.PinY), PinY);
			foreach (int i in _idAssistants)
			{
				ms.AddResult(new SSRC_Cell((short)i, Cells_SRC.PinX), PinX);	
			}
		}

		/// <summary>
		/// Moves the key, assistants and descendants on the page as one selection, by the deltas
		/// gathered through the SetNewPin methods.
		/// </summary>
		public void ReallyUpdatePositionsOnPageNstuff()
		{
			Selection sel = _opShp.Shape.ContainingPage.CreateEmptySelection();
			sel.Select(_opShp.Shape);
			sel.SelectFromIDsAdditive(_idAssistants);
			sel.SelectFromIDsAdditive(_idDescendants);
			sel.Move(_deltaX, _deltaY);
		}
		/// <summary>
		/// Shifts the pin and every stored edge by the same amount, so widths stay fixed, and adds
		/// the change to the pending deltas. For example, moving PinX from 4 to 6 adds 2 to Left,
		/// Right, BlockLeft, BlockRight and _deltaX.
		/// </summary>
		public void SetNewPin(double x, double y)
		{
			double deltaX = x - this.PinX;
			double deltaY = y - this.PinY;
			this._deltaX += deltaX;
			this._deltaY += deltaY;
			PinX = x;
			PinY = y;
			Left += deltaX;
			Right += deltaX;
			Top += deltaY;
			Bottom += deltaY;
			BlockLeft += deltaX;
			BlockRight += deltaX;
			BlockTop += deltaY;
			BlockBottom += deltaY;
		}

		/// <summary>
		/// Relative form of SetNewPin: dx and dy are added to the current pin.
		/// </summary>
		public void SetNewPinByChange(double dx, double dy)
		{
			double x = this.PinX + dx;
			double y = this.PinY + dy;
			this.SetNewPin(x, y);
		}

		/// <summary>
		/// Horizontal-only form of SetNewPin; the vertical edges and _deltaY are left as they are.
		/// </summary>
		public void SetNewPinX(double x)
		{
			double deltaX = x - this.PinX;			
			this._deltaX += deltaX;
			PinX = x;
			Left += deltaX;
			Right += deltaX;
			BlockLeft += deltaX;
			BlockRight += deltaX;

		}

		/// <summary>
		/// Vertical-only form of SetNewPin; the horizontal edges and _deltaX are left as they are.
		/// </summary>
		public void SetNewPinY(double y)
		{
			double deltaY = y - this.PinY;
			this._deltaY += deltaY;
			PinY = y;
			Top += deltaY;
			Bottom += deltaY;
			BlockTop += deltaY;
			BlockBottom += deltaY;
		}

		/// <summary>
		/// The connection helpers below each act on the first connection found that is incoming and
		/// not drawn as a dotted line, and do nothing when there is none.
		/// </summary>
		public void SetIncomingConnectionLeft()
		{
			this._moveIncomingConnector(ConnectionPoints.Left);
		}

		public void SetIncomingConnectionTop()
		{
			this._moveIncomingConnector(ConnectionPoints.Top);
		}

		public void SetIncomingConnectionRight()
		{
			this._moveIncomingConnector(ConnectionPoints.Right);
		}

		public void SetOutgoingConnectionPointBottom()
		{
			this._moveOutgoingConnector(ConnectionPoints.Bottom);
		}

		public void SetOutgoingConnectionPointLeft()
		{
			this._moveOutgoingConnector(ConnectionPoints.Left);
		}

		public void SetOutgoingConnectionPointRight()
		{
			this._moveOutgoingConnector(ConnectionPoints.Right);
		}

		public void SetIncomingConnectorRouteStyleDefault()
		{
			OwConnection connection = this._getFirstConnectionNotDotted(OwConnection.ConnectionDirection.In);
			if (connection != null)
			{ connection.Connector.SetRouteStyleDefault();}
		}

		public void SetIncomingConnectorRouteStyleStraight()
		{
			OwConnection connection = this._getFirstConnectionNotDotted(OwConnection.ConnectionDirection.In);
			if (connection != null)
			{ connection.Connector.SetRouteStyleForSingleColumnCompactList(); }
		}

		/// <summary>
		/// Returns the first incoming, non-dotted connection of the key shape, or null when the
		/// shape has no connections or none match.
		/// </summary>
		private OwConnection _getFirstConnectionNotDotted(OwConnection.ConnectionDirection direction)
		{
			OwConnections connections = this._opShp.GetConnections();
			if (connections == null)
			{
				return null;
			}

			foreach (OwConnection connection in connections)
			{
				if (connection.Direction == OwConnection.ConnectionDirection.In && !connection.IsDottedLine)
				{
					return connection;
				}
			}

			return null;
		}

		/// <summary>
		/// Moves the end glue point of that connector to the given connection point on the
		/// connection's position shape.
		/// </summary>
		private void _moveIncomingConnector(ConnectionPoints cp)
		{
			OwConnection connection = this._getFirstConnectionNotDotted(OwConnection.ConnectionDirection.In);
			if (connection != null)
			{	
				connection.Connector.MoveEndGluePoint(connection.PositionShape.Shape.ID, cp);
			}
		}

		/// <summary>
		/// Moves the begin glue point of the chosen connector to the given connection point on the
		/// shape at the other end of the connection.
		/// </summary>
		private void _moveOutgoingConnector(ConnectionPoints cp)
		{
			OwConnection connection = this._getFirstConnectionNotDotted(OwConnection.ConnectionDirection.In);
			if (connection != null)
			{
				connection.Connector.MoveBeginGluePoint(connection.PositionAtOtherEnd.Shape.ID, cp);
			}
		}

		/// <summary>
		/// Records the original pin, then takes the key's extents. With no data graphic they come
		/// from the cells: horizontally centred on PinX, and vertically measured down from PinY by
		/// Height. With a data graphic they come from the visible bounding extents, so the extra
		/// graphic items count towards the size.
		/// </summary>
		private void _initKeyShapeMetrics()
		{
			Shape shp = _opShp.Shape;
			PinX = shp.Cell_PinX().ResultIU;
			PinY = shp.Cell_PinY().ResultIU;
			_originalPinX = PinX;
			_originalPinY = PinY;
			if (shp.DataGraphic == null)
			{
				Width = shp.Cell_Width().ResultIU;
				Height = shp.Cell_Height().ResultIU;
				double locPinX = shp.Cell_LocPinX().ResultIU;
				double locPinY = shp.Cell_LocPinY().ResultIU;
				Left = PinX - Width * 0.5;
				Right = PinX + Width * 0.5;
				Top = PinY;
				Bottom = PinY - Height;
				return;
			}

			short useGeom = (short)BoundingBoxFlags.VisBoundingExtents;
			double l;
			double b;
			double r;
			double t;
			shp.BoundingBox(useGeom, out l, out b, out r, out t);
			Width = Math.Abs(r - l);
			Height = Math.Abs(t - b);
			Left = l;
			Right = r;
			Top = t;
			Bottom = b;
		}

		/// <summary>
		/// Selects every descendant, sorting each ID into assistants or other descendants, then
		/// adds the key shape and takes the bounding box of the whole selection. With no
		/// descendants it falls back to the key's own extents.
		/// </summary>
		private void _initBlockMetrics()
		{
			Page visPage = this._opShp.Shape.ContainingPage;
			Selection sel = visPage.CreateEmptySelection();
			
			foreach (OwPositionShape opShp in _opShp.GetDescendants(false))
			{
				sel.Select(opShp.Shape);
				if (opShp.IsAssistant)
				{
					_idAssistants.Add(opShp.Shape.ID);
				}
				else
				{
					_idDescendants.Add(opShp.Shape.ID);
				}
			}

			if (sel.Count == 0)
			{
				_initBlockMetricsForNoDescendants();
				return;
			}

			sel.Select(this._opShp.Shape);			
			_setBoundsFromSelection(sel,this);
		}

		/// <summary>
		/// Writes the selection's bounding extents into the block fields of the given block.
		/// </summary>
		private void _setBoundsFromSelection(Selection sel, LayoutBlock blk)
		{
			short useGeom = (short)BoundingBoxFlags.VisBoundingExtents;
			double l;
			double b;
			double r;
			double t;
			sel.BoundingBox(useGeom, out l, out b, out r, out t);
			blk.BlockWidth = r - l;
			blk.BlockHeight = t - b;
			blk.BlockLeft = l;
			blk.BlockTop = t;
			blk.BlockRight = r;
			blk.BlockBottom = b;
		}

		/// <summary>
		/// A block with no descendants is just the key shape's own box.
		/// </summary>
		private void _initBlockMetricsForNoDescendants()
		{
			this.BlockWidth = Width;
			this.BlockHeight = Height;
			this.BlockLeft = Left;
			this.BlockTop = Top;
			this.BlockRight = Right;
			this.BlockBottom = Bottom;
		}

		/// <summary>
		/// Bounds the assistants together with the key and stores each edge as an offset from the
		/// key's matching edge. For example, key Right 4 and combined right 5.5 store +1.5.
		/// </summary>
		private void _setKeyAndAsstsMetrics()
		{
			if (_idAssistants.Count > 0)
			{
				Page visPage = this._opShp.Shape.ContainingPage;
				Selection sel = visPage.CreateEmptySelection();
				sel.SelectFromIDs(_idAssistants);
				sel.Select(this._opShp.Shape);
				short useGeom = (short)BoundingBoxFlags.VisBoundingExtents;
				double l;
				double b;
				double r;
				double t;
				sel.BoundingBox(useGeom, out l, out b, out r, out t);
				_dx_KeyAndAsstsBlockFromKeyLeft = l - this.Left;
				_dx_KeyAndAsstsBlockFromKeyRight = r - this.Right;
				_dy_KeyAndAsstsBlockFromKeyTop = t - this.Top;
				_dy_KeyAndAsstsBlockFromKeyBottom = b - this.Bottom;
			}
			else
			{
				_dx_KeyAndAsstsBlockFromKeyLeft = 0;
				_dx_KeyAndAsstsBlockFromKeyRight = 0;
				_dy_KeyAndAsstsBlockFromKeyTop = 0;
				_dy_KeyAndAsstsBlockFromKeyBottom = 0;
			}
		}
	}


	/// <summary>
	/// A whole selection that is measured once and then moved as a unit through its top-centre
	/// point.
	/// </summary>
	public class LayoutBlock2
	{
		#region Fields & Properties

		private Selection _visSel;

		public double Width { get; private set; }
		public double Height { get; private set; }
		public double CenterX { get; private set; }
		public double TopY { get; private set; }
		public double Left { get { return CenterX - Width * 0.5; } }
		public double Top { get { return TopY; } }
		public double Bottom { get { return TopY - Height; } }
		public double Right { get { return CenterX + Width * 0.5; } }

		#endregion

		/// <summary>
		/// Takes in the top shape and every shape in its tree, as IDs from PositionShapeTreeNode,
		/// at up to short.MaxValue levels.
		/// </summary>
		public LayoutBlock2(OwPositionShape topOpShape)
		{
			_visSel = topOpShape.Shape.ContainingPage.CreateEmptySelection();
			PositionShapeTreeNode topNode = PositionShapeTreeNode.GetTreeFromPositionShape(topOpShape, true, short.MaxValue);
			_visSel.SelectFromIDs(topNode.GetAllShapeIds(true));
			_calculateBounds();
		}

		/// <summary>
		/// Selects a set of unconnected position shapes as one block, using the page of the first
		/// shape in the set.
		/// </summary>
		public LayoutBlock2(OwPositionShapes orphans)
		{
			_visSel = orphans[0].Shape.ContainingPage.CreateEmptySelection();
			List<int> ID_List = new List<int>();
			foreach (OwPositionShape ops in orphans)
			{
				ID_List.Add(ops.Shape.ID);
			}
			_visSel.SelectFromIDs(ID_List);
			
			_calculateBounds();				
		}

		/// <summary>
		/// Moves the selection so its top-centre lands on x, y, then updates the cached centre and
		/// top by the same delta so the derived edges stay in step without measuring again.
		/// </summary>
		public void SetTopCenter(double x, double y)
		{
			double dx = x - this.CenterX;
			double dy = y - this.TopY;
			this._visSel.Move(dx, dy);
			this.CenterX += dx;
			this.TopY += dy;
		}

		/// <summary>
		/// Stores the width, the height, the horizontal centre and the top edge of the selection's
		/// bounding extents; Left, Right and Bottom are derived from these.
		/// </summary>
		private void _calculateBounds()
		{
			short useGeom = (short)BoundingBoxFlags.VisBoundingExtents;
			double l;
			double b;
			double r;
			double t;
			this._visSel.BoundingBox(useGeom, out l, out b, out r, out t);
			this.Width = r - l;
			this.Height = t - b;
			this.CenterX = (l + r) * 0.5;
			this.TopY = t;
		}
	}

	/// <summary>
	/// Runs the layout styles for one page and decides, per document, whether automatic layout is
	/// allowed.
	/// </summary>
	public class LayoutManager
	{
		private const string _doAutoLayoutCellName = "User.DoAutoLayout";
		private const string _doAutoLayoutRowName = "DoAutoLayout";		
		/// <summary>
		/// Process-wide cache of the auto-layout flag for each open document, filled on first read
		/// or on set.
		/// </summary>
		private static Dictionary<Document, bool> _documentAutoLayout = new Dictionary<Document,bool>();
		
		private Page _visPg;
		private PageLayoutSettings _settings;
		private OwTeamFrames _teamFrames;
		/// <summary>
		/// When true, layout runs even if the document's auto-layout flag is off.
		/// </summary>
		public bool ForceLayout;

		private bool doLayout { get { return ForceLayout || GetDocumentAutoLayout(this._visPg.Document); } }

		public LayoutManager(Page visPage)
		{
			this._visPg = visPage;
			this._settings = new PageLayoutSettings(this._visPg);
			this._teamFrames = OwTeamFrames.GetAllTeamFramesOnPage(visPage);
		}

		/// <summary>
		/// Updates the cache and stores the flag in the document's User.DoAutoLayout cell as "-1"
		/// or "0", adding the user row first when it is missing. It also writes the value into the
		/// global user settings and saves them, so it becomes the default for documents without the
		/// cell.
		/// </summary>
		public static void SetDocumentAutoLayout(Document thisDocument, bool desiredAutoLayout)
		{
			if (!_documentAutoLayout.ContainsKey(thisDocument))
			{
				_documentAutoLayout.Add(thisDocument, desiredAutoLayout);
			}
			else
			{
				_documentAutoLayout[thisDocument] = desiredAutoLayout;
			}

			if (thisDocument.DocumentSheet.get_CellExists(_doAutoLayoutCellName, 0) == 0)
			{
				thisDocument.DocumentSheet.AddNamedRow((short)VisSectionIndices.visSectionUser, _doAutoLayoutRowName, 0);
			}

			thisDocument.DocumentSheet[_doAutoLayoutCellName].Formula = desiredAutoLayout ? "-1" : "0";
			UserSettings.Obj.AutoTidyUpOn = desiredAutoLayout;
			UserSettings.Obj.SaveToFile();
		}

		/// <summary>
		/// On first use for a document, starts from the user setting and lets an existing
		/// User.DoAutoLayout cell override it (any nonzero result means on). Later calls return the
		/// cached value, so edits to the cell made by other means are not picked up.
		/// </summary>
		public static bool GetDocumentAutoLayout(Document thisDocument)
		{
			if (!_documentAutoLayout.ContainsKey(thisDocument))
			{
				bool autoLayoutOption = UserSettings.Obj.AutoTidyUpOn;
				if (thisDocument.DocumentSheet.get_CellExists(_doAutoLayoutCellName, 0) != 0)
				{
					autoLayoutOption = thisDocument.DocumentSheet[_doAutoLayoutCellName].ResultIU != 0;
				}
				_documentAutoLayout.Add(thisDocument, autoLayoutOption);
			}
			return _documentAutoLayout[thisDocument];
		}

		//#NEW LAYOUT
		public void Layout(OwPositionShape opKeyShape, LayoutStyleTypes style)
		{
			// Resolves the style object from the enum; _layout falls back to the horizontal style
			// when this gives null.
			LayoutStyleBase layoutObject = LayoutStyles.GetLayoutStyleObject(style);
			this._layout(opKeyShape, layoutObject);
		}
		//#NEW LAYOUT
		public void LayoutHorizontal(OwPositionShape opKeyShape)
		{
			LayoutStyleBase layoutObject = new LayoutStyleHorizontal();
			this._layout(opKeyShape, layoutObject);
		}
		//#NEW LAYOUT
		private void _layout(OwPositionShape opKeyShape, LayoutStyleBase layoutObject)
		{
			if (this.doLayout)
			{
				_settings.SetOrgchartSettings();	

				if (layoutObject == null)
				{
					layoutObject = new LayoutStyleHorizontal();
				}

				layoutObject.Layout(opKeyShape, _settings);

				this._layoutParentOfShape(opKeyShape);
				this._teamFrames.UpdateTeamFrames();
			}
			
		}
		//#NEW LAYOUT
		public void LayoutSelection(OwPositionShapes opshps)
		{
			if (this.doLayout)
			{
				if (opshps.Count == 0)
				{
					//no position shapes  
					return;
				}

				_settings.SetOrgchartSettings();

				LayoutStyleBase ls = null;

				Dictionary<string, OwPositionShape> dictSupsToLayout = new Dictionary<string, OwPositionShape>();

				foreach (OwPositionShape opShp in from o in opshps
												  orderby o.OrgLevel descending
												  select o)
				{
					ls = opShp.LayoutStyleObject;
					ls.Layout(opShp, _settings);

					OwPositionShape opSup = opShp.GetSuperior();
					if (opSup != null)
					{
						if (!dictSupsToLayout.ContainsKey(opSup.OrgId))
						{
							dictSupsToLayout.Add(opSup.OrgId, opSup);
						}
					}
				}

				foreach (OwPositionShape opSups in dictSupsToLayout.Values)
				{
					ls = opSups.LayoutStyleObject;
					ls.Layout(opSups, _settings);
				}

				this._teamFrames.UpdateTeamFrames();
			}
		}
		//#NEW LAYOUT
		public void LayoutSelection(Selection visSel)
		{
			// Only selected position shapes that have children are laid out; the rest would have
			// nothing to arrange.
			if (this.doLayout)
			{
				Predicate<OwPositionShape> filter = delegate(OwPositionShape o) { return o.GetChildren(true).Count > 0; };
				OwPositionShapes opshps = OwPositionShapes.GetSelectedPositionShapes(visSel, filter);
				if (opshps.Count == 0)
				{
					//no position shapes, with children
					return;
				}

				_settings.SetOrgchartSettings();

				LayoutStyleBase ls = null;

				Dictionary<string, OwPositionShape> dictSupsToLayout = new Dictionary<string, OwPositionShape>();

				// Ordered by OrgLevel from lowest to highest, unlike the OwPositionShapes
				// overload.
				foreach (OwPositionShape opShp in from o in opshps
												  orderby o.OrgLevel
												  select o)
				{
					ls = opShp.LayoutStyleObject;
					ls.Layout(opShp, _settings);

					OwPositionShape opSup = opShp.GetSuperior();
					if (opSup != null)
					{
						if (!dictSupsToLayout.ContainsKey(opSup.OrgId))
						{
							dictSupsToLayout.Add(opSup.OrgId, opSup);
						}
					}
				}

				foreach (OwPositionShape opSups in dictSupsToLayout.Values)
				{
					ls = opSups.LayoutStyleObject;
					ls.Layout(opSups, _settings);
				}

				this._teamFrames.UpdateTeamFrames();
			}
		}
		//#NEW LAYOUT
		public void LayoutSelection(OwPositionShapes opShps, LayoutStyleTypes style)
		{
			if (this.doLayout)
			{
				if (opShps == null || opShps.Count == 0)
				{
					return;
				}

				_settings.SetOrgchartSettings();

				// One style object is shared by every shape in the loop.
				LayoutStyleBase ls = LayoutStyles.GetLayoutStyleObject(style);

				Dictionary<string, OwPositionShape> dictSupsToLayout = new Dictionary<string, OwPositionShape>();

				foreach (OwPositionShape opShp in from o in opShps
												  orderby o.OrgLevel descending
												  select o)
				{
					ls.Layout(opShp, _settings);

					OwPositionShape opSup = opShp.GetSuperior();
					if (opSup != null)
					{
						if (!dictSupsToLayout.ContainsKey(opSup.OrgId))
						{
							dictSupsToLayout.Add(opSup.OrgId, opSup);
						}
					}
				}


				if (GetDocumentAutoLayout(this._visPg.Document))
				{
					foreach (OwPositionShape opSups in dictSupsToLayout.Values)
					{
						ls = opSups.LayoutStyleObject;
						ls.Layout(opSups, _settings);
					}
				}

				this._teamFrames.UpdateTeamFrames();
			}
		}
		//#NEW LAYOUT
		public void LayoutSelection(Selection visSel, LayoutStyleTypes style)
		{
			if (this.doLayout)
			{
				Predicate<OwPositionShape> filter = delegate(OwPositionShape o) { return o.GetChildren(true).Count > 0; };
				OwPositionShapes opshps = OwPositionShapes.GetSelectedPositionShapes(visSel, filter);
				if (opshps.Count == 0)
				{
					//no position shapes, with children
					return;
				}

				_settings.SetOrgchartSettings();

				LayoutStyleBase ls = LayoutStyles.GetLayoutStyleObject(style);


				Dictionary<string, OwPositionShape> dictSupsToLayout = new Dictionary<string, OwPositionShape>();

				foreach (OwPositionShape opShp in from o in opshps
												  orderby o.OrgLevel
												  select o)
				{
					ls.Layout(opShp, _settings);

					OwPositionShape opSup = opShp.GetSuperior();
					if (opSup != null)
					{
						if (!dictSupsToLayout.ContainsKey(opSup.OrgId))
						{
							dictSupsToLayout.Add(opSup.OrgId, opSup);
						}
					}
				}

				foreach (OwPositionShape opSups in dictSupsToLayout.Values)
				{
					ls = opSups.LayoutStyleObject;
					ls.Layout(opSups, _settings);
				}

				this._teamFrames.UpdateTeamFrames();
			}
		}
	
		//#NEW LAYOUT
		public void LayoutPage()
		{
			// Lays out each top-level tree through LayoutWholeTree, which does nothing when layout
			// is off. The orphans are arranged and the trees stacked even then, and at the end the
			// page is centred and fitted to the view.
			OwPositionShapes topLevels;
			OwPositionShapes orphans;
			OwPositionShapes.GetTopLevelsAndOrphans(this._visPg, out topLevels, out orphans);
			if (topLevels.Count > 0)
			{
				_settings.SetOrgchartSettings();
				foreach (OwPositionShape top in topLevels)
				{					
					this.LayoutWholeTree(top);
				}
			}

			//layout orphans
			orphans.OrderById(true);
			this._arrangeTreesAndOrphans(topLevels, orphans);

			this._teamFrames.UpdateTeamFrames();

			this._visPg.CenterAndViewFit();
		}
	
		/// <summary>
		/// Places the orphans in a row, then stacks the trees and the orphan row in one column. The
		/// narrowest tree stays where it is, and each next block is centred under the one before it
		/// with a gap of two ShapeSpaceY. For example, if the first block's Bottom is 2 and
		/// ShapeSpaceY is 0.5, the next block's top goes to 1.
		/// </summary>
		private void _arrangeTreesAndOrphans(OwPositionShapes toplevels, OwPositionShapes orphans)
		{
			if (orphans.Count > 0)
			{
				orphans.OrderById(true);
				// The row starts at x = 1, and Y is the tallest orphan height plus ShapeSpaceY.
				// Each pin is set half a block right of the running x, then x moves past the block
				// plus ShapeSpaceX. For example, widths 2 and 3 with ShapeSpaceX 0.5 give pins at
				// 2 and 5.
				double x = 1;
				double y = (orphans.Max(o => o.Shape.Cell_Height().ResultIU) + this._settings.ShapeSpaceY);
				foreach (OwPositionShape o in orphans)
				{
					LayoutBlock blk = new LayoutBlock(o, false);
					x += blk.BlockLeftOfPin;
					o.Shape.Cell_PinX().ResultIU = x;
					o.Shape.Cell_PinY().ResultIU = y;
					x += blk.BlockRightOfPin + this._settings.ShapeSpaceX;
				}
			}

			List<SelectionBlock> blocks = new List<SelectionBlock>();
			foreach (OwPositionShape top in toplevels)
			{
				SelectionBlock blk = new SelectionBlock(top);
				blocks.Add(blk);
			}

			// Sorted by width, so blocks[0], which is not moved, is the narrowest tree; the orphan
			// block is appended after the sort and always comes last.
			blocks = (from b in blocks
					  orderby b.Width ascending
					  select b).ToList();

			if (orphans != null && orphans.Count > 0)
			{
				SelectionBlock orphanBlock = new SelectionBlock(orphans);
				blocks.Add(orphanBlock);
			}

			if (blocks.Count == 0)
			{
				return;
			}

			double x_center = blocks[0].CenterX;			
			double y_topofchart = blocks[0].Bottom - this._settings.ShapeSpaceY * 2;
			for (int i = 1; i < blocks.Count; i++)
			{
				SelectionBlock b = blocks[i];
				b.SetTopCenter(x_center, y_topofchart);
				y_topofchart = b.Bottom - (this._settings.ShapeSpaceY * 2);
			}
		}
		
		/// <summary>
		/// Lays out every node that has children, fewest descendants first. A subtree always has
		/// fewer descendants than any of its ancestors, so each node is arranged after all the
		/// child subtrees inside it. Superiors are then laid out once more, including the root's
		/// own superior if it has one.
		/// </summary>
		public void LayoutWholeTree(OwPositionShape opsParentPosition)
		{
			if (this.doLayout)
			{
				//sort from deepest to shallowest
				PositionShapeTreeNode tree = PositionShapeTreeNode.GetTreeFromPositionShape(opsParentPosition, true, short.MaxValue);
				
				Predicate<PositionShapeTreeNode> HasChildren = delegate (PositionShapeTreeNode n) 
				{ 
					return n.Children.Count > 0; 
				};

				List<PositionShapeTreeNode> allnodes = tree.GetAllFilteredPositionShapeNodes(true, HasChildren);
				var pstnodes = from n in allnodes
							   orderby n.DescendantCount() ascending
							   select n;
				
				this._settings.SetOrgchartSettings();

				Dictionary<string, OwPositionShape> dictSupsToLayout = new Dictionary<string, OwPositionShape>();

				foreach (PositionShapeTreeNode node in pstnodes)
				{
					LayoutStyleBase ls = node.PositionShape.LayoutStyleObject;
					ls.Layout(node.PositionShape, _settings);

					OwPositionShape opSup = node.PositionShape.GetSuperior();
					if (opSup != null)
					{
						if (!dictSupsToLayout.ContainsKey(opSup.OrgId))
						{
							dictSupsToLayout.Add(opSup.OrgId, opSup);
						}
					}					
				}

				foreach (OwPositionShape opSups in dictSupsToLayout.Values)
				{
					LayoutStyleBase ls = opSups.LayoutStyleObject;
					ls.Layout(opSups, _settings);
				}

				this._teamFrames.UpdateTeamFrames();
			}
		}
	
		/// <summary>
		/// Lays out only the direct superior, if there is one, with that superior's own style;
		/// higher ancestors are not touched.
		/// </summary>
		private void _layoutParentOfShape(OwPositionShape ops)
		{
			OwPositionShape opsParentPosition = ops.GetSuperior();
			if (opsParentPosition != null)
			{
				LayoutStyleBase ls = opsParentPosition.LayoutStyleObject;
				ls.Layout(opsParentPosition, this._settings);
			}
		}

	}
}
