/*
 * Checks the backstage and ribbon texts, the tracing toggle and the licence-key controls, mostly
 * through a host with a new drawing and silenced output. One test builds the ribbon straight from
 * ThisAddIn to cover the texts shown before the add-in starts. Tracing state and the log file
 * outlive a test, so each test ends by switching tracing off, and the tracing test compares log
 * files against a snapshot taken beforehand.
 */
using System;
using System.IO;
using System.Linq;
using RalraTor.OrgChart.Tools;
using RalraTor.OrgChart.Visio;
using RalraTor.OrgChart.Visio.Properties;
using RalraTor.OrgChart.Visio.Ribbon;
using RalraTor.OrgChart.Visio.View;
using VisioHost;
using Xunit;
using ToolsClass = RalraTor.OrgChart.Tools.Tools;

namespace OrgChart.Tests.Presentation
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so Dispose runs after
    /// every test here.
    /// </summary>
    public class BackstageTests : IDisposable
    {
        // Tracing is process-wide: a test that turns it on must not leave error boxes on for the tests after it.
        public void Dispose() => TracingOff();

        /// <summary>
        /// Resets the Tracer and the two shared level fields on Tools, so later tests start from no
        /// tracing and no error boxes.
        /// </summary>
        internal static void TracingOff()
        {
            Tracer.WantTracing(false, string.Empty, ToolsClass.enumErrorLevelToShow.None, ToolsClass.enumTraceLevelToShow.None);
            ToolsClass.CurrentErrorLevelToShow = ToolsClass.enumErrorLevelToShow.None;
            ToolsClass.CurrentTraceLevelToShow = ToolsClass.enumTraceLevelToShow.None;
        }

        [Fact]
        public void Backstage_shows_version_and_install_folder_and_links_to_the_guide_and_the_site()
        {
            using (var host = new Host { Out = TextWriter.Null })
            {
                host.NewDrawing();

                // The version label must equal the version of the assembly that holds TelroRio.
                Assert.Equal(typeof(TelroRio).Assembly.GetName().Version.ToString(), host.Label("owVersionValue"));
                Assert.Equal(Host.AddinFolder, host.Label("owBackstageInstallInfo"));
                // The guide link is the Help subfolder of the add-in folder.
                Assert.Equal(Path.Combine(Host.AddinFolder, @"Help\Getting Started Guide.pdf"), host.Callback("getTarget", "owNewToVisLnk2"));
                Assert.Equal("http://www.product-site.example", host.Callback("getTarget", "owOrgChartLink"));
                Assert.Equal(Resource.GetText_owBackstageHelp_Description, host.Callback("getDescription", "owBackstageHelp"));
                // The debug group stays hidden, while the extra group and the backstage are shown.
                Assert.False(host.Ribbon.GetVisible(new RibbonControl("groupDebug")));
                Assert.True(host.Ribbon.GetVisible(new RibbonControl("groupExtra")));
                Assert.True(host.Ribbon.GetBackstageVisible(new RibbonControl("owBackstage")));
            }
        }

        [Fact]
        public void Every_text_callback_in_the_ribbon_xml_gives_a_text()
        {
            using (var host = new Host { Out = TextWriter.Null })
            {
                host.NewDrawing();
                // These are the callback attributes whose results are texts.
                string[] textCallbacks = { "getLabel", "getTitle", "getScreentip", "getDescription", "getTarget" };

                // For each element of the ribbon XML that has one of these attributes, the
                // matching callback is called with the element's id, and each pair giving null or
                // an empty text is listed as "callback id".
                string[] empty = host.CustomUI.Descendants()
                    .SelectMany(e => textCallbacks.Where(a => e.Attribute(a) != null).Select(a => new { id = (string)e.Attribute("id"), a }))
                    .Where(c => string.IsNullOrEmpty(host.Callback(c.a, c.id)))
                    .Select(c => c.a + " " + c.id).ToArray();

                Assert.Empty(empty);
            }
        }

        [Fact]
        public void Before_the_add_in_starts_the_backstage_texts_need_no_add_in()
        {
            // The ribbon object is made without the add-in having started, so no drawing or host
            // is involved.
            var ribbon = (OwOrgChartRibbon)new ThisAddIn().CreateRibbonExtensibilityObject();

            Assert.Equal(Resource.GetText_owMainTab, ribbon.GetText(new RibbonControl("owMainTab")));
            // Before start-up, the install info falls back to the app domain's base directory.
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory, ribbon.GetText(new RibbonControl("owBackstageInstallInfo")));
            // The licence values and the guide link are empty until the add-in runs.
            Assert.Equal("", ribbon.GetText(new RibbonControl("owDaysRemainingValue")));
            Assert.Equal("", ribbon.GetText(new RibbonControl("owLicenseRecordCtValue")));
            Assert.Equal("", ribbon.GetTarget(new RibbonControl("owNewToVisLnk2")));
        }

        [Fact]
        public void Toggling_tracing_switches_it_and_its_label_and_writes_the_log_under_application_data_while_on()
        {
            string logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Resource.AuthorCompany);
            // If the folder does not exist yet, an empty list is returned, so the first run of the
            // test still works.
            string[] Logs() => Directory.Exists(logFolder) ? Directory.GetFiles(logFolder, "OCVLog*.txt") : new string[0];
            using (var host = new Host { Out = TextWriter.Null })
            {
                host.NewDrawing();
                // The earlier logs are recorded first, so only the file written by this test
                // counts.
                string[] before = Logs();

                host.Press("owBtnToggleTracing");
                Assert.True(Tracer.TracingOn);
                Assert.Equal(Resource.GetText_owBtnToggleTracing_Off, host.Label("owBtnToggleTracing"));
                // The toggle invalidates its own control last, so the ribbon reads the new label.
                Assert.Equal("owBtnToggleTracing", host.RibbonUI.Invalidated.Last());
                // This press happens while tracing is on, so its call is expected in the log.
                host.Press("owExportToPowerPoint");

                host.Press("owBtnToggleTracing");   // closes the log, which is locked while tracing is on
                Assert.False(Tracer.TracingOn);
                Assert.Equal(Resource.GetText_owBtnToggleTracing_On, host.Label("owBtnToggleTracing"));
                // Exactly one new log file must have appeared.
                string log = Logs().Except(before).Single();
                Assert.Contains("Visio.View.OwDocument.ExportToPowerPoint", File.ReadAllText(log));
                // After tracing is off, a further press must add no file and leave the log's
                // length unchanged.
                long length = new FileInfo(log).Length;
                host.Press("owExportToPowerPoint");
                Assert.Equal(new[] { log }, Logs().Except(before));
                Assert.Equal(length, new FileInfo(log).Length);
            }
        }

        [Theory]
        [InlineData(false, "OrgChartForVisio.ShowTrialRegistrationMessage")]
        [InlineData(true, "OrgChartForVisio.ShowRegistrationDialog")]
        public void Change_licence_key_queues_the_registration_marker_and_grants_nothing(bool usingLicenseKeyCheck, string marker)
        {
            using (var host = new Host { Out = TextWriter.Null })
            {
                host.NewDrawing();
                // This flag chooses which registration marker the button queues.
                host.Ribbon.UsingLicenseKeyCheck = usingLicenseKeyCheck;

                host.Press("owChangeLicenseKeyButton");

                // Only the marker is delivered and no dialog appears; the days and the record
                // limit stay as they were.
                Assert.Equal(new[] { marker }, host.Markers.Delivered);
                Assert.Empty(host.Dialogs.Seen);
                Assert.Equal("0", host.Label("owDaysRemainingValue"));
                Assert.Equal(Settings.Default.NodeLimit.ToString(), host.Label("owLicenseRecordCtValue"));
                // The record count label follows NodeLimit, which is expected to be 50.
                Assert.Equal(50, Settings.Default.NodeLimit);
            }
        }

        [Fact]
        public void The_licence_key_box_shows_its_message_and_grants_nothing()
        {
            using (var host = new Host { Out = TextWriter.Null })
            {
                host.NewDrawing();
                // The stored key is kept so it can be compared after typing.
                string key = Settings.Default.LicenseKey;
                // Queues the answer for the message box that typing raises.
                host.Dialogs.Answers.Enqueue("OK");

                host.Type("owLicenseKeyValue", "ABCD-1234");

                // The dialog shows the product title and the typed key with the pre-release
                // notice.
                Assert.Equal(new[] { Resource.Dialog_owTitle + ": You entered: \n\nABCD-1234\n\nThis feature is not implemented in the pre-release version of OrgChart for Visio." },
                             host.Dialogs.Seen);
                Assert.Equal(key, Settings.Default.LicenseKey);
                Assert.Equal("50", host.Label("owLicenseRecordCtValue"));
            }
        }
    }
}
