using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using RalraTor.OrgChart.Visio;
using VisioHost;
using Xunit;

namespace OrgChart.Tests.Presentation
{
    // Under Mono, Process.Start finds no program to open a folder or a mailto: address and throws,
    // so these tests see what Help and Feedback hand it without anything being opened.
    public class HelpAndFeedbackTests : IDisposable
    {
        public void Dispose() => BackstageTests.TracingOff();

        [Theory]
        [InlineData("owHelp")]
        [InlineData("owBackstageHelp")]
        public void Help_opens_the_add_ins_help_folder_only_when_there_is_one(string id)
        {
            string help = Path.Combine(Host.AddinFolder, "Help");
            Assert.False(Directory.Exists(help));   // nothing ships it
            using (var host = new Host { Out = TextWriter.Null })
            {
                host.NewDrawing();
                host.Dialogs.Answers.Enqueue("OK");   // answers the box a mis-wired button would show

                host.Press(id);
                Assert.Empty(host.Dialogs.Seen);

                Directory.CreateDirectory(help);
                try
                {
                    var e = Assert.Throws<TargetInvocationException>(() => host.Press(id));
                    Assert.IsType<Win32Exception>(e.InnerException);   // Process.Start(<add-in folder>/Help) was reached
                }
                finally { Directory.Delete(help); }
            }
        }

        [Fact]
        public void Feedback_opens_the_feedback_mail_address()
        {
            using (var host = new Host { Out = TextWriter.Null })
            {
                host.NewDrawing();
                host.Dialogs.Answers.Enqueue("OK");
                host.Press("owFeedback");
                Assert.Empty(host.Dialogs.Seen);   // the failure is silent unless tracing is on

                host.Press("owBtnToggleTracing");
                host.Press("owFeedback");

                string seen = Assert.Single(host.Dialogs.Seen);
                Assert.StartsWith(Resource.Dialog_ErrorCaption + ": Error in Visio.Vew.TelroRio.Feedback: Error trying to open web page: " +
                                  "mailto:feedback@feedback-site.example?subject=OrgChart for Visio Feedback", seen);
            }
        }
    }
}
