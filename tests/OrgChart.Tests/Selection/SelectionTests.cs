/*
 * Drives the selection buttons on the chart that AssistantChart.Drawn builds and checks which data
 * rows end up selected. Each case selects shapes by data row, presses one button, and reads the
 * active window's selection back as ascending row numbers, so expected arrays are written in that
 * order. The cases cover selecting a number of levels with or without the starting positions,
 * peers of the same solid-line head, every position on one level, starting from a reporting line,
 * and the conditional button, which only shows a message.
 */
using System.Linq;
using Microsoft.Office.Interop.Visio;
using OrgChart.Tests.Helpers;
using VisioHost;
using Xunit;

namespace OrgChart.Tests.Selection
{
    // The chart (AssistantChart): Ada (1) heads Ben (2), Cleo (3) and her assistant Hal (8); Ben
    // heads Dan (4) and Eve (5); Cleo heads Finn (6) and Gina (7) and has Eve on a dotted line;
    // Dan heads Ivy (9).
    public class SelectionTests
    {
        /// <summary>
        /// Turns data rows into shape IDs for Select, and turns the resulting selection back into
        /// rows, so every case can be written in data rows.
        /// </summary>
        private static int[] _pressFrom(Host host, string button, params int[] rows)
        {
            host.Select(AssistantChart.Ids(host, rows));
            host.Press(button);
            return AssistantChart.Rows(host, host.App.ActiveWindow.Selection);
        }

        /// <summary>
        /// The digit counts levels. For owSelect it includes the start: owSelect2 from row 1 gives
        /// 1 plus its reports 2, 3 and 8, and owSelect4 reaches 9. For the Below variants it
        /// excludes the start: owSelectBelow1 from 1 gives 2, 3 and 8. owSelect and owSelectAll
        /// both take everything below.
        /// </summary>
        [Theory]
        [InlineData("owSelect", new[] { 2 }, new[] { 2, 4, 5, 9 })]
        [InlineData("owSelect2", new[] { 1 }, new[] { 1, 2, 3, 8 })]
        [InlineData("owSelect3", new[] { 1 }, new[] { 1, 2, 3, 4, 5, 6, 7, 8 })]
        [InlineData("owSelect4", new[] { 1 }, new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 })]
        [InlineData("owSelectAll", new[] { 2 }, new[] { 2, 4, 5, 9 })]
        [InlineData("owSelectBelow1", new[] { 1 }, new[] { 2, 3, 8 })]
        [InlineData("owSelectBelow2", new[] { 1 }, new[] { 2, 3, 4, 5, 6, 7, 8 })]
        [InlineData("owSelectBelowAll", new[] { 3 }, new[] { 6, 7 })]              // not Eve, a dotted-line report
        [InlineData("owSelectBelow1", new[] { 2, 3 }, new[] { 4, 5, 6, 7 })]       // from each selected position
        public void Select_buttons_select_the_levels_their_labels_name(string button, int[] selectedRows, int[] expectedRows)
        {
            using (Host host = AssistantChart.Drawn())
                Assert.Equal(expectedRows, _pressFrom(host, button, selectedRows));
        }

        [Fact]
        public void A_selected_reporting_line_selects_from_the_positions_at_both_its_ends()
        {
            using (Host host = AssistantChart.Drawn())
            {
                int ben = Charts.PositionOfRow(host, 2).ID, dan = Charts.PositionOfRow(host, 4).ID;
                // The connector whose Connects point first to ben's shape and then to dan's.
                // Selecting only it and pressing owSelectBelow1 gives ben's reports 4 and 5 plus
                // dan's report 9, without either end itself.
                Shape line = host.App.ActivePage.Shapes.Cast<Shape>()
                    .Single(s => s.Connects.Cast<Connect>().Select(c => c.ToSheet.ID).SequenceEqual(new[] { ben, dan }));
                host.Select(line.ID);
                host.Press("owSelectBelow1");
                Assert.Equal(new[] { 4, 5, 9 }, AssistantChart.Rows(host, host.App.ActiveWindow.Selection));
            }
        }

        /// <summary>
        /// Siblings of row 2 include assistant 8 as another report of row 1, and the NoAssts
        /// variant drops it.
        /// </summary>
        [Theory]
        [InlineData("owSelectSiblings", 2, new[] { 2, 3, 8 })]
        [InlineData("owSelectSiblingsNoAssts", 2, new[] { 2, 3 })]
        [InlineData("owSelectSiblings", 6, new[] { 6, 7 })]     // Cleo's reports, not her dotted-line Eve
        [InlineData("owSelectSiblings", 5, new[] { 4, 5 })]     // Eve's peers under Ben, her solid-line head
        [InlineData("owSelectSiblings", 1, new[] { 1 })]        // the top has no peers
        public void Peers_buttons_select_the_reports_of_the_same_head(string button, int selectedRow, int[] expectedRows)
        {
            using (Host host = AssistantChart.Drawn())
                Assert.Equal(expectedRows, _pressFrom(host, button, selectedRow));
        }

        /// <summary>
        /// The level is counted across heads: row 4 brings in 4 to 7 from two different heads,
        /// while 9 is one level deeper and is left out.
        /// </summary>
        [Theory]
        [InlineData("owSelectAllAtSameLevel", 2, new[] { 2, 3, 8 })]
        [InlineData("owSelectAllAtSameLevelNoAssts", 2, new[] { 2, 3 })]
        [InlineData("owSelectAllAtSameLevel", 4, new[] { 4, 5, 6, 7 })]   // across heads
        public void Same_level_buttons_select_every_position_at_the_selected_level(string button, int selectedRow, int[] expectedRows)
        {
            using (Host host = AssistantChart.Drawn())
                Assert.Equal(expectedRows, _pressFrom(host, button, selectedRow));
        }

        [Fact]
        public void Select_by_condition_shows_its_TODO_message_and_leaves_the_selection()
        {
            using (Host host = AssistantChart.Drawn())
            {
                host.Dialogs.Answers.Enqueue("OK");
                // The message box is answered OK in advance, and the selection of row 2 is left as
                // it was.
                Assert.Equal(new[] { 2 }, _pressFrom(host, "owSelectConditional", 2));
                Assert.Equal(new[] { "Org Chart: TODO: select shapes by data conditons" }, host.Dialogs.Seen);
            }
        }
    }
}
