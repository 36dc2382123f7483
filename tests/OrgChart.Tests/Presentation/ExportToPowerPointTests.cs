/*
 * Tests the Export to PowerPoint button end to end. Export presses owExportToPowerPoint and checks
 * that exactly one new PowerPoint application was started, left visible and given one
 * presentation. The tests then inspect its slides: one blank-layout slide per exported page, each
 * holding a single picture, or nothing for an empty page. Each picture records the Visio page name
 * and shape count it came from. Slides are 720 by 540 points (4:3), pictures are centred, and a
 * picture too large for the slide is scaled so its dominant side takes 95 percent of the slide.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Interop.Visio;
using OrgChart.Tests.Helpers;
using RalraTor.OrgChart.Visio;
using VisioHost;
using Xunit;
using Ppt = Microsoft.Office.Interop.PowerPoint;

namespace OrgChart.Tests.Presentation
{
    public class ExportToPowerPointTests
    {
        /// <summary>Presses Export to PowerPoint and returns the one presentation the add-in made.</summary>
        private static Ppt.Presentation Export(Host host)
        {
            // Ppt.Application.Started is static and shared across tests, so the count is taken
            // before the press and the new application is taken as the last entry rather than by
            // index.
            int made = Ppt.Application.Started.Count;
            host.Press("owExportToPowerPoint");
            Assert.Equal(made + 1, Ppt.Application.Started.Count);
            Ppt.Application ppt = Ppt.Application.Started.Last();
            // The export must leave PowerPoint visible.
            Assert.Equal(Microsoft.Office.Core.MsoTriState.msoTrue, ppt.Visible);
            Assert.Equal(1, ppt.Presentations.Count);
            return ppt.Presentations[1];
        }

        /// <summary>
        /// All shapes on a slide. A non-empty page should yield exactly one, whose PageName and
        /// ShapeCount tie it back to its Visio page.
        /// </summary>
        private static Ppt.Shape[] Pictures(Ppt.Slide slide) => slide.Shapes.Cast<Ppt.Shape>().ToArray();

        [Fact]
        public void Export_puts_each_foreground_page_but_the_refresh_report_on_a_blank_slide_centred_on_a_4_3_slide()
        {
            // Page 1 holds the drawn chart and a second page gets row 2 dragged onto it.
            // Refreshing all pages then adds the refresh report page, giving three foreground
            // pages of which only two should be exported.
            using (Host host = Charts.Drawn(1, 3))
            {
                Page second = host.Drawing.Pages.Add();
                host.SwitchPage(second.Name);
                host.DragRow(2);
                host.SwitchPage("1");
                host.Press("owDataRefreshAllPages");
                Assert.Contains(host.Drawing.Pages.Cast<Page>(), p => p.Name == Resource.Dialog_RefreshReport_PageName);

                Ppt.Presentation pres = Export(host);

                Assert.Equal(720f, pres.PageSetup.SlideWidth);
                Assert.Equal(540f, pres.PageSetup.SlideHeight);
                // Slides follow page order, page 1 then the added page, with the refresh report
                // skipped.
                Assert.Equal(new[] { "1", second.Name }, pres.Slides.Cast<Ppt.Slide>().Select(s => Pictures(s).Single().PageName));
                foreach (Ppt.Slide slide in pres.Slides)
                {
                    Assert.Equal(Ppt.PpSlideLayout.ppLayoutBlank, slide.Layout);
                    Ppt.Shape pic = Pictures(slide).Single();
                    Page page = host.Drawing.Pages[pic.PageName];
                    Assert.Equal(page.Shapes.Count, pic.ShapeCount);
                    // Centring: left = (720 − width) / 2, so a 600-point-wide picture sits at 60.
                    // A precision of 3 decimals absorbs float rounding.
                    Assert.Equal((720f - pic.Width) / 2f, pic.Left, 3);
                    Assert.Equal((540f - pic.Height) / 2f, pic.Top, 3);
                }
            }
        }

        [Fact]
        public void Background_pages_are_left_out_and_an_empty_page_gets_an_empty_slide()
        {
            // A drawing from a template whose first page is empty and which has a background page with a logo.
            XDocument template = XDocument.Load(Host.TemplatePath);
            // Appends a background page after the template's last page. Its 2 by 1 Logo shape
            // would show up in the export if background pages were not skipped.
            template.Root.Elements("Page").Last().AddAfterSelf(
                new XElement("Page", new XAttribute("name", "Background-1"), new XAttribute("background", "1"),
                    new XElement("Shape", new XAttribute("name", "Logo"), new XAttribute("type", "shape"),
                        new XElement("Cell", new XAttribute("name", "Width"), new XAttribute("f", "2")),
                        new XElement("Cell", new XAttribute("name", "Height"), new XAttribute("f", "1")))));
            string path = Path.Combine(Path.GetTempPath(), "orgchart-" + Path.GetRandomFileName() + ".xml");
            template.Save(path);

            using (var host = new Host { Out = TextWriter.Null })
            {
                host.NewDrawing(path);
                // The template's empty first page plus the added background page.
                Assert.Equal(2, host.Drawing.Pages.Count);

                Ppt.Presentation pres = Export(host);

                // A single slide shows that the background page was left out, and zero shapes on
                // it show that the empty foreground page still got its own slide.
                Assert.Equal(0, Pictures(pres.Slides.Cast<Ppt.Slide>().Single()).Length);
            }
        }

        [Theory]
        [InlineData("wide")]
        [InlineData("tall")]
        public void A_drawing_larger_than_the_slide_is_shrunk_on_its_dominant_side_to_95_percent_and_centred(string shape)
        {
            // wide: one manager over ten people in a row; tall: a chain of nine people.
            string[] csv = new[] { "ID,Name,ReportsTo,Title,Dotted", "1,P1,,T," }
                .Concat(Enumerable.Range(2, shape == "wide" ? 10 : 8).Select(i => i + ",P" + i + "," + (shape == "wide" ? 1 : i - 1) + ",T,"))
                .ToArray();
            // Range(2, 10) gives ids 2 to 11, all under id 1. Range(2, 8) gives ids 2 to 9, each
            // under i − 1. The Dotted column is left empty in every row.
            using (Host host = Charts.Mapped(csv))
            {
                // Picks from row 1 down 12 levels, enough to draw every row of either chart.
                host.PickInDataTreeForm(1, 12, "");

                Ppt.Shape pic = Pictures(Export(host).Slides[1]).Single();

                if (shape == "wide")
                {
                    // The dominant side lands exactly on 95 percent (720 × 0.95 = 684 points; 540
                    // × 0.95 = 513 for tall). The other side stays under its own limit, which
                    // shows the aspect ratio was kept rather than both sides being stretched.
                    Assert.Equal(720f * 0.95f, pic.Width, 3);
                    Assert.True(pic.Height < 540f * 0.95f);
                }
                else
                {
                    Assert.Equal(540f * 0.95f, pic.Height, 3);
                    Assert.True(pic.Width < 720f * 0.95f);
                }
                Assert.Equal((720f - pic.Width) / 2f, pic.Left, 3);
                Assert.Equal((540f - pic.Height) / 2f, pic.Top, 3);
            }
        }
    }
}
