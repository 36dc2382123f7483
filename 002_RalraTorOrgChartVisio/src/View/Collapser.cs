using System;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Tools;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.UI;
using System.Collections.Generic;

namespace RalraTor.OrgChart.Visio.View {
    public class Collapser {

        Page _visPg;
        OwPositionShapes _selectedOpShapes;

        public Collapser(Page visPage, int keyShapeId) {
            _visPg = visPage;
            var visShp = visPage.GetShapeByIdSafe(keyShapeId);
            if (visShp != null && OwPositionShape.IsPositionShape(visShp)) {
                OwPositionShape ops = new OwPositionShape(visShp);
                _selectedOpShapes = new OwPositionShapes();
                _selectedOpShapes.Add(ops);
            }
        }

        public Collapser(OwPositionShapes selectedOpShapes) {
            this._selectedOpShapes = selectedOpShapes;
            if ((_selectedOpShapes != null) && (_selectedOpShapes.Count > 0)) {
                _visPg = _selectedOpShapes[0].Shape.ContainingPage;
            }
        }

        public void Collapse() {
            if ((_selectedOpShapes == null) ||
                (_visPg == null)) return;

            _collapse();
            _relayout();
        }

        private void _collapse() {
            // first build a list of the original shape IDs in case the IDs change 
            // as a result of collapsing shapes
            List<int> origShapeIds = new List<int>();
            foreach (var selectedOps in _selectedOpShapes) {
                origShapeIds.Add(selectedOps.Shape.ID);
            }
            // now create a collection to hold each of the collapsing node shapes
            var ops = new OwPositionShapes();
            // for each of the selected boss shapes
            foreach (var shp in _selectedOpShapes) {
                // add the node to our collection of collapsing nodes
                ops.Add(shp);
            }
            List<int> shapeIds = new List<int>();
            // collects all page names that might need deletion
            List<string> allRootPageNamesToDelete = new List<string>();
            Predicate<OwPositionShape> filter = (o2) => { return o2.HasPagelink; };
            // now process them in order of their org levels
            foreach (var o in ops.OrderBy(ow => ow.OrgLevel)) {
                var root = PositionShapeTreeNode.GetTreeFromPositionShape(o, true, short.MaxValue);
                // Walk the tree to obtain all shape IDs
                shapeIds.AddItemsNotContained(root.GetAllShapeIds(false));
                // walk the tree here so you can get to each page name to delete
                OwPositionShapes allSubPositionsNodes = root.GetAllFilteredPositionShapes(true, filter);
                foreach (var opshp in allSubPositionsNodes) {
                    // only page links that are not return links lead to pages to delete
                    if ( (opshp.HasPagelink) && (!opshp.IsLinkReturnLink)) {
                        var pagetodelete = opshp.LinkTargetPageName;
                        if (!string.IsNullOrEmpty(pagetodelete)) {
                            if (!allRootPageNamesToDelete.Contains(pagetodelete)) allRootPageNamesToDelete.Add(pagetodelete);
                        }
                    }
                }
            }

            Selection visSelSubShapes = _visPg.CreateEmptySelection();
            visSelSubShapes.SelectFromIDs(shapeIds);
            // delete them all here
            short delete = 1;
            visSelSubShapes.DeleteEx(delete);

            // now set the remaining key nodes to collapsed, using the live shapes from the page
            // since shapes referenced earlier may have been deleted
            foreach (int id in origShapeIds) {
                if (shapeIds.Contains(id)) continue;
                var visshp = _visPg.GetShapeByIdSafe(id);
                if (visshp != null) {
                    OwPositionShape newShp = new OwPositionShape(visshp);
                    newShp.IsExpanded = false;
                }
            }
            // convert list of unique page names to delete to an expanded list of page names to also delete
            var allPageNamesToAlsoDelete = _getAllPageNamesToDelete(allRootPageNamesToDelete);
            // ask for confirmation, then delete pages
            if (allPageNamesToAlsoDelete.Count > 0) _deletePages(allPageNamesToAlsoDelete);
        }

        private void _deletePages(List<string> allPageNamesToDelete) {
            if (!OwShowMessages.Proceed_DeleteSubpages(allPageNamesToDelete.ToArray())) return;

            foreach (var s in allPageNamesToDelete) {
                var pg = _getPageByName(s);
                if (pg != null) pg.Delete(System.Convert.ToInt16(false));
            }
        }

        private List<string> _getAllPageNamesToDelete(List<string> rootPageNamesToDelete) {
            List<string> pageNamesToDelete = new List<string>();
            foreach (string name in rootPageNamesToDelete) {
                var pg = _getPageByName(name);
                if (pg != null) {
                    pageNamesToDelete.Add(name);
                    _getPageNamesToDelete(pg, pageNamesToDelete);
                }
            }
            return pageNamesToDelete;
        }

        private void _getPageNamesToDelete(Page pg, List<string> pageNamesToDelete) {
            List<string> tmpListOfAllNewPageNamesToDelete = new List<string>();
            List<Page> pagesFound = new List<Page>();
            foreach (Shape s in pg.Shapes) {
                if (OwPositionShape.IsPositionShape(s)) {
                    OwPositionShape shp = new OwPositionShape(s);
                    if (shp.HasPagelink && !shp.IsLinkReturnLink) {
                        var subpg = _getPageByName(shp.LinkTargetPageName);
                        if (subpg != null) {
                            if (!tmpListOfAllNewPageNamesToDelete.Contains(shp.LinkTargetPageName)) {
                                tmpListOfAllNewPageNamesToDelete.Add(shp.LinkTargetPageName);
                                pagesFound.Add(subpg);
                            }
                        }
                    }
                }
            }
            // now, foreach page found below this page, do these steps all over again!
            foreach (Page pgFound in pagesFound) {
                _getPageNamesToDelete(pgFound, tmpListOfAllNewPageNamesToDelete);
            }
            pageNamesToDelete.AddItemsNotContained(tmpListOfAllNewPageNamesToDelete);
        }

        private Page _getPageByName(string pagename) {
            foreach (Page pg in _visPg.Document.Pages) {
                if (pg.Name.ToLower() == pagename.ToLower()) return pg;
            }
            return null;
        }

        private void _relayout() {
            // for each parent of all selected shapes, relayout
            if (_visPg == null) return;
            List<int> parentIds = new List<int>();
            foreach (var ops in _selectedOpShapes) {
                if (ops.Shape.Stat == (int)VisStatCodes.visStatDeleted) continue;
                var parentshape = ops.GetSuperior();
                if (parentshape != null) {
                    int parentid = parentshape.Shape.ID;
                    if (!parentIds.Contains(parentid)) parentIds.Add(parentid);
                }
            }
            var visSel = _visPg.CreateEmptySelection();
            visSel.SelectFromIDs(parentIds);
            if (visSel.Count > 0) {
                var lm = new LayoutManager(_visPg);
                lm.LayoutSelection(visSel);
            }
        }
    }
}
