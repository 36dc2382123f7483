/*
 * Checks that ribbon buttons wrapping built-in Visio commands pass the expected command id to
 * Visio, read back through the host application's DoCmdHistory. Three buttons do this on any
 * drawing. Save as web page acts only when the active window holds an org chart.
 */
using System.IO;
using Microsoft.Office.Interop.Visio;
using VisioHost;
using Xunit;

namespace OrgChart.Tests.Presentation
{
    public class VisioCommandTests
    {
        [Theory]
        [InlineData("owDataLinkDataToShapes", 2011)]
        [InlineData("owShapeReports", 1335)]
        [InlineData("owAutoSizePage", 2333)]
        public void Built_in_buttons_hand_Visio_their_command_on_any_drawing(string id, short command)
        {
            using (var host = new Host { Out = TextWriter.Null })
            {
                host.NewDrawing("");    // a blank drawing: no org chart
                host.Dialogs.Answers.Enqueue("OK");   // answers the box a mis-wired button would show

                host.Press(id);

                // Exactly one command sent, and no message box, which would have taken the queued
                // answer.
                Assert.Equal(new[] { command }, host.App.DoCmdHistory);
                Assert.Empty(host.Dialogs.Seen);
            }
        }

        [Fact]
        public void Save_as_web_page_hands_Visio_its_command_for_an_org_chart_drawing_only()
        {
            using (var host = new Host { Out = TextWriter.Null })
            {
                host.NewDrawing();
                host.NewDrawing("");

                // The blank drawing, created last, is active, so nothing is sent. Activating
                // window 0, the org chart, lets the command through.
                host.Press("owSaveAsWebPage");
                Assert.Empty(host.App.DoCmdHistory);

                host.App.Windows[0].Activate();
                host.Press("owSaveAsWebPage");
                Assert.Equal(new[] { (short)VisUICmds.visCmdSaveAsWeb }, host.App.DoCmdHistory);
            }
        }
    }
}
