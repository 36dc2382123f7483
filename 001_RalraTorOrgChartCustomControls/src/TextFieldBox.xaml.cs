/*
 * Shows the text block's context menu as a dropdown when the arrow element is pressed, placing it
 * under the whole control. The Opened and Closed handlers keep a flag that records whether the
 * menu is showing. The open path checks both that flag and IsOpen, so a click while the menu is up
 * does not reopen it. ControlArrow_MouseMove runs the same opening steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalraTor.OrgChart.CustomControls
{
    public partial class TextFieldBox : UserControl
    {
        private Boolean _isContextMenuOpen = false;
        public TextFieldBox()
        {
            InitializeComponent();
            // TextFieldTextBlock must already have a ContextMenu after InitializeComponent, or
            // these subscriptions throw NullReferenceException.
            TextFieldTextBlock.ContextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);
            TextFieldTextBlock.ContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
            // This is a preview event, so the menu opens on the tunneling pass before the arrow's
            // own button-down handling.
            ControlArrow.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Control_PreviewMouseLeftButtonDown);
        }

        void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            _isContextMenuOpen = false;
        }
        void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            _isContextMenuOpen = true;
        }

        private void Control_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(!_isContextMenuOpen)
            {
                if ((TextFieldTextBlock.ContextMenu != null) && (!TextFieldTextBlock.ContextMenu.IsOpen))
                {
                    // Targeting this control instead of the arrow aligns the menu with the bottom
                    // edge of the whole box.
                    TextFieldTextBlock.ContextMenu.PlacementTarget = this;
                    TextFieldTextBlock.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    ContextMenuService.SetPlacement(ControlArrow, System.Windows.Controls.Primitives.PlacementMode.Bottom);
                    TextFieldTextBlock.ContextMenu.IsOpen = true;
                }
            }
        }

        private void ControlArrow_MouseMove(object sender, MouseEventArgs e)
        {
            if(!_isContextMenuOpen)
            {
                if ((TextFieldTextBlock.ContextMenu != null) && (!TextFieldTextBlock.ContextMenu.IsOpen))
                {
                    TextFieldTextBlock.ContextMenu.PlacementTarget = this;
                    TextFieldTextBlock.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    ContextMenuService.SetPlacement(ControlArrow, System.Windows.Controls.Primitives.PlacementMode.Bottom);
                    TextFieldTextBlock.ContextMenu.IsOpen = true;
                }
            }
        }
    }
}
