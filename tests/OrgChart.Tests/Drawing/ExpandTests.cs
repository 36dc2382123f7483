/*
 * Tests both expand buttons and the matching shape-menu commands on drawn charts. A position is
 * selected, a button is pressed, and the rows on each page, the connectors, the positions and the
 * page links are read back. Auto tidy-up is switched off where layout is asserted, and restored in
 * finally. The menu test runs each path on its own fresh drawing and compares the printed pages.
 */
using System.Linq;
using Microsoft.Office.Interop.Visio;
using OrgChart.Tests.Helpers;
using RalraTor.OrgChart.Visio;
using RalraTor.OrgChart.Visio.View;
using VisioHost;
using Xunit;
using static OrgChart.Tests.Drawing.StartDrawingTests;

namespace OrgChart.Tests.Drawing
{
    /// <summary>Expand on the page / on a new page, from the ribbon and from a shape's menu (the template's Actions rows).</summary>
    public class ExpandTests
    {
        /// <summary>
        /// Reads a cell in internal units, so positions and widths compare as plain numbers.
        /// </summary>
        private static double Cell(Shape s, string name) => s.CellsU[name].ResultIU;

        [Fact]
        public void Expand_on_page_drops_links_connects_and_lays_out_the_direct_reports_even_with_auto_tidy_up_off()
        {
            using (Host host = Charts.Mapped())
            {
                bool autoTidy = host.Pressed("owAutoTidyUp");
                // With auto tidy-up off, the layout asserts below can only pass if expand lays out
                // the reports itself.
                if (autoTidy) host.Press("owAutoTidyUp");
                try
                {
                    Shape ada = host.DragRow(1, 4, 6);
                    host.Select(ada.ID);
                    host.Press("owExpandOnPage");

                    Assert.Equal(new[] { 1, 2, 3 }, Charts.RowsOnPage(host));
                    Assert.Equal(new[] { "1-2", "1-3" }, Wires(host));
                    Shape ben = Charts.PositionOfRow(host, 2), cleo = Charts.PositionOfRow(host, 3);
                    // The reports sit one level below the manager, side by side at the same
                    // height.
                    Assert.True(Cell(ben, "PinY") < Cell(ada, "PinY") && Cell(ben, "PinY") == Cell(cleo, "PinY"));
                    // The gap between the two pins is at least one shape width, so the boxes do
                    // not overlap.
                    Assert.True(Cell(cleo, "PinX") - Cell(ben, "PinX") >= Cell(ben, "Width"));
                    Assert.True(new OwPositionShape(ada).IsExpanded);
                    // The selection ends up back on the expanded position alone.
                    Assert.Equal(new[] { ada.ID }, host.App.ActiveWindow.Selection.Cast<Shape>().Select(s => s.ID));
                }
                finally
                {
                    if (autoTidy) host.Press("owAutoTidyUp");
                }
            }
        }

        [Fact]
        public void Expanding_an_expanded_position_warns_and_drops_nothing()
        {
            using (Host host = Charts.Drawn(1, 2))
            {
                // Row 1 is already expanded after drawing two levels; the queued OK dismisses the
                // warning.
                host.Dialogs.Answers.Enqueue("OK");
                host.Select(Charts.PositionOfRow(host, 1).ID);
                host.Press("owExpand");

                Assert.Equal(new[] { Seen(Resource.Dialog_AlreadyExpanded1) }, host.Dialogs.Seen);
                Assert.Equal(new[] { 1, 2, 3 }, Charts.RowsOnPage(host));
                Assert.Single(host.Drawing.Pages.Cast<Page>());
            }
        }

        [Fact]
        public void Expand_on_new_page_draws_the_branch_on_an_org_chart_page_with_links_both_ways()
        {
            using (Host host = Charts.Drawn(1, 2))
            {
                Page first = host.App.ActivePage;
                Shape ben = Charts.PositionOfRow(host, 2);
                host.Select(ben.ID);
                host.Press("owExpandOnNewPage");

                Page branch = host.Drawing.Pages.Cast<Page>().Single(p => p != first);
                // The branch page holds row 2 plus its reports, rows 4 and 5.
                Assert.Equal(new[] { 2, 4, 5 }, Charts.RowsOnPage(host, branch));
                Assert.Equal(new[] { "2-4", "2-5" }, Wires(host, branch));
                // The new page takes the first page's route style.
                Assert.Equal(first.PageSheet.CellsU["RouteStyle"].ResultIU, branch.PageSheet.CellsU["RouteStyle"].ResultIU);
                Shape dan = Charts.PositionOfRow(host, 4, branch), eve = Charts.PositionOfRow(host, 5, branch);
                Assert.NotEqual(Cell(dan, "PinX"), Cell(eve, "PinX"));
                // The top page's row 2 links to the branch page, and the branch's copy of row 2
                // links back to the first page.
                Assert.Equal(branch.Name, new OwPositionShape(ben).LinkTargetPageName);
                Assert.Equal(first.Name, new OwPositionShape(Charts.PositionOfRow(host, 2, branch)).LinkTargetPageName);
                Assert.True(new OwPositionShape(ben).IsExpanded);
            }
        }

        [Fact]
        public void Expand_on_new_page_marks_no_other_shape_of_the_first_page_as_expanded()
        {
            using (Host host = Charts.Mapped())
            {
                Shape cleo = host.DragRow(3, 1, 1);   // shape 1, the ID the branch's top gets on its new page
                Shape ben = host.DragRow(2, 4, 1);
                host.Select(ben.ID);
                host.Press("owExpandOnNewPage");
                host.SwitchPage(cleo.ContainingPage.Name);
                // Queued only so that a wrongly shown dialog gets an answer; Assert.Empty then
                // shows that none was shown.
                host.Dialogs.Answers.Enqueue("OK");   // for a wrong "already expanded"
                host.Select(cleo.ID);
                host.Press("owExpandOnPage");

                Assert.Empty(host.Dialogs.Seen);
                // Row 3's expand adds rows 6 and 7 beside rows 2 and 3; a false "already expanded"
                // would have left them out.
                Assert.Equal(new[] { 2, 3, 6, 7 }, Charts.RowsOnPage(host));
            }
        }

        [Theory]
        [InlineData("ExpandOnPage", "owExpandOnPage", 2)]
        [InlineData("ExpandOnNewPage", "owExpandOnNewPage", 2)]
        [InlineData("Collapse", "owCollapse", 1)]
        public void A_shape_menu_command_does_what_its_button_does_for_the_selection(string command, string button, int rowId)
        {
            // Each path runs on a fresh drawing of rows 1 to 3, so their outputs can be compared
            // line by line.
            string before, byButton, byMenu;
            using (Host host = Charts.Drawn(1, 2))
            {
                before = Pages(host);
                host.Select(Charts.PositionOfRow(host, rowId).ID);
                host.Press(button);
                byButton = Pages(host);
            }
            using (Host host = Charts.Drawn(1, 2))
            {
                host.MenuCommand(command, Charts.PositionOfRow(host, rowId).ID);
                byMenu = Pages(host);
            }
            // This NotEqual shows the button changed the drawing, so the Equal check below is not
            // met by doing nothing.
            Assert.NotEqual(before, byButton);
            Assert.Equal(byButton, byMenu);
        }

        /// <summary>
        /// Selection lines are dropped because the button path and the menu path may leave
        /// different selections.
        /// </summary>
        private static string Pages(Host host) =>
            string.Join("\n", host.PrintPages().Split('\n').Where(l => !l.StartsWith("selection")));
    }
}
