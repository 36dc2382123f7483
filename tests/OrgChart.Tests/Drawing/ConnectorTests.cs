/*
 * Draws the full sample with an added assistant column and checks each connector: the connection
 * point it leaves from on its begin shape, and its connection type.
 */
using System.Linq;
using Microsoft.Office.Interop.Visio;
using OrgChart.Tests.Helpers;
using VisioHost;
using Xunit;

namespace OrgChart.Tests.Drawing
{
    /// <summary>The connectors a drawing gets: direct reports, assistants and dotted-line reports.</summary>
    public class ConnectorTests
    {
        [Fact]
        public void Direct_reports_hang_from_the_bottom_assistants_from_the_side_and_dotted_line_reports_get_a_dotted_connector()
        {
            // Dan (4) is Ben's assistant; Eve (5) also reports to Cleo (3) on a dotted line.
            string[] lines = Charts.People.Select((l, i) => l + (i == 0 ? ",Asst" : i == 4 ? ",yes" : ",")).ToArray();
            using (Host host = Charts.Mapped(lines))
            {
                // Tells the mapping which column marks an assistant and which value means yes.
                host.ConfigureData("AssistantField=Asst", "IsAssistantValue=yes");
                // Picks row 1 down three levels with no division level.
                host.PickInDataTreeForm(1, 3, "");

                int rs = host.Drawing.DataRecordsets[1].ID;
                // The key is "beginRow-endRow"; ToDictionary throws if two connectors share one.
                // For a BeginX formula of the form PAR(PNT(Sheet.n!Connections.point.X,...)), the
                // third piece after splitting on '.' is the connection point's row name.
                var glue = host.App.ActivePage.Shapes.Cast<Shape>().Where(s => s.Connects.Count == 2).ToDictionary(
                    c => string.Join("-", c.Connects.Cast<Connect>().OrderBy(x => x.FromPart != (short)VisFromParts.visBegin).Select(x => x.ToSheet.GetLinkedDataRow(rs))),
                    c => c.CellsU["BeginX"].FormulaU.Split('.')[2] + " " + c.CellsU["Prop.owConnType"].get_ResultStrU(VisUnitCodes.visUnitsString));

                // Six reporting connectors plus the single dotted one.
                Assert.Equal(7, glue.Count);
                Assert.Equal("owBottomCenter Solid", glue["2-5"]);
                Assert.Equal("owMiddleRight Solid", glue["2-4"]);
                Assert.Equal("owBottomLeft Dotted", glue["3-5"]);
            }
        }
    }
}
