/*
 * Coordinates a refresh of an org chart across one or more pages of a Visio document. Analyze
 * creates one RefreshPage for either the active window's page or every page, analyzes each, and
 * keeps them in order. DoRefreshActions then applies each page's actions and queues a connector
 * reset if the shared OwDocument lists any connectors. AddReportToPage writes a summary of the
 * pages that are not ignored. Analyze must run first, because the other two methods work only from
 * the list it fills.
 */
using System;
using System.Collections.Generic;

namespace RalraTor.OrgChart.Visio.View
{
    using Visio = Microsoft.Office.Interop.Visio;

    public class RefreshDoc
    {
        private Visio.Document _visDoc;
        private RalraTor.OrgChart.Visio.Data.DataTree _dataTree;
        /// <summary>
        /// Filled by Analyze. Until then, DoRefreshActions touches no page and the report holds
        /// only its header.
        /// </summary>
        private List<RefreshPage> _refpgs;
        private OwDocument _owdoc;
        private TelroRio _owapp;
        private bool _refreshAllPages;

        public RefreshDoc(Visio.Document visDoc, OwDocument owdoc, TelroRio owapp, bool refreshAllPages)
        {
            this._visDoc = visDoc;
            this._dataTree = owdoc.OrganizationDataTree;
            this._refpgs = new List<RefreshPage>();
            this._owdoc = owdoc;
            this._owapp = owapp;
            this._refreshAllPages = refreshAllPages;
        }

        public void Analyze()
        {
            Visio.Page originalPage;
            // When false, only the page shown in the active window is analyzed.
            if (!_refreshAllPages)
            {
                originalPage = (Visio.Page)_visDoc.Application.ActiveWindow.Page;

                RefreshPage refreshPage = new RefreshPage(
                    originalPage, 
                    _owdoc, 
                    _owapp);
                refreshPage.Analyze();
                _refpgs.Add(refreshPage);
            }
            else
            {
                foreach (Visio.Page visPage in _visDoc.Pages)
                {
                    RefreshPage refreshPage = new RefreshPage(
                        visPage,
                        _owdoc,
                        _owapp);
                    refreshPage.Analyze();
                    _refpgs.Add(refreshPage);
                }
            }
        }

        public void DoRefreshActions()
        {
            // given that reset-update operations can result in a change of the page focus, we record the page currently with focus and re-set the focus at the conclusion.
            Visio.Page originalPage = null;
            // Focus is recorded only when more than one page is refreshed, so a single-page
            // refresh never restores it.
            if (this._refpgs.Count > 1)
                originalPage = (Visio.Page)_visDoc.Application.ActiveWindow.Page;

            // Cleared before the pages run, so the count checked after the loop reflects only this
            // refresh.
            _owdoc.ConnectorsToReset.Clear();

            foreach (RefreshPage refpg in _refpgs)
            {
                refpg.DoRefreshActions();
            }

            // The reset runs later, when Visio fires the queued marker event, rather than inside
            // this method.
            if (this._owdoc.ConnectorsToReset.Count > 0)
                this._owapp.VisApp.QueueMarkerEvent("RalraTor.OrgChart.Visio.Commands.ResetConnectors");

            if (originalPage != null && _visDoc.Application.ActiveWindow.Page != originalPage)
                _visDoc.Application.ActiveWindow.Page = originalPage;
        }

        public void AddReportToPage()
        {
            DateTime dtNow = DateTime.Now;
            RefreshReport refReport = new RefreshReport(_visDoc);

            // The header format receives the date and the time as two separate arguments.
            string reportString = string.Format(Resource.Dialog_RefreshReport_Header, dtNow.ToString("yyyy.MM.dd"), dtNow.ToString("HH:mm:ss")) + "\n";

            foreach (RefreshPage rpage in _refpgs)
            {
                // Ignored pages get no section. Each other page adds a labelled block with its
                // stats, followed by a blank line.
                if (!rpage.IgnorePage)
                {
                    reportString += "\n" + Resource.Dialog_RefreshReport_PageLabel + rpage.PageName + "\n----------\n";
                    reportString += rpage.GetStatsText();
                    reportString += "\n";
                }
            }

            refReport.AddReport(reportString);
        }
    }
}
