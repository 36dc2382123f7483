/*
 * Builds and queries a reporting tree of position shapes. GetTreeFromPositionShape makes the root
 * at relative level 1. _getTree then grows the tree breadth-first by following accepted outgoing
 * connectors, giving each child its parent's level plus one and stopping expansion at the level
 * limit. The query methods walk the finished tree breadth-first with a queue, so results list the
 * root, then its direct reports, then the next level. The tree is built once and does not follow
 * later changes to shapes or connectors.
 */
using System;
using System.Collections.Generic;

namespace RalraTor.OrgChart.Visio.View
{
    public class PositionShapeTreeNode
    {

        /// <summary>
        /// Level relative to the tree's root, which is 1; the constructor's 0 holds only until
        /// GetTreeFromPositionShape or AddChild sets it.
        /// </summary>
        public int RelativeLevel { get; set; }
        /// <summary>
        /// AddChild does not set Parent, so it stays null unless a caller assigns it.
        /// </summary>
        public PositionShapeTreeNode Parent { get; set; }
        public OwPositionShape PositionShape { get; private set; }
        public List<PositionShapeTreeNode> Children { get; set; }

        public static PositionShapeTreeNode GetTreeFromPositionShape(OwPositionShape opShp, bool includeAssistants, short levelsToSelect)
        {
            PositionShapeTreeNode node = new PositionShapeTreeNode(opShp);
            node.RelativeLevel = 1;
            node._getTree(opShp, includeAssistants, levelsToSelect);
            return node;
        }

        private PositionShapeTreeNode(OwPositionShape opShp)
        {
            RelativeLevel = 0;
            Children = new List<PositionShapeTreeNode>();
            Parent = null;
            PositionShape = opShp;
        }

        public OwPositionShapes GetAllPositionShapes(bool includeTop)
        {
            // Accept-all filter, so every position in the tree is returned.
            Predicate<OwPositionShape> filter = delegate (OwPositionShape x) { return true; };
            return GetAllFilteredPositionShapes(includeTop, filter);
        }

        public int DescendantCount()
        {
            // Counts every node below the root at all levels, not just the direct reports.
            OwPositionShapes ops = GetAllPositionShapes(false);
            return ops.Count;
        }

        public PositionShapeTreeNode GetNodeByShapeId(int idShp)
        {
            // Because the walk is breadth-first, the root is checked first and shallower nodes
            // before deeper ones; the first match wins.
            List<PositionShapeTreeNode> nodes = 
                GetAllFilteredPositionShapeNodes(true, 
                    delegate(PositionShapeTreeNode nd) { return nd.PositionShape.Shape.ID == idShp; });

            if (nodes == null) return null;
            if (nodes.Count == 0) return null;

            return nodes[0];
        }

        public List<PositionShapeTreeNode> GetAllFilteredPositionShapeNodes(bool includeTop, Predicate<PositionShapeTreeNode> filter)
        {
            List<PositionShapeTreeNode> nodes = new List<PositionShapeTreeNode>();

            if (includeTop && PositionShape != null && filter(this)) nodes.Add(this);

            Queue<PositionShapeTreeNode> queue = new Queue<PositionShapeTreeNode>();

            // Direct children without a position shape are skipped here, while deeper children are
            // queued regardless and checked on dequeue, so nodes without a position never reach
            // the filter.
            foreach (PositionShapeTreeNode node in Children)
            {
                if (node.PositionShape != null) queue.Enqueue(node);
            }

            while (queue.Count > 0)
            {
                PositionShapeTreeNode node = queue.Dequeue();

                if (node != null)
                {
                    if (node.PositionShape != null && filter(node)) nodes.Add(node);

                    if (node.Children != null && node.Children.Count > 0)
                    {
                        foreach (PositionShapeTreeNode childNode in node.Children)
                        {
                            queue.Enqueue(childNode);
                        }
                    }
                }
            }

            return nodes;
        }

        /// <summary>
        /// Same breadth-first walk as GetAllFilteredPositionShapeNodes, but the filter sees the
        /// position shape itself and the result collects shapes rather than nodes.
        /// </summary>
        public OwPositionShapes GetAllFilteredPositionShapes(bool includeTop, Predicate<OwPositionShape> filter)
        {
            OwPositionShapes posShps = new OwPositionShapes();

            if (includeTop && PositionShape != null && filter(PositionShape)) posShps.Add(PositionShape);

            Queue<PositionShapeTreeNode> queue = new Queue<PositionShapeTreeNode>();

            foreach (PositionShapeTreeNode node in Children)
            {
                if (node.PositionShape != null) queue.Enqueue(node);
            }

            while (queue.Count > 0)
            {
                PositionShapeTreeNode node = queue.Dequeue();

                if (node != null)
                {
                    if (node.PositionShape != null && filter(node.PositionShape)) posShps.Add(node.PositionShape);

                    if (node.Children != null && node.Children.Count > 0)
                    {
                        foreach (PositionShapeTreeNode childNode in node.Children)
                        {
                            queue.Enqueue(childNode);
                        }
                    }
                }
            }

            return posShps;
        }

