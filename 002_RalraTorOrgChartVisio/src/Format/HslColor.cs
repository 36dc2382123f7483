/*
 * Holds a color as hue, saturation and lightness, each stored as a double from 0 to 1, and
 * converts it to RGB. The ...D properties read and write that 0–1 form with clamping, while Hue,
 * Sat and Lum expose it on integer scales of 0–239 and 0–240. Neither constructor clamps, so only
 * the setters keep values in range.
 */
using System;


namespace RalraTor.OrgChart.Visio.Format
{
    public class HslColor
    {
        private double _h;
        private double _s;
        private double _l;

        public double HueD
        {
            get { return _h; }
            set { _h = Math.Max(0, Math.Min(1, value)); }
        }

        public double SatD
        {
            get { return _s; }
            set { _s = Math.Max(0, Math.Min(1, value)); }
        }

        public double LumD
        {
            get { return _l; }
            set { _l = Math.Max(0, Math.Min(1, value)); }
        }

        /// <summary>
        /// The getter truncates: _h 0.5 gives 119 (239 × 0.5 = 119.5). The setter clamps first, so
        /// 300 becomes 239 and _h becomes 1.0.
        /// </summary>
        public short Hue
        {
            get
            {
                return (short)(239 * _h);
            }

            set
            {
                int i = Math.Max(0, Math.Min(239, (int)value));
                _h = i / (double)239;
            }
        }

        public short Sat
        {
            get
            {
                return (short)(240 * _s);
            }

            set
            {
                int i = Math.Max(0, Math.Min(240, (int)value));
                _s = i / (double)240;
            }
        }

        public short Lum
        {
            get
            {
                return (short)(240 * _l);
            }

            set
            {
                int i = Math.Max(0, Math.Min(240, (int)value));
                _l = i / (double)240;
            }
        }

        public HslColor(double h, double s, double l)
        {
            _h = h;
            _s = s;
            _l = l;
        }

        public HslColor(int h, int s, int l)
        {
            _h = h / 239d;
            _s = s / 240d;
            _l = l / 240d;
        }

        /// <summary>
        /// Standard HSL-to-RGB conversion. Example with h 0, s 1, l 0.5: temp2 = 1 and temp1 = 0,
        /// and the hue offsets 1/3, 0 and -1/3 (wrapped to 2/3) give red 1, green 0, blue 0, so the
        /// result is 255, 0, 0. Channels are truncated to bytes, so a gray with l 0.5 gives 127.
        /// </summary>
        public RgbColor ToRgb()
        {
            double r = 0;
            double g = 0;
            double b = 0;

            double temp1, temp2;

            if (_l == 0)  // lightness is 0
            {
                r = 0.0;
                g = 0.0;
                b = 0.0;
            }
            else
            {
                // Zero saturation is gray: every channel equals the lightness.
                if (_s == 0)
                {
                    r = _l;
                    g = _l;
                    b = _l;
                }
                else
                {

                    temp2 = _l <= 0.5 ? _l * (1 + _s) : _l + _s - (_l * _s);
                    temp1 = 2d * _l - temp2;
                    // Red, green and blue sample the hue a third of a turn apart; values pushed
                    // outside 0–1 wrap back in the loop below.
                    double[] temp3 = { _h + 0.3333333333333333, _h, _h - 0.3333333333333333 };
                    var channels = new double[3];

                    for (int i = 0; i < 3; i++)
                    {
                        if (temp3[i] < 0d) temp3[i] += 1d;
                        if (temp3[i] > 1d) temp3[i] -= 1d;

                        if (6d * temp3[i] < 1d)
                            channels[i] = temp1 + (temp2 - temp1) * temp3[i] * 6d;
                        else if (2d * temp3[i] < 1d)
                            channels[i] = temp2;
                        else if (3d * temp3[i] < 2d)
                            channels[i] = temp1 + (temp2 - temp1) * (0.6666666666666666 - temp3[i]) * 6d;
                        else
                            channels[i] = temp1;

                    }
                    r = channels[0];
                    g = channels[1];
                    b = channels[2];
                }
            }

            return new RgbColor((byte)(255 * r), (byte)(255 * g), (byte)(255 * b));
        }

        public override string ToString()
        {
            return "HSL: " + (int)(_h * 239) + ", " + (int)(_s * 240) + ", " + (int)(_l * 240);
        }
    }
}
