namespace RalraTor.OrgChart.CustomControls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Contains all relevant logic for photo display control
    /// </summary>
    public partial class OrgPhotoDisplayControl : UserControl
    {
        public enum OrgPhotoDisplayOptions
        {
            Left = 0,
            None = 1,
            Right = 2,
            Center = 3,                 // not yet decided (BoxFormat.Default)
            ShowLeft = Left,
            ShowRight = Right,
            HideAutomatically = None
        }

        /// <summary>
        /// Identifies PhotoDisplay dependency property
        /// </summary>
        public static readonly DependencyProperty PhotoDisplayProperty =
            DependencyProperty.Register(
                "PhotoDisplay",
                typeof(OrgPhotoDisplayOptions),
                typeof(OrgPhotoDisplayControl),
                new FrameworkPropertyMetadata(
                    OrgPhotoDisplayOptions.None,
                    FrameworkPropertyMetadataOptions.None,
                    new PropertyChangedCallback(OnPhotoDisplayChanged)),
                    new ValidateValueCallback(IsValidPhotoDisplay));

        /// <summary>
        /// Gets or sets PhotoDisplay dependency property
        /// </summary>
        public OrgPhotoDisplayOptions PhotoDisplay
        {
            get { return (OrgPhotoDisplayOptions)GetValue(PhotoDisplayProperty); }
            set { SetValue(PhotoDisplayProperty, value); }
        }

        /// <summary>
        /// Handler for property changed event
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Dependency property changed event arguments</param>
        private static void OnPhotoDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OrgPhotoDisplayControl control = (OrgPhotoDisplayControl)d;

            control._updateButtons();
        }

        /// <summary>
        /// Determines whether photo display value is valid
        /// </summary>
        /// <param name="value">Value of photo display property</param>
        /// <returns>True/false</returns>
        public static bool IsValidPhotoDisplay(object value)
        {
            return true;
        }

        /// <summary>
        /// Constructs PhotoDisplayControl
        /// </summary>
        public OrgPhotoDisplayControl()
        {
            InitializeComponent();
            _updateButtons();
        }

        /// <summary>
        /// Handler for 'left' button clicks
        /// </summary>
        /// <param name="sender">Button control</param>
        /// <param name="e">Button click event arguments</param>
        private void PhotoLeft_Click(object sender, RoutedEventArgs e)
        {
            this.SetValue(PhotoDisplayProperty, OrgPhotoDisplayOptions.Left);
            _updateButtons();
        }

        /// <summary>
        /// Handler for 'none' button clicks
        /// </summary>
        /// <param name="sender">Button control</param>
        /// <param name="e">Button click event arguments</param>
        private void PhotoNone_Click(object sender, RoutedEventArgs e)
        {
            this.SetValue(PhotoDisplayProperty, OrgPhotoDisplayOptions.None);
            _updateButtons();
        }

        /// <summary>
        /// Handler for 'right' button clicks
        /// </summary>
        /// <param name="sender">Button control</param>
        /// <param name="e">Button click event arguments</param>
        private void PhotoRight_Click(object sender, RoutedEventArgs e)
        {
            this.SetValue(PhotoDisplayProperty, OrgPhotoDisplayOptions.Right);
            _updateButtons();
        }

        /// <summary>
        /// Updates on-screen photo controls to the current display state.
        /// </summary>
        private void _updateButtons()
        {
            PhotoLeft.IsChecked = this.PhotoDisplay == OrgPhotoDisplayOptions.Left;
            PhotoNone.IsChecked = this.PhotoDisplay == OrgPhotoDisplayOptions.None;
            PhotoRight.IsChecked = this.PhotoDisplay == OrgPhotoDisplayOptions.Right;
        }
    }
}
