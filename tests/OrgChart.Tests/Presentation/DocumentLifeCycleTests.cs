/*
 * Checks that the add-in's tracking of Visio drawings follows their life cycle: opening or
 * creating a drawing, switching windows, closing drawings and shutting down. Each test builds its
 * own Host with output discarded and drives the host's Visio application. It then inspects
 * host.OwApp, the add-in's collection of tracked documents, and whether the ribbon reports the
 * owMainTab tab as visible. A drawing from Host.TemplatePath counts as an org chart; a blank
 * drawing or a generated XML drawing does not.
 */
using System.IO;
using Microsoft.Office.Interop.Visio;
using VisioHost;
using Xunit;

namespace OrgChart.Tests.Presentation
{
    public class DocumentLifeCycleTests
    {
        /// <summary>
        /// Asks the ribbon object for the visibility of the control with id owMainTab, so each test
        /// sees what the add-in reports to the ribbon.
        /// </summary>
        private static bool TabShown(Host host) => host.Ribbon.GetTabVisible(new RibbonControl("owMainTab"));

        private static string NotAnOrgChartFile()
        {
            // A uniquely named temp file holding a one-page drawing that did not come from the
            // template, so opening it exercises the "open" path with a drawing that is not an org
            // chart.
            string path = Path.Combine(Path.GetTempPath(), "drawing-" + Path.GetRandomFileName() + ".xml");
            File.WriteAllText(path, "<StandInVisioDocument><Page name=\"Page-1\"/></StandInVisioDocument>");
            return path;
        }

        [Theory]
        [InlineData("open", true)]
        [InlineData("open", false)]
        [InlineData("new", false)]
        public void A_drawing_opened_or_created_is_taken_up_and_shows_the_tab_only_if_it_is_an_org_chart(string how, bool orgChart)
        {
            using (var host = new Host { Out = TextWriter.Null })
            {
                // The data never pairs "new" with true. So orgChart true always means the
                // template, ("open", false) means the generated file, and ("new", false) means an
                // empty path, which Documents.Add takes as a blank drawing.
                string path = orgChart ? Host.TemplatePath : how == "open" ? NotAnOrgChartFile() : "";
                Document doc = how == "open" ? host.App.Documents.Open(path) : host.App.Documents.Add(path);

                // An org chart gives exactly one tracked document, and the active one must wrap
                // the very Document that Visio returned. Anything else gives none tracked and no
                // active document.
                Assert.Equal(orgChart ? 1 : 0, host.OwApp.Count);
                Assert.Equal(orgChart ? doc : null, host.OwApp.GetActiveOwDoc?.Document);
                Assert.Equal(orgChart, TabShown(host));
            }
        }

        [Fact]
        public void Activating_a_window_shows_the_tab_for_an_org_chart_drawing_and_hides_it_for_another()
        {
            using (var host = new Host { Out = TextWriter.Null })
            {
                host.NewDrawing();
                host.NewDrawing("");
                // The parameterless NewDrawing gives an org chart, as the closing test's count of
                // two shows, and NewDrawing("") gives a blank drawing. So window 0 is the org
                // chart and window 1 is the other.
                Window orgChart = host.App.Windows[0], other = host.App.Windows[1];

                orgChart.Activate();
                Assert.True(TabShown(host));
                other.Activate();
                Assert.False(TabShown(host));
                orgChart.Activate();
                Assert.True(TabShown(host));
                // Re-activating the org-chart window also makes owMainTab the ribbon's active tab,
                // not merely a visible one.
                Assert.Equal("owMainTab", host.RibbonUI.ActiveTab);
            }
        }

        [Fact]
        public void Closing_drawings_lets_go_of_each_and_hides_the_tab_when_none_is_left()
        {
            using (var host = new Host { Out = TextWriter.Null })
            {
                Document first = host.NewDrawing();
                Document second = host.NewDrawing();
                Assert.Equal(2, host.OwApp.Count);

                // Closing the later drawing first checks that the active document falls back to
                // the remaining one rather than becoming empty.
                second.Close();
                Assert.Equal(first, host.OwApp.GetActiveOwDoc.Document);
                Assert.Single(host.OwApp);
                Assert.True(TabShown(host));

                first.Close();
                Assert.Empty(host.OwApp);
                Assert.False(TabShown(host));
            }
        }

        [Fact]
        public void After_shutdown_the_add_in_hears_no_more_Visio_events()
        {
            using (var host = new Host { Out = TextWriter.Null })
            {
                // After Shutdown a new org chart must not be tracked. A blank drawing, which would
                // otherwise hide the tab, must leave it as it was.
                host.Shutdown();

                host.NewDrawing();
                Assert.Empty(host.OwApp);
                host.NewDrawing("");
                Assert.True(TabShown(host));   // as the ribbon showed it at load; no window event reached the add-in
            }
        }
    }
}
