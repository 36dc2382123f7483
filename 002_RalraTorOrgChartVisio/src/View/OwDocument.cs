/*
 * Wraps one Visio document marked as an org chart and runs the org-chart commands on it: mapping
 * data columns, building a reporting tree, drawing and expanding positions, layout, tidy-up,
 * selection, export and data-error reporting. The field mapping is read from or saved into the
 * document through DocDataMapping. A DataTree is then built from the document's first data
 * recordset using the mapping's ID, reports-to and name fields. OwPage draws or expands position
 * shapes for tree nodes, and LayoutManager places them on the page. The mapping and the tree are
 * cached in fields, and every reload of the mapping clears the cached tree so it is rebuilt on
 * next use. Instances come only from GetOwDocument, which creates an event sink that CleanUp later
 * deletes.
 */
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.Format;
using RalraTor.OrgChart.Visio.OwExtensions;
using RalraTor.OrgChart.Visio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Specialized;
using DataTreeNode = RalraTor.OrgChart.Visio.Data.DataTreeNode;
using System.IO;

namespace RalraTor.OrgChart.Visio.View
{
    using Tools = RalraTor.OrgChart.Tools.Tools;
    /// <summary>
    /// One instance per marked document. Most commands work through the document's Application, so
    /// they act on the active window, active page and current selection as they are when the call
    /// is made.
    /// </summary>
    public class OwDocument
    {
#region Constants

        /// <summary>
        /// User row that marks a document as an org chart. GetOwDocument wraps only documents where
        /// this row exists, so changing the name stops existing documents from being recognised.
        /// </summary>
        private const string OwDocIdentifyingCellName = @"User.owOrgChartDocument";

#endregion

#region Fields

        /// <summary>
        /// Set by RefreshData just before the recordset refresh and read by
        /// DoPostDataRefreshOperations when it builds RefreshDoc. This is how the current-page-only
        /// choice reaches the post-refresh work.
        /// </summary>
        private bool _refreshAllpages;

        private Document _visDoc;

        /// <summary>
        /// Supplies NodeLimit for the record-count checks and receives RemoveDoc. CleanUp sets it
        /// to null, which is why RemoveDoc tests it first.
        /// </summary>
        private TelroRio _owApp;
        
        /// <summary>
        /// Built with this instance in _initialize. CleanUp calls its Delete before dropping the
        /// document references.
        /// </summary>
        private OwDocEventSink _visEventSink;

        /// <summary>
        /// Cached mapping. It is null when none is stored in the document or none has been loaded
        /// yet. Every reload through _refreshDataMapping also sets _dataTree to null.
        /// </summary>
        private DataMapping _dataMapping;
        
        /// <summary>
        /// Cached tree built from recordset 1. It is null until first needed and again after any
        /// mapping reload. OrganizationDataTree, _refreshDataTree and CheckDataMapping(true)
        /// rebuild it.
        /// </summary>
        private DataTree _dataTree;

        /// <summary>
        /// Guards the one-time probe in GetSupported, so the template is inspected only once per
        /// instance.
        /// </summary>
        private bool _gridSupportChecked;

        private bool _gridSupported;

        public List<Shape> ConnectorsToReset = new List<Shape>();

#endregion

#region Properties

        /// <summary>
        /// Dataset for this document.
        /// </summary>
        public DataMapping DataMapping
        {
            get
            {
                // Lazy load: a null field triggers a reread from the document. The property can
                // still return null when the document stores no mapping.
                if (_dataMapping == null)
                {
                    _refreshDataMapping();
                }
                return _dataMapping;
            }
        }

        /// <summary>
        /// Becomes null after CleanUp.
        /// </summary>
        public Document Document
        {
            get { return _visDoc; }
        }

        /// <summary>
        /// This is the dataset we've mapped to.
        /// </summary>
        public DataMapping Mapping
        {
            // Unlike DataMapping, this returns the field as it is and never loads. It can be null
            // even when the document has a saved mapping that has not been read yet.
            get { return _dataMapping; }
        }

        public DataTree OrganizationDataTree
        {
            // The getter can still return null, because _refreshDataTree leaves the field null
            // when no mapping can be found.
            get
            {
                // date is refreshed after successful data refresh and property is set to null
                if (_dataTree == null)
                {
                    _refreshDataTree();
                }
                return _dataTree;
            }
            set
            {
                _dataTree = value;
            }
        }

        /// <summary>
        /// Property for determining whether the selected template supports grid display.
        /// </summary>
        public bool GridSupported
        {
            get
            {
                // Checked once per instance, and the answer is kept even if the document's masters
                // change later.
                if (!_gridSupportChecked)
                {
                    try
                    {
                        // just look for these cells and see if they're there...
                        Master positionMaster = _visDoc.Masters["Position"];
                        // Visio collections are 1-based, so index 1 is the master's first shape.
                        // Any exception here, such as no "Position" master, counts as no grid
                        // support.
                        Shape masterShape = positionMaster.Shapes[1];
                        _gridSupported = masterShape.CellExistsAnywhere("User.owIsGridLeft");
                    }
                    catch
                    {
                        _gridSupported = false;
                    }

                    _gridSupportChecked = true;
                }
                return _gridSupported;
            }
        }

        public string PhotoFolderPath
        {
            get
            {
                // Returns an empty string instead of loading the mapping, so callers get a path
                // only after something has already loaded _dataMapping.
                if (_dataMapping == null)
                {
                    return string.Empty;
                }
                return _dataMapping.PhotoFolderPath;
            }
        }

#endregion

#region Static Methods

