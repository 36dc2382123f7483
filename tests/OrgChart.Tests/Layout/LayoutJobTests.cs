using System;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using OrgChart.Tests.Helpers;
using RalraTor.OrgChart.Tools;
using VisioHost;
using Xunit;

namespace OrgChart.Tests.Layout
{
    /// <summary>The layout jobs through the ribbon: the gallery, Tidy up, Center drawing and Auto tidy-up.</summary>
    public class LayoutJobTests
    {
        // Ada (1) heads seven reports, in name order: the column styles differ visibly.
        public static readonly string[] Team =
        {
            "ID,Name,ReportsTo,Title,Dotted",
            "1,Ada Lane,,Chief Executive,",
            "2,Ben Ford,1,Finance Director,",
            "3,Cleo Marsh,1,Operations Director,",
            "4,Dan Reyes,1,Accountant,",
            "5,Eve Stone,1,Payroll Clerk,",
            "6,Finn Hale,1,Logistics Lead,",
            "7,Gina Park,1,Plant Manager,",
            "8,Hal Moss,1,Buyer,",
        };

        // Position boxes are 1.5 x 0.75 with the pin at the top centre; the template's page avenues are 0.375.
        private const double W = 1.5, H = 0.75, Gap = 0.375;

        internal static double X(Shape s) => s.CellsU["PinX"].ResultIU;
        internal static double Y(Shape s) => s.CellsU["PinY"].ResultIU;

        [Theory]
        // gallery item, the style kept on the manager (placements in _place)
        [InlineData(1, "owHorizontal")]
        [InlineData(2, "owStaggered")]
        [InlineData(3, "owColumns_2")]
        [InlineData(4, "owColumns_4")]
        [InlineData(5, "owColumns_6")]
        [InlineData(6, "owVerticalLeft")]
        [InlineData(7, "owVerticalRight")]
        [InlineData(8, "owCompactListSimple")]
        public void Style_item_arranges_the_selected_team_and_the_style_stays_for_tidy_up(int item, string style)
        {
            using (Host host = Charts.Drawn(1, 2, Team))
            {
                Shape ada = Charts.PositionOfRow(host, 1);
                double ax = X(ada), ay = Y(ada);
                host.Select(ada.ID);

                host.PickGalleryItem("owLayoutGallery", item);

                Assert.Equal(style, ada.CellsU["User.owLayoutStyle"].get_ResultStrU(VisUnitCodes.visUnitsString));
                for (int k = 0; k < 7; k++)
                {
                    Shape report = Charts.PositionOfRow(host, k + 2);
                    (double dx, double dy, char end) = _place(item, k);
                    Assert.Equal(ax + dx, X(report), 3);
                    Assert.Equal(ay + dy, Y(report), 3);

                    Shape connector = host.App.ActivePage.Shapes.Cast<Shape>().Single(c => _glued(c, VisFromParts.visEnd) == report);
                    Assert.Same(ada, _glued(connector, VisFromParts.visBegin));
                    Assert.Equal(ax, connector.CellsU["BeginX"].ResultIU, 3);
                    Assert.Equal(ay - H, connector.CellsU["BeginY"].ResultIU, 3);
                    Assert.Equal(X(report) + (end == 'T' ? 0 : end == 'L' ? -W / 2 : W / 2), connector.CellsU["EndX"].ResultIU, 3);
                    Assert.Equal(Y(report) - (end == 'T' ? 0 : H / 2), connector.CellsU["EndY"].ResultIU, 3);
                }

                // A later Tidy up lays the team out again in the style kept on the manager.
                for (int row = 2; row <= 8; row++)
                {
                    Charts.PositionOfRow(host, row).CellsU["PinX"].ResultIU = ax;
                    Charts.PositionOfRow(host, row).CellsU["PinY"].ResultIU = ay;
                }
                host.Press("owTidyUp");
                for (int k = 0; k < 7; k++)
                {
                    Assert.Equal(ax + _place(item, k).dx, X(Charts.PositionOfRow(host, k + 2)), 3);
                    Assert.Equal(ay + _place(item, k).dy, Y(Charts.PositionOfRow(host, k + 2)), 3);
                }
            }
        }

        private static Shape _glued(Shape connector, VisFromParts end) =>
            connector.Connects.Cast<Connect>().FirstOrDefault(c => c.FromPart == (short)end)?.ToSheet;

