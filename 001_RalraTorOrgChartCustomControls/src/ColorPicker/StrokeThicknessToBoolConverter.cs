/*
 * Converts between a bool and a stroke thickness. True becomes the thickness given in the
 * converter parameter, or 2.0 when there is none, and false becomes 0.0. Converting back, only a
 * thickness of exactly 0.0 gives false.
 */
using System;
using System.Windows.Data;


namespace RalraTor.OrgChart.CustomControls.ColorPicker
{
    /// <summary>
    /// used for the converter for strokethickness[0,2,3] and boolean[false,true,true]

    /// </summary>
    [ValueConversion(typeof(double),typeof(bool))]
    public class StrokeThicknessToBoolConverter : IValueConverter
    {
        public object Convert(object value,Type targetType,object parameter, System.Globalization.CultureInfo culture)
        {
            bool TrueFalse = (bool)value;
         
            if (TrueFalse)
            {
                // hardcoded this convertor at 2.0 early days
                double d;
                // A null or non-numeric parameter falls back to 2.0, and a parameter of "3" yields
                // 3.0. The string is parsed with the thread's current culture, not with the
                // culture argument.
                if (parameter == null || !double.TryParse(parameter.ToString(), out d))
                {
                   d = 2.0;
                }

                return d;
            }
            return (0.0);
        }

        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            double x = (double)value;
            // Any other value counts as true, negative values included.
            if (x == 0.0)
            {
                return (false);
            }
            return (true);

        }
    }
}
