using System;
using System.Globalization;
using System.IO;
using RalraTor.OrgChart.Visio.Properties;
using RalraTor.OrgChart.Visio.Ribbon;
using RalraTor.OrgChart.Visio.View;
using Office = Microsoft.Office.Core;

namespace RalraTor.OrgChart.Visio
{
    /// <summary>
    /// The add-in's start class, loaded by Visio: Visio hands it the application, asks it for the
    /// ribbon, then calls startup and, when it closes, shutdown.
    /// </summary>
    public class ThisAddIn
    {
        private OwOrgChartRibbon _ribbon;
        private TelroRio _owApp;

        public Microsoft.Office.Interop.Visio.Application Application { get; set; }

        public Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            if (_ribbon == null)
                _ribbon = new OwOrgChartRibbon();
            return _ribbon;
        }

        public void ThisAddIn_Startup(object sender, EventArgs e)
        {
            CreateRibbonExtensibilityObject();
            string addinPath = Path.GetDirectoryName(typeof(ThisAddIn).Assembly.Location);
            // No licence component exists in this code: no days remain, and the node limit is the trial limit.
            _owApp = new TelroRio(Application, Application.ActiveDocument, _ribbon, addinPath, 0, Settings.Default.NodeLimit, CultureInfo.CurrentUICulture);
        }

        public void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            if (_owApp != null)
                _owApp.Shutdown();
        }
    }
}