        /// <summary>
        /// Documents without the identifying user row return null, so callers must test the result.
        /// Each call builds a new instance with its own event sink.
        /// </summary>
        public static OwDocument GetOwDocument(TelroRio owApp, Document visDoc)
        {
            if (visDoc.get_UserRowExists(OwDocIdentifyingCellName))
            {
                return new OwDocument(owApp, visDoc);
            }
            return null;
        }

#endregion

#region Constructors

        /// <summary>
        /// Private so that instances can only come from GetOwDocument, after the identifying row
        /// has been checked. Both fields are set before _initialize, because the event sink and the
        /// mapping read use them.
        /// </summary>
        private OwDocument(TelroRio owApp, Document visDoc)
        {
            _visDoc = visDoc;
            _owApp = owApp;
            _initialize();
        }

#endregion

#region Public Methods

        /// <summary>
        /// After this call _visDoc is null and most methods dereference it, so the instance is not
        /// to be used again.
        /// </summary>
        public void CleanUp()
        {
            // allow doc objects to be eligible for GC
            _visEventSink.Delete();

            _visDoc = null;
            _owApp = null;

            _dataMapping = null;
            _dataTree = null;
        }

        /// <summary>
        /// Collapse the hierarchy from the given shape
        /// </summary>
        /// <param name="shapeId">The ID of the shape</param>
        internal void Collapse(int shapeId)
        {
            // A positive shapeId comes from a context-menu click. The current selection is always
            // included as well, so the collapse covers the selected positions plus the clicked
            // one.
            OwPositionShapes positionShapes = _getShapesFromIdAndSelection(shapeId);
            
            // if no shape, no action
            if (positionShapes == null)
            {
                return;
            }

            if (positionShapes.Count == 0)
            {
                return;
            }

            // All gathered positions are passed to one Collapser and handled in one call.
            Collapser collapser = new Collapser(positionShapes);
            collapser.Collapse();
        }

        /// <summary>
        /// Edit the relationship of Employees to data fields.
        /// </summary>
        internal void ConfigureData()
        {
            // no data to configure - see if it wants to bring up the picker
            if (_visDoc.DataRecordsets.Count == 0)
            {
                // With no recordset there is nothing to map. The user is warned and Visio's own
                // data-selection command is opened, and no mapping dialog follows in this call.
                OwShowMessages.Warning_NoDataSets();
                _showDataSelectorDialog();
                return;
            }

            // Reloads the stored mapping first, so the dialog opens with the document's current
            // values. This also clears the cached tree.
            _refreshDataMapping();

            _getDataMappingFromUi();
        }

        internal void ExpandOnPage(int shapeId)
        {
            // Same page, with user messages shown.
            _expand(shapeId, false, true);
        }

        internal void ExpandOnNewPage(int shapeId)
        {
            // Expansion goes onto a new page, with user messages shown.
            _expand(shapeId, true, true);
        }

        /// <summary>
        /// With selected positions, lays out those positions on the first one's page using the
        /// given style, then reselects the ones still present. With no selection, lays out the
        /// whole active page when it belongs to this document; the style is not used in that
        /// branch. forceTidyUp sets ForceLayout on the manager.
        /// </summary>
        internal void Layout(LayoutStyleTypes style, bool forceTidyUp)
        {
            LayoutManager owLayoutMgr = null;

            // get current page shapes - may be empty
            OwPositionShapes opShps = _visDoc.Application.SelectedPositionShapes(true, true);
            if (opShps.Count == 0)
            {
                // use active page if it's ours
                Page thisPage = _visDoc.Application.ActivePage;
                // The active page can be null or belong to another open document, and in either
                // case nothing is laid out.
                if (thisPage != null && thisPage.Document == _visDoc)
                {
                    owLayoutMgr = new LayoutManager(thisPage);
                    
                    if (forceTidyUp)
                    {
                        owLayoutMgr.ForceLayout = true;
                    }

                    owLayoutMgr.LayoutPage();
                }

                return;
            }

            // use page from first shape
            Page page = opShps[0].Shape.ContainingPage;
            owLayoutMgr = new LayoutManager(page);
            
            if (forceTidyUp)
            {
                owLayoutMgr.ForceLayout = true;
            }

            // do layout
            owLayoutMgr.LayoutSelection(opShps, style);

            // reselect items based on stencil behavior: only re-select those items still present
            _reselectShapes(opShps);
        }

        /// <summary>
        /// Lays out the whole active page, but only when that page belongs to this document.
        /// forceTidyUp turns on ForceLayout.
        /// </summary>
        internal void LayoutActivePage(bool forceTidyUp)
        {
            Page page = _visDoc.Application.ActivePage; // reference to the current visio page

            // only layout if we own the page
            if (page.Document == _visDoc)
            {
                LayoutManager owLayoutMgr = new LayoutManager(page);

                if (forceTidyUp)
                {
                    owLayoutMgr.ForceLayout = true;
                }
             
                owLayoutMgr.LayoutPage();
            }
        }

        /// <summary>
        /// Runs the post-refresh steps through Executor.RunCommand, passing the status text and
        /// undo label resources. The tree is rebuilt first because RefreshDoc analyses the new data
        /// against it. The report is added before the refresh actions run. CheckDataMapping(false)
        /// then reuses the tree just built rather than building it again.
        /// </summary>
        internal void DoPostDataRefreshOperations()
        {
            Executor.RunCommand(_visDoc.Application,
                delegate
                {
                        _refreshDataTree();
                        RefreshDoc refreshDoc = new RefreshDoc(_visDoc, this, _owApp, _refreshAllpages);
                        refreshDoc.Analyze();
                        refreshDoc.AddReportToPage();
                        refreshDoc.DoRefreshActions();
                        CheckDataMapping(false);
                },
                Resource.Command_RefreshStatus, Resource.Command_RefreshUndo);
        }

