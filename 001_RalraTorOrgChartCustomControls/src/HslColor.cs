/*
 * Keeps a color as hue, saturation and luminance, each normalized to 0.0..1.0. The values can be
 * read or set as those doubles, or as whole numbers on a 0-239 scale for hue and 0-240 for
 * saturation and luminance. ToRgb turns the stored values into an RgbColor with 0-255 channels,
 * and ToString reports the whole-number form.
 */
using System;

namespace RalraTor.OrgChart.CustomControls
{
    public class HslColor
    {
        double _h = 0.0;
        double _s = 0.0;     
        double _l = 0.0; 

        public double HueD
        {   
            get{    return (_h);    }    
            // These setters clamp to 0.0..1.0; the constructors do not clamp.
            set{    _h = Math.Max(0.0,Math.Min(1.0,value)); }
        }

        public double SatD
        {
            get { return (_s); }
            set { _s = Math.Max(0.0, Math.Min(1.0, value)); }   
        }

        public double LumD
        {
            get{    return (_l);    }  
            set{    _l = Math.Max(0.0,Math.Min(1.0,value)); }
        }



        public Int16 Hue
        {
            // The getter truncates: _h = 0.5 gives 119.5, which is read as 119.
            get {    return ((Int16)(239.0*_h));    }   
            set
            {
                // Input is clamped to 0..239 before scaling, so 300 is stored as 239/239 = 1.0.
                int temp = Math.Max(0, Math.Min(239, (int)value));
                _h = temp / 239.0;
            }
        }

        public Int16 Sat
        {
            // Saturation and luminance use 240 as their top value, while hue uses 239.
            get { return ((Int16)(240.0 * _s)); }
            set
            {
                int temp = Math.Max(0, Math.Min(240, (int)value));
                _s = temp / 240.0;
            }
        }

        public Int16 Lum
        {
            get { return ((Int16)(240.0 * _l)); }
            set
            {
                int temp = Math.Max(0, Math.Min(240, (int)value));
                _l = temp / 240.0;
            } 
        }

        public HslColor(double h,double s,double l)
        {
            _h = h;
            _s = s;
            _l = l;
        }

        public HslColor(int h,int s,int l)
        {
            _h = h/239.0;
            _s = s/240.0;
            _l = l/240.0;
        }

        public RgbColor ToRgb()
        {
            /* Excerpt from msdn
            * In both HLS and HSB color models, hue is defined as a degree on the color circle.
            *  The value 0 indicates red, 60 indicates yellow, 120 indicates green, 180 indicates cyan,
            * 240 indicates blue, and 300 indicates magenta. intermediate colors to the value 360, the color is again the similar to that indicated by value 0.
        */
            double r = 0.0;
            double g = 0.0;
            double b = 0.0;
    

            // Zero luminance gives black. Zero saturation gives a grey equal to the luminance: l =
            // 0.5 gives 127.5, which Math.Round turns into 128.
            if (_l == 0.0)
            {
                r = g = b = 0.0;
            }
            else
            {
                if (_s == 0.0)
                {
                    r = g = b = _l;
                }
                else
                {
                    
                        double temp2;
                        
                        // temp1 and temp2 are the upper and lower bounds each channel moves
                        // between. For h = 0, s = 1, l = 0.5 they are 1.0 and 0.0.
                        double temp1 = _l <= 0.5 ? _l * (1.0 + _s) : _l + _s - _l * _s;

                        temp2 = 2.0 * _l - temp1;

                        // Red, green and blue sample the hue shifted by +1/3, 0 and -1/3, wrapped
                        // back into 0..1 by one step. In the red example these are 1/3, 0 and 2/3.
                        double[] temp = {_h+1.0/3.0,_h,_h-1.0/3.0};
                        double[] rgb = {0.0, 0.0, 0.0};

                       

                        for(int i = 0; i < 3; i++)
                        {
       
                            if (temp[i] < 0.0)
                                temp[i]++;

                            if (temp[i] > 1.0)
                                temp[i]--;
                        
                            // Piecewise ramp: rising below 1/6, flat at temp1 up to 1/2, falling
                            // until 2/3, then temp2. In the red example this gives 1, 0 and 0,
                            // which becomes 255, 0, 0.
                            if (6.0 * temp[i] < 1.0)                                 
                                rgb[i] = temp2 + (temp1 - temp2) * temp[i] * 6.0;                      
                            else
                                if (2.0 * temp[i] < 1.0)                            
                                    rgb[i] = temp1;                            
                                else
                                    if (3.0 * temp[i] < 2.0)                           
                                        rgb[i] = temp2 + (temp1 - temp2) * ((2.0 / 3.0) - temp[i]) * 6.0;                
                                    else
                                        rgb[i] = temp2;
                        }
                        r = rgb[0];
                        g = rgb[1];
                        b = rgb[2];
                }
            }
            // Each channel is scaled to 0..255 and rounded, not truncated, before the byte cast.
            return (new RgbColor((byte)Math.Round(255.0*r),(byte)Math.Round(255.0*g),(byte)Math.Round(255.0*b)));
        }

        public override string ToString()
        {
            return ("HSL: " + (int)(_h*239.0) + ", " + (int)(_s*240.0) + ", " + (int)(_l*240.0));
        }
    }
}
