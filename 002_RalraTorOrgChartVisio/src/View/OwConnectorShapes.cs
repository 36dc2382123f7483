/*
 * Collects a page's org-chart connectors and answers two questions about them: which connectors
 * repeat an already seen superior/subordinate pair, and whether two position shapes are already
 * linked. Both checks skip disconnected connectors.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.View
{
	public class OwConnectorShapes : List<OwConnectorShape>
	{
		public static OwConnectorShapes GetAllConnectorShapesOnPage(Page visPage)
		{
			OwConnectorShapes connectorShapes = new OwConnectorShapes();
			
			//  We need all page-level data shapes.
			foreach(Shape visShape in visPage.Shapes)
			{
				if (OwConnectorShape.IsOwConnectorShape(visShape))
				{
					connectorShapes.Add(new OwConnectorShape(visShape));
				}
			}

			return connectorShapes;
		}
		
		/// <summary>
		/// Keys each connector as superior OrgId, dash, subordinate OrgId. The first connector with
		/// a key is kept and later ones are returned, so A-B, A-B, A-C yields only the second A-B.
		/// </summary>
		public OwConnectorShapes GetDuplicateConnectors()
		{
			List<string> idList = new List<string>();
			OwConnectorShapes dupes = new OwConnectorShapes();
			
			foreach(OwConnectorShape oc in this)
			{
				if (oc.IsDisconnected)
					continue;
				
				string id = oc.GetSuperiorPosition().OrgId + "-" + oc.GetSubordinatePosition().OrgId;
				if (idList.Contains(id))
					dupes.Add(oc);
				else
					idList.Add(id);
			}
			
			return dupes;
		}
		
		// Allows an action such as drop to test for a position being a duplicate before dropping.
		public bool ContainsByShapeIds(int shapeIdSuper, int shapeIdSub)
		{
			foreach(OwConnectorShape oc in this)
			{
				if (oc.IsDisconnected)
					continue;
				
				// Matches on Visio shape IDs rather than OrgIds, so it works before the shapes
				// carry data.
				if (oc.GetSuperiorPosition().Shape.ID == shapeIdSuper && oc.GetSubordinatePosition().Shape.ID == shapeIdSub)
					return true;
			}
			return false;
		}
	}
}