        public List<int> GetAllShapeIds(bool includeTop)
        {
            List<int> ids = new List<int>();
            // With includeTop, the root's PositionShape must be non-null, since its ID is read
            // without a check.
            if (includeTop) ids.Add(PositionShape.Shape.ID);

            Queue<PositionShapeTreeNode> queue = new Queue<PositionShapeTreeNode>();

            // Unlike the filtered walks, direct children are queued even without a position shape;
            // such nodes add no ID, but their children are still visited.
            foreach (PositionShapeTreeNode node in Children)
            {
                queue.Enqueue(node);
            }

            while (queue.Count > 0)
            {
                PositionShapeTreeNode node = queue.Dequeue();

                if (node != null)
                {
                    if (node.PositionShape != null) ids.Add(node.PositionShape.Shape.ID);

                    if (node.Children != null && node.Children.Count > 0)
                    {
                        foreach (PositionShapeTreeNode childNode in node.Children)
                        {
                            queue.Enqueue(childNode);
                        }
                    }
                }
            }

            return ids;
        }

        public PositionShapeTreeNode AddChild(OwPositionShape opShp)
        {
            PositionShapeTreeNode childNode = new PositionShapeTreeNode(opShp);
            // The child's level is always one more than this node's, and that level is what
            // _getTree compares against the limit.
            childNode.RelativeLevel = RelativeLevel + 1;
            Children.Add(childNode);
            return childNode;
        }

        private void _getTree(OwPositionShape opShpTop, bool includeAssistants, int levelsToSelect)
        {
            Queue<PositionShapeTreeNode> nodesToCheck = new Queue<PositionShapeTreeNode>();
            // IDs of shapes already placed in the tree, the root first. A shape reached by a second
            // connector from any node is added only once, so the walk ends even when connectors
            // form a loop.
            List<int> nodesAlreadySelected = new List<int> { opShpTop.Shape.ID };

            // The root is expanded only if its level 1 is below the limit. For example, a limit of
            // 1 leaves it childless, and a limit of 3 adds two levels under it.
            if (RelativeLevel < levelsToSelect)
            {
                OwConnections connsFromTop = OwConnections.GetConnections(opShpTop);

                foreach (OwConnection conn in connsFromTop)
                {
                    if (_acceptShape(conn, includeAssistants, nodesAlreadySelected))
                    {
                        PositionShapeTreeNode childShapeNode = this.AddChild(conn.PositionAtOtherEnd);
                        nodesToCheck.Enqueue(childShapeNode);
                        // IDs are recorded as soon as a child is queued, so each shape hangs under
                        // the first parent that reaches it in breadth-first order, at its
                        // shallowest level.
                        if (conn.PositionAtOtherEnd != null) nodesAlreadySelected.Add(conn.PositionAtOtherEnd.Shape.ID);
                    }
                }
            }

            while (nodesToCheck.Count > 0)
            {
                PositionShapeTreeNode nextNodeToCheck = nodesToCheck.Dequeue();

                // Nodes at the limit are dequeued but not expanded, so they end the tree as
                // leaves.
                if (nextNodeToCheck.RelativeLevel < levelsToSelect)
                {
                    OwConnections connsFromNextTop = OwConnections.GetConnections(nextNodeToCheck.PositionShape);

                    foreach (OwConnection conn in connsFromNextTop)
                    {
                        if (_acceptShape(conn, includeAssistants, nodesAlreadySelected))
                        {
                            PositionShapeTreeNode childShapeNode = nextNodeToCheck.AddChild(conn.PositionAtOtherEnd);
                            nodesToCheck.Enqueue(childShapeNode);
                            nodesAlreadySelected.Add(conn.PositionAtOtherEnd.Shape.ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts a connection only when all of these hold: it runs out of this position to
        /// another position, it is not a dotted-line link, it leads to a non-assistant unless
        /// assistants are wanted, and it reaches a shape not yet in the tree.
        /// </summary>
        private bool _acceptShape(OwConnection conn, bool includeAssistants, List<int> selectedIds)
        {
            bool bAccept = false;

            if (conn.Direction == OwConnection.ConnectionDirection.Out && conn.PositionAtOtherEnd != null)
            {
                if (!conn.IsDottedLine)
                {
                    if (!includeAssistants)
                    {
                        if (!conn.PositionAtOtherEnd.IsAssistant)
                        {
                            bAccept = true;
                        }
                    }
                    else
                    {
                        bAccept = true;
                    }

                    if (bAccept)
                    {
                        if (selectedIds.Contains(conn.PositionAtOtherEnd.Shape.ID))
                        {
                            bAccept = false;
                        }
                    }
                }
            }

            return bAccept;
        }

    }
}
