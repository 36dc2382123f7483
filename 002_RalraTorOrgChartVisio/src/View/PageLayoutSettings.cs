/*
 * Captures a page's avenue sizes as the horizontal and vertical spacing used by the layout styles,
 * and can write fixed placement and routing values into the page sheet.
 */
namespace RalraTor.OrgChart.Visio.View
{
    using Microsoft.Office.Interop.Visio;

    public class PageLayoutSettings
    {
        Page                                    _visPg;

        public double                           ShapeSpaceX                                 { get; private set; }
        public double                           ShapeSpaceY                                 { get; private set; }

        /// <summary>
        /// Spacing is read once here, in internal units; later changes to the page avenues are not
        /// seen by this object.
        /// </summary>
        public PageLayoutSettings(Page visPage)
        {
            _visPg                                                                          = visPage;

            Shape           visPgSheet                                                      = _visPg.PageSheet;

            this.ShapeSpaceX                                                                = visPgSheet.Cells["AvenueSizeX"].ResultIU;
            this.ShapeSpaceY                                                                = visPgSheet.Cells["AvenueSizeY"].ResultIU;
        }

        /// <summary>
        /// Writes constant values into the PlaceStyle, PlaceDepth and RouteStyle cells of the page
        /// sheet; ShapeSpaceX and ShapeSpaceY are not re-read afterward.
        /// </summary>
        public void SetOrgchartSettings()
        {
            Shape           visPageSheet                                                    = _visPg.PageSheet;

            visPageSheet.Cells["PlaceStyle"].ResultIU                                       = 20.0;
            visPageSheet.Cells["PlaceDepth"].ResultIU                                       = 1.0;
            visPageSheet.Cells["RouteStyle"].ResultIU                                       = 3.0;
        }
    }
}