        /// <summary>
        /// Acts only when the document has exactly one recordset. With none, or with several, it
        /// returns without any message.
        /// </summary>
        internal void RefreshData(bool currentPageOnly)
        {
            Tools.TraceMessage(Tools.enumTraceLevel.Detailed, "Visio.View.OwDocument.RefreshData");
            
            try
            {
                if (_visDoc.DataRecordsets.Count == 1)
                {
                    DataRecordset drs = _visDoc.DataRecordsets[1];
                    try
                    {
                        // Must be set before Refresh, because DoPostDataRefreshOperations reads it
                        // when building RefreshDoc.
                        _refreshAllpages = !currentPageOnly; //update all pages
                        drs.Refresh();
                    }
                    catch (Exception ex)
                    {
                        // A refresh failure is logged and shown with the exception text and the
                        // connection's file name. The outer catch covers failures in reaching the
                        // recordsets themselves.
                        Tools.HandleError(Tools.enumErrorLevel.Critical, "Visio.Vew.OwDocument.RefreshData", ex);

                        MessageBox.Show(string.Format(Resource.Error_DataRefreshError, ex.Message, drs.DataConnection.FileName));
                    }
                }
            }
            catch (Exception ex)
            {
                Tools.HandleError(Tools.enumErrorLevel.Critical, "Visio.View.OwDocument.RefreshData", ex);
            }
        }

        internal void RefreshDataTree()
        {
            // Public entry to the rebuild; any cached tree is discarded first.
            _refreshDataTree();
        }

        internal void RemoveDoc()
        {
            // _owApp is null after CleanUp, so calling this after cleanup does nothing.
            if (_owApp != null)
            {
                _owApp.RemoveDoc(this);
            }
        }

        internal void SaveAsWeb()
        {
            try
            {
                // Issues Visio's built-in Save As Web command. Failures are logged and not
                // rethrown.
                _visDoc.Application.DoCmd((short)VisUICmds.visCmdSaveAsWeb);
            }
            catch (Exception ex)
            {
                Tools.HandleError(Tools.enumErrorLevel.Critical, "Visio.Vew.OwDocument.SaveAsWeb", ex);
            }
        }

        internal void ExportToPowerPoint()
        {
            Tools.TraceMessage(Tools.enumTraceLevel.Detailed, "Visio.View.OwDocument.ExportToPowerPoint");

            try
            {
                // Pages are collected in document order and passed to ExportPowerPoint.ExportPages
                // as one list.
                List<Page> pages = new List<Page>();

                // exclude background pages
                foreach (Page page in _visDoc.Pages)
                {
                    // Background == 0 means a foreground page. The page named by
                    // Dialog_RefreshReport_PageName is the refresh report page and is also left
                    // out.
                    if (page.Background == 0 && page.Name != Resource.Dialog_RefreshReport_PageName)
                    {
                        pages.Add(page);
                    }
                }

                ExportPowerPoint.ExportPages(pages); // export collected pages
            }
            catch (Exception ex)
            {
                Tools.HandleError(Tools.enumErrorLevel.Critical, "Visio.View.OwDocument.ExportToPowerPoint", ex);
            }
        }

        /// <summary>
        /// Expands the selection downward by levelsToSelect levels. A tree is built from each
        /// selected position, all their shape IDs are gathered into one list, and that list
        /// replaces the active window's selection. With nothing selected, the selection is left as
        /// it is.
        /// </summary>
        internal void Select(short levelsToSelect)
        {
            OwPositionShapes opShps = _visDoc.Application.SelectedPositionShapes(true, true);

            if (opShps.Count == 0)
            {
                return;
            }

            List<int> shapeIdsToSelect = new List<int>();
            foreach (OwPositionShape opShp in opShps)
            {
                PositionShapeTreeNode root = PositionShapeTreeNode.GetTreeFromPositionShape(opShp, true, levelsToSelect);

                shapeIdsToSelect.AddItemsNotContained(root.GetAllShapeIds(true));
            }

            // The new selection is built on the window's current page, so only IDs present on that
            // page can be selected.
            Page activePage = _visDoc.Application.ActiveWindow.Page;
            Selection currentSelection = activePage.CreateEmptySelection();

            currentSelection.SelectFromIDs(shapeIdsToSelect);

            _visDoc.Application.ActiveWindow.Selection = currentSelection;
        }

