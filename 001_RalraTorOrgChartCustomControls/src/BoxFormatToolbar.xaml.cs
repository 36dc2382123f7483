/*
 * A WPF toolbar for box formatting that exposes four values as dependency properties: the fill
 * brush, the padding, a grid option and a photo display option. The constructor binds each one
 * two-way to the DataContext property with the same name, so edits in the toolbar's XAML controls
 * flow back to whatever object is the DataContext. ShowPhotoDisplay and ShowGridCheckBox store no
 * state of their own; they only read and set the visibility of named child elements. For this
 * reason they, like the constructor's label setup, work only after InitializeComponent has created
 * those elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using RalraTor.OrgChart.CustomControls.ColorPicker;


namespace RalraTor.OrgChart.CustomControls
{
    /// <summary>
    /// Interaction logic for BoxFormatToolbar.xaml
    /// </summary>
    public partial class BoxFormatToolbar : UserControl
    {

        /// <summary>
        /// Every toolbar that has no value of its own and no binding result reports this single
        /// default white brush instance.
        /// </summary>
        public static readonly DependencyProperty FillColorProperty =
            DependencyProperty.Register("FillColor", typeof(Brush), typeof(BoxFormatToolbar),
                new PropertyMetadata(new SolidColorBrush(Colors.White)));

        public static readonly DependencyProperty BoxPaddingProperty =
            DependencyProperty.Register("BoxPadding", typeof(Thickness), typeof(BoxFormatToolbar),
                new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// The grid setting is typed as the photo display enum rather than a bool, and it defaults
        /// to None.
        /// </summary>
        public static readonly DependencyProperty ShowGridProperty =
           DependencyProperty.Register("ShowGrid", typeof(OrgPhotoDisplayControl.OrgPhotoDisplayOptions),
               typeof(BoxFormatToolbar), new PropertyMetadata(OrgPhotoDisplayControl.OrgPhotoDisplayOptions.None));

        public static readonly DependencyProperty PhotoDisplayProperty =
            DependencyProperty.Register("PhotoDisplay", typeof(OrgPhotoDisplayControl.OrgPhotoDisplayOptions),
                typeof(BoxFormatToolbar), new PropertyMetadata(OrgPhotoDisplayControl.OrgPhotoDisplayOptions.None));


        public Brush FillColor
        {
            get { return (Brush)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public Thickness BoxPadding
        {
            get { return (Thickness)GetValue(BoxPaddingProperty); }
            set { SetValue(BoxPaddingProperty, value); }
        }

        public OrgPhotoDisplayControl.OrgPhotoDisplayOptions ShowGrid
        {
            get { return (OrgPhotoDisplayControl.OrgPhotoDisplayOptions)GetValue(ShowGridProperty); }
            set { SetValue(ShowGridProperty, value); }
        }

        public OrgPhotoDisplayControl.OrgPhotoDisplayOptions PhotoDisplay
        {
            get { return (OrgPhotoDisplayControl.OrgPhotoDisplayOptions)GetValue(PhotoDisplayProperty); }
            set { SetValue(PhotoDisplayProperty, value); }
        }

        /// <summary>
        /// True only while the photo display control is Visible; a Hidden or Collapsed control both
        /// read as false.
        /// </summary>
        public bool ShowPhotoDisplay
        {
            get 
            {
                if (PhotoDisplayControl1.Visibility == System.Windows.Visibility.Visible)
                    return true;
                else
                    return false;
            }
            set 
            {
                // Collapsed removes the photo control from layout, so the remaining toolbar items
                // close up the gap.
                if (value == false) PhotoDisplayControl1.Visibility = System.Windows.Visibility.Collapsed;
                else
                    PhotoDisplayControl1.Visibility = System.Windows.Visibility.Visible;
            }
        }

        public bool ShowGridCheckBox
        {
            get
            {
                // Both Hidden and Collapsed read as false here.
                if (chkShowGrid.Visibility == System.Windows.Visibility.Visible)
                    return true;
                else
                    return false;
            }
            set
            {
                // Hidden, unlike Collapsed, keeps the check box's layout space, so nearby controls
                // do not shift when it is hidden.
                if (value == false) chkShowGrid.Visibility = System.Windows.Visibility.Hidden;
                else
                    chkShowGrid.Visibility = System.Windows.Visibility.Visible;
            }
        }

        #region Construction and Destruction

        public BoxFormatToolbar()
        {
            // This must run first because it creates lblMargins, lblPhoto, chkShowGrid and
            // PhotoDisplayControl1, which the lines below use.
            this.InitializeComponent();

            // ----- Set text from resources for each control-----
            lblMargins.Content = OrgChart.CustomControls.Properties.Resources.GetText_BoxFormatToolbar_Margins;
            // Each binding uses no Source, so it resolves against the inherited DataContext and
            // re-resolves when that changes; until then the registered defaults stay in effect.
            lblPhoto.Content = OrgChart.CustomControls.Properties.Resources.GetText_BoxFormatToolbar_Photo;
            chkShowGrid.Content = OrgChart.CustomControls.Properties.Resources.GetText_BoxFormatToolbar_ShowGrid;

            // ----- Each value follows the DataContext's property of the same name -----
            foreach (DependencyProperty dp in new[] { FillColorProperty, BoxPaddingProperty, ShowGridProperty, PhotoDisplayProperty })
                SetBinding(dp, new Binding(dp.Name) { Mode = BindingMode.TwoWay });
        }

        #endregion Construction and Destruction

    }
}
