/*
 * Reads the sorted system font list at start-up. When a TextBlock is clicked, that TextBlock
 * becomes the DataContext of EverPresentToolbar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Input;
using System.Collections.Generic;

namespace RalraTor.OrgChart.CustomControls
{
	public partial class Test_CustomControls_Window : Window
	{

        public Test_CustomControls_Window()
		{
			this.InitializeComponent();
            // Insert code required on object creation below this point.
  
            List<FontFamily> systemfonts = Fonts.SortedSystemFontList;

            foreach (FontFamily ff in systemfonts)
            {
            }

                                                            
       
            
       
        }

        private void TestTextBlock_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // e.Source must be exactly a TextBlock. A subclass or any other clicked element leaves
            // the toolbar's DataContext as it was.
            if (e.Source.GetType() == typeof(TextBlock))
            {
                TextBlock tb = e.Source as TextBlock;
                if( tb != null)
                    EverPresentToolbar.DataContext = tb;
            }
        }
    }
}
