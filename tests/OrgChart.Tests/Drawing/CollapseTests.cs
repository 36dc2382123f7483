/*
 * Exercises owCollapse on drawn charts. Pressing it with a position selected must delete every
 * position below that one, along with their connectors. When the branch was expanded onto a new
 * page, the answer queued in host.Dialogs decides whether that page is deleted. The last test
 * turns auto tidy-up off and then runs a refresh, so the connectors are put back by the
 * ResetConnectors marker; it restores the toggle in finally so later tests see the setting they
 * started with.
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
    /// <summary>Collapse (owCollapse) and the sub-pages of a collapsed branch.</summary>
    public class CollapseTests
    {
        [Fact]
        public void Collapse_deletes_every_position_below_the_selected_one_with_its_connectors()
        {
            // Rows 1 to 7 are drawn.
            using (Host host = Charts.Drawn(1, 3))
            {
                Shape ada = Charts.PositionOfRow(host, 1);
                host.Select(ada.ID);
                host.Press("owCollapse");

                Assert.Equal(new[] { 1 }, Charts.RowsOnPage(host));
                // A shape count of 1 shows that the connectors went along with the positions.
                Assert.Equal(1, host.App.ActivePage.Shapes.Count);
                Assert.False(new OwPositionShape(ada).IsExpanded);
                Assert.Empty(host.Dialogs.Seen);
            }
        }

        [Theory]
        [InlineData("Yes", 1)]
        [InlineData("No", 2)]
        public void Collapsing_a_position_expanded_on_a_new_page_asks_before_deleting_that_page(string answer, int pagesLeft)
        {
            using (Host host = Charts.Drawn(1, 2))
            {
                Shape ben = Charts.PositionOfRow(host, 2);
                host.Select(ben.ID);
                host.Press("owExpandOnNewPage");
                // The branch page name is read before the collapse, while row 2 still links to it.
                string branch = new OwPositionShape(ben).LinkTargetPageName;
                // The answer is queued before the press, and the delete-subpages question consumes
                // it.
                host.Dialogs.Answers.Enqueue(answer);
                host.Select(ben.ID);
                host.Press("owCollapse");

                Assert.Equal(new[] { Seen(Resource.Dialog_DeleteSubpages + "\n\t-" + branch) }, host.Dialogs.Seen);
                // Yes deletes the branch page, leaving 1 page; No keeps it, leaving 2.
                Assert.Equal(pagesLeft, host.Drawing.Pages.Count);
                Assert.False(new OwPositionShape(ben).HasPagelink);
                // The page link and the double-click formula are cleared whichever answer is
                // given.
                Assert.Equal("", ben.CellsU["EventDblClick"].FormulaU);
                Assert.Equal(new[] { 1, 2, 3 }, Charts.RowsOnPage(host));
            }
        }

        [Fact]
        public void After_a_refresh_without_tidy_up_the_ResetConnectors_marker_gives_the_connectors_their_route_style_back()
        {
            using (Host host = Charts.Drawn(1, 3))
            {
                // Pressed reads the toggle's state, and one press turns it off, so the refresh
                // below skips tidy-up.
                bool autoTidy = host.Pressed("owAutoTidyUp");
                if (autoTidy) host.Press("owAutoTidyUp");
                try
                {
                    string[] lines = (string[])Charts.People.Clone();
                    // Index 4 is the row with ID 4, because index 0 is the header.
                    lines[4] = "4,Dan Reyes,3,Accountant,";   // Dan now reports to Cleo
                    host.Step("edit " + Charts.Csv(lines));
                    host.Press("owDataRefresh");   // queues the marker, which the end of its undo scope delivers

                    Assert.Contains("3-4", Wires(host));
                    Shape[] connectors = host.App.ActivePage.Shapes.Cast<Shape>().Where(s => s.Connects.Count == 2).ToArray();
                    // Route style 0 on each connector, with an empty ConnectorsToReset list, shows
                    // that the marker was delivered and handled.
                    Assert.All(connectors, c => Assert.Equal(0, c.CellsU["ShapeRouteStyle"].ResultIU));
                    Assert.Empty(host.OwApp.GetActiveOwDoc.ConnectorsToReset);
                }
                finally
                {
                    if (autoTidy) host.Press("owAutoTidyUp");
                }
            }
        }
    }
}
