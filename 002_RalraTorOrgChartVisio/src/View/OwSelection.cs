/*
 * Widens the current selection of position shapes in the active drawing window and applies the
 * result through SelectShapesInActiveWindow. Each method first returns when the active window is
 * not a drawing page. It then starts from the selected position shapes and adds those on the same
 * org level, those under the same classic superior, or a subtree a given number of levels deep.
 */
using System.Collections.Generic;

using Microsoft.Office.Interop.Visio;

using RalraTor.OrgChart.Visio.OwExtensions;
using RalraTor.OrgChart.Visio.Extensions;
namespace RalraTor.OrgChart.Visio.View
{
	public static class OwSelection
	{
		public static void SelectAllAtSameLevelInActiveWindow(Microsoft.Office.Interop.Visio.Application visApp, bool includeAssistants)
		{
			if (!visApp.ActiveWindow.IsDrawingPageWindow())
				return;
			
			OwPositionShapes posShapes = visApp.SelectedPositionShapes(true, true);
			List<int> shapeIds = new List<int>();
			
			List<int> orgLevels = new List<int>();
			
			foreach(OwPositionShape ps in posShapes)
			{
				// Levels are gathered first so the page is scanned once; selecting shapes on
				// levels 2 and 3 selects every position on either level.
				if (!orgLevels.Contains(ps.OrgLevel))
					orgLevels.Add(ps.OrgLevel);
				shapeIds.Add(ps.Shape.ID);
			}
			
			OwPositionShapes allPositions = visApp.AllPositionShapesOnActivePage();

			foreach(OwPositionShape ps in allPositions)
			{
				if (orgLevels.Contains(ps.OrgLevel))
				{
					// The originally selected shapes were already added above, so a selected
					// assistant stays selected even when includeAssistants is false.
					if (includeAssistants)
						shapeIds.Add(ps.Shape.ID);
					else if (!ps.IsAssistant)
						shapeIds.Add(ps.Shape.ID);
				}
			}
			visApp.SelectShapesInActiveWindow(shapeIds);
		}
		
		public static void SelectSiblingsInActiveWindow(Microsoft.Office.Interop.Visio.Application visApp, bool includeAssistants)
		{
			if (!visApp.ActiveWindow.IsDrawingPageWindow())
				return;
			
			OwPositionShapes posShapes = visApp.SelectedPositionShapes(true, true);
			List<int> shapeIds = new List<int>();

			Dictionary<int,OwPositionShape> classicSuperiors = new Dictionary<int, OwPositionShape>();
			
			foreach(OwPositionShape ps in posShapes)
			{
				OwPositionShape csup = ps.GetSuperior();	// Classic Superior.
				
				// A selected position with no superior contributes no siblings; keying by shape ID
				// keeps two selected siblings from listing their superior's children twice.
				if (csup != null)
					if (!classicSuperiors.ContainsKey(csup.Shape.ID))
						classicSuperiors.Add(csup.Shape.ID, csup);
				
				shapeIds.Add(ps.Shape.ID);
			}
			
			foreach(OwPositionShape ps in classicSuperiors.Values)
			{
				foreach(OwPositionShape subordinate in ps.GetChildren(true))
				{
					if (includeAssistants)
						shapeIds.Add(subordinate.Shape.ID);
					else if (!subordinate.IsAssistant)
						shapeIds.Add(subordinate.Shape.ID);
				}
			}
			
			visApp.SelectShapesInActiveWindow(shapeIds);
		}
		
		public static void Select(Microsoft.Office.Interop.Visio.Application visApp, bool includeTop, short levelsToSelect)
		{
			if (!visApp.ActiveWindow.IsDrawingPageWindow())
				return;
			
			OwPositionShapes posShapes = visApp.SelectedPositionShapes(true, true);
			if (posShapes.Count == 0) return;
			List<int> shapeIds = new List<int>();
			
			foreach(OwPositionShape ps in posShapes)
			{
				PositionShapeTreeNode root = PositionShapeTreeNode.GetTreeFromPositionShape(ps, true, levelsToSelect);
				// AddItemsNotContained merges the trees, so overlapping subtrees of nested
				// selected shapes add each ID once.
				shapeIds.AddItemsNotContained(root.GetAllShapeIds(includeTop));
			}
			
			visApp.SelectShapesInActiveWindow(shapeIds);
		}
	}
	
}
