using System;

using System.Drawing;

namespace RalraTor.OrgChart.CustomControls
{    
    public class RgbColor
    {
        private double _r;   
        private double _g;   
        private double _b;
        
        public byte RedByte
        {
            get { return ((byte)(_r*255.0)); }
        }
        public byte GreenByte
        {
            get { return ((byte)(_g*255.0)); }
        }
        public byte BlueByte
        {
            get { return ((byte)(_b*255.0)); }
        }
        /// <summary>
        /// Construct an RgbColor from normalized values (0.0 to 1.0) of red, green, blue
        /// </summary>
        public RgbColor(double r,double g,double b)
        {
            _r = r;
            _g = g;
            _b = b;
        }
        /// <summary>
        /// Construct an RgbColor from actual red, green. blue color-byte values (0 to 255 each)
        /// translation to normalized 0.0 to 1.0 range done here so not repeated later
        /// </summary>
        public RgbColor(byte r,byte g,byte b)
        {
            _r = r / 255.0;
            _g = g / 255.0;
            _b = b / 255.0;
        }

        public override string ToString()
        {
            return ("RGB: " + (int)(_r*255.0) + ", " + (int)(_g*255.0) + ", " + (int)(_b*255.0)); 
        }
      
        /// <summary>
        /// build a System.Drawing.Color to get it's HSL values
        /// scale them to 0-1 and build an HslColor and return that
        /// </summary>
        
        public HslColor ToVisHsl()
        {
            Color c = Color.FromArgb(0, (int)(255.0 * _r), (int)(255.0 * _g), (int)(255.0 * _b));
            double h = c.GetHue()/360.0;
            double s = c.GetSaturation();
            double l = c.GetBrightness();  // new implementation as of .NET3.0SP1 scales appropriately
            return (new HslColor(h,s,l));// scaling to 0-1 is redundant now
        }

        public RgbColor GetMsoTint(int pct)
        {
            double temp = pct / 100.0;
            double scale = Math.Min(1.0, Math.Max(-1.0, temp));
            // scale must be in range [-1,1] as percentages are specified in the range [-100,100]

            HslColor hsl = ToVisHsl();

            if (scale > 0)
            {
                hsl.LumD = hsl.LumD + ((1.0 - hsl.LumD) * scale);
            }
            else
            {
                hsl.LumD = hsl.LumD + (hsl.LumD * scale);
            }
            return (hsl.ToRgb());
        }

        public string ToHexColor()
        {
            Color c = Color.FromArgb((byte)(255.0*_r),(byte)(255.0*_g),(byte)(255.0*_b));
            return(ColorTranslator.ToHtml(c));
        }



    }
}
