/*
 * Covers owStart from its data checks up to the person picker, and what gets drawn once picker
 * values are supplied through PickInDataTreeForm. Wires and Seen are shared with the other drawing
 * tests: Wires turns a page's connectors into "fromRow-toRow" strings, and Seen builds dialog text
 * in the form the fake dialogs record. Team makes flat data of any size for the node-count
 * warnings.
 */
using System.Linq;
using Microsoft.Office.Interop.Visio;
using OrgChart.Tests.Helpers;
using RalraTor.OrgChart.Visio;
using RalraTor.OrgChart.Visio.View;
using VisioHost;
using Xunit;

namespace OrgChart.Tests.Drawing
{
    /// <summary>Start (owStart) up to the person picker, and what Start draws from the picker's values.</summary>
    public class StartDrawingTests
    {
        /// <summary>
        /// Dialog text is recorded with the add-in's title in front, so expected messages get the
        /// same prefix.
        /// </summary>
        internal static string Seen(string text) => Resource.Dialog_owTitle + ": " + text;

        /// <summary>Each connector on the page as "fromRow-toRow" (rows of the shapes glued at its begin and end).</summary>
        internal static string[] Wires(Host host, Page page = null)
        {
            // Rows are read through the first recordset's ID, the one the charts are drawn from.
            int rs = host.Drawing.DataRecordsets[1].ID;
            int row(Connect c) => c.ToSheet.GetLinkedDataRow(rs);
            // False sorts first, so the begin-glued shape comes first; "2-4" thus reads manager
            // then report.
            return (page ?? host.App.ActivePage).Shapes.Cast<Shape>().Where(s => s.Connects.Count == 2)
                .Select(s => s.Connects.Cast<Connect>().OrderBy(c => c.FromPart != (short)VisFromParts.visBegin).Select(row))
                .Select(r => string.Join("-", r)).OrderBy(w => w).ToArray();
        }

        /// <summary>A boss (row 1) with the given number of direct reports.</summary>
        internal static string[] Team(int reports) =>
            new[] { "ID,Name,ReportsTo,Title,Dotted", "1,Boss,,," }
                .Concat(Enumerable.Range(2, reports).Select(i => i + ",Person " + i + ",1,,")).ToArray();

        [Fact]
        public void Start_draws_the_picked_person_down_the_picked_levels_on_a_page_named_after_the_tab_field()
        {
            // A Tab column is added, and only row 2 (index 2) has a value.
            string[] lines = Charts.People.Select((l, i) => l + (i == 0 ? ",Tab" : i == 2 ? ",Finance" : ",")).ToArray();
            using (Host host = Charts.Mapped(lines))
            {
                host.ConfigureData("TabNameField=Tab");
                // Picks row 2 down two levels; the page is named from row 2's Tab value.
                host.PickInDataTreeForm(2, 2, "");

                Page page = host.App.ActivePage;
                Assert.Equal("Finance", page.Name);
                Assert.Equal(new[] { 2, 4, 5 }, Charts.RowsOnPage(host));
                Shape ben = Charts.PositionOfRow(host, 2), dan = Charts.PositionOfRow(host, 4), eve = Charts.PositionOfRow(host, 5);
                Assert.Equal(new[] { "2-4", "2-5" }, Wires(host));
                Assert.True(ben.CellsU["PinY"].ResultIU > dan.CellsU["PinY"].ResultIU);
                Assert.NotEqual(dan.CellsU["PinX"].ResultIU, eve.CellsU["PinX"].ResultIU);
                Assert.True(new OwPositionShape(ben).IsExpanded);
                // Row 4 sits on the last drawn level, so it is not marked expanded.
                Assert.False(new OwPositionShape(dan).IsExpanded);
            }
        }

        [Theory]
        [InlineData(1, 1, new[] { 1 })]
        [InlineData(1, 2, new[] { 1, 2, 3 })]
        [InlineData(1, 3, new[] { 1, 2, 3, 4, 5, 6, 7 })]
        [InlineData(3, 5, new[] { 3, 6, 7 })]
        public void Start_draws_the_picked_person_and_descendants_down_to_the_picked_level(int rowId, int levels, int[] rows)
        {
            // The last case stops at rows 3, 6 and 7 because the sample has no rows below them.
            using (Host host = Charts.Drawn(rowId, levels))
                Assert.Equal(rows, Charts.RowsOnPage(host));
        }

