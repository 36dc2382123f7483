/*
 * Draws one palette swatch: a Path filled by the FillColor brush, two stroked outline paths, and a
 * white square with a red cross that stay hidden unless the style is Transparent. Setting BoxStyle
 * runs OnBoxStyleChanged, which puts one geometry on the fill and both outlines and toggles the
 * cross overlay.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
namespace RalraTor.OrgChart.CustomControls.ColorPicker
{
	public partial class ColorBoxControl : UserControl
	{
		/// <summary>
		/// The callback runs only on change, so the Square default relies on the markup already
		/// showing a square with the cross hidden.
		/// </summary>
		public static readonly DependencyProperty BoxStyleProperty = DependencyProperty.Register("BoxStyle", typeof(BoxStyles), typeof(ColorBoxControl), new FrameworkPropertyMetadata(BoxStyles.Square, new PropertyChangedCallback(OnBoxStyleChanged)));
		/// <summary>
		/// The Shape path's Fill binds to this by element name.
		/// </summary>
		public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor", typeof(Brush), typeof(ColorBoxControl), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Red)));
		public static readonly DependencyProperty ShowOutlineProperty = DependencyProperty.Register("ShowOutline", typeof(bool), typeof(ColorBoxControl), new FrameworkPropertyMetadata(false));
		public enum BoxStyles
		{
			Square,
			Hexagon,
			Transparent
		}
		public BoxStyles BoxStyle
		{
			get
			{
				return (BoxStyles)GetValue(BoxStyleProperty);
			}
			set
			{
				SetValue(BoxStyleProperty, value);
			}
		}
		private static void OnBoxStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ColorBoxControl colorBoxControl = (ColorBoxControl)d;
			Geometry data;
			// Transparent and any undefined value use the square; FindResource throws if a key is
			// missing.
			switch (colorBoxControl.BoxStyle)
			{
			case BoxStyles.Square:
				data = (Geometry)colorBoxControl.FindResource("SquareShape");
				break;
			case BoxStyles.Hexagon:
				data = (Geometry)colorBoxControl.FindResource("HexagonPointUpShape");
				break;
			case BoxStyles.Transparent:
				data = (Geometry)colorBoxControl.FindResource("SquareShape");
				break;
			default:
				data = (Geometry)colorBoxControl.FindResource("SquareShape");
				break;
			}
			// One Geometry goes to all three paths so the outlines trace the filled shape exactly.
			colorBoxControl.Shape.Data = data;
			colorBoxControl.HighlightBlack.Data = data;
			colorBoxControl.HighlightWhite.Data = data;
			// In Grid order the white square and cross sit above the fill, so FillColor is
			// covered.
			if (colorBoxControl.BoxStyle == BoxStyles.Transparent)
			{
				colorBoxControl.TransX.Visibility = Visibility.Visible;
				colorBoxControl.TransSquare.Visibility = Visibility.Visible;
				return;
			}
			// Leaving Transparent must hide both overlays again.
			colorBoxControl.TransX.Visibility = Visibility.Hidden;
			colorBoxControl.TransSquare.Visibility = Visibility.Hidden;
		}
		public Brush FillColor
		{
			get
			{
				return (Brush)GetValue(FillColorProperty);
			}
			set
			{
				SetValue(FillColorProperty, value);
			}
		}
		public bool ShowOutline
		{
			get
			{
				return (bool)GetValue(ShowOutlineProperty);
			}
			set
			{
				SetValue(ShowOutlineProperty, value);
			}
		}
		public ColorBoxControl()
		{
			InitializeComponent();
		}
	}
}
