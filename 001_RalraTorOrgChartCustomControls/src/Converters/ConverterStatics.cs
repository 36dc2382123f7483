/*
 * Holds one static, mutable photo position shared by the whole process, starting at None.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalraTor.OrgChart.CustomControls.Converters
{
    public class ConverterStatics
    {
        public static OrgPhotoDisplayControl.OrgPhotoDisplayOptions PhotoPosition = OrgPhotoDisplayControl.OrgPhotoDisplayOptions.None;
    }
}
