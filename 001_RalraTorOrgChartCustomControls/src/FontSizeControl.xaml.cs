/*
 * Holds a font point size that, when set, is validated and then coerced to the nearest entry of
 * this control's own NamedFontSizes list. After each change, OnCharSizeChanged asks for coercion
 * again. The up and down buttons only move the combo box's SelectedIndex by one entry, and they
 * take Sizes.Count as the number of entries.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalraTor.OrgChart.CustomControls
{
    public partial class FontSizeControl : UserControl 
    {

        public NamedFontSizes Sizes
        {
            get { return (_sizes); }
        }

        #region DependencyProperty DataStuff

        /// <summary>
        /// CharPointSize DependencyProperty
        /// </summary>
        public static readonly DependencyProperty CharPointSizeProperty =
           DependencyProperty.Register(
                "CharPointSize",
                typeof(double),
                typeof(FontSizeControl),
                /*With CoerceValueCallback added to the Metadata, this control will hook into CoerceCurrentCharPointSize */
                new FrameworkPropertyMetadata(8.0, FrameworkPropertyMetadataOptions.AffectsMeasure, OnCharSizeChanged,CoerceCurrentCharPointSize),
                new ValidateValueCallback(IsValidCharPointSize));


        /// <summary>
        /// Gets or sets the CharPointSize property.
        /// </summary>
        public double CharPointSize
        {
            get { return (double)this.GetValue(CharPointSizeProperty); }
            set { this.SetValue(CharPointSizeProperty, value); }
        }

        #endregion


        private static void OnCharSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(CharPointSizeProperty);

        }

        private static object CoerceCurrentCharPointSize(DependencyObject d, object value)
        {
            FontSizeControl ctrl = (FontSizeControl)d;
            // Replaces the incoming value with the PointSize of the nearest size in this
            // instance's _sizes, so a value that is set need not be one of the listed sizes.
            return (NamedFontSizes.GetNearestSizeFromPointSize(ctrl._sizes,(double)value).PointSize);
        }


     
        public static bool IsValidCharPointSize(object value)
        {
            double dCurrent = (double)(value);

            // Accepts zero and any finite positive value. Negative values, both infinities and NaN
            // are rejected; NaN fails because NaN >= 0.0 is false.
            return (dCurrent >= 0.0 && !dCurrent.Equals(Double.PositiveInfinity));
        }


        /// <summary>
        /// A field initializer, so the list exists before the constructor body runs and before
        /// coercion first needs it.
        /// </summary>
        NamedFontSizes _sizes = new NamedFontSizes();

        public FontSizeControl()
        {
            InitializeComponent();
        }



        private void FontSizeUpButton_Click(object sender, RoutedEventArgs e)
        {
            int maxIndex = Sizes.Count;
            // If the size list is empty, the button does nothing.
            if (maxIndex <= 0)
                return;

            int index = FontSizeComboBox.SelectedIndex;

            int newSelectedIndex = 0;
            // With nothing selected (-1), the first entry is picked. Otherwise the step is
            // clamped: with 5 sizes, index 4 stays at 4.
            if (index != -1)
            {
                newSelectedIndex = Math.Min(index + 1, maxIndex - 1);
            }

            FontSizeComboBox.SelectedIndex = newSelectedIndex;
        }

        private void FontSizeDownButton_Click(object sender, RoutedEventArgs e)
        {
            int maxIndex = Sizes.Count;
            if (maxIndex <= 0)
                return;

            int index = FontSizeComboBox.SelectedIndex;

            int newSelectedIndex = 0;
            if (index != -1)
            {
                // Clamped at 0, so pressing down on the first entry keeps it selected.
                newSelectedIndex = Math.Max(index - 1, 0);
            }
            
            FontSizeComboBox.SelectedIndex = newSelectedIndex;

        }
    }
}
