/*
 * Starts the add-in through a host whose output is left on, then checks that the ribbon labels,
 * the active drawing's wrapper and one button press all reach the add-in.
 */
using Microsoft.Office.Interop.Visio;
using VisioHost;
using Xunit;

namespace OrgChart.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public void Add_in_starts_through_its_start_class_and_the_ribbon_reaches_it()
        {
            var host = new Host();
            Assert.Equal(RalraTor.OrgChart.Visio.Resource.GetText_owMainTab_Visio2013, host.Label("owMainTab"));
            Document drawing = host.NewDrawing();

            Assert.Same(drawing, host.OwApp.GetActiveOwDoc.Document);
            Assert.Equal("0", host.Label("owDaysRemainingValue"));
            Assert.Equal("50", host.Label("owLicenseRecordCtValue"));
            Assert.Equal("owMainTab", host.RibbonUI.ActiveTab);

            // Save as web page must hand over to exactly one application command.
            host.Press("owSaveAsWebPage");
            Assert.Single(host.App.DoCmdHistory);
        }
    }
}
