/*
 * Builds lists of position shapes from a page, a selection, a shape ID or the reporting trees
 * under given positions, and sorts or searches those lists by OrgId. Every factory filters raw
 * shapes with OwPositionShape.IsPositionShape and wraps each match in a new OwPositionShape, so
 * one shape can appear in several lists as different wrapper objects. Methods tied to the active
 * window first check that it shows a drawing page, and return an empty list or null when it does
 * not. Top-level detection counts incoming connections, and GetTopLevelsAndOrphans then splits
 * those shapes by whether they have children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View
{
    using Visio = Microsoft.Office.Interop.Visio;

    /// <summary>
    /// A plain List of wrappers, kept in the order the shapes were found unless OrderById is
    /// called.
    /// </summary>
    public class OwPositionShapes : List<OwPositionShape>
    {
        /// <summary>
        /// Return a position for each shape that matches
        /// </summary>
        /// <param name="visPage"></param>
        /// <returns></returns>
        public static OwPositionShapes GetAllPositionShapesOnPage(Visio.Page visPage)
        {
            OwPositionShapes opshps = new OwPositionShapes();

            foreach (Visio.Shape visShp in visPage.Shapes)
            {
                if (OwPositionShape.IsPositionShape(visShp)) opshps.Add(new OwPositionShape(visShp));
            }
            return opshps;
        }

        /// <summary>
        /// Prerequisite: visSel has at least 1 shape selected
        /// </summary>
        /// <param name="visSel"></param>
        /// <returns></returns>
        public static OwPositionShapes GetSelectedPositionShapes(Visio.Selection visSel, Predicate<OwPositionShape> filter)
        {
            OwPositionShapes opshps = new OwPositionShapes();

            foreach (Visio.Shape visShp in visSel)
            {
                if (OwPositionShape.IsPositionShape(visShp))
                {
                    var opshp = new OwPositionShape(visShp);
                    if (filter(opshp)) opshps.Add(opshp);
                }
            }

            return opshps;
        }

        /// <summary>
        /// Reads the active window's selection instead of a passed one. It gives an empty list when
        /// the window is not a drawing window, when the selection is null or when nothing is
        /// selected.
        /// </summary>
        public static OwPositionShapes GetSelectedPositionShapes(Visio.Application visApp)
        {
            OwPositionShapes opshps = new OwPositionShapes();

            if (!visApp.IsActiveWindowActivePageDrawingWindow()) return opshps; //not an drawing window (custom ribbon already shown)

            Visio.Selection visSel = visApp.ActiveWindow.Selection;

            if (visSel == null) return opshps;

            if (visSel.Count == 0) return opshps;

            foreach (Visio.Shape shp in visSel)
            {
                if (OwPositionShape.IsPositionShape(shp))
                {
                    opshps.Add(new OwPositionShape(shp));
                }
            }

            return opshps;
        }

        public static OwPositionShapes GetSelectedPositionShapes(Visio.Selection visSel)
        {
            // This filter accepts every position, so the overload returns all position shapes in
            // the selection.
            Predicate<OwPositionShape> filter = delegate(OwPositionShape p) { return true; };
            return GetSelectedPositionShapes(visSel, filter);
        }

        /// <summary>
        /// Returns null both when no shape on the page has the ID and when the shape found is not a
        /// position.
        /// </summary>
        public static OwPositionShape GetPositionByShapeId(int shapeId, Visio.Page visPage)
        {
            Visio.Shape visShp = visPage.GetShapeByIdSafe(shapeId);
            if (visShp != null && OwPositionShape.IsPositionShape(visShp)) return new OwPositionShape(visShp);
            else return null;
        }

        /// <summary>
        /// Get position for shape with ID or select active window selection.
        /// Prerequisite: visPage is on the active page.
        /// </summary>
        /// <param name="shapeId"></param>
        /// <param name="visPage"></param>
        /// <returns></returns>
        public static OwPositionShapes GetPositionShapeByIdOrSelection(int shapeId, Visio.Page visPage)
        {
            OwPositionShapes opshps = new OwPositionShapes();

            if (!visPage.Application.IsActiveWindowActivePageDrawingWindow()) return opshps; //not an drawing window (custom ribbon already shown)

            Visio.Shape visShp = visPage.GetShapeByIdSafe(shapeId);

            if (visShp == null) return GetSelectedPositionShapes(visPage.Application);

            if (OwPositionShape.IsPositionShape(visShp))
            {
                opshps.Add(new OwPositionShape(visShp));
            }
            return opshps;
        }

        /// <summary>
        /// Same as GetPositionByShapeId, except that it also returns null when the active window is
        /// not a drawing window.
        /// </summary>
        public static OwPositionShape GetPositionShape(int shapeId, Visio.Page visPage)
        {
            if (!visPage.Application.IsActiveWindowActivePageDrawingWindow()) return null; //not an drawing window (custom ribbon already shown)

            Visio.Shape visShp = visPage.GetShapeByIdSafe(shapeId);

            if (visShp == null) return null;

            if (OwPositionShape.IsPositionShape(visShp))
            {
                return new OwPositionShape(visShp);
            }
            return null;
        }

        /// <summary>
        /// Gets all the positions on visPage that have no superiors
        /// </summary>
        /// <param name="visPage"></param>
        /// <returns></returns>
        public static OwPositionShapes GetTopLevelShapes(Visio.Page visPage)
        {
            OwPositionShapes opshps = new OwPositionShapes();

            foreach (Visio.Shape visShp in visPage.Shapes)
            {
                if (OwPositionShape.IsPositionShape(visShp))
                {
                    var opshp = new OwPositionShape(visShp);
                    var opc = OwConnections.GetConnections(opshp);
                    if (opc.GetConnectorTypeCount(OwConnection.ConnectionDirection.In) == 0) opshps.Add(opshp);
                }
            }
            return opshps;
        }

        /// <summary>
        /// Follows the subordinate connections to get all the positions reachable from the superiors
        /// </summary>
        /// <param name="opshps"></param>
        /// <returns></returns>
        public static OwPositionShapes GetAllPositionsInTrees(OwPositionShapes opshps)
        {
            var shapeIds = new Dictionary<int, OwPositionShape>();

            foreach (OwPositionShape opshp1 in opshps)
            {
                var tree = PositionShapeTreeNode.GetTreeFromPositionShape(opshp1, true, Int16.MaxValue);
                foreach (OwPositionShape opshp2 in tree.GetAllPositionShapes(true))
                {
                    // The first wrapper found for a shape ID is kept, and later ones for the same
                    // ID are skipped.
                    if (!shapeIds.ContainsKey(opshp2.Shape.ID)) shapeIds.Add(opshp2.Shape.ID, opshp2);
                }
            }

            OwPositionShapes allpositions = new OwPositionShapes();
            allpositions.AddRange(shapeIds.Values);

            return allpositions;
        }

        /// <param name="visPage"></param>
        /// <param name="toplevels">Superior with at least 1 subordinate</param>
        /// <param name="orphans">Superior with no subordinates</param>
        public static void GetTopLevelsAndOrphans(Visio.Page visPage, out OwPositionShapes toplevels, out OwPositionShapes orphans)
        {
            orphans = new OwPositionShapes();
            toplevels = new OwPositionShapes();

            foreach (OwPositionShape opshp in GetTopLevelShapes(visPage))
            {
                if (opshp.GetChildren(true).Count == 0) orphans.Add(opshp);
                else toplevels.Add(opshp);
            }
        }

        /// <summary>
        /// Sorts by OrgId with string.CompareTo, which is culture-sensitive, then reverses the list
        /// for descending order. List.Sort is not stable, so positions with equal OrgIds may come
        /// back in any order.
        /// </summary>
        public void OrderById(bool ascending)
        {
            this.Sort(_compareId);
            if (!ascending) this.Reverse();
        }

        /// <summary>
        /// Linear search that returns the first position whose OrgId equals id, ignoring case under
        /// the current culture, or null if none does.
        /// </summary>
        public OwPositionShape GetItemById(string id)
        {
            foreach (OwPositionShape opshp in this)
            {
                if ((opshp.OrgId.EqualsCurrentCultureIgnoreCase(id))) return opshp;
            }
            return null;
        }

        private int _compareId(OwPositionShape opshp1, OwPositionShape opshp2)
        {
            return opshp1.OrgId.CompareTo(opshp2.OrgId);
        }
    }
}
