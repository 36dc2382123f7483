using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.Extensions
{
    public static class CellExtensions
    {
        public static string ResultStrNoCast(this Microsoft.Office.Interop.Visio.Cell visCell)
        {
            return visCell.get_ResultStrU(Microsoft.Office.Interop.Visio.VisUnitCodes.visNoCast);
        }
        public static string ResultString(this Microsoft.Office.Interop.Visio.Cell visCell)
        {
            return visCell.get_ResultStrU(Microsoft.Office.Interop.Visio.VisUnitCodes.visUnitsString);
        }

    }
}
