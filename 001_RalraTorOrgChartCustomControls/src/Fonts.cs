/*
 * On the first read of SortedSystemFontList, builds a list of the system font families ordered by
 * Source and caches it. Every later read returns that same list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace RalraTor.OrgChart.CustomControls
{
    /// <summary>
    /// the system font families, sorted by name and built only once
    /// </summary>
    public static class Fonts
    {
        private static List<FontFamily> _systemFontList = null;

        public static List<FontFamily> SortedSystemFontList
        {
            get
            {
                // Null means not built yet. Because the cached List instance is shared, a change
                // made by one caller is seen by every other caller.
                if (_systemFontList == null)
                    _systemFontList = _getSystemFontList();
                return (_systemFontList);
            }
        }

        private static List<FontFamily> _getSystemFontList()
        {
            List<FontFamily> fontList = new List<FontFamily>();
            foreach (FontFamily ff in System.Windows.Media.Fonts.SystemFontFamilies)
            {
                fontList.Add(ff);
            }
            return (fontList.OrderBy(f => f.Source).ToList());
        }
    }
}
