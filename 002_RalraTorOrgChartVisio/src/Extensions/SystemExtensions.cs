/*
 * String and number helpers. The comparisons accept null on either side (null equals only null);
 * ToStringInvariant writes numbers and ToFormulaText texts for ShapeSheet formulas.
 */
using System;
using System.Globalization;

namespace RalraTor.OrgChart.Visio.Extensions
{
    public static class SystemExtensions
    {
        public static string ToStringInvariant(this double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        // A text as a formula: in quotes, each quote inside it doubled.
        public static string ToFormulaText(this string s)
        {
            return "\"" + s.Replace("\"", "\"\"") + "\"";
        }

        public static bool EqualsCurrentCultureIgnoreCase(this string s, string other)
        {
            return string.Equals(s, other, StringComparison.CurrentCultureIgnoreCase);
        }

        public static bool EqualsInvariantCultureIgnoreCase(this string s, string other)
        {
            return string.Equals(s, other, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool StartsWithCurrentCultureIgnoreCase(this string s, string prefix)
        {
            return s != null && prefix != null && s.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
