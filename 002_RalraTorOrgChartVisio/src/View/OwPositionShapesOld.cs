/*
 * Declares an empty public class with no members.
 */
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View
{
    public class OwPositionShapesOld
    {
    }
}