        // Where each style puts report k of seven equal boxes, and which side its incoming connector is glued to
        // (T top centre, L middle left, R middle right).
        private static (double dx, double dy, char end) _place(int item, int k)
        {
            double row1 = -H - Gap, step = W + Gap;
            switch (item)
            {
                case 1: return ((k - 3) * step, row1, 'T');
                case 2: return ((k - 3) * step / 2, k % 2 == 0 ? row1 : row1 - H - Gap, 'T');
                case 3: return ((k % 2 - 0.5) * step, row1 - (k / 2) * (H + Gap), k % 2 == 0 ? 'R' : 'L');
                case 4: return ((k % 4 - 1.5) * step, row1 - (k / 4) * (H + Gap), 'T');
                case 5: return ((k % 6 - 2.5) * step, row1 - (k / 6) * (H + Gap), 'T');
                case 6: return (-Gap - W / 2, row1 - k * (H + Gap / 2), 'R');
                case 7: return (Gap + W / 2, row1 - k * (H + Gap / 2), 'L');
                default: return (0, row1 - k * H, 'T');
            }
        }

        [Fact]
        public void Whole_page_item_lays_out_the_tree_and_puts_loose_positions_in_a_row_below_it()
        {
            using (Host host = Charts.Drawn(1, 2))
            {
                // Dan, Finn and Eve dragged from the data onto the page: positions with no manager drawn.
                host.DragRow(4, 9, 7);
                host.DragRow(6, 3, 3);
                host.DragRow(5, 6, 1);
                Charts.PositionOfRow(host, 3).CellsU["PinX"].ResultIU = 10;

                host.PickGalleryItem("owLayoutGallery", 0);

                Shape ada = Charts.PositionOfRow(host, 1);
                Shape ben = Charts.PositionOfRow(host, 2), cleo = Charts.PositionOfRow(host, 3);
                Assert.Equal(X(ada) - (W + Gap) / 2, X(ben), 3);
                Assert.Equal(X(ada) + (W + Gap) / 2, X(cleo), 3);
                Assert.Equal(Y(ada) - H - Gap, Y(ben), 3);
                // The loose ones in a row in key order, centred under the tree, two avenues below it.
                double[] xs = new[] { 4, 5, 6 }.Select(r => X(Charts.PositionOfRow(host, r))).ToArray();
                Assert.Equal(new[] { X(ada) - W - Gap, X(ada), X(ada) + W + Gap }, xs.Select(x => Math.Round(x, 3)));
                Assert.All(new[] { 4, 5, 6 }, r => Assert.Equal(Y(ben) - H - 2 * Gap, Y(Charts.PositionOfRow(host, r)), 3));
                // The page fits the drawing: its left and bottom edges a quarter inch in.
                Assert.Equal(X(ada) - W - Gap - W / 2, 0.25, 3);
                Assert.Equal(Y(ben) - H - 2 * Gap - H, 0.25, 3);
            }
        }

