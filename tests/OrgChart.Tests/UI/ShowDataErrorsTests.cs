/*
 * Checks that the data-errors dialog shows a report exactly as given, with its lines and tab
 * characters intact, in a read-only text box.
 */
using System.IO;
using RalraTor.OrgChart.Visio.UI;
using Xunit;

namespace OrgChart.Tests.UI
{
    [Collection("WinForms")]
    public class ShowDataErrorsTests
    {
        [Fact]
        public void Report_IsShownWholeWithItsTabs_InAReadOnlyTextBox()
        {
            // shaped as OwDocument.CheckDataMapping writes it
            StringWriter report = new StringWriter();
            report.WriteLine("Mapped fields:");
            report.WriteLine("\tEmployee ID\tEmpId");
            report.WriteLine("\tSupervisor ID\tMgrId");
            report.WriteLine();
            report.WriteLine("Orphans:");
            report.WriteLine("\tAnn Lee (7)");
            report.WriteLine("\tBo Chan (9)");

            using (ShowDataErrors dialog = new ShowDataErrors(report.ToString()))
            {
                // WriteLine ends every line with a newline, so the blank line between sections
                // stays as "" and the final newline adds a trailing empty entry to Lines.
                Assert.Equal(
                    new[] { "Mapped fields:", "\tEmployee ID\tEmpId", "\tSupervisor ID\tMgrId", "", "Orphans:", "\tAnn Lee (7)", "\tBo Chan (9)", "" },
                    dialog.txtReport.Lines);
                Assert.True(dialog.txtReport.ReadOnly);
            }
        }
    }
}
