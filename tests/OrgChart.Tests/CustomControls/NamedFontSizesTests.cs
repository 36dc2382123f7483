using RalraTor.OrgChart.CustomControls;
using Xunit;

namespace OrgChart.Tests.CustomControls
{
    /// <summary>
    /// FontSizeControl coerces every size it is given through this lookup.
    /// </summary>
    public class NamedFontSizesTests
    {
        [Fact]
        public void A_size_between_named_sizes_becomes_the_closer_one()
        {
            NamedFontSize nearest = NamedFontSizes.GetNearestSizeFromPointSize(new NamedFontSizes(), 13.5);

            Assert.Equal(14.0, nearest.PointSize);
        }
    }
}