        [Fact]
        public void Tidy_up_matches_box_sizes_per_level_and_lays_the_page_out_again()
        {
            using (Host host = Charts.Drawn(1, 3))
            {
                // The user makes Dan's box bigger.
                Shape dan = Charts.PositionOfRow(host, 4);
                dan.CellsU["Width"].ResultIU = 2.5;
                dan.CellsU["Height"].ResultIU = 1;

                host.Press("owTidyUp");

                // Every level is as big as its biggest box, and no level smaller than the one below it.
                for (int row = 1; row <= 7; row++)
                {
                    Assert.Equal(2.5, Charts.PositionOfRow(host, row).CellsU["Width"].ResultIU, 3);
                    Assert.Equal(1, Charts.PositionOfRow(host, row).CellsU["Height"].ResultIU, 3);
                }
                // Laid out again with the new size: Dan, Eve, Finn, Gina one avenue apart.
                double[] xs = new[] { 4, 5, 6, 7 }.Select(r => X(Charts.PositionOfRow(host, r))).ToArray();
                Assert.Equal(new[] { 2.875, 2.875, 2.875 }, xs.Zip(xs.Skip(1), (a, b) => Math.Round(b - a, 3)));
                Assert.Equal(Y(Charts.PositionOfRow(host, 2)) - 1 - Gap, Y(dan), 3);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Center_drawing_centres_the_drawing_on_the_page_and_fits_an_auto_sized_page(bool autoSize)
        {
            using (Host host = Charts.Drawn(1, 2, Team))
            {
                Page page = host.App.ActivePage;
                page.AutoSize = autoSize;
                host.Select(Charts.PositionOfRow(host, 1).ID);
                host.PickGalleryItem("owLayoutGallery", 3); // two columns: the team now hangs below the page
                double width = page.PageSheet.CellsU["PageWidth"].ResultIU, height = page.PageSheet.CellsU["PageHeight"].ResultIU;

                host.Press("owCenterDrawing");

                double left = X(Charts.PositionOfRow(host, 2)) - W / 2, right = X(Charts.PositionOfRow(host, 3)) + W / 2;
                double top = Y(Charts.PositionOfRow(host, 1)), bottom = Y(Charts.PositionOfRow(host, 8)) - H;
                Assert.Equal(page.PageSheet.CellsU["PageWidth"].ResultIU / 2, (left + right) / 2, 3);
                Assert.Equal(page.PageSheet.CellsU["PageHeight"].ResultIU / 2, (top + bottom) / 2, 3);
                if (autoSize)
                {
                    Assert.Equal(0.25, left, 3);
                    Assert.Equal(0.25, bottom, 3);
                }
                else
                {
                    Assert.Equal(width, page.PageSheet.CellsU["PageWidth"].ResultIU, 3);
                    Assert.Equal(height, page.PageSheet.CellsU["PageHeight"].ResultIU, 3);
                }
            }
        }

        [Fact]
        public void Auto_tidy_up_is_kept_per_drawing_and_decides_whether_a_style_change_re_lays_the_managers_team()
        {
            using (Host host = Charts.Drawn())
            {
                try
                {
                    Assert.False(host.Pressed("owAutoTidyUp"));
                    host.Press("owAutoTidyUp");

                    Assert.True(host.Pressed("owAutoTidyUp"));
                    Assert.NotEqual(0, host.Drawing.DocumentSheet.CellsU["User.DoAutoLayout"].ResultIU);
                    Assert.Contains("<AutoTidyUpOn>true</AutoTidyUpOn>", File.ReadAllText(UserSettings.UserSettingsFile));

                    // Ben's team as a compact list is narrower: with auto tidy-up Ada's team closes up around her,
                    // Cleo's team one avenue from Ben's.
                    Shape ada = Charts.PositionOfRow(host, 1), ben = Charts.PositionOfRow(host, 2), cleo = Charts.PositionOfRow(host, 3);
                    Shape dan = Charts.PositionOfRow(host, 4);
                    host.Select(ben.ID);
                    host.PickGalleryItem("owLayoutGallery", 8);
                    Assert.Equal(X(ada) - X(ben), X(cleo) - X(ada), 3);
                    Assert.Equal(X(ben) + W / 2 + Gap, X(Charts.PositionOfRow(host, 6)) - W / 2, 3);

                    // A second drawing keeps its own setting.
                    Document first = host.Drawing;
                    Window firstWindow = host.App.ActiveWindow;
                    host.NewDrawing();
                    host.Press("owAutoTidyUp");
                    Assert.False(host.Pressed("owAutoTidyUp"));
                    Assert.Equal(0, host.Drawing.DocumentSheet.CellsU["User.DoAutoLayout"].ResultIU);
                    Assert.Contains("<AutoTidyUpOn>false</AutoTidyUpOn>", File.ReadAllText(UserSettings.UserSettingsFile));
                    firstWindow.Activate();
                    Assert.Same(first, host.App.ActiveDocument);
                    Assert.True(host.Pressed("owAutoTidyUp"));

                    // Without it, Ada's team stays as it was when Ben's team widens again.
                    host.Press("owAutoTidyUp");
                    double cleoX = X(cleo);
                    host.Select(ben.ID);
                    host.PickGalleryItem("owLayoutGallery", 1);
                    Assert.Equal(cleoX, X(cleo), 3);
                    Assert.Equal(X(ben) - (W + Gap) / 2, X(dan), 3);
                }
                finally
                {
                    // The user settings file is shared by every drawing (and every run): leave it off.
                    if (host.Pressed("owAutoTidyUp"))
                        host.Press("owAutoTidyUp");
                }
            }
        }
    }
}