        internal void ShowSmartCloneToolDialog()
        {
            OwPositionShapes opShps = _visDoc.Application.SelectedPositionShapes(true, true);

            if (opShps.Count == 0)
            {
                return;
            }

            // Defaults used when no mapping exists: the photo field counts as mapped, and grid
            // fields follow template support alone.
            bool photoFieldMapped = true;
            bool gridFieldsMapped = GridSupported;

            // Reloads the stored mapping so the flags below match the document. As a side effect,
            // the cached tree is cleared.
            _refreshDataMapping();

            string photoPath = string.Empty;
            if (_dataMapping != null)
            {
                photoPath = _dataMapping.PhotoFolderPath;
                photoFieldMapped = _dataMapping.IsPhotoFieldMapped;
                // Grid options need both a template that supports grids and grid fields that are
                // mapped.
                gridFieldsMapped = GridSupported && _dataMapping.AreGridFieldsMapped;
            }

            // The applier is built around the first selected position and the mapping's photo
            // folder.
            FormatApplier formatApplier = new FormatApplier(this, opShps[0], photoPath);
            formatApplier.FormatGraphicalAttributes = true;
            formatApplier.MatchSizes = true;

            // Passes the LayoutSelection method as a delegate, so the applier can lay out the
            // shapes it formatted.
            formatApplier.PostFormattingLayoutAction = LayoutSelection;

            FormatDialogForm formatDialog = new FormatDialogForm(this, opShps, formatApplier, photoFieldMapped, gridFieldsMapped) { Topmost = true };

            // The dialog is modal, and reselection happens only after it closes.
            formatDialog.ShowDialog();
           
            // reselect items based on stencil behavior: only re-select those items still present
            _reselectShapes(opShps);
        }

        /// <summary>
        /// Layout without a style argument and without ForceLayout. It is used as the
        /// post-formatting callback of FormatApplier. Null or empty input does nothing.
        /// </summary>
        internal void LayoutSelection(OwPositionShapes opshps)
        {
            if (opshps == null)
            {
                return;
            }
            if (opshps.Count == 0)
            {
                return;
            }

            // use page from first shape
            Page page = opshps[0].Shape.ContainingPage;
            LayoutManager owLayoutMgr = new LayoutManager(page);

            // do layout
            owLayoutMgr.LayoutSelection(opshps);
        }

        /// <summary>
        /// Check the OaDataSet to see if there's a dataset configured yet, and call Start()
        /// </summary>
        internal void Start()
        {
            // Steps run in this order: recordset check, mapping load, mapping dialog if none is
            // stored, record-limit check, tree build, then the picker. Each step depends on the
            // ones before it.
            Tools.TraceMessage(Tools.enumTraceLevel.Detailed, "Visio.View.OwDocument.Start");

            try
            {
                if (_visDoc.DataRecordsets.Count == 0)
                {
                    OwShowMessages.Warning_NoDataSets();
                    _showDataSelectorDialog();
                    return;
                }

                _refreshDataMapping();

                // When the dialog is not confirmed, _dataMapping stays null. The tree then stays
                // null too, and the picker below is skipped.
                if (_dataMapping == null)
                {
                    _getDataMappingFromUi();
                }

                // Stops here when recordset 1 has more rows than a positive NodeLimit.
                if (_dataExceedsLicense())
                {
                    return;
                }

                _refreshDataTree();

                if (_dataTree != null)
                {
                    _pickFromDataTreeAndDraw();
                }
            }
            catch (Exception ex)
            {
                Tools.HandleError(Tools.enumErrorLevel.Critical, "Visio.View.OwDocument.Start", ex);
            }
        }

        // The WPF window is kept out of Start, so that Start also runs where WPF cannot.
        private void _pickFromDataTreeAndDraw()
        {
                    // Modal picker over the current tree. A DataRecordIdToDraw of zero or below
                    // means nothing is drawn.
                    DataTreeForm treeForm = new DataTreeForm(_dataTree);

                    treeForm.ShowDialog();

                    if (treeForm.DataRecordIdToDraw > 0)
                    {
                        DrawPicked(treeForm.DataRecordIdToDraw, treeForm.LevelsToDraw, treeForm.DivisionLevels);
                    }
        }

        /// <summary>
        /// Draws what was picked in DataTreeForm: the person, the levels below, and the division levels
        /// (";"-separated) whose positions are expanded onto pages of their own.
        /// </summary>
        internal void DrawPicked(int dataRecordIdToDraw, int levelsToDraw, string divisionLevelsText)
        {
                        // Drawing happens on the active page, whatever document that page belongs
                        // to.
                        OwPage owPage = new OwPage(_visDoc.Application.ActivePage, this);

                        DataTreeNode node = _dataTree.GetNodeByDataRowId(dataRecordIdToDraw);

                        // The node's records down to levelsToDraw, plus one for the picked person.
                        // For example, if GetDataRecordIdsToLevel returns 8 IDs, the count is 9.
                        int dataRecordCount = node.GetDataRecordIdsToLevel(levelsToDraw).Count + 1;

                        // A NodeLimit of zero or below turns the limit off. With a limit of 50, a
                        // count of 51 shows the warning and draws nothing.
                        if (dataRecordCount > _owApp.NodeLimit && _owApp.NodeLimit > 0)
                        {
                            OwShowMessages.Warning_DataRecordLimitExceeded();
                            return;
                        }

                        // The user can still decline after being shown the count.
                        if (OwShowMessages.Proceed_DrawManyNodes(dataRecordCount) == false)
                        {
                            return;
                        }

                        OwPositionShape ownerPositionShape = owPage.DrawFromDataTree(node, levelsToDraw, 1);
                        _visDoc.Application.ActiveWindow.DeselectAll();
                        
                        if (ownerPositionShape != null)
                        {
                            // A forced layout of the whole drawn tree, followed by centring and
                            // fitting the view of its page.
                            LayoutManager owLayoutMgr = new LayoutManager(ownerPositionShape.Shape.ContainingPage);
                            
                            owLayoutMgr.ForceLayout = true;
                            
                            owLayoutMgr.LayoutWholeTree(ownerPositionShape);
                            
                            ownerPositionShape.Shape.ContainingPage.CenterAndViewFit();
                        }
                        else
                        {
                           // No selected shape - do a layout
                            LayoutActivePage(true);
                        }

                        // division levels
                        string[] list = divisionLevelsText.Split(";".ToCharArray());
                        // Entries that are not integers are skipped. For example, "2;4;x" gives
                        // levels 2 and 4, and "3;" gives only 3.
                        int intLevel;
                        List<int> divisionLevels = new List<int>();

                        //convert list to collection of levels
                        foreach (string levelString in list)
                        {
                            if (int.TryParse(levelString, out intLevel))
                            {
                                divisionLevels.Add(intLevel);
                            }
                        }

                        // Division expansion starts from the active page, where the drawing just
                        // happened.
                        expandLevels(_visDoc.Application.ActivePage, divisionLevels);
        }

