using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.View;
using System.Collections.Generic;
using System.Linq;

namespace RalraTor.OrgChart.Visio.View
{
    /*<summary>
     A ShapeTree is a collection of ShapeTreeNodes, constructed like Connections, normally when enumerating a Visio page and collecting all the tops of various Trees.
     There is one root node per tree. A ShapeTree is specific to a Visio Page, not to OW data in general.
     </summary>*/
    internal class ShapeTree
    {
        /*<remarks>
        Note that there may be orphaned root nodes: position shapes which are not connected with other shapes.
        </remarks>*/
        public List<ShapeTreeNode> PageTree(Page visPage)
        {
            var topShapes = new List<Shape>();//does not include Assistants
            foreach (Shape shp in visPage.Shapes)
            {
                if (OwPositionShape.IsPositionShape(shp))
                {
                    var opShp = new OwPositionShape(shp);
                    var cons = OwConnections.GetConnections(opShp);
                    if (cons.GetConnectorTypeCount(OwConnection.ConnectionDirection.In) == 0)
                    {
                        topShapes.Add(shp);
                    }
                }
            }
            var retVal = new List<ShapeTreeNode>();
            foreach (Shape topShape in topShapes)
            {
                var node = ShapeTreeNode.GetShapeTreeFromShape(topShape, -1, _rejectDottedLinesFilter, true, short.MaxValue);
                retVal.Add(node);
            }
            return retVal;
        }
        /*<summary>
        Starting from the given top shape, selects all positions and connecting lines.
        The 2nd argument true means that the top shape will be selected as well. This is normally not the case when subtrees are selected.
        </summary>*/
        public void SelectTree(Shape visShp, bool includeTop, short levelsToSelect)
        {
            var sel = this._getDescendantTree(visShp, includeTop, levelsToSelect);
            visShp.Application.ActiveWindow.Selection = sel;
        }
        public Selection GetTreeSelection(Shape visShp, bool includeTop, short levelsToSelect)
        {
            return this._getDescendantTree(visShp, includeTop, levelsToSelect);
        }
        internal void DeleteTree(Shape visShp)
        {
            var sel = this._getDescendantTree(visShp, false, 10000);
            var selFull = sel.ContainingPage.CreateSelection(VisSelectionTypes.visSelTypeEmpty, VisSelectMode.visSelModeSkipSuper);

            foreach (Shape shape in sel)
            {
                selFull.Select(shape, (short)VisSelectArgs.visSelect);
                foreach (Connect cn in shape.FromConnects)
                {
                    if (cn.ToSheet == shape)
                    {
                        selFull.Select(cn.FromSheet, (short)VisSelectArgs.visSelect);
                    }
                }
            }
            selFull.Delete();
        }

        private Selection _getDescendantTree(Shape shp, bool includeTop, short levelsToSelect)
        {
            var nd = ShapeTreeNode.GetShapeTreeFromShape(shp, -1, _rejectDottedLinesFilter, true, levelsToSelect);
            var retval = shp.CreateEmptySelection();
            if (nd == null)
            {
                return retval;
            }
            retval.SelectFromIDs(nd.GetAllIds(includeTop));
            return retval;
        }

        /// <remarks>
        /// This filter's purpose is to exclude those lines, which go in Backstage, only as a support 
        /// to organize shapes, but should not be counted. 
        /// </remarks>
        private bool _rejectDottedLinesFilter(Shape shp, int idParent)
        {
            foreach (Connect cnShapeFrom in shp.FromConnects)
            {
                if (cnShapeFrom.FromPart == (short) VisFromParts.visEnd)//selecting lines "from"
                {
                    var shpLinkFrom = cnShapeFrom.FromSheet;//for example, the link before Assistant
                    if (OwConnectorShape.IsOwConnectorShape(shpLinkFrom))
                    {
                        var linkFrom = new OwConnectorShape(shpLinkFrom);
                        if (linkFrom.IsDottedLine())
                        {
                            foreach (Connect cnLinkFrom in shpLinkFrom.Connects)
                            {
                                if (cnLinkFrom.ToSheet.ID == idParent)
                                {//reject the orojection of the Assistant
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
