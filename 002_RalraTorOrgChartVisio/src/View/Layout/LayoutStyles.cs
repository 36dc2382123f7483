/*
 * Converts between LayoutStyleTypes values, the LayoutStyleBase objects that implement them, and
 * string names made of "ow" followed by the enum member name. The column and vertical styles each
 * share one class and differ by ColumnCt or ShapesToRight, so both conversions read or set those
 * properties. An enum value or string that is not recognised falls back to a horizontal layout.
 */
using System;

namespace RalraTor.OrgChart.Visio.View.Layout {
  public static class LayoutStyles {
    


    public static LayoutStyleBase GetLayoutStyleObject(LayoutStyleTypes type) {

      // Any enum value not listed below reaches the default case and gets a horizontal layout.
      switch (type) {

        case LayoutStyleTypes.Horizontal:
          LayoutStyleHorizontal h = new LayoutStyleHorizontal();
          return h;

        case LayoutStyleTypes.Staggered:
          LayoutStyleStaggered st = new LayoutStyleStaggered();
          return st;

        case LayoutStyleTypes.CompactListSimple:
          LayoutStyleCompactListSimple c = new LayoutStyleCompactListSimple();
          return c;

        case LayoutStyleTypes.Columns_2:
          return new LayoutStyleColumns() { ColumnCt = 2 };

        case LayoutStyleTypes.Columns_4:
          return new LayoutStyleColumns() { ColumnCt = 4 };

        case LayoutStyleTypes.Columns_6:
          return new LayoutStyleColumns() { ColumnCt = 6 };

        case LayoutStyleTypes.VerticalLeft:
          return new LayoutStyleVertical() {ShapesToRight = false};

        case LayoutStyleTypes.VerticalRight:
          return new LayoutStyleVertical() { ShapesToRight = true };

        default:
          LayoutStyleHorizontal def = new LayoutStyleHorizontal();
          return def;
      }
    }


    public static string GetLayoutStyleString(LayoutStyleBase layoutStyle) {
      string s = string.Empty;

      // These are exact type comparisons, so an instance of a subclass matches none of them and
      // the method returns an empty string with no prefix.
      if (layoutStyle.GetType() == typeof(LayoutStyleHorizontal)) {
        s = LayoutStyleTypes.Horizontal.ToString();
      }

      if (layoutStyle.GetType() == typeof(LayoutStyleColumns)) {
        LayoutStyleColumns col = layoutStyle as LayoutStyleColumns;
        if(col == null) {
          return string.Empty;
        }
        // Column counts other than 4 and 6 all map to Columns_2, so ColumnCt 3 is written as
        // "owColumns_2" and read back as a 2-column style.
        if (col.ColumnCt == 4) {
          s = LayoutStyleTypes.Columns_4.ToString();
        } else if (col.ColumnCt == 6) {
          s = LayoutStyleTypes.Columns_6.ToString();
        } else {
          s = LayoutStyleTypes.Columns_2.ToString();
        }
      }

      if (layoutStyle.GetType() == typeof(LayoutStyleCompactListSimple)) {
        s = LayoutStyleTypes.CompactListSimple.ToString();
      }

      if (layoutStyle.GetType() == typeof(LayoutStyleVertical)) {
        LayoutStyleVertical col = layoutStyle as LayoutStyleVertical;
        if (col == null) {
          return string.Empty;
        }
        if (col.ShapesToRight) {
          s = LayoutStyleTypes.VerticalRight.ToString();
        } else {
          s = LayoutStyleTypes.VerticalLeft.ToString();
        }
      }
      
      if (layoutStyle.GetType() == typeof(LayoutStyleStaggered)) {
        s = LayoutStyleTypes.Staggered.ToString();
      }
      
      
      // The prefix is added only when a style matched; for example, a LayoutStyleStaggered
      // instance yields "owStaggered".
      if (!string.IsNullOrEmpty(s)) {
        s = "ow" + s;
      }

      return s;
    }




    public static LayoutStyleBase GetLayoutStyleObjectFromString(string layoutStyleString) {
      // Strings without the "ow" prefix give a horizontal layout. After the two-character prefix
      // is removed, "owColumns_4" leaves "Columns_4", which is compared case-sensitively against
      // each enum member name.
      if (!layoutStyleString.StartsWith("ow")) {
        return new LayoutStyleHorizontal();
      }
      string s = layoutStyleString.Substring(2);

      if (s == LayoutStyleTypes.Horizontal.ToString()) {
        LayoutStyleHorizontal h = new LayoutStyleHorizontal();
        return h;
      }

      if (s == LayoutStyleTypes.Columns_2.ToString()) {
        return new LayoutStyleColumns() {ColumnCt = 2};
      }

      if (s == LayoutStyleTypes.Columns_4.ToString()) {
        return new LayoutStyleColumns() { ColumnCt = 4 };
      }

      if (s == LayoutStyleTypes.Columns_6.ToString()) {
        return new LayoutStyleColumns() { ColumnCt = 6 };
      }

      if (s == LayoutStyleTypes.CompactListSimple.ToString()) {
        LayoutStyleCompactListSimple cp = new LayoutStyleCompactListSimple();
        return cp;
      }

      if (s == LayoutStyleTypes.VerticalLeft.ToString()) {
        return new LayoutStyleVertical() { ShapesToRight = false };
      }

      if (s == LayoutStyleTypes.VerticalRight.ToString()) {
        return new LayoutStyleVertical() { ShapesToRight = true };
      }

      if (s == LayoutStyleTypes.Staggered.ToString()) {
        LayoutStyleStaggered st = new LayoutStyleStaggered();
        return st;
      }
      // A string that has the prefix but no known name, such as "owUnknown", also falls back to a
      // horizontal layout.
      return new LayoutStyleHorizontal();
    }



  }
}
