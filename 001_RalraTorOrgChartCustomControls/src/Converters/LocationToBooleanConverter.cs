/*
 * Converts between a photo position enum and a bool for a checkbox-style control. Convert reports
 * whether any photo is shown at all. ConvertBack picks a side by reading the shared
 * ConverterStatics.PhotoPosition value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RalraTor.OrgChart.CustomControls.Converters
{
    /// <summary>
    /// Converter for OrgPhotoDisplayControl object.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(OrgPhotoDisplayControl.OrgPhotoDisplayOptions))]
    public class LocationToBooleanConverter : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Any value other than None gives true; a null or non-enum value throws at the cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool b = false;
            if ((OrgPhotoDisplayControl.OrgPhotoDisplayOptions)value != OrgPhotoDisplayControl.OrgPhotoDisplayOptions.None)
            {
                b = true;
            }

            return b;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            OrgPhotoDisplayControl.OrgPhotoDisplayOptions b = OrgPhotoDisplayControl.OrgPhotoDisplayOptions.None;
            if ((bool)value == true)
            {
                // When the box is checked, the photo goes on the side opposite
                // ConverterStatics.PhotoPosition: Right gives Left, and any other position, None
                // included, gives Right. An unchecked box gives None.
                if (ConverterStatics.PhotoPosition == OrgPhotoDisplayControl.OrgPhotoDisplayOptions.Right)
                    b = OrgPhotoDisplayControl.OrgPhotoDisplayOptions.Left;
                else
                    b = OrgPhotoDisplayControl.OrgPhotoDisplayOptions.Right;
            }

            return b;
        }

        #endregion IValueConverter Members
    }
}
