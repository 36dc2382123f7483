/*
 * Checks the layout rules on drawings made through the Charts helpers, reading pins through X and
 * Y and reusing Team from LayoutJobTests. Each test draws a chart, moves or piles boxes the way a
 * user would, runs one ribbon action, and then checks positions against the template's 1.5 by 0.75
 * boxes and 0.375 avenue. The three spellings of the same tangle test show that whole-page layout,
 * Tidy up and a style applied to every manager all end up with the same rules.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using OrgChart.Tests.Helpers;
using VisioHost;
using Xunit;
using static OrgChart.Tests.Layout.LayoutJobTests;

namespace OrgChart.Tests.Layout
{
    /// <summary>The layout rules the gallery, Tidy up and whole-page layout rest on.</summary>
    public class LayoutRuleTests
    {
        // Three levels of teams of different widths under Ada.
        private static readonly string[] Nested =
        {
            "ID,Name,ReportsTo,Title,Dotted",
            "1,Ada,,CEO,", "2,Ben,1,D1,", "3,Cleo,1,D2,", "4,Dan,1,D3,",
            "5,B1,2,x,", "6,B2,2,x,", "7,B3,2,x,", "8,B4,2,x,", "9,B5,2,x,",
            "10,C1,3,x,", "11,C2,3,x,", "12,C3,3,x,",
            "13,B1a,5,x,", "14,B1b,5,x,", "15,B1c,5,x,", "16,B3a,7,x,", "17,B3b,7,x,",
        };
        /// <summary>
        /// Mirrors the ReportsTo column of Nested, with the report's row as the key and its
        /// manager's row as the value; rows 1, 2, 3, 5 and 7 are the only managers.
        /// </summary>
        private static readonly Dictionary<int, int> ManagerOf = new Dictionary<int, int>
        {
            { 2, 1 }, { 3, 1 }, { 4, 1 }, { 5, 2 }, { 6, 2 }, { 7, 2 }, { 8, 2 }, { 9, 2 },
            { 10, 3 }, { 11, 3 }, { 12, 3 }, { 13, 5 }, { 14, 5 }, { 15, 5 }, { 16, 7 }, { 17, 7 },
        };

        /// <summary>
        /// Moves each row's box onto one point; PositionOfRow gives null for a row with no shape,
        /// so every listed row has to be drawn first.
        /// </summary>
        private static void _pile(Host host, IEnumerable<int> rows, double x, double y)
        {
            foreach (int row in rows)
            {
                Shape s = Charts.PositionOfRow(host, row);
                s.CellsU["PinX"].ResultIU = x;
                s.CellsU["PinY"].ResultIU = y;
            }
        }

        [Theory]
        [InlineData("whole page")]
        [InlineData("tidy up")]
        [InlineData("style on every manager")]
        public void A_tangled_chart_comes_out_with_every_team_below_its_manager_and_no_boxes_overlapping(string action)
        {
            // Four levels down from Ada reach B1a and B3a, so all 17 rows have a box before they
            // are piled.
            using (Host host = Charts.Drawn(1, 4, Nested))
            {
                // The user drags every box onto one spot.
                _pile(host, Enumerable.Range(1, 17), 3, 3);

                switch (action)
                {
                    // Gallery item 0 is the whole-page layout.
                    case "whole page": host.PickGalleryItem("owLayoutGallery", 0); break;
                    case "tidy up": host.Press("owTidyUp"); break;
                    // Selects every manager in ManagerOf and applies the horizontal style (item 1)
                    // to each of their teams.
                    default:
                        host.Select(new[] { 1, 2, 3, 5, 7 }.Select(r => Charts.PositionOfRow(host, r).ID).ToArray());
                        host.PickGalleryItem("owLayoutGallery", 1);
                        break;
                }

                // boxes[i] holds row i + 1, so the failure message names row ids.
                Shape[] boxes = Enumerable.Range(1, 17).Select(r => Charts.PositionOfRow(host, r)).ToArray();
                // Two equal boxes overlap when their pins are closer than a width across and a
                // height up and down; the 1e-6 lets boxes that only touch, for example pins
                // exactly 1.5 apart, pass.
                for (int i = 0; i < boxes.Length; i++)
                    for (int j = i + 1; j < boxes.Length; j++)
                        Assert.False(System.Math.Abs(X(boxes[i]) - X(boxes[j])) < 1.5 - 1e-6 && System.Math.Abs(Y(boxes[i]) - Y(boxes[j])) < 0.75 - 1e-6,
                                     $"rows {i + 1} and {j + 1} overlap");
                // A report's pin sits one box height plus one avenue below its manager's pin: 0.75
                // + 0.375 = 1.125.
                foreach (KeyValuePair<int, int> m in ManagerOf)
                    Assert.Equal(Y(boxes[m.Value - 1]) - 0.75 - 0.375, Y(boxes[m.Key - 1]), 3);
            }
        }

        [Fact]
        public void A_column_style_with_fewer_reports_than_columns_keeps_the_team_centred_under_the_manager()
        {
            // Header plus Ada, Ben, Cleo and Dan gives a team of three reports.
            using (Host host = Charts.Drawn(1, 2, Team.Take(5).ToArray()))
            {
                Shape ada = Charts.PositionOfRow(host, 1);
                host.Select(ada.ID);

                host.PickGalleryItem("owLayoutGallery", 4); // four columns, three reports

                // A four-column grid started from the left would put the reports at -2.8125,
                // -0.9375 and 0.9375; centring the three instead gives offsets of one step each
                // way (1.5 + 0.375 = 1.875).
                Assert.Equal(new[] { X(ada) - 1.875, X(ada), X(ada) + 1.875 },
                             new[] { 2, 3, 4 }.Select(r => System.Math.Round(X(Charts.PositionOfRow(host, r)), 3)));
            }
        }

        [Fact]
        public void Reports_sorted_by_a_number_column_run_left_to_right_an_empty_one_first()
        {
            // Ben ranks 3, Cleo has no rank and Dan ranks 2.5, so the expected order is Cleo, Dan,
            // Ben.
            string[] lines = { "ID,Name,ReportsTo,Title,Dotted,Rank", "1,Ada,,x,,1", "2,Ben,1,x,,3", "3,Cleo,1,x,,", "4,Dan,1,x,,2.5" };
            using (Host host = Charts.Mapped(lines))
            {
                // The sort field is set after the mapping and before the chart is drawn, so the
                // first drawing already uses it.
                host.ConfigureData("SortByField=Rank");
                host.PickInDataTreeForm(1, 2, "");

                // Ordering the report rows by pin X gives their left-to-right sequence.
                Assert.Equal(new[] { 3, 4, 2 }, new[] { 2, 3, 4 }.OrderBy(r => X(Charts.PositionOfRow(host, r))));
            }
        }

        [Fact]
        public void A_staggered_team_of_one_sits_centred_below_the_manager()
        {
            // Header plus Ada and Ben gives a team of one.
            using (Host host = Charts.Drawn(1, 2, Team.Take(3).ToArray()))
            {
                Shape ada = Charts.PositionOfRow(host, 1), ben = Charts.PositionOfRow(host, 2);
                ben.CellsU["PinX"].ResultIU = X(ada) + 5;   // dragged aside
                host.Select(ada.ID);

                // Item 2 is the staggered style.
                host.PickGalleryItem("owLayoutGallery", 2);

                Assert.Equal(X(ada), X(ben), 3);
                Assert.Equal(Y(ada) - 0.75 - 0.375, Y(ben), 3);
            }
        }

        [Fact]
        public void A_style_item_with_nothing_selected_lays_the_page_out_in_the_styles_kept_on_the_managers()
        {
            using (Host host = Charts.Drawn(1, 2, Team))
            {
                Shape ada = Charts.PositionOfRow(host, 1);
                host.Select(ada.ID);
                // Two columns (item 3) are stored on Ada as her kept style.
                host.PickGalleryItem("owLayoutGallery", 3);
                double[] twoColumns = Enumerable.Range(2, 7).Select(r => System.Math.Round(X(Charts.PositionOfRow(host, r)) - X(ada), 3)).ToArray();
                // The reports are piled on Ada, so only a new layout can bring back the offsets.
                _pile(host, Enumerable.Range(2, 7), X(ada), Y(ada));
                // With nothing selected, the next gallery item lays out the whole page instead of
                // storing a style.
                host.App.ActiveWindow.DeselectAll();

                host.PickGalleryItem("owLayoutGallery", 8);

                // The compact list item changed nothing on Ada; her kept two-column style is what
                // placed the team.
                Assert.Equal("owColumns_2", ada.CellsU["User.owLayoutStyle"].get_ResultStrU(VisUnitCodes.visUnitsString));
                Assert.Equal(twoColumns, Enumerable.Range(2, 7).Select(r => System.Math.Round(X(Charts.PositionOfRow(host, r)) - X(ada), 3)));
            }
        }

        [Fact]
        public void A_team_frame_is_fitted_round_its_positions_after_a_layout()
        {
            using (Host host = Charts.Drawn(1, 2, Team))
            {
                // A frame the user drew round Ada's team (a shape of class owTeamFrame).
                Shape frame = host.App.ActivePage.DrawRectangle(0, 0.1, 13.1, 2.3);
                // The User.owClass cell holding "owTeamFrame" is how the layout recognises the
                // frame.
                frame.AddNamedRow((short)VisSectionIndices.visSectionUser, "owClass", 0);
                frame.CellsU["User.owClass"].FormulaU = "\"owTeamFrame\"";
                Shape ada = Charts.PositionOfRow(host, 1);
                host.Select(ada.ID);

                host.PickGalleryItem("owLayoutGallery", 3);

                // The box round the team (Ben to Cleo wide, Ada's top to Hal's bottom) plus a quarter avenue all round.
                double left = X(Charts.PositionOfRow(host, 2)) - 0.75, right = X(Charts.PositionOfRow(host, 3)) + 0.75;
                double top = Y(ada), bottom = Y(Charts.PositionOfRow(host, 8)) - 0.75;
                // The margin is a quarter avenue on each side, 0.375 / 4 = 0.09375, so the width
                // and height each grow by 0.1875.
                Assert.Equal(right - left + 2 * 0.375 / 4, frame.CellsU["Width"].ResultIU, 3);
                Assert.Equal(top - bottom + 2 * 0.375 / 4, frame.CellsU["Height"].ResultIU, 3);
                Assert.Equal((left + right) / 2, X(frame), 3);
                Assert.Equal((top + bottom) / 2, Y(frame), 3);
            }
        }
    }
}
