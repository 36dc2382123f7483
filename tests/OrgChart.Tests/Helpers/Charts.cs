using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using VisioHost;

namespace OrgChart.Tests.Helpers
{
    /// <summary>Drawings for the job tests, made as a user makes them through the host.</summary>
    internal static class Charts
    {
        // Ada (1) heads Ben (2) and Cleo (3); Ben heads Dan (4) and Eve (5); Cleo heads Finn (6) and
        // Gina (7); Eve also reports to Cleo on a dotted line.
        public static readonly string[] People =
        {
            "ID,Name,ReportsTo,Title,Dotted",
            "1,Ada Lane,,Chief Executive,",
            "2,Ben Ford,1,Finance Director,",
            "3,Cleo Marsh,1,Operations Director,",
            "4,Dan Reyes,2,Accountant,",
            "5,Eve Stone,2,Payroll Clerk,3",
            "6,Finn Hale,3,Logistics Lead,",
            "7,Gina Park,3,Plant Manager,",
        };

        public static readonly string[] Mapping = { "IdField=ID", "NameField=Name", "ReportsToField=ReportsTo", "DottedReportsTo1=Dotted" };

        public static string Csv(params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "orgchart-" + Path.GetRandomFileName() + ".csv");
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>A drawing from the template, linked to the data and mapped (no positions yet).</summary>
        public static Host Mapped(string[] csvLines = null)
        {
            var host = new Host { Out = TextWriter.Null };
            host.NewDrawing();
            host.LinkData(Csv(csvLines ?? People));
            host.ConfigureData(Mapping);
            return host;
        }

        /// <summary>A mapped drawing with the chart drawn from a top person down a number of levels, as Start draws it.</summary>
        public static Host Drawn(int topRowId = 1, int levels = 3, string[] csvLines = null)
        {
            Host host = Mapped(csvLines);
            host.PickInDataTreeForm(topRowId, levels, "");
            return host;
        }

        public static Shape PositionOfRow(Host host, int rowId, Page page = null)
        {
            Page pg = page ?? host.App.ActivePage;
            int rs = host.Drawing.DataRecordsets[1].ID;
            pg.GetShapesLinkedToDataRow(rs, rowId, out System.Array ids);
            return ids == null || ids.Length == 0 ? null : pg.Shapes.ItemFromID[(int)ids.GetValue(0)];
        }

        public static int[] RowsOnPage(Host host, Page page = null)
        {
            Page pg = page ?? host.App.ActivePage;
            return Rows(host, pg.Shapes).Where(r => r > 0).ToArray();
        }

        /// <summary>The data rows the shapes are linked to (0 for a shape not linked), in ascending order.</summary>
        public static int[] Rows(Host host, System.Collections.IEnumerable shapes)
        {
            int rs = host.Drawing.DataRecordsets[1].ID;
            return shapes.Cast<Shape>().Select(s => { s.GetLinkedDataRecordsetIDs(out System.Array r); return r.Length > 0 ? s.GetLinkedDataRow(rs) : 0; })
                         .OrderBy(r => r).ToArray();
        }
    }
}