        /// <summary>
        /// this will recursively expand the visio shapes on each page according to the levels specified
        /// </summary>
        /// <param name="thisPage">the page it is currently expanding</param>
        /// <param name="divisionLevels">the levels with divisions</param>
        private void expandLevels(Page thisPage, List<int> divisionLevels)
        {
            // Expands, onto new pages, every unexpanded position on the page whose Prop.owLevel is
            // in divisionLevels and that has direct reports. It then repeats the same process on
            // each page created. Errors are logged, and the original active page is restored only
            // on the success path.
            Tools.TraceMessage(Tools.enumTraceLevel.Detailed, "Visio.View.OwDocument.expandLevels");

            try
            {
                // Kept so the window can go back to this page after each expansion has switched
                // pages.
                Page thisActivePage = _visDoc.Application.ActivePage;
                List<Page> newPagesList = new List<Page>();

                foreach (Shape positionShape in thisPage.Shapes)
                {
                    // A shape qualifies only if it has a level cell, that level is listed,
                    // User.owIsExpanded is false and Prop.owDirectReportCt is above zero. Shapes
                    // without these cells read as 0 or false and are skipped.
                    if (positionShape.CellExistsAnywhere("Prop.owLevel") &&
                        divisionLevels.Contains(positionShape.ResultIntOrZero("Prop.owLevel")) &&
                        !positionShape.ResultBoolOrFalse("User.owIsExpanded") &&
                        positionShape.ResultIntOrZero("Prop.owDirectReportCt") > 0)
                    {
                        // _expand works through the active window and page, so the window is
                        // switched to the page being scanned before each expansion.
                        this._visDoc.Application.ActiveWindow.Page = thisPage;
                        Page newPage = _expand(positionShape.ID, true, false);
                        // Clearing the selection keeps the next _expand call, which also gathers
                        // selected positions, from picking up shapes left selected by this one.
                        _visDoc.Application.ActiveWindow.DeselectAll();
                        if (newPage != null)
                        {
                            newPagesList.Add(newPage);
                        }
                    }
                }

                // New pages are expanded only after the scan of this page has finished, so each
                // level of recursion handles the pages produced by the level above.
                foreach (Page newPage in newPagesList)
                {
                    expandLevels(newPage, divisionLevels);
                }

                this._visDoc.Application.ActiveWindow.Page = thisActivePage;
            }
            catch (Exception ex)
            {
                Tools.HandleError(Tools.enumErrorLevel.Critical, "Visio.View.OwDocument.expandLevels", ex);
            }
        }

        internal void TidyUpSelection(OwPositionShapes opshps)
        {
            // Tidy-up of exactly the given positions, without forcing.
            _tidyUpSelection(opshps, false);            
        }

        /// <summary>
        /// For selected shapes, this checks to see if any of those overlap reporting relationships - does.1 row, .2 row, .3 row techniques
        /// </summary>
        internal void TidyUp(bool forceTidyUp)
        {
            // Does nothing unless the active window shows a drawing page and that page belongs to
            // this document.
            if (!_visDoc.Application.ActiveWindow.IsDrawingPageWindow())
            {
                return;
            }

            Page page = _visDoc.Application.ActivePage;

            // only tidy up if we own the page
            if (page.Document != _visDoc)
            {
                return;
            }

            // determine which shapes to layout
            OwPositionShapes selectedPositions = _visDoc.Application.SelectedPositionShapes(true, true);
            OwPositionShapes positionsToTidy = null;
        
            // The window's selection is saved here and put back after the layout.
            Selection currentSelection = _visDoc.Application.ActiveWindow.Selection;
            
            if (selectedPositions.Count == 0)
            {
                // there are no shapes selected - just take all of the shapes on the page
                positionsToTidy = _visDoc.Application.AllPositionShapesOnActivePage();
            }
            else
            {
                // there are some shapes selected - handle root shape finding
                positionsToTidy = OwPositionShapes.GetAllPositionsInTrees(selectedPositions);
            }

            // only layout once
            if (positionsToTidy != null && positionsToTidy.Count > 0)
            {
                _tidyUpSelection(positionsToTidy, forceTidyUp);
            }
            _visDoc.Application.ActiveWindow.Selection = currentSelection;
        }

#endregion

#region Private Methods

