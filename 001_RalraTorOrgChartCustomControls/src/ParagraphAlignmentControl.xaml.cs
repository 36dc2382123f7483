/*
 * Provides a three-button editor for a TextAlignment dependency property. A value set by code or
 * binding passes through CoerceAlignment, which maps Justify to Left, and then OnAlignmentChanged
 * refreshes the buttons. A click sets the value and refreshes them directly. _updateButtons
 * derives every button's checked state from the property, so the buttons mirror it rather than
 * holding state of their own.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalraTor.OrgChart.CustomControls
{
    /// <summary>
    /// ParagraphAlignment Value Editor
    /// </summary>
    public partial class ParagraphAlignmentControl : UserControl
    {
        /// <summary>
        /// Defaults to Left and hooks in the change, coercion and validation callbacks defined
        /// below.
        /// </summary>
        public static readonly DependencyProperty ParagraphAlignmentProperty = DependencyProperty.Register(
            "ParagraphAlignment",
            typeof(TextAlignment),
            typeof(ParagraphAlignmentControl),
            new FrameworkPropertyMetadata
            {
                DefaultValue = TextAlignment.Left,
                PropertyChangedCallback = OnAlignmentChanged,
                CoerceValueCallback = CoerceAlignment
            },
            IsValidAlignment);

        public TextAlignment ParagraphAlignment
        {
            get => (TextAlignment)GetValue(ParagraphAlignmentProperty);
            set => SetValue(ParagraphAlignmentProperty, value);
        }

        /// <summary>
        /// Handles changes to the Alignment property.
        /// </summary>
        private static void OnAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Re-applies CoerceAlignment before the buttons read the value.
            d.CoerceValue(ParagraphAlignmentProperty);
            ParagraphAlignmentControl ctrl = (ParagraphAlignmentControl)d;
            ctrl._updateButtons();
        }

        /// <summary>
        /// Coerces the Alignment property to match what the control can handle.
        /// </summary>
        private static object CoerceAlignment(
            DependencyObject d, object value)
        {
            TextAlignment alignment = (TextAlignment)value;

            // Setting Justify makes ParagraphAlignment read Left, so only AlignLeft shows as
            // checked.
            if (alignment == TextAlignment.Justify)
                return TextAlignment.Left;

            return value;
        }

        /// <summary>
        /// Validates values of the Alignment property.
        /// </summary>
        public static bool IsValidAlignment(object value)
        {
            // Every value passes here, so coercion is the only place a value is changed.
            return true;
        }

        public ParagraphAlignmentControl()
        {
            InitializeComponent();
            _updateButtons();
        }

        private void AlignLeft_Click(
            object sender, RoutedEventArgs e)
        {
            // WPF raises no change callback when the value is unchanged, while the ToggleButton
            // flips its own IsChecked. Clicking an already-checked Left would leave it unchecked
            // without this explicit refresh.
            SetValue(ParagraphAlignmentProperty, TextAlignment.Left);
            _updateButtons();
        }

        private void AlignCenter_Click(
            object sender, RoutedEventArgs e)
        {
            SetValue(ParagraphAlignmentProperty, TextAlignment.Center);
            _updateButtons();
        }

        private void AlignRight_Click(
            object sender, RoutedEventArgs e)
        {
            SetValue(ParagraphAlignmentProperty, TextAlignment.Right);
            _updateButtons();
        }

        private void _updateButtons()
        {
            // Because Justify is coerced away, exactly one of the three buttons ends up checked.
            AlignLeft.IsChecked = ParagraphAlignment == TextAlignment.Left;
            AlignCenter.IsChecked = ParagraphAlignment == TextAlignment.Center;
            AlignRight.IsChecked = ParagraphAlignment == TextAlignment.Right;
        }
    }
}
