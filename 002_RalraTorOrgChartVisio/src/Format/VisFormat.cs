/*
 * Declares two public classes, VisFormat and VisColor, each with no members.
 */
namespace RalraTor.OrgChart.Visio.Format
{
   public class VisFormat
   {
   }

   public class VisColor
   {
   }
}