        /// <summary>
        /// Warn user if number of records exceeds driver's license.
        /// </summary>
        /// <returns>True if data exceeds driver's license.</returns>
        private bool _dataExceedsLicense()
        {
            // Tries the stored mapping first, then the mapping dialog. If there is still no
            // mapping, no limit is checked and the method returns false.
            if (this.Mapping == null)
            {
                _refreshDataMapping();
                if (_dataMapping == null)
                {
                    _getDataMappingFromUi();
                }
            }
            if (this.Mapping != null)
            {
                if (_visDoc.DataRecordsets.Count > 0)
                {
                    // Counts the row IDs returned for recordset 1 and compares them with
                    // NodeLimit. A NodeLimit of zero or below never triggers the warning.
                    int recordCount = _visDoc.DataRecordsets[1].GetDataRowIDs("").Length;
                    if (recordCount > _owApp.NodeLimit && _owApp.NodeLimit > 0)
                    {
                        OwShowMessages.Warning_DataRecordLimitExceeded();
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        private OwPositionShapes _getShapesFromIdAndSelection(int shapeId)
        {
            // Starts from the selected position shapes. A shapeId of zero or below returns only
            // that selection.
            OwPositionShapes positionShapes = _visDoc.Application.SelectedPositionShapes(false, true);
            if (shapeId > 0)
            {
                // passed in shape ID, this is a ctx menu operation
                bool found = false;

                foreach (OwPositionShape opShape in positionShapes)
                {
                    if (opShape.Shape.ID == shapeId)
                    {
                        found = true;
                        break;
                    }
                }
                // The clicked shape is searched for only when it is not already selected and the
                // active page belongs to this document. The search covers the active page first,
                // then every page in order.
                if (!found && (_visDoc.Application.ActivePage.Document == _visDoc))
                {
                    // still not found? Look at active page
                    Page activePage = _visDoc.Application.ActivePage;
                    Shape foundShape = activePage.GetShapeByIdSafe(shapeId);
                    // no joy? Look at all pages
                    if(foundShape == null)
                    {
                        foreach (Page page in _visDoc.Pages)
                        {
                            foundShape = page.GetShapeByIdSafe(shapeId);
                            if (foundShape != null)
                            {
                                break;
                            }
                        }
                    }
                    if (foundShape != null)
                    {
                        // found the shape - but is it a positionshape?
                        if (OwPositionShape.IsPositionShape(foundShape))
                            positionShapes.Add(new OwPositionShape(foundShape));
                    }
                }
            }
            return positionShapes;
        }

        /// <summary>
        /// Expands the given or selected positions and returns the page returned by the last
        /// OwPage.Expand call, or null when nothing was expanded or an error was logged.
        /// showUserMessages controls both the already-expanded warning and the confirmation before
        /// drawing many nodes.
        /// </summary>
        private Page _expand(int shapeId, bool expandOnNewPage, bool showUserMessages)
        {
            Tools.TraceMessage(Tools.enumTraceLevel.Detailed, "Visio.View.OwDocument._expand");

            Page newPage = null;
            
            try
            {
                if (_dataExceedsLicense())
                {
                    return newPage;
                }

                OwPositionShapes opShps = _getShapesFromIdAndSelection(shapeId);

                // if no shape, no action
                if (opShps == null)
                {
                    return newPage;
                }

                if (opShps.Count == 0)
                {
                    return newPage;
                }

                // Already-expanded positions are reported but not expanded again. They are still
                // included in the layout below.
                int AlreadyExpanded = opShps.Where(o => o.IsExpanded).Count();
                if (AlreadyExpanded > 0)
                {
                    if (showUserMessages)
                    {
                        OwShowMessages.Warning_AlreadyExpanded(opShps.Count, AlreadyExpanded);
                    }
                }

                int dataRecordCount = 0;
                List<Tuple<OwPositionShape,DataTreeNode>> positionsToExpand = new List<Tuple<OwPositionShape,DataTreeNode>>();

                foreach (OwPositionShape opShp in opShps.Where(o => !o.IsExpanded))
                {
                    // -1 means the shape has no linked row in recordset 1, and such shapes are
                    // skipped.
                    int dataRowId = opShp.GetLinkedDataRowInDataRecordset(_visDoc.DataRecordsets[1].ID);

                    if (dataRowId != -1)
                    {
                        // Reading through the property rebuilds the tree if it was cleared.
                        DataTreeNode node = this.OrganizationDataTree.GetNodeByDataRowId(dataRowId);

                        // For a new page each position counts its children plus one, and childless
                        // positions are kept. On the same page only children count, and childless
                        // positions are dropped. For example, children counts of 3 and 4 give 9
                        // for a new page and 7 for the same page.
                        dataRecordCount = dataRecordCount + node.ChildCount;

                        if (expandOnNewPage)
                        {
                            positionsToExpand.Add(new Tuple<OwPositionShape,DataTreeNode>(opShp, node));
                            if (expandOnNewPage)
                                dataRecordCount += 1;
                        }
                        else if (node.ChildCount > 0)
                        {
                            positionsToExpand.Add(new Tuple<OwPositionShape, DataTreeNode>(opShp, node));
                        }
                    }
                }

                // The confirmation is skipped when messages are off, as in expandLevels.
                if (showUserMessages && OwShowMessages.Proceed_DrawManyNodes(dataRecordCount) == false)
                {
                    return newPage;
                }

                foreach(Tuple<OwPositionShape,DataTreeNode> tuple in positionsToExpand)
                {
                    // A fresh OwPage is built from the active page at the moment of each
                    // expansion.
                    OwPage owPage = new OwPage(_visDoc.Application.ActivePage, this);

                    OwPositionShape opShp = tuple.Item1;
                    DataTreeNode node = tuple.Item2;

                    newPage = owPage.Expand(opShp, node, 2, 1, expandOnNewPage);
                }

                // Always do a tidyup call here
                LayoutManager owLayoutMgr = new LayoutManager(opShps[0].Shape.ContainingPage);
                owLayoutMgr.ForceLayout = true;
                owLayoutMgr.LayoutSelection(opShps);
                // Reselection happens only for same-page expansion; after a new-page expansion the
                // original shapes are not reselected.
                if (!expandOnNewPage && opShps!=null && opShps.Count>0)
                {
                    _reselectShapes(opShps);
                }
            }
            catch (Exception ex)
            {
                Tools.HandleError(Tools.enumErrorLevel.Critical, "Visio.View.OwDocument._expand", ex);
            }
            return newPage;
        }

        private void _getDataMappingFromUi()
        {
            // The dialog always maps against the first recordset, matching how the tree is built.
            DataRecordset dr = _visDoc.DataRecordsets[1]; //forcing dataset 1 here
            List<DataField> dataFields = new List<DataField>();


            // add in the empty datafield - to allow them to purposefully delete the mapping
            dataFields.Add(DataField.EmptyDataField);

            for (int i = 1; i <= dr.DataColumns.Count; i++)
            {
                // Columns are listed with their 1-based Visio index as the field ID.
                dataFields.Add(new DataField(dr.DataColumns[i].Name, i));
            }

            // add in the generated column for reporting level
            dataFields.Add(new DataField(OwPositionShape.ShapeDataCellNames.LabelFromName(_visDoc, "Prop.owLevel"), OwPositionMaster.BuiltInCell_OrgLevelColumnID));

            // show user the dialog that configures the mapping
            if (DataMappingForm.GetDataMappingObject(this, dr, dr.Name, dr.DataConnection.FileName, ref dataFields, ref _dataMapping) == DialogResult.OK)
            {
                _dataMapping.DataSourceName = dr.Name;
                _dataMapping.DataFilePath = dr.DataConnection.FileName;

                // update master shape data
                OwPositionMaster.UpdateShapeData(_visDoc, _dataMapping);

                // verify photo folder setting - look on current folder if not found
                if (_dataMapping.IsPhotoFieldMapped)
                {
                    string photoFolder = _dataMapping.PhotoFolderPath;
                    // A missing photo folder is tried again relative to the data file's folder.
                    // For example, "Photos" next to a data file in folder D becomes D\Photos when
                    // that folder exists. Path.Combine returns an absolute photoFolder unchanged,
                    // so only relative values can be corrected.
                    if (!Directory.Exists(photoFolder))
                    {
                        // not found - try one nested under current dir
                        string filePath = _dataMapping.DataFilePath;
                        if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                        {
                            FileInfo fInfo = new FileInfo(filePath);
                            string currentFolder = fInfo.DirectoryName;
                            if (!string.IsNullOrEmpty(currentFolder))
                            {
                                string testPath = Path.Combine(currentFolder, photoFolder);
                                if (Directory.Exists(testPath))
                                {
                                    _dataMapping.PhotoFolderPath = testPath;
                                }
                            }
                        }
                    }
                }

                // write it back to permanent storage in Visio Document
                DocDataMapping.SetDataMapping(_visDoc, _dataMapping);

                // Check the data mapping posts alerts about any data errors
                CheckDataMapping(true);
                return;
            }
        }

        private void _initialize()
        {
            // The sink is created before the mapping is first read.
            _visEventSink = new OwDocEventSink(this);
            _refreshDataMapping();
        }

        private void _refreshDataMapping()
        {
            // get data mapping from doc and store it
            _dataMapping = DocDataMapping.GetDataMapping(_visDoc);

            // dataTree is no longer valid
            _dataTree = null;
        }

        /// <summary>
        /// Reports data problems in one dialog: orphans, several top nodes, duplicates and circular
        /// reporting chains. It shows nothing when none are found. The report starts with the
        /// mapped ID field and, for ID mappings, the supervisor field, with tab-separated lines.
        /// Errors are logged.
        /// </summary>
        internal void CheckDataMapping(bool needDataTreeRefresh)
        {
            Tools.TraceMessage(Tools.enumTraceLevel.Detailed, "Visio.View.OwDocument.CheckDataMapping");

            try
            {
                // false reuses the tree already cached, as DoPostDataRefreshOperations does right
                // after building it.
                if (needDataTreeRefresh)
                {
                    RefreshDataTree();
                }

                StringCollection problemRels = getCircularRelationships();

                // now build displayed report
                if (_dataTree.OrphanNodes.Count > 0 || _dataTree.TopNodes.Count > 1 || _dataTree.DuplicateNodes.Count > 0 || problemRels.Count > 0)
                {

                    // first display the mapping information for user convenience
                    string tab = "\t";
                    StringWriter display = new StringWriter();
                    display.WriteLine(Resource.DataErrors_MappingFieldsHeader);
                    display.WriteLine(tab + Resource.DataErrors_EmployeeID + tab + _dataMapping.IdField.Name);
                    // The supervisor field line appears only for ID-type mappings.
                    if (_dataMapping.MappingType == DataMapping.enumMappingType.ID)
                    {
                        display.WriteLine(tab + Resource.DataErrors_SupervisorID + tab + _dataMapping.ReportsToField.Name);
                    }
                    display.WriteLine();
                    display.WriteLine(Resource.DataErrors_Header);

                    if (_dataTree.OrphanNodes.Count > 0)
                    {
                        display.WriteLine();
                        display.WriteLine(Resource.DataErrors_OrphanHeader);
                        foreach (DataTreeNode orphanNode in _dataTree.OrphanNodes)
                        {
                            display.WriteLine(tab + orphanNode.Description);
                        }
                    }

                    if (_dataTree.TopNodes.Count > 1)
                    {
                        display.WriteLine();
                        display.WriteLine(Resource.DataErrors_TopHeader);
                        foreach (DataTreeNode topNode in _dataTree.TopNodes)
                        {
                            // Only top nodes without children are listed, so a top node heading a
                            // subtree is left out of this list.
                            if(topNode.ChildCount==0)
                                display.WriteLine(tab + topNode.Description);
                        }
                    }

                    if (_dataTree.DuplicateNodes.Count > 0)
                    {
                        display.WriteLine();
                        display.WriteLine(Resource.DataErrors_DuplicatesHeader);
                        foreach (DataTreeNode dupeNode in _dataTree.DuplicateNodes)
                        {
                            display.WriteLine(tab + dupeNode.Description);
                        }
                    }

                    if (problemRels.Count > 0)
                    {
                        display.WriteLine();
                        display.WriteLine(Resource.DataErrors_CircularHeader);
                        foreach (string relDesc in problemRels)
                        {
                            display.WriteLine(tab + relDesc);
                        }
                    }

                    ShowDataErrors errorDialog = new ShowDataErrors(display.ToString());
                    errorDialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Tools.HandleError(Tools.enumErrorLevel.Critical, "Visio.View.OwDocument.CheckDataMapping", ex);
            }
        }

        /// <summary>
        /// Walks upward from every node not yet checked, recording the path, until it reaches a
        /// node with no parent or a node already on the path. A repeat is reported as the path
        /// joined with " &lt; ". For example, with A under B, B under C and C under B, the result
        /// is "A &lt; B &lt; C &lt; B". Every node passed on a walk is marked checked and gets no
        /// walk of its own. A cycle can still appear again when reached from a different unchecked
        /// node.
        /// </summary>
        private StringCollection getCircularRelationships()
        {
            Tools.TraceMessage(Tools.enumTraceLevel.Detailed, "Visio.View.OwDocument.getCircularRelationships");

            StringCollection result = new StringCollection();
            try
            {
                List<int> checked_nodes = new List<int>();

                // loop across all nodes in tree until we end up back at the
                // original one in order to find problems DOWNLINE
                foreach (DataTreeNode node in _dataTree.NodeList)
                {
                    if (checked_nodes.Contains(node.DataRowId) == false)
                    {
                        // store this one as checked, and don't check it again
                        checked_nodes.Add(node.DataRowId);

                        List<DataTreeNode> loop_nodes = new List<DataTreeNode>();

                        // add it to the loop check
                        loop_nodes.Add(node);

                        // now follow the path up until we are either done (null ParentNode)
                        // or until we find a repeat of a previously visited node
                        DataTreeNode parent = node.ParentNode;
                        while (parent != null)
                        {
                            checked_nodes.Add(parent.DataRowId);

                            // Compared against the path of this walk only, so reaching a node
                            // checked in an earlier walk does not end the walk.
                            if (loop_nodes.Contains(parent))
                            {
                                // this is a loop - report it!
                                loop_nodes.Add(parent);
                                string error = loop_nodes[0].Description;
                                for (int i = 1; i < loop_nodes.Count; i++)
                                {
                                    error = error + " < " + loop_nodes[i].Description;
                                }
                                result.Add(error);

                                // break out of the while loop
                                parent = null;
                            }
                            else
                            {
                                // add the parent, and chase up the tree
                                loop_nodes.Add(parent);
                                parent = parent.ParentNode;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tools.HandleError(Tools.enumErrorLevel.Critical, "Visio.View.OwDocument.getCircularRelationships", ex);
            }

            return result;
        }

        private void _refreshDataTree()
        {
            // Cleared first, so the field stays null when no mapping can be found.
            _dataTree = null;

            if (_dataMapping == null)
            {
                _refreshDataMapping();
            }
            if (_dataMapping == null)
            {
                return;
            }

            // Built from recordset 1 using the field names and mapping type from the current
            // mapping.
            _dataTree = new DataTree(_visDoc.DataRecordsets[1],
                                     _dataMapping.IdField.Name,
                                     _dataMapping.ReportsToField.Name,
                                     _dataMapping.NameField.Name,
                                     _dataMapping.MappingType);
        }

        private void _reselectShapes(IEnumerable<OwPositionShape> opShps)
        {
            // Shapes whose Stat has the deleted bit set are dropped, so only positions still in
            // the document are selected again.
            List<int> shapeIdsToSelect = opShps.Where(item => (item.Shape.Stat & (int)VisStatCodes.visStatDeleted) == 0).Select(item => item.Shape.ID).ToList();
            _visDoc.Application.SelectShapesInActiveWindow(shapeIdsToSelect);
        }

        private void _showDataSelectorDialog()
        {
            try
            {
                // Runs Visio's data-selection command. Any exception is swallowed without logging,
                // and callers carry on.
                _visDoc.Application.DoCmd((short)VisUICmds.visCmdDataSelectDataForShapes);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Empty input does nothing; the callers in this class never pass null.
        /// </summary>
        private void _tidyUpSelection(OwPositionShapes opshps, bool forceTidyUp)
        {
            if (opshps.Count == 0)
            {
                return;
            }

            // force equal sizing
            ShapeSizeMatcher matcher = new ShapeSizeMatcher();
            // Sizes are matched before layout, so the layout works with equal shape sizes.
            matcher.MatchSizes(opshps);

            LayoutManager owLayoutMgr = new LayoutManager(opshps[0].Shape.ContainingPage);

            if (forceTidyUp)
            {
                owLayoutMgr.ForceLayout = true;
            }

            owLayoutMgr.LayoutSelection(opshps);
        }

#endregion
    }
}
