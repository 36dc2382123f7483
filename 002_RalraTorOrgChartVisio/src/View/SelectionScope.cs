/*
 * Pairs a scope kind with a Query condition, both set only in the constructor; ShapeSelector reads
 * them to pick candidate shapes and filter them.
 */
using RalraTor.OrgChart.Visio.Data;

namespace RalraTor.OrgChart.Visio.View
{
    public class SelectionScope
    {

        /////////////
        // Enums
        /////////////
        public enum ScopeTypes
        {
            SelectedShape,
            SelectedShapes,
            Division,
            Page,
            Document
        }



        /////////////
        // Properties
        /////////////
        public ScopeTypes ScopeType { get; private set; }
        /// <summary>
        /// Tested against each candidate shape. Its comparison may also be always-true or
        /// always-false.
        /// </summary>
        public Query Condition { get; private set; }


        /////////////
        // Constructor
        /////////////
        public SelectionScope(ScopeTypes scope, Query query)
        {
            this.ScopeType = scope;
            this.Condition = query;
        }
    }
}
