/*
 * WPF value converters for the org chart dialogs. One builds a summary line from a DataTreeNode.
 * Two return fixed resource strings whatever they are given. One maps integer alignment codes to
 * TextAlignment and back. Two turn the photo display option into a Visibility, so a left or right
 * photo slot shows only for its own option. None of the classes has fields, so one instance can
 * serve many bindings. The unboxing casts in the alignment and photo converters throw if the bound
 * value is null or not of the expected type.
 */
using System;
using System.Windows.Data;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.UI;
using RalraTor.OrgChart.CustomControls;
using static RalraTor.OrgChart.CustomControls.OrgPhotoDisplayControl;
using System.Windows;

namespace RalraTor.OrgChart.Visio.UI.Converters
{
    internal class Converters
    {
    } // end internal class Converters


    [ValueConversion(typeof(DataTreeNode), typeof(string))]
    public class DataTreeNodeExtraInfoConverter : IValueConverter
    {
        /// <summary>
        /// Passes five values in this order to the NodeInfo resource format: OrgId, ChildCount,
        /// DescendantCount, Level and the reports-to phrase. The placeholders 0 to 4 in that
        /// resource must follow the same order.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataTreeNode node = value as DataTreeNode;
            // A null value, or any value that is not a node, yields an empty string instead of an
            // exception.
            if (node == null) { return string.Empty; }

            string sThisNode;
            // A root node has no parent, so it gets the fixed ReportsTo1 text. Any other node gets
            // the parent's Name and its ParentOrgId filled into the ReportsTo2 format.
            if(node.ParentNode == null)
            {
                sThisNode = Resource.GetText_DataTreeForm_ReportsTo1;
            }
            else
            {
                sThisNode = string.Format(Resource.GetText_DataTreeForm_ReportsTo2, new object[] { node.ParentNode.Name, node.ParentOrgId });
            }
            return string.Format(Resource.GetText_DataTreeForm_NodeInfo, new object[] {
                node.OrgId, node.ChildCount, node.DescendantCount, node.Level, sThisNode });
        }

        /// <summary>
        /// The reverse direction returns a new default node and does not rebuild one from the text.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new DataTreeNode();
        }
    } // end public class DataTreeNodeExtraInfoConverter : IValueConverter

    [ValueConversion(typeof(string), typeof(string))]
    public class FormatDialogFormTitleConverter : IValueConverter
    {
        /// <summary>
        /// Ignores the bound value and returns the localized title, so the shown text follows the
        /// resource and not the source data.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Resource.GetText_FormatDialogForm_Title;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    } // end public class FormatDialogFormTitleConverter : IValueConverter

    [ValueConversion(typeof(string), typeof(string))]
    public class FormatDialogFormApplyToConverter : IValueConverter
    {
        /// <summary>
        /// Like the title converter, this returns its resource text for any input, and its
        /// ConvertBack returns an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Resource.GetText_FormatDialogForm_ApplyTo;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    } // end public class FormatDialogFormApplyToConverter : IValueConverter

    [ValueConversion(typeof(int), typeof(TextAlignment))]
    public class ParagraphAlignmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TextAlignment ta;

            // Codes map 0 to Left, 1 to Center and 2 to Right. Any other integer, for example 5 or
            // -1, falls back to Left.
            switch ((int)value)
            {
                case 0:
                    ta = TextAlignment.Left;
                    break;
                case 1:
                    ta = TextAlignment.Center;
                    break;
                case 2:
                    ta = TextAlignment.Right;
                    break;
                default:
                    ta = TextAlignment.Left;
                    break;
            }
            return ta;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int alignmentCode = 0;

            // Inverse of Convert: Left, Center and Right give 0, 1 and 2. Any other alignment,
            // such as Justify, gives 0, so Justify comes back from a round trip as Left.
            switch ((TextAlignment)value)
            {
                case TextAlignment.Left:
                    alignmentCode = 0;
                    break;
                case TextAlignment.Center:
                    alignmentCode = 1;
                    break;
                case TextAlignment.Right:
                    alignmentCode = 2;
                    break;
                default:
                    alignmentCode = 0;
                    break;
            }
            return alignmentCode;
        }
    } // end public class ParagraphAlignmentConverter : IValueConverter

    [ValueConversion(typeof(Visibility), typeof(OrgPhotoDisplayControl.OrgPhotoDisplayOptions))]
    public class ShowLeftPhotoConverter : IValueConverter
    {
        /// <summary>
        /// Visible only when the option is exactly Left. None, Right or any other option collapses
        /// the slot.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visb = Visibility.Collapsed;
            OrgPhotoDisplayOptions opdo = (OrgPhotoDisplayOptions)value;
            if (opdo == OrgPhotoDisplayOptions.Left) { visb = Visibility.Visible; }

            return visb;
        }

        /// <summary>
        /// Visible maps back to Left, and Hidden or Collapsed map to None, never to Right. A Right
        /// option sent through this converter and back therefore becomes None.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            OrgPhotoDisplayOptions opdo = OrgPhotoDisplayOptions.None;
            Visibility visb = (Visibility)value;
            if (visb == Visibility.Visible) { opdo = OrgPhotoDisplayOptions.Left; }
            return opdo;
        }
    } // end public class ShowLeftPhotoConverter : IValueConverter

    [ValueConversion(typeof(Visibility), typeof(OrgPhotoDisplayControl.OrgPhotoDisplayOptions))]
    public class ShowRightPhotoConverter : IValueConverter
    {
        /// <summary>
        /// Mirror of the left converter: Visible only when the option is exactly Right, otherwise
        /// Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visb = Visibility.Collapsed;
            OrgPhotoDisplayOptions opdo = (OrgPhotoDisplayOptions)value;
            if (opdo == OrgPhotoDisplayOptions.Right) { visb = Visibility.Visible; }

            return visb;
        }

        /// <summary>
        /// Visible maps back to Right, and anything else to None.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            OrgPhotoDisplayOptions opdo = OrgPhotoDisplayOptions.None;
            Visibility visb = (Visibility)value;
            if (visb == Visibility.Visible) { opdo = OrgPhotoDisplayOptions.Right; }
            return opdo;
        }
    } // end public class ShowRightPhotoConverter : IValueConverter
} // end namespace RalraTor.OrgChart.Visio.UI.Converters
