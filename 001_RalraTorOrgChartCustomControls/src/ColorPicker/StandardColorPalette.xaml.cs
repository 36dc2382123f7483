/*
 * Gives the palette's twenty SixColorStrip rows their base colors and sets the two localized group
 * headings. Each strip builds its five lighter and darker cells from the base it receives.
 */
using System.Windows;
using System.Windows.Controls;
using RalraTor.OrgChart.CustomControls.Properties;

namespace RalraTor.OrgChart.CustomControls.ColorPicker
{
    /// <summary>
    /// Standard colors control
    /// </summary>
    public partial class StandardColorPalette : UserControl
    {
        /// <summary>
        /// Standard colors constructor
        /// </summary>
        public StandardColorPalette()
        {
            InitializeComponent();

            // Exactly white (255,255,255) and black (0,0,0) select the dedicated shade tables in
            // SixColorStrip. Every other base uses the general tints and shades.
            Strip0.SetColor(255, 255, 255);     // white
            Strip1.SetColor(0, 0, 0);           // black
            Strip2.SetColor(255, 255, 255);     // white
            Strip3.SetColor(31, 71, 125);       // dark blue
            Strip4.SetColor(150, 175, 207);     // light blue
            Strip5.SetColor(192, 80, 70);       // red
            Strip6.SetColor(157, 187, 97);      // green
            Strip7.SetColor(171, 154, 192);     // purple
            Strip8.SetColor(75, 172, 198);      // aqua
            Strip9.SetColor(245, 157, 86);      // orange

            // This second group passes saturated base colors. A base of 255,0,0 gives tints of 80,
            // 60 and 40 and shades of -25 and -50.
            StdStrip0.SetColor(255, 255, 255);
            StdStrip1.SetColor(0, 0, 0);
            StdStrip2.SetColor(255, 0, 0);
            StdStrip3.SetColor(255, 165, 0);
            StdStrip4.SetColor(255, 255, 0);
            StdStrip5.SetColor(0, 255, 0);
            StdStrip6.SetColor(0, 0, 255);
            StdStrip7.SetColor(255, 0, 255);
            StdStrip8.SetColor(102, 0, 204);
            StdStrip9.SetColor(102, 51, 0);

            // localization
            txtThemeColors.Text = Properties.Resources.GetText_StandardColorPalette_ThemeColors;
            txtStandardColors.Text = Properties.Resources.GetText_StandardColorPalette_StandardColors;
        }
    }
}
