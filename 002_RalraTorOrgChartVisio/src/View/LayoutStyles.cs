/*
 * Turns layout style enum values into LayoutStyleBase objects, and turns those objects into
 * strings and back. GetLayoutStyleString writes "ow" followed by the enum name.
 * GetLayoutStyleObjectFromString strips that prefix and matches the rest against the same names.
 * The column styles carry a column count of 2, 4 or 6, and the vertical style carries its
 * ShapesToRight side. Both lookup directions fall back to a horizontal layout when nothing
 * matches.
 */
using System;

namespace RalraTor.OrgChart.Visio.View
{
    public static class LayoutStyles
    {
        public static LayoutStyleBase GetLayoutStyleObject(LayoutStyleTypes type)
        {
            // Any enum value without a case of its own gets a horizontal layout.
            switch (type)
            {
                case LayoutStyleTypes.Horizontal:
                    return new LayoutStyleHorizontal();
                case LayoutStyleTypes.Staggered:
                    return new LayoutStyleStaggered();
                case LayoutStyleTypes.CompactListSimple:
                    return new LayoutStyleCompactListSimple();
                case LayoutStyleTypes.Columns_2:
                    // The initializer runs after the constructor, so it replaces the constructor's
                    // default count of 2.
                    return new LayoutStyleColumns() { ColumnCt = 2 };
                case LayoutStyleTypes.Columns_4:
                    return new LayoutStyleColumns() { ColumnCt = 4 };
                case LayoutStyleTypes.Columns_6:
                    return new LayoutStyleColumns() { ColumnCt = 6 };
                case LayoutStyleTypes.VerticalLeft:
                    return new LayoutStyleVertical() { ShapesToRight = false };
                case LayoutStyleTypes.VerticalRight:
                    return new LayoutStyleVertical() { ShapesToRight = true };
                default:
                    return new LayoutStyleHorizontal();
            }
        }

        public static string GetLayoutStyleString(LayoutStyleBase layoutStyle)
        {
            string result = string.Empty;

            // Each check compares exact runtime types, so an instance of a subclass matches none
            // of them and the result stays empty.
            if (layoutStyle.GetType() == typeof(LayoutStyleHorizontal))
            {
                result = LayoutStyleTypes.Horizontal.ToString();
            }

            if (layoutStyle.GetType() == typeof(LayoutStyleColumns))
            {
                LayoutStyleColumns cols = layoutStyle as LayoutStyleColumns;
                if (cols == null) return string.Empty;

                // Any count other than 4 or 6 is written as Columns_2. For example, a count of 3
                // is saved as Columns_2 and reads back as 2 columns.
                if (cols.ColumnCt == 4)
                {
                    result = LayoutStyleTypes.Columns_4.ToString();
                }
                else if (cols.ColumnCt == 6)
                {
                    result = LayoutStyleTypes.Columns_6.ToString();
                }
                else
                {
                    result = LayoutStyleTypes.Columns_2.ToString();
                }
            }

            if (layoutStyle.GetType() == typeof(LayoutStyleCompactListSimple))
            {
                result = LayoutStyleTypes.CompactListSimple.ToString();
            }

            if (layoutStyle.GetType() == typeof(LayoutStyleVertical))
            {
                LayoutStyleVertical vert = layoutStyle as LayoutStyleVertical;
                if (vert == null) return string.Empty;
                if (vert.ShapesToRight)
                {
                    result = LayoutStyleTypes.VerticalRight.ToString();
                }
                else
                {
                    result = LayoutStyleTypes.VerticalLeft.ToString();
                }
            }

            if (layoutStyle.GetType() == typeof(LayoutStyleStaggered))
            {
                result = LayoutStyleTypes.Staggered.ToString();
            }
            // The prefix is added only when a type matched. For example, a columns style with
            // ColumnCt 6 gives "owColumns_6", while an unknown type returns an empty string.
            if (!string.IsNullOrEmpty(result))
            {
                result = "ow" + result;
            }
            return result;
        }

        public static LayoutStyleBase GetLayoutStyleObjectFromString(string layoutStyleString)
        {
            // Strings without the two-character prefix, including an empty string, produce the
            // horizontal layout.
            if (!layoutStyleString.StartsWith("ow"))
            {
                return new LayoutStyleHorizontal();
            }
            // This drops the two prefix characters, so "owVerticalRight" becomes "VerticalRight".
            // The comparisons below use string equality and are case-sensitive.
            string localStr = layoutStyleString.Substring(2);

            if (localStr == LayoutStyleTypes.Horizontal.ToString())
            {
                return new LayoutStyleHorizontal();
            }

            if (localStr == LayoutStyleTypes.Columns_2.ToString())
            {
                return new LayoutStyleColumns() { ColumnCt = 2 };
            }

            if (localStr == LayoutStyleTypes.Columns_4.ToString())
            {
                return new LayoutStyleColumns() { ColumnCt = 4 };
            }

            if (localStr == LayoutStyleTypes.Columns_6.ToString())
            {
                return new LayoutStyleColumns() { ColumnCt = 6 };
            }

            if (localStr == LayoutStyleTypes.CompactListSimple.ToString())
            {
                return new LayoutStyleCompactListSimple();
            }

            if (localStr == LayoutStyleTypes.VerticalLeft.ToString())
            {
                return new LayoutStyleVertical() { ShapesToRight = false };
            }

            if (localStr == LayoutStyleTypes.VerticalRight.ToString())
            {
                return new LayoutStyleVertical() { ShapesToRight = true };
            }

            if (localStr == LayoutStyleTypes.Staggered.ToString())
            {
                return new LayoutStyleStaggered();
            }

            // A prefixed string that matches no known name also falls back to horizontal, so any
            // stored text gives a usable layout.
            return new LayoutStyleHorizontal();
        }
    }
}
