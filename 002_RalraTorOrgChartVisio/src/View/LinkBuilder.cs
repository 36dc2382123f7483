/*
 * Declares LinkBuilder with only an empty public constructor and no state or behavior.
 */
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.Properties;

namespace RalraTor.OrgChart.Visio.View
{
   public class LinkBuilder
   {
       #region Constructors and Methods

        public LinkBuilder()
        {
        }

       #endregion
   }
}
