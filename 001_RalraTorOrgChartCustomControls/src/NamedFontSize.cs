/*
 * Provides a fixed list of fifteen font sizes from 4 to 60 points, each also carrying its pixel
 * size at 96 pixels per inch. Two lookups map any point or pixel value to the nearest listed
 * entry, and they accept any NamedFontSizes list, not only the default one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalraTor.OrgChart.CustomControls
{
    public class NamedFontSizes : List<NamedFontSize>
    {
        public NamedFontSizes()
        {
            base.Add(new NamedFontSize(4));
            base.Add(new NamedFontSize(6));
            base.Add(new NamedFontSize(8));
            base.Add(new NamedFontSize(9));
            base.Add(new NamedFontSize(10));
            base.Add(new NamedFontSize(11));
            base.Add(new NamedFontSize(12));
            base.Add(new NamedFontSize(14));
            base.Add(new NamedFontSize(16));
            base.Add(new NamedFontSize(18));
            base.Add(new NamedFontSize(24));
            base.Add(new NamedFontSize(30));
            base.Add(new NamedFontSize(36));
            base.Add(new NamedFontSize(48));
            base.Add(new NamedFontSize(60));
        }

        /// <summary>
        /// A linear scan keeps the smallest absolute difference. Because the test is strict, a tie
        /// keeps the earlier entry, so 13 pt returns 12 pt rather than 14 pt. An empty list leaves
        /// index at 0 and the final indexer throws. A NaN value never passes the test, so the first
        /// entry is returned.
        /// </summary>
        public static NamedFontSize GetNearestSizeFromPointSize(NamedFontSizes fontsizelist, double value)
        {
            double diff = double.MaxValue;
            double tmp;
            int index = 0;
            for (int i = 0; i < fontsizelist.Count; i++)
            {
                tmp = Math.Abs(value - fontsizelist[i].PointSize);
                if (tmp < diff)
                {
                    diff = tmp;
                    index = i;
                }
            }
            return (fontsizelist[index]);
        }

        /// <summary>
        /// The same scan runs on PixelSize, and 16 px matches 12 pt exactly (12 * 96 / 72 = 16).
        /// </summary>
        public static NamedFontSize GetNearestSizeFromPixelSize(NamedFontSizes fontsizelist, double value)
        {
            double diff = double.MaxValue;
            double tmp;
            int index = 0;
            for (int i = 0; i < fontsizelist.Count; i++)
            {
                tmp = Math.Abs(value - fontsizelist[i].PixelSize);
                if (tmp < diff)
                {
                    diff = tmp;
                    index = i;
                }
            }
            return (fontsizelist[index]);
        }
    }

    public class NamedFontSize
    {
        double _pointSize;
        public double PointSize
        {
            get { return _pointSize; }
            set { _pointSize = value; }
        }

        double _pixelSize;
        public double PixelSize
        {
            get { return _pixelSize; }
            set { _pixelSize = value; }
        }

        /// <summary>
        /// PixelSize is derived only here, so assigning PointSize later leaves PixelSize unchanged.
        /// </summary>
        public NamedFontSize(double ptSize)
        {
            this.PointSize = ptSize;
            this.PixelSize = PixelSizeFromPointSize(ptSize);
        }

        public static double PointSizeFromPixelSize(double pixelSize)
        {
            // Convert from pixels to points:
            return (pixelSize * 72.0 / 96.0);
        }

        public static double PixelSizeFromPointSize(double pointSize)
        {
            // Convert from points to pixels:
            return (pointSize * 96.0 / 72.0);
        }

        public override string ToString()
        {
            // The "#.#" pattern drops a trailing zero, so 10 prints as "10 pt." and 10.5 as "10.5
            // pt.". The decimal separator follows the current culture.
            return (this.PointSize.ToString("#.#") + " pt.");
        }
    }
}
