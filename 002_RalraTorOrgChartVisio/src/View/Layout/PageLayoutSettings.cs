/*
 * Reads the page avenue sizes that layout code uses as horizontal and vertical shape spacing, and
 * can set the page's placement and routing cells to fixed values.
 */
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View.Layout
{
    /// <summary>
    /// Represents settings governing the layout of the page
    /// </summary>
    public class PageLayoutSettings
    {

        Page _visPg = null;

        public double ShapeSpaceX { get; private set; }
        public double ShapeSpaceY { get; private set; }

        public PageLayoutSettings(Page visPage)
        {
            _visPg = visPage;
            Shape visPageShape = _visPg.PageSheet;
            ShapeSpaceX = visPageShape["AvenueSizeX"].ResultIU;
            ShapeSpaceY = visPageShape["AvenueSizeY"].ResultIU;
        }

        public void SetOrgchartSettings()
        {
            Shape visPageShape = _visPg.PageSheet;
            // Writes fixed numbers into the PlaceStyle, PlaceDepth and RouteStyle cells of the
            // page sheet, overwriting whatever was there.
            visPageShape["PlaceStyle"].ResultIU = 20;
            visPageShape["PlaceDepth"].ResultIU = 1;
            visPageShape["RouteStyle"].ResultIU = 3;
        }
    }
}
