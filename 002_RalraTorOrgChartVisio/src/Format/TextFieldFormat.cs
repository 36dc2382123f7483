/*
 * Describes how one text field is drawn in a chart box: font, size, weight, style, alignment,
 * colours, padding and whether its label is shown. Each setter notifies listeners; ShowLabel also
 * notifies DisplayText because the displayed text depends on it. Equals compares two formats
 * property by property, colours by their text form, and GetCopy builds a new instance with the
 * same settings.
 */
using System.Windows;
using System.Windows.Media;

namespace RalraTor.OrgChart.Visio.Format
{
    public class TextFieldFormat : FieldFormatBase
    {
        #region Constants
        /// <summary>
        /// Appended to the label when the label is shown, so "Name" is displayed as "Name: value".
        /// </summary>
        const string ValueSuffix = @": value";
        #endregion
        #region Local attributes
        /// <summary>
        /// Defaults: no padding, Arial at 8 points, normal weight and style, black text on a white
        /// fill, label hidden.
        /// </summary>
        Thickness _boxPadding = new Thickness(0);
        FontFamily _charFontFamily = new FontFamily(@"Arial");
        double _charPointSize = 8.0;
        FontWeight _charFontWeight = FontWeights.Normal;
        FontStyle _charFontStyle = FontStyles.Normal;
        Brush _textColor = new SolidColorBrush(Colors.Black);
        TextAlignment _paragraphAlignment;
        Brush _fillColor = new SolidColorBrush(Colors.White);
        bool _showLabel;
        #endregion
        #region Properties
        /// <summary>
        /// The padding around the content area of the box
        /// </summary>
        public Thickness BoxPadding
        {
            get { return _boxPadding; }
            set
            {
                _boxPadding = value;
                NotifyPropertyChanged("BoxPadding");
            }
        }
        public FontFamily CharFontFamily
        {
            get { return _charFontFamily; }
            set
            {
                _charFontFamily = value;
                NotifyPropertyChanged("CharFontFamily");
            }
        }
        public double CharPointSize
        {
            get { return _charPointSize; }
            set
            {
                _charPointSize = value;
                NotifyPropertyChanged("CharPointSize");
            }
        }
        public FontWeight CharFontWeight
        {
            get { return _charFontWeight; }
            set
            {
                _charFontWeight = value;
                NotifyPropertyChanged("CharFontWeight");
            }
        }
        public FontStyle CharFontStyle
        {
            get { return _charFontStyle; }
            set
            {
                _charFontStyle = value;
                NotifyPropertyChanged("CharFontStyle");
            }
        }
        public string DisplayText
        {
            get
            {
                if (ShowLabel)
                {
                    return Label + ValueSuffix;
                }
                else
                {
                    return Label;
                }
            }
        }
        public TextAlignment ParagraphAlignment
        {
            get { return _paragraphAlignment; }
            set
            {
                // Unchanged values raise no notification here or in ShowLabel.
                if (value != _paragraphAlignment)
                {
                    _paragraphAlignment = value;
                    NotifyPropertyChanged("ParagraphAlignment");
                }
            }
        }
        public bool ShowLabel
        {
            get { return _showLabel; }
            set
            {
                if (value != _showLabel)
                {
                    _showLabel = value;
                    NotifyPropertyChanged("ShowLabel");
                    // DisplayText has no setter, so it is notified here whenever ShowLabel really
                    // changes.
                    NotifyPropertyChanged("DisplayText");
                }
            }
        }
        public Brush TextColor
        {
            get { return _textColor; }
            set
            {
                _textColor = value;
                NotifyPropertyChanged("TextColor");
            }
        }
        public Brush FillColor
        {
            get { return _fillColor; }
            set
            {
                _fillColor = value;
                NotifyPropertyChanged("FillColor");
            }
        }
        #endregion
        /// <summary>
        /// Fails with a NullReferenceException when other or either colour brush is null.
        /// </summary>
        public bool Equals(TextFieldFormat other)
        {
            if (BoxPadding != other.BoxPadding) { return false; }
            // The two-argument static Equals is used here, so a null font family on either side is
            // compared without throwing.
            if (!Equals(CharFontFamily, other.CharFontFamily)) { return false; }
            if (CharFontStyle != other.CharFontStyle) { return false; }
            if (CharFontWeight != other.CharFontWeight) { return false; }
            if (CharPointSize != other.CharPointSize) { return false; }
            if (FillColor.ToString() != other.FillColor.ToString()) { return false; } // by colour, not by brush object
            if (IsMapped != other.IsMapped) { return false; }
            if (Label != other.Label) { return false; }
            if (ParagraphAlignment != other.ParagraphAlignment) { return false; }
            if (RowName != other.RowName) { return false; }
            if (ShowLabel != other.ShowLabel) { return false; }
            if (TextColor.ToString() != other.TextColor.ToString()) { return false; }
            return true;
        }
        /// <summary>
        /// Brushes and the font family are passed by reference, so the copy shares those objects
        /// with the source; the padding is a new value with the same four sides.
        /// </summary>
        public TextFieldFormat GetCopy()
        {
            return new TextFieldFormat
            {
                BoxPadding = new Thickness(this.BoxPadding.Left, this.BoxPadding.Top, this.BoxPadding.Right, this.BoxPadding.Bottom),
                CharFontFamily = this.CharFontFamily,
                CharFontStyle = this.CharFontStyle,
                CharFontWeight = this.CharFontWeight,
                CharPointSize = this.CharPointSize,
                FillColor = this.FillColor,
                IsMapped = this.IsMapped,
                Label = this.Label,
                ParagraphAlignment = this.ParagraphAlignment,
                RowName = this.RowName,
                ShowLabel = this.ShowLabel,
                TextColor = this.TextColor
            };
        }

        #region Constructors
        public TextFieldFormat()
            : base()
        {
        }
        /// <summary>
        /// The label falls back to one built from the row name in the base constructor when it is
        /// blank.
        /// </summary>
        public TextFieldFormat(string rowname, string label)
            : base(rowname, label)
        {

        }

        #endregion
    }
}
