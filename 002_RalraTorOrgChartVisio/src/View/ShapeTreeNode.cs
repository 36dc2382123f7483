using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.View;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalraTor.OrgChart.Visio.View
{
    /// <summary>
    /// Collects a local structure of a branch of Position shapes - possibly the top shapes of all positions in this Page, but doesn't have to.
    /// A filter delegate is passed in which makes possible to set the filter for determining which branches of shapes are taken into account. The Assistant branches are not taken into account of this "global" collection,
    /// because they are not always to be treated like the "normal" shapes.
    /// Logic that selects individual branches uses a methods that takes care of the Assistant branches in a specific way.
    /// </summary>
    public class ShapeTreeNode
    {
        /// <summary>
        /// Get all shapes below and including the top shape of the tree, including assistants.
        /// </summary>
        public static ShapeTreeNode GetShapeTreeFromShape(Shape visShp, int idParent, Func<Shape, int, bool> rejectShapeFilter, 
            bool includeAssistants, short levelsToSelect)
        {
            if (idParent > 0)
            {
                if (rejectShapeFilter.Invoke(visShp, idParent))
                {
                    return null;//the shape doesn't fit the selection filter
                }
            }
            var retVal = new ShapeTreeNode();
            retVal._levelsToSelect = levelsToSelect;
            retVal._rejectShapeFilter = rejectShapeFilter;
            retVal._setCategoryFilter(includeAssistants);
            retVal._getTree(visShp);
            return retVal;
        }
        private ShapeTreeNode()
        {
            this.Children = new List<ShapeTreeNode>();
            this.Parent = null;
        }
        public int ShapeID { get; set; }
        /// <summary>
        /// The number of parents relative to the top of this tree.
        /// The root's level is 0
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// The number of parents relative to the top of the subtree, which division from its root the user has chosen. Or the division level of the root that the user clicked on.
        /// </summary>
        public int RelativeLevel { get; set; }
        public ShapeTreeNode Parent { get; set; }
        public List<ShapeTreeNode> Children { get; set; }

        private Func<Shape, int, bool> _rejectShapeFilter;
        private string _categoryFilter = string.Empty;
        private short _levelsToSelect;
        /// <summary>
        /// Returns a list of ids in the entire tree node, optionally including or excluding the root's id.
        /// </summary>
        public List<int> GetAllIds(bool includeTop)
        {
            var retval = new List<int>();
            if (includeTop)
            {
                retval.Add(this.ShapeID);
            }
            var q = new Queue<ShapeTreeNode>();
            foreach (var nd in this.Children)
            {
                q.Enqueue(nd);
            }
            while (q.Count > 0)
            {
                ShapeTreeNode nd = q.Dequeue();
                if (nd != null)
                {
                    retval.Add(nd.ShapeID);
                    if (nd.Children != null)
                    {
                        if (nd.Children.Count > 0)
                        {
                            foreach (var chd in nd.Children)
                            {
                                q.Enqueue(chd);
                            }
                        }
                    }
                }
            }
            return retval;
        }
        /// <summary>
        /// A new descendant of an existing node is created and added to its collection.
        /// </summary>
        public ShapeTreeNode AddChild(int id)
        {
            var retval = new ShapeTreeNode{ Parent = this, Level = this.Level + 1 };
            retval.ShapeID = id;
            this.Children.Add(retval);
            return retval;
        }

        private void _setCategoryFilter(bool includeAssistants)
        {
            _categoryFilter = "";
        }
        private void _getTree(Shape visShpTop)
        {
            var ids = new List<int>();
            Page visPage = visShpTop.ContainingPage;
            Shapes allShps = visShpTop.ContainingPage.Shapes;
            
            this.ShapeID = visShpTop.ID;
            ids.Add(visShpTop.ID);
            this.RelativeLevel = 0;

            var q = new Queue<ShapeTreeNode>();
            var dirFlags = VisConnectedShapesFlags.visConnectedShapesOutgoingNodes;
            var topChildIds = visShpTop.ConnectedShapes(dirFlags, _categoryFilter); //Get IDs only by default
            
            foreach (int cid in topChildIds)
            {
                Shape shp = allShps.get_ItemFromID(cid);
                if (_rejectShapeFilter.Invoke(shp, visShpTop.ID))
                    continue;
                if (!ids.Contains(cid))
                {
                    var child = this.AddChild(cid);
                    child.RelativeLevel = 1;
                    q.Enqueue(child);
                    ids.Add(cid);
                }
            }

            while (q.Count > 0)
            {
                var nd = q.Dequeue();
                if (nd.RelativeLevel >= _levelsToSelect) { continue; }
                Shape sh = visPage.GetShapeByIdSafe(nd.ShapeID);
                if (sh == null)
                    continue;
                var childIds = sh.ConnectedShapes(dirFlags, _categoryFilter);
                if (childIds.Length == 0)
                    continue;

                foreach (int cid in childIds)
                {
                    Shape shp = visPage.GetShapeByIdSafe(cid);
                    if (_rejectShapeFilter.Invoke(shp, sh.ID))
                        continue;
                    if (!ids.Contains(cid))
                    {
                        var child = nd.AddChild(cid);
                        child.RelativeLevel = nd.RelativeLevel + 1;
                        q.Enqueue(child);
                        ids.Add(cid);
                    }
                }
            }
        }
    }
}
