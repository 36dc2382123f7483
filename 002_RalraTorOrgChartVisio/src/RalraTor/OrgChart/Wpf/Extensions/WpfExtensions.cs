/*
 * Returns the largest of a WPF Thickness's four sides; 1, 4, 2, 3 gives 4.
 */
using System;
using System.Windows;

namespace RalraTor.OrgChart.Wpf.Extensions
{
    public static class WpfExtensions
    {
        public static double Maximum(this Thickness t)
        {
            return Math.Max(t.Left, Math.Max(t.Top, Math.Max(t.Right, t.Bottom)));
        }
    }
}
