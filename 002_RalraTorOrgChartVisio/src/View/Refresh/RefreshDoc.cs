/*
 * Refreshes every page of a Visio document against the organization data tree and writes a report.
 * Analyze must run first: it creates one RefreshPage per page, analyzes it and keeps it in
 * _refpgs. DoRefreshActions and AddReportToPage then walk that list in page order, so each page is
 * changed and reported from the same analysis.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View.Refresh
{
    public class RefreshDoc
    {
        private Document _visDoc;
        private DataTree _dataTree;
        private List<RefreshPage> _refpgs;
        private OwDocument _owdoc;

        public RefreshDoc(Document visDoc, OwDocument owdoc)
        {
            _visDoc = visDoc;
            _dataTree = owdoc.OrganizationDataTree;
            _refpgs = new List<RefreshPage>();
            _owdoc = owdoc;
        }

        public void Analyze()
        {
            foreach (Page pg in _visDoc.Pages)
            {
                RefreshPage rp = new RefreshPage(pg, _owdoc);
                rp.Analyze();
                _refpgs.Add(rp);
            }
        }

        public void DoRefreshActions()
        {
            foreach (RefreshPage rp in _refpgs)
            {
                rp.DoRefreshActions();
            }
        }

        public void AddReportToPage()
        {
            DateTime dt = DateTime.Now;
            RefreshReport rptr = new RefreshReport(_visDoc);
            // The HH format gives a 24 hour clock.
            string results = "Refresh Report on " + dt.ToString("yyyy.MM.dd") + " at " + dt.ToString("HH:mm:ss") + "\n";
            foreach (RefreshPage rp in _refpgs)
            {
                // Pages with no position shapes are left out of the report text, although
                // DoRefreshActions still runs for them.
                if (!rp.IgnorePage)
                {
                    results += "\nPage: " + rp.PageName + "\n----------\n";
                    results += rp.GetStatsText();
                    results += "\n";
                }
            }
            // The assembled text goes to a RefreshReport that is bound to this document.
            rptr.AddReport(results);
        }
    }
    
}
