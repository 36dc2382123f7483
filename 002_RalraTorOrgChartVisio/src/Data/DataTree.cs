/*
 * Turns the flat rows of a Visio data recordset into an org tree. The constructor reads the key,
 * parent key and name from each row, drops rows with a blank key and notes rows whose key repeats.
 * It then links every node to the first node whose key matches its parent key and walks down from
 * top and orphan nodes to set levels, child counts and descendant counts. Finally it sorts each
 * node's children by name. Lookups by row ID or key are linear scans over the loaded nodes, and
 * DataTreeNode can list the row IDs of a subtree down to a given depth.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Vis = Microsoft.Office.Interop.Visio;
using OI = Microsoft.Office.Interop;
using System.Linq;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Tools;
using RalraTor.OrgChart.Visio.View;
using System.Security.Cryptography;

namespace RalraTor.OrgChart.Visio.Data
{
    public class DataTree
    {
        private const int NoLevel = 0;
        private const int TopLevel = 1;


        #region Private Members

        private Vis.DataRecordset _vdr;
        private List<DataTreeNode> _nodes;
        private List<DataTreeNode> _topNodes;
        private List<DataTreeNode> _orphanNodes;      
        private List<DataTreeNode> _duplicateNodes;
        
        /// <summary>
        /// Deepest level seen by _setCount; stays 0 when there are no nodes.
        /// </summary>
        private int _maxLevel;

        #endregion

        #region Properties

        /// <summary>
        /// Top nodes are level 1, so a top node with children and grandchildren gives _maxLevel 3
        /// and TotalLevels 4; an empty tree gives 1.
        /// </summary>
        public int TotalLevels
        {
            get
            {
                return _maxLevel + 1;
            }
        }

        internal List<DataTreeNode> TopNodes
        {
            get
            {
                return _topNodes;
            }
        }

        internal List<DataTreeNode> OrphanNodes
        {
            get
            {
                return _orphanNodes;
            }
        }

        internal List<DataTreeNode> DuplicateNodes
        {
            get { return this._duplicateNodes; }
        }

        internal List<DataTreeNode> NodeList
        {
            get
            {
                return _nodes;
            }
        }

        internal Vis.DataRecordset Recordset
        {
            get { return _vdr; }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// keyField, parentKeyField and nameField are matched to column names exactly and
        /// case-sensitively. The key column must exist: with keyIndex left at -1, GetValue(-1)
        /// throws. A missing parent or name column is tolerated and leaves parents null or names
        /// empty.
        /// </summary>
        internal DataTree(Vis.DataRecordset vdr, string keyField, string parentKeyField, string nameField, DataMapping.enumMappingType mappingType)
        {
            _vdr = vdr;

            _nodes = new List<DataTreeNode>();

            _topNodes = new List<DataTreeNode>();

            _orphanNodes = new List<DataTreeNode>();

            _duplicateNodes = new List<DataTreeNode>();

            int fldIndex = 0;

            int keyIndex = -1;
            int parentKeyIndex = -1;
            int nameIndex = -1;

            foreach (Vis.DataColumn column in vdr.DataColumns)
            {
                if (column.Name == keyField)
                    keyIndex = fldIndex;

                if (column.Name == parentKeyField)
                    parentKeyIndex = fldIndex;

                if (column.Name == nameField)
                    nameIndex = fldIndex;

                fldIndex++;
            }

            // Get records as array of int
            Array rowIds = vdr.GetDataRowIDs(string.Empty);

            // Load nodes from flat ID list
            Dictionary<string, DataTreeNode> dictNodes = new Dictionary<string, DataTreeNode>();
            foreach (int id in rowIds)
            {
                Array rowdata = vdr.GetRowData(id);

                DataTreeNode nd = new DataTreeNode();
                nd.DataRowId = id;

                // Keys read from numeric cells can render as, e.g., "12.0"; trimming the suffix
                // gives "12" so they match parent keys written as integers.
                nd.OrgId = rowdata.GetValue(keyIndex).ToString();
                if (nd.OrgId.EndsWith(".0"))
                {
                    nd.OrgId = nd.OrgId.Substring(0, nd.OrgId.Length - 2);
                }
                
                nd.Level = TopLevel;

                if (mappingType == DataMapping.enumMappingType.ID)
                {
                    // ID library
                    if (parentKeyIndex >= 0)
                    {
                        nd.ParentOrgId = rowdata.GetValue(parentKeyIndex).ToString();
                        if (nd.ParentOrgId.EndsWith(".0"))
                        {
                            nd.ParentOrgId = nd.ParentOrgId.Substring(0, nd.ParentOrgId.Length - 2);
                        }
                    }
                }
                else if (mappingType == DataMapping.enumMappingType.WBS)
                {
                    // derived from WBS code
                    nd.ParentOrgId = Tools.Tools.WBS_GetParent(nd.OrgId);
                }

                if (nameIndex >= 0)
                {
                    nd.Name = rowdata.GetValue(nameIndex).ToString();
                }
                else
                {
                    nd.Name = string.Empty;
                }

                // Rows whose key is blank or whitespace are dropped entirely and never appear in
                // any list. Duplicates are detected by the upper-cased key but are still added to
                // _nodes, so they are linked into the tree like any other node.
                if (!String.IsNullOrEmpty(nd.OrgId.Trim()))
                {
                    if (dictNodes.ContainsKey(nd.OrgId.ToUpper()))
                    {
                        this._duplicateNodes.Add(nd);
                    }
                    else
                    {
                        dictNodes.Add(nd.OrgId.ToUpper(), nd);
                    }
                    _nodes.Add(nd);
                }
            }

            // Linking must finish before counting, since _setChildAndDescCts starts from _topNodes
            // and _orphanNodes, which linking fills.
            this._buildTreeFromFlatNodes();

            this._setChildAndDescCts();

            // Next, sort every node's children by name
            foreach (DataTreeNode nd in _nodes)
            {
                // Sorting comes after counting and does not change the counts; String.Compare here
                // is culture-sensitive and case-sensitive.
                nd.Children.Sort(_sortNodesByName);
            }
        }

        private int _sortNodesByName(DataTreeNode nd1, DataTreeNode nd2)
        {
            return String.Compare(nd1.Name, nd2.Name);
        }

        /// <summary>
        /// Linear scan; returns null when no node carries that recordset row ID.
        /// </summary>
        internal DataTreeNode GetNodeByDataRowId(int id)
        {
            foreach (DataTreeNode nd in _nodes)
            {
                if (nd.DataRowId == id)
                    return nd;
            }
            return null;
        }

        /// <summary>
        /// Case-insensitive key match; with duplicate keys the first node loaded wins, and null is
        /// returned when none match.
        /// </summary>
        internal DataTreeNode GetNodeById(string id)
        {
            foreach (DataTreeNode nd in _nodes)
            {
                if (nd.OrgId.EqualsCurrentCultureIgnoreCase(id))
                    return nd;
            }
            return null;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// For every node, scans all nodes for one whose key matches its parent key, so the cost
        /// grows with the square of the row count. No match with a blank parent key makes a top
        /// node. No match with a non-blank parent key makes an orphan, e.g. parent "99" when no row
        /// has key 99.
        /// </summary>
        private void _buildTreeFromFlatNodes()
        {
            foreach (DataTreeNode nd in _nodes)
            {
                List<DataTreeNode> q = _nodes.Where(n => n.OrgId.EqualsCurrentCultureIgnoreCase(nd.ParentOrgId)).ToList<DataTreeNode>();

                switch (q.Count)
                {
                    case 0:
                        // It's either an orphan or a top node
                        if (String.IsNullOrWhiteSpace(nd.ParentOrgId))
                        {
                            nd.IsTopNode = true;
                            nd.Level = TopLevel;
                            nd.ParentNode = null;
                            _topNodes.Add(nd);
                        }
                        else
                        {
                            nd.IsOrphanNode = true;
                            nd.Level = TopLevel;
                            nd.ParentNode = null;
                            _orphanNodes.Add(nd);
                        }
                        break;

                    default: // one parent, or the first of rows sharing its ID (the others are duplicates)
                        // With duplicate keys the first matching node in load order becomes the
                        // parent, so all children of a repeated key hang under that first row.
                        DataTreeNode ndtemp = q.First();
                        ndtemp.Children.Add(nd);
                        nd.ParentNode = ndtemp;
                        break;
                }
            }
        }


        private void _setChildAndDescCts()
        {
            // For each top node, run setcount()
            // setcount() is a recursive function that will descend all children, all the way down.
            // At the end of each sequence within setcount(), it sets the number of children and descendants
            // in a node and returns the number of descendants to the prior recursion level, where setcount was
            // called. In this way, counts can be built all the way back up our tree.
            //
            // NOTE: This function has the side efffect of setting node levels.

            foreach (DataTreeNode nd in _topNodes)
            {
                _setCount(nd, TopLevel);
            }

            // And do the same thing for orphans
            foreach (DataTreeNode nd in _orphanNodes)
            {
                _setCount(nd, TopLevel);
            }
        }

        /// <summary>
        /// Example: top A has children B and C, and B has child D. D returns 0, B gets 1, C gets 0,
        /// and A gets (1+1)+(1+0)=3, with levels A=1, B=C=2, D=3 and _maxLevel 3. Nodes not
        /// reachable from a top or orphan node keep the level set at load and zero counts.
        /// </summary>
        private int _setCount(DataTreeNode nd, int level)
        {
            _maxLevel = Math.Max(level, _maxLevel);
            nd.Level = level;

            nd.ChildCount = nd.Children.Count;

            if (nd.ChildCount == 0)
            {
                nd.DescendantCount = 0;
                return 0;
            }
            else
            {
                int descs = 0;
                foreach (DataTreeNode item in nd.Children)
                {
                    // Each child counts 1 descendant, plus whatever it will return...
                    descs += 1 + _setCount(item, level + 1);
                }
                nd.DescendantCount = descs;
                return descs;
            }
        }

        #endregion

  
    }


    /// <summary>
    /// A recordset row as a tree node. The constructor starts Children as an empty list, so
    /// counting and searching can iterate it without a null check.
    /// </summary>
    public class DataTreeNode
    {
        #region Declarations
        #endregion

        #region Properties
        public int DataRowId { get; set; }
        public string OrgId { get; set; }
        public string Name { get; set; }

        public bool IsTopNode { get; set; }
        public bool IsOrphanNode { get; set; }

        public string ParentOrgId { get; set; }
        public int ChildCount { get; set; }
        public int Level { get; set; }
        public int DescendantCount { get; set; }
        public DataTreeNode ParentNode { get; set; }
        public List<DataTreeNode> Children { get; set; }

        internal string Description
        {
            get
            {
                return string.Format(Resource.TreeNodeDescription_Format, this.Name, this.DataRowId);
            }
        }

        // Derived property
        public List<string> GrandChildrenIds
        {
            // Flattens the keys of every child's children in child order, e.g. A with B(D,E) and
            // C(F) gives D, E, F.
            get
            {
                List<string> grandChildrenIds = new List<string>();
                if (this.Children == null) 
                    return grandChildrenIds;

                grandChildrenIds.AddRange(
                    this.Children.Where(item => item.Children != null).SelectMany(item => item.Children, (item, subitem) => subitem.OrgId)); 

                return grandChildrenIds;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks direct children only, using the same case-insensitive key match as
        /// DataTree.GetNodeById.
        /// </summary>
        public bool HasChild(string id)
        {
            if (this.Children == null) return false;

            foreach (DataTreeNode nd in this.Children)
            {
                if (nd.OrgId.EqualsCurrentCultureIgnoreCase(id))
                    return true;
            }
            return false;
        }

        #endregion

        #region Constructor

        internal DataTreeNode()
        {
            this.Children = new List<DataTreeNode>();
        }
        #endregion

        #region Implementation

        /// <summary>
        /// Collects row IDs depth-first, parent before children. A levels value of 1 returns only
        /// this node and 2 adds its children. 0 or a negative value never equals a level, so the
        /// whole subtree is returned.
        /// </summary>
        internal List<int> GetDataRecordIdsToLevel(int levels)
        {
            List<int> ids = new List<int>();
            _getNodes(this, ref ids, 1, levels);
            return ids;
        }

        private void _getNodes(DataTreeNode nd, ref List<int> ids, int level, int maxLevels)
        {
            ids.Add(nd.DataRowId);

            if (level == maxLevels) return;

            foreach (DataTreeNode item in nd.Children)
            {
                _getNodes(item, ref ids, level + 1, maxLevels);
            }
        }
 
        #endregion

        #region Support

        #endregion


    }

}
