// Stand-in for the host program (Microsoft Visio), NOT the real Visio interop assembly.
// The stand-in's ShapeSheet layout: which cell names exist, at which (section, row, column), and
// their default formulas; and the parsing of cell names such as "Prop.owKey.Label", "Actions.owCollapse.Action",
// "User.owField01", "Connections.owTopCenter.X", "Geometry1.X2" or "Char.Size".
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Office.Interop.Visio.StandIn
{
    internal sealed class StdCell
    {
        internal readonly string Name;
        internal readonly short Section;
        internal readonly short Row;
        internal readonly short Column;
        internal readonly string DefaultFormula;

        internal StdCell(string name, short section, short row, short column, string defaultFormula)
        {
            Name = name;
            Section = section;
            Row = row;
            Column = column;
            DefaultFormula = defaultFormula;
        }
    }

    /// <summary>A parsed cell name.</summary>
    internal sealed class CellNameRef
    {
        internal StdCell Std;          // a fixed-row cell
        internal short Section;        // list sections
        internal string RowName;       // row addressed by name
        internal int RowIndex = -1;    // row addressed by index (Connections.X3, Geometry1.X2)
        internal short Column;
    }

    internal static class CellNames
    {
        internal const short SecObject = (short)VisSectionIndices.visSectionObject;
        internal const short SecChar = (short)VisSectionIndices.visSectionCharacter;
        internal const short SecPara = (short)VisSectionIndices.visSectionParagraph;
        internal const short SecProp = (short)VisSectionIndices.visSectionProp;
        internal const short SecUser = (short)VisSectionIndices.visSectionUser;
        internal const short SecHyperlink = (short)VisSectionIndices.visSectionHyperlink;
        internal const short SecConnection = (short)VisSectionIndices.visSectionConnectionPts;
        internal const short SecAction = (short)VisSectionIndices.visSectionAction;
        internal const short SecFirstGeometry = (short)VisSectionIndices.visSectionFirstComponent;
        internal const short SecLastGeometry = SecFirstGeometry + 99;

        internal const short RowXForm = (short)VisRowIndices.visRowXFormOut;
        internal const short RowXForm1D = (short)VisRowIndices.visRowXForm1D;

        internal static readonly string[] PropColumns = { "Value", "Prompt", "Label", "Format", "SortKey", "Type", "Invisible", "Verify", "LangID", "Calendar", "DataLinked" };
        internal static readonly string[] PropDefaults = { "", "", "", "", "", "0", "0", "0", "0", "0", "0" };
        internal static readonly string[] UserColumns = { "Value", "Prompt" };
        internal static readonly string[] UserDefaults = { "0", "" };
        internal static readonly string[] HyperlinkColumns = { "Description", "Address", "SubAddress", "ExtraInfo", "Frame", "SortKey", "NewWindow", "Default", "Invalid" };
        internal static readonly string[] HyperlinkDefaults = { "", "", "", "", "", "0", "0", "0", "0" };
        internal static readonly string[] ConnectionColumns = { "X", "Y", "DirX", "DirY", "Type", "D" };
        internal static readonly string[] ConnectionDefaults = { "0", "0", "0", "0", "0", "0" };
        internal static readonly string[] ActionColumns = { "Action", "Menu" };
        internal static readonly string[] ActionDefaults = { "0", "" };
        internal static readonly string[] GeometryComponentColumns = { "NoFill", "NoLine", "NoShow", "NoSnap" };
        internal static readonly string[] GeometryVertexColumns = { "X", "Y", "A", "B", "C", "D" };

        private static readonly Dictionary<string, StdCell> _byName = new Dictionary<string, StdCell>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<long, StdCell> _bySrc = new Dictionary<long, StdCell>();

        /// <summary>
        /// Only the cells added here are known by name or by (section, row, column), so StdByName
        /// and StdBySrc give null for any other Visio fixed-row cell, such as TxtPinX or
        /// LayerMember, which Visio itself resolves.
        /// </summary>
        static CellNames()
        {
            short obj = SecObject;
            // XForm
            _add("PinX", obj, RowXForm, 0, "0");
            _add("PinY", obj, RowXForm, 1, "0");
            _add("Width", obj, RowXForm, 2, "1");
            _add("Height", obj, RowXForm, 3, "1");
            _add("LocPinX", obj, RowXForm, 4, "Width*0.5");
            _add("LocPinY", obj, RowXForm, 5, "Height*0.5");
            _add("Angle", obj, RowXForm, 6, "0");
            _add("FlipX", obj, RowXForm, 7, "0");
            _add("FlipY", obj, RowXForm, 8, "0");
            _add("ResizeMode", obj, RowXForm, 9, "0");
            // XForm1D
            _add("BeginX", obj, RowXForm1D, 0, "0");
            _add("BeginY", obj, RowXForm1D, 1, "0");
            _add("EndX", obj, RowXForm1D, 2, "1");
            _add("EndY", obj, RowXForm1D, 3, "0");
            // Fill
            short fill = (short)VisRowIndices.visRowFill;
            _add("FillForegnd", obj, fill, 0, "1");
            _add("FillBkgnd", obj, fill, 1, "0");
            _add("FillPattern", obj, fill, 2, "1");
            _add("FillForegndTrans", obj, fill, 3, "0");
            _add("FillBkgndTrans", obj, fill, 4, "0");
            _add("ShdwPattern", obj, fill, 5, "0");
            // Line
            short line = (short)VisRowIndices.visRowLine;
            _add("LineWeight", obj, line, 0, "0.75pt");
            _add("LineColor", obj, line, 1, "0");
            _add("LinePattern", obj, line, 2, "1");
            _add("Rounding", obj, line, 3, "0");
            _add("BeginArrow", obj, line, 4, "0");
            _add("EndArrow", obj, line, 5, "0");
            // Text block
            short text = (short)VisRowIndices.visRowText;
            _add("LeftMargin", obj, text, 0, "4pt");
            _add("RightMargin", obj, text, 1, "4pt");
            _add("TopMargin", obj, text, 2, "4pt");
            _add("BottomMargin", obj, text, 3, "4pt");
            _add("VerticalAlign", obj, text, 4, "1");
            _add("TextBkgnd", obj, text, 5, "0");
            // Page
            short page = (short)VisRowIndices.visRowPage;
            _add("PageWidth", obj, page, 0, "8.5");
            _add("PageHeight", obj, page, 1, "11");
            _add("DrawingResizeType", obj, page, 2, "0");
            _add("DrawingScale", obj, page, 3, "1");
            _add("PageScale", obj, page, 4, "1");
            _add("DrawingSizeType", obj, page, 5, "0");
            // Protection
            short lck = (short)VisRowIndices.visRowLock;
            _add("LockWidth", obj, lck, 0, "0");
            _add("LockHeight", obj, lck, 1, "0");
            _add("LockMoveX", obj, lck, 2, "0");
            _add("LockMoveY", obj, lck, 3, "0");
            _add("LockAspect", obj, lck, 4, "0");
            _add("LockDelete", obj, lck, 5, "0");
            _add("LockSelect", obj, lck, 6, "0");
            _add("LockTextEdit", obj, lck, 7, "0");
            _add("LockGroup", obj, lck, 8, "0");
            // Miscellaneous
            short misc = (short)VisRowIndices.visRowMisc;
            _add("NoObjHandles", obj, misc, 0, "0");
            _add("ObjType", obj, misc, 1, "0");
            _add("HideText", obj, misc, 2, "0");
            _add("NoAlignBox", obj, misc, 3, "0");
            _add("DynFeedback", obj, misc, 4, "0");
            _add("Comment", obj, misc, 5, "");
            // Events
            short evt = (short)VisRowIndices.visRowEvent;
            _add("TheData", obj, evt, 0, "0");
            _add("EventDblClick", obj, evt, 1, "");
            _add("EventXFMod", obj, evt, 2, "0");
            _add("EventDrop", obj, evt, 3, "0");
            // Theme
            short theme = (short)VisRowIndices.visRowTheme;
            _add("LockThemeColors", obj, theme, 0, "0");
            _add("LockThemeEffects", obj, theme, 1, "0");
            // Glue info (row 17: WalkPreference 10, BeginTrigger 11, EndTrigger 12 are fixed by the add-in)
            short glue = (short)VisRowIndices.visRowGlue;
            _add("GlueType", obj, glue, 0, "0");
            _add("WalkPreference", obj, glue, 10, "0");
            _add("BeginTrigger", obj, glue, 11, "0");
            _add("EndTrigger", obj, glue, 12, "0");
            // Shape layout (row 23: ShapeRouteStyle 10 is fixed by the add-in)
            short slo = (short)VisRowIndices.visRowShapeLayout;
            _add("ShapePlowCode", obj, slo, 0, "0");
            _add("ShapeFixedCode", obj, slo, 1, "0");
            _add("ConLineRouteExt", obj, slo, 2, "0");
            _add("ShapeRouteStyle", obj, slo, 10, "0");
            // Page layout (row 24: AvenueSizeX 20, AvenueSizeY 21 are fixed by the add-in)
            short plo = (short)VisRowIndices.visRowPageLayout;
            _add("PlaceStyle", obj, plo, 0, "0");
            _add("PlaceDepth", obj, plo, 1, "0");
            _add("RouteStyle", obj, plo, 2, "0");
            _add("PlaceFlip", obj, plo, 3, "0");
            _add("LineJumpStyle", obj, plo, 4, "0");
            _add("AvenueSizeX", obj, plo, 20, "0.375");
            _add("AvenueSizeY", obj, plo, 21, "0.375");
            // Character (row 0)
            _add("Char.Font", SecChar, 0, (short)VisCellIndices.visCharacterFont, "1");
            _add("Char.Color", SecChar, 0, (short)VisCellIndices.visCharacterColor, "0");
            _add("Char.Style", SecChar, 0, (short)VisCellIndices.visCharacterStyle, "0");
            _add("Char.Size", SecChar, 0, (short)VisCellIndices.visCharacterSize, "12pt");
            // Paragraph (row 0)
            _add("Para.IndFirst", SecPara, 0, 0, "0");
            _add("Para.IndLeft", SecPara, 0, 1, "0");
            _add("Para.IndRight", SecPara, 0, 2, "0");
            _add("Para.SpLine", SecPara, 0, 3, "0");
            _add("Para.HorzAlign", SecPara, 0, (short)VisCellIndices.visHorzAlign, "1");
        }

        private static void _add(string name, short sec, short row, short col, string def)
        {
            var c = new StdCell(name, sec, row, col, def);
            _byName.Add(name, c);
            _bySrc.Add(Key(sec, row, col), c);
        }

        internal static long Key(short sec, short row, short col) => ((long)(ushort)sec << 32) | ((long)(ushort)row << 16) | (ushort)col;

        internal static StdCell StdByName(string name) => _byName.TryGetValue(name, out var c) ? c : null;

        internal static StdCell StdBySrc(short sec, short row, short col) => _bySrc.TryGetValue(Key(sec, row, col), out var c) ? c : null;

        internal static bool IsListSection(short sec) =>
            IsNamedRowSection(sec) || IsGeometry(sec);

        internal static bool IsGeometry(short sec) => sec >= SecFirstGeometry && sec <= SecLastGeometry;

        /// <summary>True for the list sections whose rows carry names.</summary>
        internal static bool IsNamedRowSection(short sec) =>
            sec == SecProp || sec == SecUser || sec == SecHyperlink || sec == SecConnection || sec == SecAction;

        internal static string[] Columns(short sec, int rowIndex)
        {
            if (sec == SecProp) return PropColumns;
            if (sec == SecUser) return UserColumns;
            if (sec == SecHyperlink) return HyperlinkColumns;
            if (sec == SecConnection) return ConnectionColumns;
            if (sec == SecAction) return ActionColumns;
            if (IsGeometry(sec)) return rowIndex == 0 ? GeometryComponentColumns : GeometryVertexColumns;
            return null;
        }

        internal static string DefaultFormula(short sec, int rowIndex, short col)
        {
            string[] defs = null;
            if (sec == SecProp) defs = PropDefaults;
            else if (sec == SecUser) defs = UserDefaults;
            else if (sec == SecHyperlink) defs = HyperlinkDefaults;
            else if (sec == SecConnection) defs = ConnectionDefaults;
            else if (sec == SecAction) defs = ActionDefaults;
            if (defs != null && col >= 0 && col < defs.Length) return defs[col];
            return "0";
        }

        internal static string SectionPrefix(short sec)
        {
            if (sec == SecProp) return "Prop";
            if (sec == SecUser) return "User";
            if (sec == SecHyperlink) return "Hyperlink";
            if (sec == SecConnection) return "Connections";
            if (sec == SecAction) return "Actions";
            if (IsGeometry(sec)) return "Geometry" + (sec - SecFirstGeometry + 1).ToString(CultureInfo.InvariantCulture);
            return null;
        }

        internal static short SectionFromPrefix(string prefix)
        {
            if (prefix.Equals("Prop", StringComparison.OrdinalIgnoreCase)) return SecProp;
            if (prefix.Equals("User", StringComparison.OrdinalIgnoreCase)) return SecUser;
            if (prefix.Equals("Hyperlink", StringComparison.OrdinalIgnoreCase)) return SecHyperlink;
            if (prefix.Equals("Connections", StringComparison.OrdinalIgnoreCase)) return SecConnection;
            if (prefix.Equals("Actions", StringComparison.OrdinalIgnoreCase)) return SecAction;
            if (prefix.StartsWith("Geometry", StringComparison.OrdinalIgnoreCase)
                && int.TryParse(prefix.Substring(8), NumberStyles.None, CultureInfo.InvariantCulture, out int n)
                && n >= 1 && n <= 100)
                return (short)(SecFirstGeometry + n - 1);
            return -1;
        }

        internal static int ColumnIndex(string[] cols, string name)
        {
            for (int i = 0; i < cols.Length; i++)
                if (string.Equals(cols[i], name, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        /// <summary>Parses a cell name; null when the name cannot be a cell of the stand-in.</summary>
        internal static CellNameRef Parse(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            name = name.Trim();
            var std = StdByName(name);
            if (std != null) return new CellNameRef { Std = std, Section = std.Section, Column = std.Column, RowIndex = std.Row };

            int dot = name.IndexOf('.');
            if (dot <= 0 || dot == name.Length - 1) return null;
            short sec = SectionFromPrefix(name.Substring(0, dot));
            if (sec < 0) return null;
            string rest = name.Substring(dot + 1);

            if (IsGeometry(sec))
            {
                int c0 = ColumnIndex(GeometryComponentColumns, rest);
                if (c0 >= 0) return new CellNameRef { Section = sec, RowIndex = 0, Column = (short)c0 };
                if (_splitIndexed(rest, GeometryVertexColumns, out int col, out int row) && row >= 1)
                    return new CellNameRef { Section = sec, RowIndex = row, Column = (short)col };
                return null;
            }

            string[] cols = Columns(sec, 1);
            int last = rest.LastIndexOf('.');
            if (last > 0 && last < rest.Length - 1)
            {
                int c = ColumnIndex(cols, rest.Substring(last + 1));
                if (c >= 0)
                    return new CellNameRef { Section = sec, RowName = rest.Substring(0, last), Column = (short)c };
            }
            if (sec == SecConnection)
            {
                if (_splitIndexed(rest, ConnectionColumns, out int col, out int row) && row >= 1)
                    return new CellNameRef { Section = sec, RowIndex = row - 1, RowName = null, Column = (short)col };
                return null;
            }
            // the value cell (Prop, User) or the description cell (Hyperlink)
            return new CellNameRef { Section = sec, RowName = rest, Column = 0 };
        }

        // "X12" -> column X, index 12
        private static bool _splitIndexed(string s, string[] cols, out int col, out int index)
        {
            col = -1;
            index = -1;
            int i = s.Length;
            while (i > 0 && char.IsDigit(s[i - 1])) i--;
            if (i == 0 || i == s.Length) return false;
            col = ColumnIndex(cols, s.Substring(0, i));
            if (col < 0) return false;
            return int.TryParse(s.Substring(i), NumberStyles.None, CultureInfo.InvariantCulture, out index);
        }

        /// <summary>Full cell name of a list-section cell.</summary>
        internal static string ListCellName(short sec, string rowName, int rowIndex, short col)
        {
            string prefix = SectionPrefix(sec);
            string[] cols = Columns(sec, rowIndex);
            string colName = cols != null && col >= 0 && col < cols.Length ? cols[col] : col.ToString(CultureInfo.InvariantCulture);
            if (IsGeometry(sec))
                return rowIndex == 0 ? prefix + "." + colName : prefix + "." + colName + rowIndex.ToString(CultureInfo.InvariantCulture);
            if (sec == SecConnection)
                return rowName == null
                    ? prefix + "." + colName + (rowIndex + 1).ToString(CultureInfo.InvariantCulture)
                    : prefix + "." + rowName + "." + colName;
            return col == 0 ? prefix + "." + rowName : prefix + "." + rowName + "." + colName;
        }
    }
}
