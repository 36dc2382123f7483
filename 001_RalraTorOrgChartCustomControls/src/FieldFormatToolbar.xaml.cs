/*
 * A WPF toolbar for formatting a text field. It exposes nine formatting values as dependency
 * properties, and the constructor binds each one two-way to the DataContext property with the same
 * name. Choosing an item in the FontName list writes CharFontFamily. ShowLabel is mirrored by a
 * pair of checkable buttons, ShowLabelButton and ShowNoLabelButton. _updateLabelButtons keeps them
 * in step, and it is called from three places: the ShowLabel change callback, both click handlers
 * and the constructor. That covers changes that come from the bound source as well as changes made
 * by clicks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;


using RalraTor.OrgChart.CustomControls.ColorPicker;

namespace RalraTor.OrgChart.CustomControls
{
    /// <summary>
    /// Interaction logic for FieldFormatToolbar.xaml
    /// </summary>
    public partial class FieldFormatToolbar : UserControl
    {

        /// <summary>
        /// The default is written as a double because a dependency property default must match the
        /// registered type exactly; an int literal would make registration throw.
        /// </summary>
        public static readonly DependencyProperty CharPointSizeProperty =
            DependencyProperty.Register("CharPointSize", typeof(double), typeof(FieldFormatToolbar),
                new PropertyMetadata((double)8.0));

        public static readonly DependencyProperty ParagraphAlignmentProperty =
            DependencyProperty.Register("ParagraphAlignment", typeof(TextAlignment), typeof(FieldFormatToolbar),
                new PropertyMetadata(TextAlignment.Left));

        /// <summary>
        /// The change callback runs on every effective change, including ones pushed in by the
        /// binding, so the label buttons follow the source and not only the clicks.
        /// </summary>
        public static readonly DependencyProperty ShowLabelProperty =
           DependencyProperty.Register("ShowLabel", typeof(bool), typeof(FieldFormatToolbar),
               new PropertyMetadata(false, OnShowLabelChanged));

        public static readonly DependencyProperty CharFontFamilyProperty =
            DependencyProperty.Register("CharFontFamily", typeof(FontFamily), typeof(FieldFormatToolbar),
                new PropertyMetadata(new FontFamily("Arial")));

        public static readonly DependencyProperty BoxPaddingProperty =
            DependencyProperty.Register("BoxPadding", typeof(Thickness), typeof(FieldFormatToolbar),
                new PropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty CharFontStyleProperty =
            DependencyProperty.Register("CharFontStyle", typeof(FontStyle), typeof(FieldFormatToolbar),
                new PropertyMetadata(FontStyles.Normal));

        /// <summary>
        /// The default weight here is Bold, not Normal.
        /// </summary>
        public static readonly DependencyProperty CharFontWeightProperty =
            DependencyProperty.Register("CharFontWeight", typeof(FontWeight), typeof(FieldFormatToolbar),
                new PropertyMetadata(FontWeights.Bold));

        public static readonly DependencyProperty FillColorProperty =
            DependencyProperty.Register("FillColor", typeof(Brush), typeof(FieldFormatToolbar),
                new PropertyMetadata(new SolidColorBrush(Colors.White)));

        public static readonly DependencyProperty TextColorProperty =
            DependencyProperty.Register("TextColor", typeof(Brush), typeof(FieldFormatToolbar),
                new PropertyMetadata(new SolidColorBrush(Colors.Black)));


        public Brush FillColor
        {
            get { return (Brush)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public double CharPointSize
        {
            get { return (double)GetValue(CharPointSizeProperty); }
            set { SetValue(CharPointSizeProperty, value); }
        }

        public TextAlignment ParagraphAlignment
        {
            get { return (TextAlignment)GetValue(ParagraphAlignmentProperty); }
            set { SetValue(ParagraphAlignmentProperty, value); }
        }

        public bool ShowLabel
        {
            get { return (bool)GetValue(ShowLabelProperty); }
            set { SetValue(ShowLabelProperty, value); }
        }

        public Brush TextColor
        {
            get { return (Brush)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public FontFamily CharFontFamily
        {
            get { return (FontFamily)GetValue(CharFontFamilyProperty); }
            set { SetValue(CharFontFamilyProperty, value); }
        }

        public Thickness BoxPadding
        {
            get { return (Thickness)GetValue(BoxPaddingProperty); }
            set { SetValue(BoxPaddingProperty, value); }
        }

        public FontStyle CharFontStyle
        {
            get { return (FontStyle)GetValue(CharFontStyleProperty); }
            set { SetValue(CharFontStyleProperty, value); }
        }

        public FontWeight CharFontWeight
        {
            get { return (FontWeight)GetValue(CharFontWeightProperty); }
            set { SetValue(CharFontWeightProperty, value); }
        }


        #region Construction and Destruction

        public FieldFormatToolbar()
        {
            this.InitializeComponent();

            // ----- Set text from resources for each control -----
            lblMargin.Content = OrgChart.CustomControls.Properties.Resources.GetText_BoxFormatToolbar_Margins;

            // ----- Each value follows the DataContext's property of the same name -----
            foreach (DependencyProperty dp in new[] { CharPointSizeProperty, ParagraphAlignmentProperty, ShowLabelProperty,
                         CharFontFamilyProperty, BoxPaddingProperty, CharFontStyleProperty, CharFontWeightProperty,
                         FillColorProperty, TextColorProperty })
                SetBinding(dp, new Binding(dp.Name) { Mode = BindingMode.TwoWay });

            // A change callback does not run for the initial default value, so the buttons are
            // synced once here to show ShowLabel as false.
            _updateLabelButtons();
        }

        #endregion Construction and Destruction

        /// <summary>
        /// A SelectedIndex of -1 means the selection was cleared, and then the font is left
        /// unchanged.
        /// </summary>
        private void FontName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = FontName.SelectedIndex;

            if (index != -1)
            {
                // The font name comes from the selected item's ToString, so the list items must
                // render as font family names.
                FontFamily sel_font = new FontFamily(FontName.Items[index].ToString());
                // Note: If the font is not available, this will not
                // throw an exception. It will automatically pick another font.
                this.SetValue(CharFontFamilyProperty, sel_font);
            }

        }

        /// <summary>
        /// Static because dependency property callbacks are registered once for the type; d is the
        /// toolbar whose value changed.
        /// </summary>
        private static void OnShowLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FieldFormatToolbar)d)._updateLabelButtons();
        }

        private void ShowLabelButton_Click(object sender, RoutedEventArgs e)
        {
            // Because the property is bound TwoWay, SetValue pushes the value to the source and
            // keeps the binding in place.
            this.SetValue(ShowLabelProperty, true);
            // If ShowLabel was already true, no change callback runs, so this direct call restores
            // the checked states the click may have toggled.
            _updateLabelButtons();
        }

        private void ShowNoLabelButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetValue(ShowLabelProperty, false);
            // Same reason as the Show button: re-syncs the buttons even when ShowLabel was already
            // false.
            _updateLabelButtons();
        }

        /// <summary>
        /// Keeps exactly one of the two buttons checked, always matching ShowLabel.
        /// </summary>
        private void _updateLabelButtons()
        {
            ShowLabelButton.IsChecked = ShowLabel;
            ShowNoLabelButton.IsChecked = !ShowLabel;
        }
    }
}