        [Fact]
        public void Start_expands_each_position_of_a_division_level_onto_a_page_of_its_own_with_links_both_ways()
        {
            using (Host host = Charts.Mapped())
            {
                // "2" picks level 2 as the division level, so each position on that level also
                // gets a page of its own.
                host.PickInDataTreeForm(1, 2, "2");

                Page[] pages = host.Drawing.Pages.Cast<Page>().ToArray();
                // One top page plus one page for each of the two level-2 positions.
                Assert.Equal(3, pages.Length);
                Assert.Equal(new[] { 1, 2, 3 }, Charts.RowsOnPage(host, pages[0]));
                Assert.Equal(new[] { 2, 4, 5 }, Charts.RowsOnPage(host, pages[1]));
                Assert.Equal(new[] { 3, 6, 7 }, Charts.RowsOnPage(host, pages[2]));
                var ben = new OwPositionShape(Charts.PositionOfRow(host, 2, pages[0]));
                var benOnHisPage = new OwPositionShape(Charts.PositionOfRow(host, 2, pages[1]));
                Assert.Equal(pages[1].Name, ben.LinkTargetPageName);
                Assert.Equal(pages[0].Name, benOnHisPage.LinkTargetPageName);
                Assert.True(benOnHisPage.IsLinkReturnLink);
                // The top page stays active after the division pages are drawn.
                Assert.Same(pages[0], host.App.ActivePage);
            }
        }

        [Fact]
        public void Start_without_data_warns_and_opens_Visios_data_selector()
        {
            // A host with no linked data; its output goes to TextWriter.Null.
            using (var host = new Host { Out = System.IO.TextWriter.Null })
            {
                host.NewDrawing();
                host.Dialogs.Answers.Enqueue("OK");
                host.Press("owStart");

                Assert.Equal(new[] { Seen(Resource.Warning_NoDataSets) }, host.Dialogs.Seen);
                // The only Visio command issued is the one that opens data selection for shapes.
                Assert.Equal(new[] { (short)VisUICmds.visCmdDataSelectDataForShapes }, host.App.DoCmdHistory);
            }
        }

        [Fact]
        public void Start_without_a_mapping_opens_the_mapping_form_and_keeps_what_is_picked()
        {
            using (var host = new Host { Out = System.IO.TextWriter.Null })
            {
                host.NewDrawing();
                host.LinkData(Charts.Csv(Charts.People));
                host.Dialogs.MappingPicks = Charts.Mapping;
                host.Press("owStart");   // then the person picker, a WPF window, which cannot open here

                // A null MappingPicks shows that the mapping form consumed the queued picks.
                Assert.Null(host.Dialogs.MappingPicks);
                Assert.Equal("ReportsTo", host.OwApp.GetActiveOwDoc.Mapping.ReportsToField.Name);
                Assert.Empty(host.Dialogs.Seen);
            }
        }

        [Fact]
        public void Drawing_more_than_twenty_positions_asks_first_and_No_draws_nothing()
        {
            // Team(24) gives 25 positions, all within two levels of row 1, which is over twenty.
            using (Host host = Charts.Mapped(Team(24)))
            {
                host.Dialogs.Answers.Enqueue("No");
                host.PickInDataTreeForm(1, 2, "");

                Assert.Single(host.Dialogs.Seen);
                // Only the text before the {0} placeholder is compared, because the count is
                // filled in at run time.
                Assert.StartsWith(Seen(Resource.Dialog_DrawManyNodes.Substring(0, Resource.Dialog_DrawManyNodes.IndexOf("{0}"))), host.Dialogs.Seen[0]);
                Assert.Empty(Charts.RowsOnPage(host));
            }
        }

        [Theory]
        [InlineData("start")]    // Start, before the picker: every row of the data
        [InlineData("pick")]     // after the picker: the picked person and levels
        [InlineData("expand")]   // expanding a position (on the page or on a new page)
        public void Data_over_the_node_limit_is_refused_with_its_warning(string job)
        {
            // Team(50) gives 51 rows, which these tests take to be over the node limit.
            using (Host host = Charts.Mapped(Team(50)))
            {
                host.Dialogs.Answers.Enqueue("OK");
                if (job == "start")
                    host.Press("owStart");
                else if (job == "pick")
                    host.PickInDataTreeForm(1, 2, "");
                else
                {
                    // Drops row 1's position, selects it, then asks to expand it.
                    host.Select(host.DragRow(1).ID);
                    host.Press("owExpandOnPage");
                }

                Assert.Equal(new[] { Seen(Resource.Warning_DataRecordLimitExceeded) }, host.Dialogs.Seen);
                // Expand keeps the one position already dropped; the other two jobs draw nothing.
                Assert.Equal(job == "expand" ? new[] { 1 } : new int[0], Charts.RowsOnPage(host));
            }
        }
    }
}
