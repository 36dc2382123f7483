/*
 * Empty palette control; the constructor only loads XAML containing an empty grid.
 */
using System.Windows;
using System.Windows.Controls;
namespace RalraTor.OrgChart.CustomControls.ColorPicker
{
	public partial class CustomColorPalette : UserControl
	{
		public CustomColorPalette()
		{
			this.InitializeComponent();
		}
	}
}
