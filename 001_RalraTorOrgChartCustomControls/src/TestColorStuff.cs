/*
 * Converts four fixed RgbColor values to HSL with ToVisHsl. The results are kept only in locals,
 * and nothing checks them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;


namespace RalraTor.OrgChart.CustomControls
{
    public class TestColorStuff
    {
        

        /// <summary>
        /// The integer literals fit in a byte, so the byte constructor is chosen and each value is
        /// a 0-255 channel; 0x78 means 120 of 255.
        /// </summary>
        public void Test1()
        {
            // sample Orgplus colors
            RgbColor rgbRed = new RgbColor(255,0,0);
            HslColor hslRed = rgbRed.ToVisHsl();

            RgbColor rgbGreyLight = new RgbColor(0x78,0x78,0x78);
            HslColor hslGrey = rgbGreyLight.ToVisHsl();

            RgbColor rgbBlueDark = new RgbColor(0x1F,0x47,0x7D);
            HslColor hslBlueDark = rgbBlueDark.ToVisHsl(); 

            RgbColor rgbWhite = new RgbColor(0xFF,0xFF,0xFF);
            HslColor hslWhite = rgbWhite.ToVisHsl();

        }


        private void _dumpRgb(System.Drawing.Color c)
        {

        }
    }
}
