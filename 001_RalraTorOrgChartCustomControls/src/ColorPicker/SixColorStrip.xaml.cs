using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RalraTor.OrgChart.CustomControls.ColorPicker
{
    /// <summary>
    /// Class that defines the behavior of a row of six colors, 
    /// given the base color for the first of those colors.
    /// </summary>
    /// <remarks>
    /// The values for the "shades" constants are defined by
    /// the MSO specification. Note that white and black do
    /// not have the same modifier values as other regular colors.
    /// </remarks>
    public partial class SixColorStrip : UserControl
    {
        public SixColorStrip()
        {
            InitializeComponent();

            // set up a default value for Red
            _setColors(255, 0, 0);
        }

        // Set the base color for this row.
        public void SetColor(byte red, byte green, byte blue)
        {
            _setColors(red, green, blue);
        }

        private void _setColors(byte red, byte green, byte blue)
        {
            // Create a new RgbColor using the given RGB values:
            RgbColor basecolor = new RgbColor(red, green, blue);

            int[] shades;

            // "White" and "Black" have different shade levels:
            if (red == 255 && green == 255 && blue == 255)
            {
                shades = _getWhiteShades();
            }
            else if (red == 0 && green == 0 && blue == 0)
            {
                shades = _getBlackShades();
            }
            else
            {
                shades = _getGeneralShades();
            }

            Color0.FillColor = _brushFromVisColor(basecolor);
            Color1.FillColor = _brushFromVisColor(basecolor.GetMsoTint(shades[0]));
            Color2.FillColor = _brushFromVisColor(basecolor.GetMsoTint(shades[1]));
            Color3.FillColor = _brushFromVisColor(basecolor.GetMsoTint(shades[2]));
            Color4.FillColor = _brushFromVisColor(basecolor.GetMsoTint(shades[3]));
            Color5.FillColor = _brushFromVisColor(basecolor.GetMsoTint(shades[4]));
        }

        private int[] _getBlackShades()
        {
            return new[] { 50, 35, 25, 15, 5 };
        }

        private int[] _getGeneralShades()
        {
            return new[] { 80, 60, 40, -25, -50 };
        }

        private int[] _getWhiteShades()
        {
            return new[] { -5, -15, -25, -35, -50 };
        }

        private System.Windows.Media.Brush _brushFromVisColor(RgbColor viscolor)
        {
            System.Windows.Media.Color thiscolor = System.Windows.Media.Color.FromArgb(255, viscolor.RedByte,
                                                        viscolor.GreenByte, viscolor.BlueByte);
            return new System.Windows.Media.SolidColorBrush(thiscolor);
        }
    }
}
