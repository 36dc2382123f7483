/*
 * Calls StatusWindow.ShowStatus once with a fixed title and message; the class holds no state and
 * returns nothing.
 */
using System.Windows.Forms;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Interop.Visio.VisioUtils;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio;
using RalraTor.OrgChart.Visio.View;
using RalraTor.OrgChart.Visio.UI;

namespace RalraTor.OrgChart.Visio.Test {
	public class TestUI {
		public static void TestStatus() {
			StatusWindow.ShowStatus("A Title", "A message");
		}

	}
}
