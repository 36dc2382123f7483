using System;
using System.Windows;
using RalraTor.OrgChart.CustomControls;

namespace CustomControlsExample
{
    /// <summary>
    /// Opens the library's test window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            new Application().Run(new Test_CustomControls_Window());
        }
    }
}
