/*
 * Shows a button whose icon follows DisplayIcon and which, on a left mouse press, opens its
 * context menu directly below itself. When the menu opens, CurrentColor is copied into
 * ThisColorDropdown as both the old-color swatch and the starting NewColor. When the menu closes,
 * whatever NewColor then holds is written back to CurrentColor. The _isContextMenuOpened flag, set
 * and cleared by those two handlers, keeps the mouse handler from reopening a menu that is already
 * showing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RalraTor.OrgChart.CustomControls.ColorPicker
{
    /// <summary>
    /// collapse the two stages of color picking
    /// first for any border, and then for linestyles

    /// </summary>
    public partial class DropdownColorPickerButton : UserControl
    {
        /// <summary>
        /// this dropdown is designed to show an image that represents what it maps to
        /// </summary>       
        public enum ColorPickerIcon { GenericRectangle,Fill,Line,Text }


        /// <summary>
        /// Picks which icon elements show: GenericRectangle shows RectIcon, while Fill, Line and
        /// Text each show their own icon in place of RectIcon, and ColorSample stays visible in
        /// every case. Each assignment sets all five elements, so the result never depends on the
        /// previous icon.
        /// </summary>
        public ColorPickerIcon DisplayIcon
        {
            get { return (_displayIcon); }
            set
            {
                _displayIcon = value;
                if (_displayIcon == ColorPickerIcon.GenericRectangle)
                {
                    RectIcon.Visibility = Visibility.Visible;
                    ColorSample.Visibility = Visibility.Visible;
                    FillIcon.Visibility = Visibility.Collapsed;
                    LineIcon.Visibility = Visibility.Collapsed;
                    TextIcon.Visibility = Visibility.Collapsed;

                }
                else
                {
                    RectIcon.Visibility = Visibility.Collapsed;
                    ColorSample.Visibility = Visibility.Visible;
                    if (_displayIcon == ColorPickerIcon.Fill)
                    {
                        FillIcon.Visibility = Visibility.Visible;
                        LineIcon.Visibility = Visibility.Collapsed;
                        TextIcon.Visibility = Visibility.Collapsed;
                    }
                    else if (_displayIcon == ColorPickerIcon.Line)
                    {
                        FillIcon.Visibility = Visibility.Collapsed;
                        LineIcon.Visibility = Visibility.Visible;
                        TextIcon.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // Any value other than GenericRectangle, Fill or Line lands here and shows
                        // TextIcon, including an integer cast to the enum that names no member.
                        FillIcon.Visibility = Visibility.Collapsed;
                        LineIcon.Visibility = Visibility.Collapsed;
                        TextIcon.Visibility = Visibility.Visible;
                    }
               }
            }
        }

        /// <summary>
        /// this will show/hide the pattern picking part of the popup
        /// </summary>
        public bool ShowFillPatterns{
            // Set-only: the value is passed straight to ThisColorDropdown and not kept here, so
            // there is no getter to read it back.
            set
            {
                ThisColorDropdown.ShowFillPatterns = value;
            }
        }

        /// <summary>
        /// this is the property that sets/gets the current color for the uiitem linked
        /// to this picker
        /// </summary>

        public static readonly DependencyProperty CurrentColorProperty = DependencyProperty.Register(

            "CurrentColor",
            typeof(Brush),
            typeof(DropdownColorPickerButton),           
            new PropertyMetadata(new SolidColorBrush(Colors.White))
            );

         /// <summary>
         /// Wraps CurrentColorProperty. A new control starts with the white SolidColorBrush from
         /// the metadata, and ContextMenu_Closed overwrites the value each time the menu closes.
         /// </summary>
         public Brush CurrentColor
        {
            get
            {
            return(Brush)(GetValue(CurrentColorProperty));
            }

            set
            {
                SetValue(CurrentColorProperty,value);
            }
        }


        /// <summary>
        /// True between the menu's Opened and Closed events; the mouse handler reads it to avoid
        /// opening the menu a second time.
        /// </summary>
        private bool _isContextMenuOpened = false;
        private ColorPickerIcon _displayIcon = ColorPickerIcon.GenericRectangle;

        public DropdownColorPickerButton()
        {
            InitializeComponent();

            // Matches what the DisplayIcon setter gives GenericRectangle, which is the default of
            // _displayIcon, because the setter does not run during construction.
            RectIcon.Visibility = System.Windows.Visibility.Visible;
            ColorSample.Visibility = System.Windows.Visibility.Visible;
            FillIcon.Visibility = System.Windows.Visibility.Collapsed;
            LineIcon.Visibility = System.Windows.Visibility.Collapsed;
            TextIcon.Visibility = System.Windows.Visibility.Collapsed;

            // These lines dereference DropdownBtn.ContextMenu without a null check, so a context
            // menu must exist after InitializeComponent.
            DropdownBtn.ContextMenu.Closed += ContextMenu_Closed;
            DropdownBtn.ContextMenu.Opened += ContextMenu_Opened;
            DropdownBtn.PreviewMouseLeftButtonDown += DropdownBtn_PreviewMouseLeftButtonDown;                 
        }      

        /* mostly toggles that happen when the ContextMenu_Closed or _Opened messages hit */
        
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            _isContextMenuOpened = true;
            // Because NewColor starts as the current color, closing the menu without anything
            // changing NewColor writes the same brush back.
            ThisColorDropdown.OldColorBox.Fill = CurrentColor;
            ThisColorDropdown.NewColor = CurrentColor;
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Runs on every close, whatever dismissed the menu, so any value left in NewColor
            // becomes the current color.
            SetValue(CurrentColorProperty, ThisColorDropdown.NewColor);
        
             _isContextMenuOpened = false;
        }

        /// <summary>
        /// opens the contextmenu below the button, if it's not already open
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DropdownBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_isContextMenuOpened)
            {
                if ((DropdownBtn.ContextMenu != null) &&
                     (!DropdownBtn.ContextMenu.IsOpen))
                {
                    // Anchors the popup to the button and places it below. The same Bottom
                    // placement is also recorded on the button through ContextMenuService.
                    DropdownBtn.ContextMenu.PlacementTarget = DropdownBtn;
                    DropdownBtn.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    ContextMenuService.SetPlacement(DropdownBtn, System.Windows.Controls.Primitives.PlacementMode.Bottom);
                    DropdownBtn.ContextMenu.IsOpen = true;
                }
            }
        }
    }
}
