/*
 * Checks the refresh buttons against a drawn chart. Each test draws the sample staff with
 * Charts.Drawn, rewrites the linked CSV through _edit, presses a button and then reads the result
 * back. _chart turns a page into sorted "manager > report" lines, so a whole chart compares as one
 * array. _reports reads the shape texts of the refresh report page, and _refreshRuns counts
 * refresh undo scopes, so a test can show that one press ran one refresh.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using OrgChart.Tests.Helpers;
using RalraTor.OrgChart.Visio;
using VisioHost;
using Xunit;

namespace OrgChart.Tests.Data
{
    /// <summary>
    /// Refresh from the data source (owDataRefresh / owDataRefreshCurrentPage / owDataRefreshAllPages):
    /// the recordset re-reads the edited CSV file and its changed event brings the pages in step.
    /// </summary>
    public class RefreshTests
    {
        // Ada heads Ben and Cleo; Ben heads Dan and Eve; Cleo heads Finn and Gina (no dotted lines)
        private static readonly string[] Staff = Charts.People.Select(l => l == "5,Eve Stone,2,Payroll Clerk,3" ? "5,Eve Stone,2,Payroll Clerk," : l).ToArray();

        /// <summary>
        /// Reads the Prop.owName shape data cell as a string; every line _chart builds and every
        /// name assert rests on it.
        /// </summary>
        private static string _name(Shape s) => s.CellsU["Prop.owName"].get_ResultStrU(VisUnitCodes.visUnitsString);

        /// <summary>"Manager > Report" for every connector on the page, and each unconnected position alone.</summary>
        private static string[] _chart(Host host, Page page = null)
        {
            // A null page means the active page, so callers check the page the user is on unless
            // they pass another one.
            Page pg = page ?? host.App.ActivePage;
            var lines = new List<string>();
            var connected = new HashSet<int>();
            foreach (Shape s in pg.Shapes)
            {
                // Only shapes glued at both ends count as connectors; shapes with any other number
                // of connects are skipped here.
                if (s.Connects.Count != 2) continue;
                // False sorts before true, so the connect at the begin point comes first and each
                // line reads from the begin-glued shape to the end-glued one, which the tests
                // expect to be manager then report.
                Connect[] ends = s.Connects.Cast<Connect>().OrderBy(c => c.FromPart == (short)VisFromParts.visBegin ? 0 : 1).ToArray();
                lines.Add(_name(ends[0].ToSheet) + " > " + _name(ends[1].ToSheet));
                // Both ends are recorded so the second pass can list only positions that no
                // connector touches.
                connected.Add(ends[0].ToSheet.ID);
                connected.Add(ends[1].ToSheet.ID);
            }
            // Shapes from the Position master with no connector on this page appear as a bare
            // name, so a lone or orphaned position still shows up in the comparison.
            foreach (Shape s in pg.Shapes)
                if (s.Master != null && s.Master.Name == "Position" && !connected.Contains(s.ID))
                    lines.Add(_name(s));
            // Sorting makes the result independent of the order of shapes on the page.
            return lines.OrderBy(l => l).ToArray();
        }

        /// <summary>
        /// Overwrites the file behind the first recordset's connection; the recordset picks up the
        /// change only when a refresh button makes it re-read the file.
        /// </summary>
        private static void _edit(Host host, params string[] csvLines) =>
            File.WriteAllLines(host.Drawing.DataRecordsets[1].DataConnection.FileName, csvLines);

        /// <summary>
        /// Single fails unless exactly one report page exists; the texts of all its shapes are
        /// returned, so Assert.Single on the result checks that the page holds one report shape.
        /// </summary>
        private static string[] _reports(Host host) =>
            host.Drawing.Pages.Cast<Page>().Single(p => p.Name == Resource.Dialog_RefreshReport_PageName).Shapes.Cast<Shape>().Select(s => s.Text).ToArray();

        /// <summary>
        /// Counts every undo scope in the whole history that carries the refresh undo name, not
        /// just the last one.
        /// </summary>
        private static int _refreshRuns(Host host) => host.App.UndoScopeHistory.Count(u => u.Name == Resource.Command_RefreshUndo);

        [Fact]
        public void Refresh_brings_the_page_in_step_with_the_edited_data()
        {
            // Row 1 down three levels draws all seven rows of Staff.
            using (Host host = Charts.Drawn(1, 3, Staff))
            {
                // Row 4 now reports to row 3 instead of row 2, row 7 is gone, and a new row 8
                // reports to row 2.
                _edit(host,
                    "ID,Name,ReportsTo,Title,Dotted",
                    "1,Ada Lane,,Chief Executive,",
                    "2,Ben Ford,1,Finance Director,",
                    "3,Cleo Marsh,1,Operations Director,",
                    "4,Dan Reyes,3,Accountant,",          // moved from Ben to Cleo
                    "5,Eve Stone,2,Payroll Clerk,",
                    "6,Finn Hale,3,Logistics Lead,",
                    "8,Hugo Lin,2,Analyst,");             // Gina (7) gone, Hugo new
                host.Press("owDataRefresh");

                // After the refresh, row 8 hangs under row 2, row 4 hangs under row 3, and row 7
                // appears nowhere.
                Assert.Equal(new[]
                {
                    "Ada Lane > Ben Ford", "Ada Lane > Cleo Marsh",
                    "Ben Ford > Eve Stone", "Ben Ford > Hugo Lin",
                    "Cleo Marsh > Dan Reyes", "Cleo Marsh > Finn Hale",
                }, _chart(host));
                // One report page and one refresh scope show that the press ran the refresh
                // exactly once.
                Assert.Single(_reports(host));
                Assert.Equal(1, _refreshRuns(host));
            }
        }

        [Fact]
        public void A_person_gone_from_the_data_loses_their_position_and_the_report_names_them()
        {
            using (Host host = Charts.Drawn(1, 3, Staff))
            {
                // Take(7) keeps the header and rows 1 to 6, dropping row 7, the last line.
                _edit(host, Staff.Take(7).ToArray());   // Gina, the last row, gone
                host.Press("owDataRefreshCurrentPage");

                Assert.DoesNotContain("Cleo Marsh > Gina Park", _chart(host));
                // Six shapes are still linked to rows after row 7's position is deleted.
                Assert.Equal(6, Charts.RowsOnPage(host).Length);
                // The report lists deletions as the header, the count 1, then a tab-indented "ID
                // (name)" line for each position removed.
                Assert.Contains(Resource.Dialog_RefreshReport_PositionsDeleted + "1\n\t7 (Gina Park)\n", Assert.Single(_reports(host)));
            }
        }

        [Fact]
        public void A_new_person_is_dropped_under_their_manager_linked_to_their_row()
        {
            using (Host host = Charts.Drawn(1, 3, Staff))
            {
                _edit(host, Staff.Concat(new[] { "8,Hugo Lin,2,Analyst," }).ToArray());
                host.Press("owDataRefreshCurrentPage");

                // PositionOfRow finds the shape through its data link, so matching its name also
                // shows that the new shape was linked to row 8.
                Shape hugo = Charts.PositionOfRow(host, 8);
                Assert.Equal("Hugo Lin", _name(hugo));
                Assert.Contains("Ben Ford > Hugo Lin", _chart(host));
                // The added section is the header, the count, a tab line with no text, then the
                // name on its own tab-indented line.
                Assert.Contains(Resource.Dialog_RefreshReport_PositionsAdded + "1\n\t\n\tHugo Lin", Assert.Single(_reports(host)));
            }
        }

        [Theory]
        [InlineData("owDataRefreshCurrentPage", false)]
        [InlineData("owDataRefreshAllPages", true)]
        public void Refresh_reaches_the_other_pages_only_when_asked(string button, bool otherPageRefreshed)
        {
            // Two levels draw rows 1 to 3 on the first page.
            using (Host host = Charts.Drawn(1, 2, Staff))
            {
                Page top = host.App.ActivePage;
                // Row 2's reports go onto a second page, which the following Single finds as the
                // only page other than the top one.
                host.MenuCommand("ExpandOnNewPage", Charts.PositionOfRow(host, 2).ID);   // Ben's people on a page of their own
                Page bens = host.Drawing.Pages.Cast<Page>().Single(p => p != top);
                // Returning to the top page means the current-page button acts on it and not on
                // row 2's page.
                host.SwitchPage(top.Name);

                _edit(host, Staff.Concat(new[] { "8,Hugo Lin,2,Analyst," }).ToArray());
                host.Press(button);

                // Row 8 reports to row 2, whose reports sit on the second page, so only the
                // all-pages button should draw it there.
                Assert.Equal(otherPageRefreshed, _chart(host, bens).Contains("Ben Ford > Hugo Lin"));
                Assert.Same(top, host.App.ActivePage);   // the page the user was on stays active
            }
        }

        [Fact]
        public void Adding_and_deleting_another_recordset_leaves_one_refresh_per_press()
        {
            using (Host host = Charts.Drawn(1, 3, Staff))
            {
                // Adds a second recordset and deletes it at once, leaving one; a press must still
                // run one refresh and write one report.
                host.Drawing.DataRecordsets.Add(Charts.Csv(Staff)).Delete();
                host.Press("owDataRefresh");

                Assert.Equal(1, _refreshRuns(host));
                Assert.Single(_reports(host));
            }
        }

        [Fact]
        public void After_the_linked_recordset_is_replaced_refresh_relinks_the_positions_to_the_new_one()
        {
            using (Host host = Charts.Drawn(1, 3, Staff))
            {
                // The old recordset is captured before the replacement is added, so it can still
                // be deleted afterwards.
                DataRecordset old = host.Drawing.DataRecordsets[1];
                host.Drawing.DataRecordsets.Add(Charts.Csv(Staff));
                old.Delete();   // the positions are now unlinked
                // With the linked recordset deleted, no position is linked to any row.
                Assert.Empty(Charts.RowsOnPage(host));

                host.Press("owDataRefresh");

                Assert.Equal(1, _refreshRuns(host));
                // Refresh links positions 1 to 7 again, each to its matching row of the remaining
                // recordset.
                Assert.Equal(Enumerable.Range(1, 7), Charts.RowsOnPage(host));   // each on its own row of the replacement
            }
        }

        [Fact]
        public void A_missing_dotted_line_connector_comes_back_dotted()
        {
            // The default sample keeps row 5's dotted-line value pointing at row 3.
            using (Host host = Charts.Drawn())   // Eve also reports to Cleo on a dotted line
            {
                // Finds the connector whose begin shape is named for row 3 and whose end shape is
                // named for row 5, or null; SingleOrDefault throws if more than one matches.
                Shape _between(Page pg) => pg.Shapes.Cast<Shape>().SingleOrDefault(s => s.Connects.Count == 2 && string.Join(" > ",
                    s.Connects.Cast<Connect>().OrderBy(c => c.FromPart != (short)VisFromParts.visBegin).Select(c => _name(c.ToSheet))) == "Cleo Marsh > Eve Stone");
                // Deleting the dotted connector leaves the refresh to redraw it from the data.
                _between(host.App.ActivePage).Delete();

                host.Press("owDataRefreshCurrentPage");

                // The redrawn connector must carry Dotted in owConnType, not just join the two
                // shapes.
                Assert.Equal("Dotted", _between(host.App.ActivePage).CellsU["Prop.owConnType"].get_ResultStrU(VisUnitCodes.visUnitsString));
            }
        }

        [Fact]
        public void A_connector_moved_onto_a_shape_that_is_no_position_is_glued_back_to_the_report()
        {
            using (Host host = Charts.Drawn(1, 3, Staff))
            {
                Page pg = host.App.ActivePage;
                // A plain rectangle with no master, so it is not a position.
                Shape note = pg.DrawRectangle(5, 5, 6, 6);
                // Finds the connector whose end point is glued to row 2's position.
                Shape toBen = pg.Shapes.Cast<Shape>().Single(s => s.Connects.Count == 2 && s.Connects.Cast<Connect>().Any(c => c.ToSheet == Charts.PositionOfRow(host, 2) && c.FromPart == (short)VisFromParts.visEnd));
                // Both EndX and EndY take a formula that places the end on the rectangle's first
                // connection point, so row 2's position loses its manager line.
                toBen.CellsU["EndX"].FormulaU = toBen.CellsU["EndY"].FormulaU = "PAR(PNT(Sheet." + note.ID + "!Connections.X1,Sheet." + note.ID + "!Connections.Y1))";

                host.Press("owDataRefreshCurrentPage");

                // The refresh reattaches the connector, or draws a new one, so that row 1 again
                // connects to row 2.
                Assert.Contains("Ada Lane > Ben Ford", _chart(host));
            }
        }

        [Fact]
        public void Refresh_reports_data_errors_the_edit_brought_in()
        {
            using (Host host = Charts.Drawn(1, 3, Staff))
            {
                // Row 7 now reports to ID 99, which no row holds, so row 7 becomes an orphan.
                _edit(host, Staff.Select(l => l.StartsWith("7,") ? "7,Gina Park,99,Plant Manager," : l).ToArray());
                // Answers the data error dialog the refresh opens.
                host.Dialogs.Answers.Enqueue("Close");
                host.Press("owDataRefresh");

                // Exactly one dialog is shown, and its text is the error report.
                string report = Assert.Single(host.Dialogs.Seen);
                Assert.Contains(Resource.DataErrors_OrphanHeader + "\r\n\tGina Park (row 7)", report);
                // Row 7 is left off the page because its manager is not drawn.
                Assert.DoesNotContain(_chart(host), l => l.Contains("Gina Park"));   // her manager is not on the page
            }
        }
    }
}
