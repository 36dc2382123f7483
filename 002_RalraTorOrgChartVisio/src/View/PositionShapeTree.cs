/*
 * Finds organisation-chart trees on a drawing page and selects or deletes them. Every operation
 * first wraps a Visio shape as a position shape. It then asks PositionShapeTreeNode to build a
 * breadth-first reporting tree from it, flattens that tree into shape IDs and hands those IDs to a
 * page selection. Page-wide discovery treats any position shape with no incoming connector as a
 * root. A selection is shown to the user only when the active window displays the same page.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.View;

namespace RalraTor.OrgChart.Visio.View
{
    /// <summary>
    /// Represents a collection of position shape trees
    /// </summary>
    public class PositionShapeTree
    {
        /// <summary>
        /// Gets the collection of position trees for a Page
        /// </summary>
        /// <param name="visPage"></param>
        /// <returns>List of PositionShapeTreeNode</returns>
        public List<PositionShapeTreeNode> PageTree(Page visPage)
        {
            OwPositionShapes tops = new OwPositionShapes();
            foreach(Shape visShp in visPage.Shapes)
            {
                // Find all the top-level Position shapes
                if (OwPositionShape.IsPositionShape(visShp))
                {
                    OwPositionShape opShp = new OwPositionShape(visShp);
                    OwConnections conns = OwConnections.GetConnections(opShp);

                    // A position with no incoming connections reports to nobody on this page, so
                    // it is a root; a page holding several unconnected charts yields one tree per
                    // root.
                    if (conns.GetConnectorTypeCount(OwConnection.ConnectionDirection.In) == 0)
                    {
                        tops.Add(opShp);
                    }
                }
            }

            List<PositionShapeTreeNode> trees = new List<PositionShapeTreeNode>();
            foreach(OwPositionShape opShp in tops)
            {
                // short.MaxValue as the level limit leaves depth in practice unlimited, and
                // assistants are included.
                PositionShapeTreeNode node = PositionShapeTreeNode.GetTreeFromPositionShape(opShp, true, short.MaxValue);
                trees.Add(node);
            }

            return trees;
        }

        /// <summary>
        /// Selects a position tree on the Visio Drawing Page
        /// </summary>
        /// <param name="visShp"></param>
        /// <param name="includeTop"></param>
        public void SelectTree(Shape visShp, bool includeTop)
        {
            // Shapes that are not positions are ignored silently, so a call on a connector or any
            // other shape does nothing.
            if (!OwPositionShape.IsPositionShape(visShp)) return;

            OwPositionShape opShp = new OwPositionShape(visShp);

            _selectTree(opShp, includeTop, short.MaxValue);
        }

        /// <summary>
        /// Selects a position tree to a specific level on the Visio Drawing Page
        /// </summary>
        /// <param name="visShp"></param>
        /// <param name="includeTop"></param>
        public void SelectTreeToLevel(Shape visShp, bool includeTop, short levelsToSelect)
        {
            if (!OwPositionShape.IsPositionShape(visShp)) return;

            OwPositionShape opShp = new OwPositionShape(visShp);

            // The given shape counts as level 1, so a limit of 2 selects it plus its direct
            // reports, or just the reports when includeTop is false.
            _selectTree(opShp, includeTop, levelsToSelect);
        }

        /// <summary>
        /// Deletes the position shape tree from its containing Visio Drawing Page
        /// </summary>
        /// <param name="visShp"></param>
        public void DeleteTree(Shape visShp)
        {
            if (!OwPositionShape.IsPositionShape(visShp)) return;

            OwPositionShape opShp = new OwPositionShape(visShp);

            _deleteTree(opShp);
        }

        /// <summary>
        /// Increases the on-page selection to include the position tree's shapes in the current selection
        /// </summary>
        /// <param name="ops"></param>
        /// <param name="includeTop"></param>
        private void _selectTree(OwPositionShape ops, bool includeTop, short levelsToSelect)
        {
            PositionShapeTreeNode treeToSelect = PositionShapeTreeNode.GetTreeFromPositionShape(ops, true, levelsToSelect);

            // IDs come out in breadth-first order, with the top first when includeTop is true.
            List<int> shapeIdsToSelect = treeToSelect.GetAllShapeIds(includeTop);
            Page currentPage = ops.Shape.ContainingPage;

            // The selection is built on the shape's own page, which need not be the page the user
            // is viewing.
            Selection selection = ops.Shape.ContainingPage.CreateEmptySelection();
            selection.SelectFromIDs(shapeIdsToSelect);

            Window activeWin = ops.Shape.Application.ActiveWindow;

            if (activeWin.IsDrawingPageWindow())
            {
                Page visPage = activeWin.Page as Page;

                // Only a drawing window showing that same page has its selection replaced;
                // otherwise the visible selection is left as it was.
                if (visPage != null && visPage == currentPage)
                {
                    activeWin.Selection = selection;
                }
            }
        }

        private void _deleteTree(OwPositionShape ops)
        {
            PositionShapeTreeNode treeToDelete = PositionShapeTreeNode.GetTreeFromPositionShape(ops, true, short.MaxValue);

            // includeTop is false, so the shape passed in stays on the page and only the positions
            // beneath it, assistants included, are removed by the single Delete call.
            List<int> shapeIdsToDelete = treeToDelete.GetAllShapeIds(false);

            Selection selection = ops.Shape.ContainingPage.CreateEmptySelection();
            selection.SelectFromIDs(shapeIdsToDelete);

            selection.Delete();
        }

    }
}
