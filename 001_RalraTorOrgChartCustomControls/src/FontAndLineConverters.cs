/*
 * Value converters that let bindings connect formatting values to simple controls. One maps a
 * Thickness to a single number. Two map a font weight or style to a bool. One scales between
 * points and pixels, with the direction chosen by the converter parameter.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Data;

namespace RalraTor.OrgChart.CustomControls
{
    /// <summary>
    /// Converter object for <see cref="Thickness"/>.
    /// </summary>
    [ValueConversion(typeof(Double), typeof(Thickness))]
    public class DoubleToThicknessConverter : IValueConverter
   {
        #region IValueConverter Members

        /// <summary>
        /// Only the Left side is shown. ConvertBack makes a uniform thickness, so after an edit a
        /// padding of (4,2,4,2) becomes (4,4,4,4).
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Thickness d= (Thickness)value;
            return(d.Left);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Thickness d = new Thickness((double)value);
            return(d);
        }

        #endregion IValueConverter Members
    }


    /// <summary>
    /// Converter object for FontWeight, Bool values.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(FontWeight))]
    public class FontWeightToBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Only exactly Bold gives true, so weights such as SemiBold read as unchecked. Unchecking
        /// maps them to Normal.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool b = false;
            FontWeight FW = (FontWeight)value;
            if (FW == FontWeights.Bold) b = true;

            return b;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FontWeight FW = FontWeights.Normal;
            bool n = (bool)value;
            if (n) FW = FontWeights.Bold;

            return FW;
        }

        #endregion IValueConverter Members
    }

 /// <summary>
 /// Converter object for Fontstyle, Bool values.
 /// </summary>
    [ValueConversion(typeof(bool), typeof(FontStyle))]
   public class FontStyleToBoolConverter : IValueConverter
   {
        #region IValueConverter Members

        /// <summary>
        /// Only Italic gives true; Oblique reads as unchecked and becomes Normal after a round
        /// trip.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool b = false;
            FontStyle FS = (FontStyle)value;
            if (FS == FontStyles.Italic) b = true;

            return b;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FontStyle FS = FontStyles.Normal;
            bool n = (bool)value;
            if (n) FS = FontStyles.Italic;

            return FS;
        }

        #endregion IValueConverter Members
    }

 /// <summary>
 /// Converter object for point to pixel conversion.
 /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PointToPixelConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The parameter, matched without regard to case, picks the direction, using 96 pixels and
        /// 72 points per inch. With "px", 16 becomes 12; with "pt", 12 becomes 16; any other or
        /// null parameter passes the value through. A non-string parameter throws at the cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = string.Empty;

            if (parameter != null)
            {
                str = (string)parameter;
                str = str.ToLower();
            }

            if (str == "px")
            {
                double d = (double)value;
                return (d * 72.0 / 96.0);
            }
            else if (str == "pt")
            {
                double d = (double)value;
                return (d * 96.0 / 72.0);
            }
            else
                return ((double)value);
        }

        /// <summary>
        /// The inverse of Convert for the same parameter: with "pt", 16 comes back as 12.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double dvalue = (double)value;
            string str = (parameter != null) ? ((string)parameter).ToLower() : string.Empty;

            if (str == "pt")
                return (dvalue * 72.0 / 96.0);
            else if (str != "px")
                return (dvalue);
            // Only a "px" parameter reaches this line, so 12 comes back as 16.
            return (dvalue * 96.0 / 72.0);
        }

        #endregion IValueConverter Members
    }
}
