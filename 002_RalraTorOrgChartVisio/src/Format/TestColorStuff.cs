/*
 * Builds four sample RGB colors (pure red, mid gray, a dark blue and white) and converts each to
 * HSL through ToVisHsl, reusing the same two locals for every pair.
 */
using System.Drawing;

namespace RalraTor.OrgChart.Visio.Format
{
	public class TestColorStuff
	{
		#region Methods

		public void Test1()
		{
			RgbColor rgb = new RgbColor(255, 0, 0);
			HslColor hsl = rgb.ToVisHsl();

			rgb = new RgbColor(120, 120, 120);
			hsl = rgb.ToVisHsl();

			rgb = new RgbColor(31, 71, 125);
			hsl = rgb.ToVisHsl();

			rgb = new RgbColor(255, 255, 255);
			hsl = rgb.ToVisHsl();
		}

		#endregion

		#region support methods

		private void _dumpRgb(Color c)
		{

		}
		#endregion
	}
}
