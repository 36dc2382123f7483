/*
 * Checks the colour arithmetic behind the colour picker: each base colour of the palette must come
 * back unchanged from a round trip through HSL, and GetMsoTint must lighten or darken by a
 * percentage.
 */
using RalraTor.OrgChart.CustomControls;
using Xunit;

namespace OrgChart.Tests.CustomControls
{
    /// <summary>
    /// The colour picker's palette builds its tints by going from RGB to HSL and back.
    /// </summary>
    public class ColorTests
    {
        [Fact]
        public void Every_palette_base_colour_survives_rgb_to_hsl_and_back()
        {
            // the base colours of StandardColorPalette's theme and standard strips
            byte[][] palette =
            {
                new byte[] { 255, 255, 255 }, new byte[] { 0, 0, 0 }, new byte[] { 31, 71, 125 },
                new byte[] { 150, 175, 207 }, new byte[] { 192, 80, 70 }, new byte[] { 157, 187, 97 },
                new byte[] { 171, 154, 192 }, new byte[] { 75, 172, 198 }, new byte[] { 245, 157, 86 },
                new byte[] { 255, 0, 0 }, new byte[] { 255, 165, 0 }, new byte[] { 255, 255, 0 },
                new byte[] { 0, 255, 0 }, new byte[] { 0, 0, 255 }, new byte[] { 255, 0, 255 },
                new byte[] { 102, 0, 204 }, new byte[] { 102, 51, 0 }
            };

            foreach (byte[] c in palette)
            {
                RgbColor rgb = new RgbColor(c[0], c[1], c[2]);

                // Comparing hex strings lets a round trip pass whenever each channel rounds back
                // to the same byte, even though the HSL values in between are fractional.
                Assert.Equal(rgb.ToHexColor(), rgb.ToVisHsl().ToRgb().ToHexColor());
            }
        }

        /// <summary>
        /// Worked for red: its lightness 0.5 moved 80% of the way to 1 is 0.9, and HSL(0, 100%,
        /// 90%) is 255,204,204, or #FFCCCC; for white, lightness 1 less 15% is 0.85, and 0.85 × 255
        /// = 216.75 rounds to 217, or #D9D9D9.
        /// </summary>
        [Theory]
        [InlineData(255, 0, 0, 80, "#FFCCCC")]       // red, lighter 80%
        [InlineData(255, 255, 255, -15, "#D9D9D9")]  // white, darker 15%
        public void MsoTint_moves_luminance_towards_white_or_black(byte r, byte g, byte b, int pct, string expected)
        {
            Assert.Equal(expected, new RgbColor(r, g, b).GetMsoTint(pct).ToHexColor());
        }
    }
}
