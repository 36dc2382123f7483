using System;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using OrgChart.Tests.Helpers;
using VisioHost;

namespace OrgChart.Tests.Selection
{
    /// <summary>
    /// Charts.People plus an executive assistant, Hal (8), to Ada and a fourth level, Ivy (9), under
    /// Dan; the Asst column is mapped as the assistant field ("yes" = assistant). Drawn from Ada
    /// down four levels.
    /// </summary>
    internal static class AssistantChart
    {
        public static readonly string[] Csv = Charts.People.Select((l, i) => l + (i == 0 ? ",Asst" : ","))
            .Concat(new[] { "8,Hal Quinn,1,Executive Assistant,,yes", "9,Ivy Moss,4,Junior Accountant,," }).ToArray();

        public static Host Drawn(params string[] extraPicks)
        {
            var host = new Host { Out = TextWriter.Null };
            host.NewDrawing();
            host.LinkData(Charts.Csv(Csv));
            host.ConfigureData(Charts.Mapping.Concat(new[] { "AssistantField=Asst", "IsAssistantValue=yes" }).Concat(extraPicks).ToArray());
            host.PickInDataTreeForm(1, 4, "");
            return host;
        }

        public static int[] Ids(Host host, params int[] rows) => rows.Select(r => Charts.PositionOfRow(host, r).ID).ToArray();

        /// <summary>The data rows of the linked shapes in a selection, in ascending order.</summary>
        public static int[] Rows(Host host, Microsoft.Office.Interop.Visio.Selection sel) => Charts.Rows(host, sel);
    }
}
