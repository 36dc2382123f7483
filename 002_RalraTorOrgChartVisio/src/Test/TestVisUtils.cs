/*
 * Times how long building NamedCellCoords takes for every shape on a page, using a fixed list of
 * eight shape data labels. A Stopwatch is started before the loop over the page's shapes and
 * stopped after it, so it measures the whole pass, not each shape.
 */
using System.Collections.Generic;

using Microsoft.Office.Interop.Visio;

using RalraTor.OrgChart.Visio.Extensions;


namespace RalraTor.OrgChart.Visio.Test
{
   public class TestVisUtils
   {
      public static void TestGetNamedCellCoords(Microsoft.Office.Interop.Visio.Page visPg)
      {
         // These labels are passed unchanged to FromShapeDataLabels for each shape.
         List<string> dataLabels = new List<string>
         {
            "Asset Number",
            "Serial Number",
            "Location",
            "Part Number",
            "Network Name",
            "IP Address",
            "Operating System",
            "Number of Ports"};


         System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

         sw.Start();

         foreach (Microsoft.Office.Interop.Visio.Shape shp in visPg.Shapes)
         {
            // The result is not kept; the loop exists for the time it takes.
            Microsoft.Office.Interop.Visio.VisioUtils.NamedCellCoords nc = Microsoft.Office.Interop.Visio.VisioUtils.NamedCellCoords.FromShapeDataLabels(dataLabels,
            shp);
         }

         sw.Stop();
      }
   
   }
}
