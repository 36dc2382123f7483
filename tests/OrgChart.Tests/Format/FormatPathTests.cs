/*
 * Checks the clone-format painter and the Smart Clone scopes without any WPF type. _painter builds
 * a FormatPainter whose format callback records the rows of each batch, and whose on/off callbacks
 * log to a list. Clicks go through _click, which pumps marker events so the painter reacts as it
 * would to a user. The last test reads a position's fields, fonts, fill and margin directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using OrgChart.Tests.Helpers;
using OrgChart.Tests.Selection;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.Format;
using RalraTor.OrgChart.Visio.View;
using VisioHost;
using Xunit;

namespace OrgChart.Tests.Format
{
    // The parts of the clone-format and Smart Clone paths that hold no WPF type. FormatApplier,
    // VisToFormat.GetFormattingSet and FormatToVis build BoxFormat/TextFieldFormat (Thickness,
    // Brush: PresentationFramework/PresentationCore), which Mono cannot load.
    public class FormatPathTests
    {
        /// <summary>Selects shapes and lets Visio go idle (NoEventsPending), as a user's click does.</summary>
        private static void _click(Host host, params int[] ids)
        {
            // Selecting alone is not enough; pumping the marker events delivers the idle the
            // painter waits on before it formats.
            host.Select(ids);
            // Without the pump, the painter would not format this selection before the next click.
            host.App.PumpMarkerEvents();
        }

        /// <summary>
        /// Row sourceRow's position is the format source; each formatted batch is stored as the
        /// rows of a selection built from it, and the last argument names the undo scope.
        /// </summary>
        private static FormatPainter _painter(Host host, int sourceRow, List<int[]> formatted, List<string> actions) =>
            new FormatPainter(new OwPositionShape(Charts.PositionOfRow(host, sourceRow)),
                              opshps => formatted.Add(AssistantChart.Rows(host, _selectionOf(host, opshps))),
                              () => actions.Add("on"), () => actions.Add("off"), "Clone Shape Format");

        private static Microsoft.Office.Interop.Visio.Selection _selectionOf(Host host, OwPositionShapes opshps)
        {
            // Starts from an empty selection, skipping superselection, and adds each position's
            // shape.
            var sel = host.App.ActivePage.CreateSelection(VisSelectionTypes.visSelTypeEmpty, VisSelectMode.visSelModeSkipSuper);
            foreach (OwPositionShape o in opshps) sel.Select(o.Shape, (short)VisSelectArgs.visSelect);
            return sel;
        }

        [Fact]
        public void Clone_painter_formats_each_position_selected_next_inside_one_undo_scope()
        {
            using (Host host = Charts.Drawn())
            {
                var formatted = new List<int[]>();
                var actions = new List<string>();
                host.Select(Charts.PositionOfRow(host, 2).ID);
                FormatPainter painter = _painter(host, 2, formatted, actions);
                try
                {
                    // Start calls the on callback once and opens one undo scope, which stays open
                    // across the clicks.
                    painter.Start(host.App.ActiveWindow);
                    Assert.Equal(new[] { "on" }, actions);
                    Assert.Equal(1, host.App.OpenUndoScopeCount);

                    _click(host, AssistantChart.Ids(host, 4));
                    _click(host, AssistantChart.Ids(host, 6, 7));
                    Page second = host.Drawing.Pages.Add();
                    host.SwitchPage(second.Name);                     // not a click on a position
                    Shape dropped = host.DragRow(3);
                    _click(host, dropped.ID);

                    // Three batches in click order; the position dropped on the second page is
                    // formatted too.
                    Assert.Equal(new[] { new[] { 4 }, new[] { 6, 7 }, new[] { 3 } }, formatted);
                    Assert.Equal(new[] { "on" }, actions);
                    Assert.Equal(1, host.App.OpenUndoScopeCount);
                }
                finally { painter.Stop(); }
                // Stop closes the scope under the given name and commits it, then calls off.
                var scope = host.App.UndoScopeHistory.Last();
                Assert.Equal("Clone Shape Format", scope.Name);
                Assert.True(scope.Ended && scope.Committed);
                Assert.Equal(new[] { "on", "off" }, actions);
            }
        }

        [Theory]
        [InlineData("select a reporting line")]
        [InlineData("stop")]       // a second press of the clone button, or any other command
        public void Clone_painter_ends_once_and_formats_nothing_after(string how)
        {
            using (Host host = Charts.Drawn())
            {
                var formatted = new List<int[]>();
                var actions = new List<string>();
                host.Select(Charts.PositionOfRow(host, 2).ID);
                FormatPainter painter = _painter(host, 2, formatted, actions);
                painter.Start(host.App.ActiveWindow);
                if (how == "stop")
                    painter.Stop();
                else
                    _click(host, host.App.ActivePage.Shapes.Cast<Shape>().First(s => s.Connects.Count == 2).ID);

                Assert.Equal(new[] { "on", "off" }, actions);
                // No undo scope is left open once the painter has ended.
                Assert.Equal(0, host.App.OpenUndoScopeCount);
                _click(host, AssistantChart.Ids(host, 4));
                // A second Stop after the painter has ended adds no further "off".
                painter.Stop();
                // The click after the end formatted nothing.
                Assert.Empty(formatted);
                Assert.Equal(new[] { "on", "off" }, actions);
            }
        }

        // Smart Clone's "Apply to": the dialog builds each scope with Query(alwaysTrue: true).
        [Theory]
        [InlineData(SelectionScope.ScopeTypes.SelectedShape, new[] { 3 }, null)]
        [InlineData(SelectionScope.ScopeTypes.SelectedShapes, new[] { 2, 3 }, null)]
        [InlineData(SelectionScope.ScopeTypes.Division, new[] { 3, 6, 7 }, null)]   // not Eve, Cleo's dotted-line report
        [InlineData(SelectionScope.ScopeTypes.Page, new[] { 1, 2, 3, 4, 5, 6, 7 }, null)]
        [InlineData(SelectionScope.ScopeTypes.Document, new[] { 1, 2, 3, 4, 5, 6, 7 }, new[] { 5 })]
        public void Smart_clone_scopes_choose_the_positions_to_format(SelectionScope.ScopeTypes scopeType, int[] firstPageRows, int[] secondPageRows)
        {
            using (Host host = Charts.Drawn())
            {
                Page first = host.App.ActivePage;
                // A second page holding row 5's position gives the Document scope something beyond
                // the first page.
                host.SwitchPage(host.Drawing.Pages.Add().Name);
                host.DragRow(5);
                host.SwitchPage(first.Name);
                int line = first.Shapes.Cast<Shape>().First(s => s.Connects.Count == 2).ID;
                // The selection holds rows 3 and 2 plus one connector, so the scopes have to skip
                // non-positions.
                host.Select(Charts.PositionOfRow(host, 3).ID, Charts.PositionOfRow(host, 2).ID, line);

                // GetSelections yields one selection per page it reaches; the always-true query
                // keeps every position the scope covers.
                var selector = new ShapeSelector(host.App.ActiveWindow.Selection, new SelectionScope(scopeType, new Query(alwaysTrue: true)));
                var chosen = selector.GetSelections().Select(sel => AssistantChart.Rows(host, sel)).ToList();

                // Null second-page rows are dropped for scopes that stay on the first page.
                Assert.Equal(new[] { firstPageRows, secondPageRows }.Where(r => r != null), chosen);
            }
        }

        [Fact]
        public void Reading_a_position_gives_each_placed_field_with_its_own_format_and_the_box_fill_and_margin()
        {
            using (Host host = AssistantChart.Drawn("DefaultField2=Title"))
            {
                var pos = new PositionShape(Charts.PositionOfRow(host, 2));
                // Fills MappedFields, the subshapes and the box values read below.
                pos.GetFormattingInfo();

                Assert.Equal(new[] { "owField00 owName", "owField01 owDefaultField2" }, pos.MappedFields.Select(f => f.MappingKey + " " + f.RowName));
                PositionSubshape name = pos.GetSubshape("owField00"), title = pos.GetSubshape("owField01");
                // Size in points (the template's 11 pt bold name, 9 pt plain title) and bold flag.
                Assert.Equal(new[] { 11d, 1 }, new[] { Math.Round(name.GetProperty(PositionSubshape.Properties.CharSize) * 72, 6), name.GetProperty(PositionSubshape.Properties.CharStyle) });
                Assert.Equal(new[] { 9d, 0 }, new[] { Math.Round(title.GetProperty(PositionSubshape.Properties.CharSize) * 72, 6), title.GetProperty(PositionSubshape.Properties.CharStyle) });
                // CharFont is an index into the document's font list.
                Assert.Equal("Calibri", host.Drawing.Fonts[(int)title.GetProperty(PositionSubshape.Properties.CharFont)].Name);
                // FillForegnd is an index into the document's colour table; the pattern is
                // compared alongside the colour.
                Color fill = host.Drawing.Colors[(int)pos.FillForegnd];
                Assert.Equal(new[] { 221, 235, 247, 1 }, new[] { fill.Red, fill.Green, fill.Blue, (int)pos.FillPattern });
                // The margin is compared to six decimal places.
                Assert.Equal(0.05, pos.Margin, 6);
            }
        }
    }
}
