/*
 * Turns the current selection and a SelectionScope into Visio selections of the position shapes
 * that meet the scope's Query. The scope kind decides the candidates: the first selected shape,
 * all selected shapes, the org tree under the first selected shape, every shape on the selection's
 * page, or every page of its document. Each candidate goes through _isTrue, and matches are
 * gathered per page. The result therefore holds at most one selection per page and is empty when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.Data;


namespace RalraTor.OrgChart.Visio.View
{
    using Visio = Microsoft.Office.Interop.Visio;

    public class ShapeSelector
    {
        //////////////
        // Member Variables
        //////////////
        private Visio.Selection _visSelExisting;
        private SelectionScope _scope;


        //////////////
        // Constructors
        //////////////
        public ShapeSelector(Visio.Selection visSelection, SelectionScope scope)
        {
            _visSelExisting = visSelection;
            _scope = scope;
        }



        //////////////////
        // Public Methods
        /////////////////
        public List<Visio.Selection> GetSelections()
        {
            // Returns an empty list, never null, when there is no current selection or when a
            // selection-based scope has nothing selected.
            List<Visio.Selection> sels = new List<Visio.Selection>();

            //  Not on page or not selecting shape
            if (_visSelExisting == null) { return sels; }

            if (_scope.ScopeType == SelectionScope.ScopeTypes.SelectedShape
                    || _scope.ScopeType == SelectionScope.ScopeTypes.SelectedShapes)
            {
                if (_visSelExisting.Count == 0) { return sels; }

                _getFromSelection(sels);
            }
            else if (_scope.ScopeType == SelectionScope.ScopeTypes.Division)
            {
                if(_visSelExisting.Count == 0) { return sels; }
                _getFromTree(sels);
            }
            else if (_scope.ScopeType == SelectionScope.ScopeTypes.Page)
            {
                // Page and Document scopes ignore how many shapes are selected and use the
                // selection only to reach its page or document.
                _getFromPage(sels, _visSelExisting.ContainingPage);
            }
            else if (_scope.ScopeType == SelectionScope.ScopeTypes.Document)
            {
                _getFromDoc(sels);
            }
            else
            {
                // Any other scope value is handled like the selected-shapes scopes.
                if (_visSelExisting.Count == 0) { return sels; }
                _getFromSelection(sels);
            }

            return sels;
        }


        /////////////////
        // Private Methods
        /////////////////
        private bool _isTrue(Visio.Shape shp, Query q)
        {
            //  This means that the condition is set to 'Matches'
            //  There is no field or value.
            ComparisonType ct = q.Comparison;
            // Non-position shapes, such as connectors, never match, even under an always-true
            // comparison. Shape data is read by its label only after both constant comparisons are
            // ruled out.
            if (!OwPositionShape.IsPositionShape(shp)) { return false; }
            if (ct == ComparisonType.AlwaysTrue) { return true; }
            if (ct == ComparisonType.AlwaysFalse) { return false; }

            string data = shp.get_ShapeDataByLabel_ResultStr(q.FieldName);

            return q.Evaluate(data);

        } // end _isTrue()


        private void _getFromSelection(List<Visio.Selection> sels)
        {
            // CONDITION: shape is selected
            // just check the selected shapes against criteria
            Visio.Selection visSel = _visSelExisting.ContainingPage.CreateEmptySelection();
            if (_scope.ScopeType == SelectionScope.ScopeTypes.SelectedShape)
            {
                // Visio selections are 1-based, so this is the first selected shape, and this
                // scope ignores any others.
                Visio.Shape shp = _visSelExisting[1];
                if (this._isTrue(shp, _scope.Condition))
                {
                    visSel.Select(shp);
                }
            }
            else
            {
                foreach (Visio.Shape shp in _visSelExisting)
                {
                    if (_isTrue(shp, _scope.Condition)) { visSel.Select(shp); }
                }
            }
            // No match adds nothing, so callers get an empty list and never an empty selection.
            if (visSel.Count > 0) { sels.Add(visSel); }
        } // end _getFromSelection()

        private void _getFromTree(List<Visio.Selection> sels)
        {
            // CONDITION: shape is selected
            // get the complete og tree

            Visio.Shape rootShape = _visSelExisting[1];
            
            ShapeTree opTree = new ShapeTree();
            // The tree is rooted at the first selected shape, and its members are filtered with
            // the same condition.
            Visio.Selection treeSel = opTree.GetTreeSelection(rootShape, true, short.MaxValue);
            Visio.Selection visSel = _visSelExisting.ContainingPage.CreateEmptySelection();
            
            foreach (Visio.Shape shp in treeSel)
            {
                if (_isTrue(shp, _scope.Condition)) { visSel.Select(shp); }
            }
            if(visSel.Count > 0){ sels.Add(visSel); }

        } // end _getFromTree()

        private void _getFromPage(List<Visio.Selection> sels, Visio.Page visPg)
        {
            // CONDITION: shape is selected
            // get all shapes on page

            if (visPg.Shapes.Count == 0) { return; }
            // Each page gets its own selection, because a selection is created from one page.
            Visio.Selection visSel = visPg.CreateEmptySelection();

            foreach (Visio.Shape shp in visPg.Shapes)
            {
                if (_isTrue(shp, _scope.Condition)) { visSel.Select(shp); }
            }
            if (visSel.Count > 0) { sels.Add(visSel); }

        } // end _getFromPage()

        private void _getFromDoc(List<Visio.Selection> sels)
        {
            // CONDITION: shape is selected, document scope
            // get all shapes in doc

            Visio.Document vDoc = _visSelExisting.Document;
            // Pages without matches add nothing, so a selection's place in the list does not tell
            // which page it came from.
            foreach (Visio.Page vPage in vDoc.Pages)
            {
                _getFromPage(sels, vPage);
            } //  end foreach (Visio.Page vPage in vDoc.Pages)
        } // end _getFromDoc()

    } // end public class ShapeSelector
}
