/*
 * Lets the user pick a color from ColorBoxControl children. A left-button release on a box stores
 * that box's FillColor in NewColor and outlines it, and mouse enter and leave outline the box
 * under the pointer as a hover cue. The three handlers share two fields, the highlighted box and
 * the selected box, so hover handling never removes the outline of the current selection.
 * ShowFillPatterns can only be written, and it only toggles the FillPatterns element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RalraTor.OrgChart.CustomControls.Properties;

namespace RalraTor.OrgChart.CustomControls.ColorPicker
{
    public partial class ColorDropdown : UserControl
    {
        /// <summary>
        /// The default value is a transparent brush, so NewColor reads transparent until a box is
        /// clicked.
        /// </summary>
        public static readonly DependencyProperty NewColorProperty =
            DependencyProperty.Register(
                "NewColor", typeof(System.Windows.Media.Brush), typeof(ColorDropdown), new
                    FrameworkPropertyMetadata(new SolidColorBrush(System.Windows.Media.Colors.Transparent)));

        public bool ShowFillPatterns
        {
            set
            {
                if (value)
                {
                    FillPatterns.Visibility = Visibility.Visible;
                }
                else
                {
                    // Hidden, unlike Collapsed, keeps the patterns' layout space, so the
                    // dropdown's size does not change.
                    FillPatterns.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// The new selected color
        /// </summary>
        public System.Windows.Media.Brush NewColor
        {
            get { return (System.Windows.Media.Brush)GetValue(NewColorProperty); }
            set { SetValue(NewColorProperty, value); }
        }

        private ColorBoxControl _currentHighlightBox = null;
        private ColorBoxControl _currentSelectedBox = null;

        /// <summary>
        /// ColorDropdown control constructor
        /// </summary>
        public ColorDropdown()
        {
            InitializeComponent();

            // localization
            lblTransparent.Content = Properties.Resources.GetText_ColorDropDown_Transparent;
        }

        private void ColorBoxMouseLeftButtonUpHandler(object sender, MouseButtonEventArgs e)
        {
            // The match is on the exact type, so a source whose type derives from ColorBoxControl
            // is ignored.
            if (e.Source.GetType() == typeof(ColorBoxControl))
            {
                ColorBoxControl templatebox = e.Source as ColorBoxControl;
                if (templatebox != null)
                {
                    // The previous selection loses its outline first, so at most one box stays
                    // marked as selected.
                    if (_currentSelectedBox != null)
                        _currentSelectedBox.ShowOutline = false;

                    _currentSelectedBox = templatebox;
                    this.SetValue(NewColorProperty, _currentSelectedBox.FillColor);
                    templatebox.ShowOutline = true;
                }
            }
        }

        private void ColorBoxMouseEnterHandler(object sender, MouseEventArgs e)
        {
            if (e.Source.GetType() == typeof(ColorBoxControl))
            {
                ColorBoxControl templatebox = e.Source as ColorBoxControl;
                if (templatebox != null)
                {
                    // The old hover box keeps its outline when it is also the selected box, or its
                    // selection mark would vanish.
                    if (_currentHighlightBox != null && (_currentHighlightBox != _currentSelectedBox))
                        _currentHighlightBox.ShowOutline = false;

                    _currentHighlightBox = templatebox;
                    templatebox.ShowOutline = true;
                }
                else
                {
                    _currentHighlightBox = null;
                }
            }
        }

        private void ColorBoxMouseLeaveHandler(object sender, MouseEventArgs e)
        {
            // As on enter, the selected box keeps its outline after the pointer leaves it.
            if (_currentHighlightBox != null && (_currentHighlightBox != _currentSelectedBox))
            {
                _currentHighlightBox.ShowOutline = false;
            }
            _currentHighlightBox = null;
        }
    }
}
