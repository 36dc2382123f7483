/*
 * Holds the box-level look of an org chart shape (padding, fill, photo size and placement, grid
 * position) and notifies listeners when a property changes. PhotoDisplay is linked to ShowGrid:
 * changing it also pushes the value into a shared converter setting and can move ShowGrid. Default
 * builds the starting format, and GetCopy and Equals let a copy be edited and compared against the
 * original.
 */
using System.Windows;
using System.Windows.Media;
using RalraTor.OrgChart.CustomControls;

namespace RalraTor.OrgChart.Visio.Format
{
    /// <summary>
    /// Represents Visio-specific format settings for a shape
    /// </summary>
    public class BoxFormat : FormatBase
    {
        #region Properties
        /// <summary>
        /// Zero padding unless set otherwise.
        /// </summary>
        Thickness _boxPadding = new Thickness(0);
        /// <summary>
        /// The padding around the content area of the box
        /// </summary>
        public Thickness BoxPadding
        {
            get { return _boxPadding; }
            set
            {
                _boxPadding = value;
                NotifyPropertyChanged("BoxPadding");
            }
        }
        public double PhotoSize { get; set; }
        public bool HadPhoto { get; set; }

        Brush _fillColor = new SolidColorBrush(Colors.White);
        public Brush FillColor
        {
            get { return _fillColor; }
            set
            {
                _fillColor = value;
                NotifyPropertyChanged("FillColor");
            }

        }

              OrgPhotoDisplayControl.OrgPhotoDisplayOptions _photoDisplay;
        public OrgPhotoDisplayControl.OrgPhotoDisplayOptions PhotoDisplay
        {
            get { return _photoDisplay; }
            set
            {
                // Only a real change updates the shared converter setting and may adjust ShowGrid.
                if (value != _photoDisplay)
                {
                    _photoDisplay = value;
                    NotifyPropertyChanged("PhotoDisplay");

                    // This writes a static value, so every BoxFormat whose PhotoDisplay changes
                    // also changes the photo position seen by the converters.
                    CustomControls.Converters.ConverterStatics.PhotoPosition = _photoDisplay;
                    // When neither value is Center, ShowGrid is moved away from the photo:
                    // PhotoDisplay None gives ShowGrid Left, any other photo position gives
                    // ShowGrid None. For example, ShowGrid Left with PhotoDisplay set to Right
                    // ends as ShowGrid None.
                    if ((PhotoDisplay != OrgPhotoDisplayControl.OrgPhotoDisplayOptions.Center) &&
                        (ShowGrid != OrgPhotoDisplayControl.OrgPhotoDisplayOptions.Center))
                    {
                        if (PhotoDisplay == OrgPhotoDisplayControl.OrgPhotoDisplayOptions.None)
                        {
                            ShowGrid = OrgPhotoDisplayControl.OrgPhotoDisplayOptions.Left;
                        }
                        else
                        {
                            ShowGrid = OrgPhotoDisplayControl.OrgPhotoDisplayOptions.None;
                        }
                    }
                }
            }
        }

              OrgPhotoDisplayControl.OrgPhotoDisplayOptions _showGrid;
        public OrgPhotoDisplayControl.OrgPhotoDisplayOptions ShowGrid
        {
            get { return _showGrid; }
            set
            {
                _showGrid = value;
                NotifyPropertyChanged("ShowGrid");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// ShowGrid is assigned after PhotoDisplay, so any adjustment made in the PhotoDisplay
        /// setter is replaced by Center.
        /// </summary>
        public static BoxFormat Default()
        {
            return new BoxFormat
            {
                FillColor = new SolidColorBrush(Colors.LightGray),
                BoxPadding = new Thickness(1.0),
                PhotoDisplay = OrgPhotoDisplayControl.OrgPhotoDisplayOptions.Center,
                ShowGrid = OrgPhotoDisplayControl.OrgPhotoDisplayOptions.Center
            };
        }

        /// <summary>
        /// PhotoDisplay is set before ShowGrid, so the copy ends with the source's ShowGrid; the
        /// fill brush object is shared with the source, not duplicated.
        /// </summary>
        public BoxFormat GetCopy()
        {

            return new BoxFormat
            {
                BoxPadding = new Thickness(this.BoxPadding.Left, this.BoxPadding.Top, this.BoxPadding.Right, this.BoxPadding.Bottom),
                FillColor = this._fillColor,
                HadPhoto = this.HadPhoto,
                PhotoDisplay = this.PhotoDisplay,
                PhotoSize = this.PhotoSize,
                ShowGrid = this.ShowGrid
            };
        }

        /// <summary>
        /// Compares every property field by field.
        /// </summary>
        public bool Equals(BoxFormat other)
        {
            if (BoxPadding.Bottom != other.BoxPadding.Bottom) { return false; }
            if (BoxPadding.Left != other.BoxPadding.Left) { return false; }
            if (BoxPadding.Right != other.BoxPadding.Right) { return false; }
            if (BoxPadding.Top != other.BoxPadding.Top) { return false; }
            if (FillColor != other.FillColor) { return false; }
            if (HadPhoto != other.HadPhoto) { return false; }
            if (PhotoDisplay != other.PhotoDisplay) { return false; }
            if (PhotoSize != other.PhotoSize) { return false; }
            if (ShowGrid != other.ShowGrid) { return false; }
            return true;
        }
        #endregion
    }
}
