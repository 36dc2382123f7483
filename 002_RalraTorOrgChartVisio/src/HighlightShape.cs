/*
 * Draws semi-transparent rectangular frames over Visio target shapes and removes them again. Each
 * highlight is a rectangle with two geometry sections, tagged with the User.Class_HighlightShape
 * row. Its size, position, rotation and flips are bound to its target by GUARDed formulas, so it
 * follows the target when the target moves or resizes. When createAsSubshape is set, highlights
 * for group targets are drawn inside the group. ClearHighlightShapes finds tagged shapes at page
 * level and one level inside each page shape. The fill colour is read from CurrentShapeSheetColor
 * each time a highlight is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using System.Reflection;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio
{
	public class HighlightShape
	{
		Page _visPage;
		Boolean _createAsSubshape;

		/// <summary>
		/// A ShapeSheet formula, not a colour value; it is written into both fill cells of each new
		/// highlight.
		/// </summary>
		public String CurrentShapeSheetColor
		{
			get { return _currentShapeSheetColor; }
			set { _currentShapeSheetColor = value; }
		}
		String _currentShapeSheetColor = "RGB(255,0,0)";

		public HighlightShape(Page visPage, Boolean createAsSubshape)
		{
			_visPage = visPage;
			_createAsSubshape = createAsSubshape;
		}

		public void HighlightTargetShapes(Selection visTargetSelection)
		{
			this._createHighlightShape(null);
		}

		public void HighlightTargetShapes(List<Shape> visTargetShapes)
		{
			this._highlightTargetShapes(visTargetShapes);
		}

		public void HighlightTargetShapes(Shape visTargetShape)
		{
			List<Shape> visTargetShapes = new List<Shape>();

			visTargetShapes.Add(visTargetShape);
			this._highlightTargetShapes(visTargetShapes);
		}

		public void ClearHighlightShapes()
		{
			// Page-level highlights are gathered into one selection so that a single Delete
			// removes them all.
			Selection sel = _visPage.CreateSelection(VisSelectionTypes.visSelTypeEmpty,
				VisSelectMode.visSelModeSkipSuper, Type.Missing);

			List<Shape> subshapeHLs = new List<Shape>();
			foreach (Shape shpHL in _visPage.Shapes)
			{
				if (shpHL.get_CellExistsU("User.Class_HighlightShape", (short)VisExistsFlags.visExistsAnywhere) != 0)
				{
					sel.Select(shpHL, (short)VisSelectArgs.visSelect);
				}
				// highlights made as subshapes sit in their group targets
				foreach (Shape subHL in shpHL.Shapes)
				{
					if (subHL.get_CellExistsU("User.Class_HighlightShape", (short)VisExistsFlags.visExistsAnywhere) != 0)
						subshapeHLs.Add(subHL);
				}
			}
			// Subshape highlights are deleted after the loop, so the Shapes collections being
			// enumerated are not changed during enumeration.
			foreach (Shape subHL in subshapeHLs)
				subHL.Delete();

			if (sel.Count > 0)
				sel.Delete();
		}

		public void DrawTestHighlight()
		{
			this._createHighlightShape(null);
		}

		private void _highlightTargetShapes(List<Shape> visTargetShapes)
		{
			if (visTargetShapes.Count == 0)
				return;

			// The first target decides whether the template highlight is drawn inside a group or
			// on the page.
			Shape shpHL = _createHighlightShape(visTargetShapes[0]);

			if (visTargetShapes.Count == 1)
			{
				_attachToTargetShape(shpHL, visTargetShapes[0]);

				return;
			}

			Shape shpDup = null;

			// The first target reuses the template. Each later one gets a copy dropped into it
			// when it is a group and createAsSubshape is set, or otherwise a duplicate of the
			// previous highlight, and the copy is then bound to that target.
			foreach (Shape shpTarg in visTargetShapes)
			{
				if (shpDup == null)
					shpDup = shpHL;
				else
				{
					if (_createAsSubshape && (shpTarg.Type == (int)VisShapeTypes.visTypeGroup))
						shpDup = shpTarg.Drop(shpHL, 0.0, 0.0);
					else
						shpDup = shpDup.Duplicate();
				}

				this._attachToTargetShape(shpDup, shpTarg);
			}
		}

		/// <summary>
		/// GUARD keeps Visio from replacing these formulas when the highlight itself is moved or
		/// resized; the target is referenced by NameID, for example Sheet.5!Width.
		/// </summary>
		private void _attachToTargetShape(Shape shpHL, Shape shpTarg)
		{
			string nameID = shpTarg.NameID;

			shpHL.get_Cells("Width").FormulaForceU = "GUARD(" + nameID + "!Width)";
			shpHL.get_Cells("Height").FormulaForceU = "GUARD(" + nameID + "!Height)";

			// Inside its own target group the highlight works in the group's local coordinates, so
			// a pin and LocPin of 0,0 put its corner on the group's origin, and the group supplies
			// the rotation.
			if ((shpHL.ContainingShape != null) && (shpHL.ContainingShape == shpTarg))
			{
				shpHL.get_Cells("PinX").FormulaForceU = "GUARD(0)";
				shpHL.get_Cells("PinY").FormulaForceU = "GUARD(0)";
				shpHL.get_Cells("LocPinX").FormulaForceU = "GUARD(0)";
				shpHL.get_Cells("LocPinY").FormulaForceU = "GUARD(0)";
				shpHL.get_Cells("Angle").FormulaForceU = "GUARD(0)";
			}
			else
			{
				shpHL.get_Cells("PinX").FormulaForceU = "GUARD(" + nameID + "!PinX)";
				shpHL.get_Cells("PinY").FormulaForceU = "GUARD(" + nameID + "!PinY)";
				shpHL.get_Cells("LocPinX").FormulaForceU = "GUARD(" + nameID + "!LocPinX)";
				shpHL.get_Cells("LocPinY").FormulaForceU = "GUARD(" + nameID + "!LocPinY)";
				shpHL.get_Cells("Angle").FormulaForceU = "GUARD(" + nameID + "!Angle)";
				shpHL.get_Cells("FlipX").FormulaForceU = "GUARD(" + nameID + "!FlipX)";
				shpHL.get_Cells("FlipY").FormulaForceU = "GUARD(" + nameID + "!FlipY)";
			}
		}

		private Shape _createHighlightShape(Shape visShpFirstTarget)
		{
			Shape shpHL = null;
			Boolean shapeIsGroup = false;

			if ((visShpFirstTarget != null) && _createAsSubshape &&
				(visShpFirstTarget.Type == (int)VisShapeTypes.visTypeGroup))
				shapeIsGroup = true;

			if (shapeIsGroup)
			{
				shpHL = visShpFirstTarget.DrawRectangle(0.0, 0.0, 0.25, 0.25);
				// This small inner rectangle only creates the second geometry section, whose
				// points are rewritten below.
				shpHL.DrawRectangle(0.1, 0.1, 0.15, 0.15);
			}
			else
			{
				shpHL = _visPage.DrawRectangle(0.0, 0.0, 0.25, 0.25);
				shpHL.DrawRectangle(0.1, 0.1, 0.15, 0.15);
			}

			shpHL.AddNamedRow((short)VisSectionIndices.visSectionUser, "Class_HighlightShape", (short)VisRowTags.visTagDefault);
			// Locking theme colours and effects stops a document theme from overriding the fill
			// set here.
			shpHL.get_Cells("LockThemeColors").ResultIU = 1.0;
			shpHL.get_Cells("LockThemeEffects").ResultIU = 1.0;
			shpHL.get_Cells("FillForegnd").FormulaForceU = _currentShapeSheetColor;
			// A transparency of 0.5 lets the target show through the fill at half strength.
			shpHL.get_Cells("FillForegndTrans").ResultIU = 0.5;
			shpHL.get_Cells("FillBkgnd").FormulaForceU = _currentShapeSheetColor;
			shpHL.get_Cells("FillBkgndTrans").ResultIU = 0.5;
			// Both geometries are drawn without an outline, so only the fill shows.
			shpHL.get_Cells("Geometry1.NoLine").ResultIU = 1.0;
			shpHL.get_Cells("Geometry2.NoLine").ResultIU = 1.0;

			shpHL.AddNamedRow((short)VisSectionIndices.visSectionUser, "frameThickness", (short)VisRowTags.visTagDefault);

			shpHL.get_Cells("Geometry1.X1").FormulaForceU = "0";
			shpHL.get_Cells("Geometry1.Y1").FormulaForceU = "0";
			shpHL.get_Cells("Geometry1.X2").FormulaForceU = "0";
			shpHL.get_Cells("Geometry1.Y2").FormulaForceU = "Height";
			shpHL.get_Cells("Geometry1.X3").FormulaForceU = "Width";
			shpHL.get_Cells("Geometry1.Y3").FormulaForceU = "Height";
			shpHL.get_Cells("Geometry1.X4").FormulaForceU = "Width";
			shpHL.get_Cells("Geometry1.Y4").FormulaForceU = "0";
			shpHL.get_Cells("Geometry1.X5").FormulaForceU = "Geometry1.X1";
			shpHL.get_Cells("Geometry1.Y5").FormulaForceU = "Geometry1.Y1";

			// Geometry2 is offset by this value; at -0.0625 it lies 0.0625 outside each edge, so
			// for a 2 x 1 target it spans -0.0625 to 2.0625 by -0.0625 to 1.0625.
			shpHL.get_Cells("User.frameThickness").ResultIU = (-0.0625);
			shpHL.get_Cells("Geometry2.X1").FormulaForceU = "User.frameThickness";
			shpHL.get_Cells("Geometry2.Y1").FormulaForceU = "Height - User.frameThickness";
			shpHL.get_Cells("Geometry2.X2").FormulaForceU = "User.frameThickness";
			shpHL.get_Cells("Geometry2.Y2").FormulaForceU = "User.frameThickness";
			shpHL.get_Cells("Geometry2.X3").FormulaForceU = "Width-User.frameThickness";
			shpHL.get_Cells("Geometry2.Y3").FormulaForceU = "User.frameThickness";
			shpHL.get_Cells("Geometry2.X4").FormulaForceU = "Width-User.frameThickness";
			shpHL.get_Cells("Geometry2.Y4").FormulaForceU = "Height-User.frameThickness";

			// This ObjType value marks the shape to be left out of Visio's layout and connector
			// routing.
			shpHL.get_Cells("ObjType").ResultIU = (int)VisCellVals.visLOFlagsDont;

			return shpHL;
		}
	}
}
