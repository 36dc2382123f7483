/*
 * Holds a color as red, green and blue doubles from 0 to 1. It converts the color to byte
 * channels, to HSL, to a tinted or shaded variant and to an HTML hex string; byte values are
 * truncated, not rounded.
 */
using System;
using System.Drawing;


namespace RalraTor.OrgChart.Visio.Format
{
    public class RgbColor
    {

        #region fields

        private double _r;
        private double _g;
        private double _b;

        #endregion

        #region Properties

        public byte RedByte
        {
            get { return (byte)(_r * 255); }
        }

        public byte GreenByte
        {
            get { return (byte)(_g * 255); }
        }

        public byte BlueByte
        {
            get { return (byte)(_b * 255); }
        }

        #endregion


        #region Constructor

        public RgbColor(double r, double g, double b)
        {
            _r = r;
            _g = g;
            _b = b;
        }

        public RgbColor(byte r, byte g, byte b)
        {
            _r = r / 255d;
            _g = g / 255d;
            _b = b / 255d;
        }

        #endregion

        public override string ToString()
        {
            return "RGB: " + (int)(_r * 255) + ", " + (int)(_g * 255) + ", " + (int)(_b * 255);
        }

        /// <summary>
        /// Uses System.Drawing.Color, whose GetHue returns degrees, so dividing by 360 maps it to
        /// HslColor's 0–1 range. Components above 1 make FromArgb throw.
        /// </summary>
        public HslColor ToVisHsl()
        {
            System.Drawing.Color color = Color.FromArgb(0
, (int)(255 * _r), (int)(255 * _g), (int)(255 * _b));
            double h = color.GetHue() / (double)360;
            double s = color.GetSaturation();
            double l = color.GetBrightness();

            return new HslColor(h, s, l);
        }

        /// <summary>
        /// pct runs from -100 to 100 after clamping. Positive values move lightness toward 1
        /// (lightness 0.4 at pct 50 gives 0.7); negative ones move it toward 0 (0.4 at -50 gives
        /// 0.2).
        /// </summary>
        public RgbColor GetMsoTint(int pct)
        {
            // tint
            double factor = pct / 100.0;
            double tint = Math.Min(1.0, Math.Max(-1.0, factor));
            // tint the lum
            HslColor fillHsl = this.ToVisHsl();
            if (tint > 0.0)
                fillHsl.LumD = fillHsl.LumD + (1.0 - fillHsl.LumD) * tint;
            else
                fillHsl.LumD = fillHsl.LumD + fillHsl.LumD * tint;
            return fillHsl.ToRgb();
        }

        public string ToHexColor()
        {
            // The three-argument FromArgb gives full opacity, and ToHtml formats the result as
            // #RRGGBB.
            System.Drawing.Color c = System.Drawing.Color.FromArgb((byte)(_r * 255), (byte)(_g * 255), (byte)(_b * 255));
            return System.Drawing.ColorTranslator.ToHtml(c);
        }

    }
}
