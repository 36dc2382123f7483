// Stand-in for the host program (Microsoft Visio), NOT the real Visio interop assembly.
// A small ShapeSheet formula engine: it parses a formula once and evaluates it on demand, so a
// cell's result always follows the cells it refers to. It understands numbers with units (8pt,
// 0.25 in, 10 mm), quoted strings with "" escapes, + - * / ^ & and comparisons, references to
// cells of the same shape (Width, Prop.owLevel, Prop.x.Format), of another shape (Sheet.5!PinX,
// a shape name!Cell), of the page (ThePage!PageWidth, Pages[name]!ThePage!PAGENAME()) and of the
// document (TheDoc!User.x), and the functions listed in FormulaParser.Known (TEXTWIDTH and
// TEXTHEIGHT approximately: half the font size per character, 1.2 times it per line). A formula
// using any other function (_XFTRIGGER, HYPERLINK, ...) is stored verbatim and keeps its last
// result. Cell.Trigger evaluates a formula whatever it holds: there QUEUEMARKEREVENT(text) queues a
// marker event and ID() is the shape's ID.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Visio.StandIn
{
    /// <summary>A point value (PNT) and the shape in whose local coordinates it is (null: the parent's).</summary>
    internal sealed class PointValue
    {
        internal readonly double X;
        internal readonly double Y;
        internal readonly Shape Sheet;

        internal PointValue(double x, double y, Shape sheet)
        {
            X = x;
            Y = y;
            Sheet = sheet;
        }

        public override string ToString() =>
            "PNT(" + X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture) + ")";
    }

    internal sealed class EvalException : Exception
    {
        internal EvalException(string message) : base(message) { }
    }

    internal enum SheetKind { SheetId, ThePage, TheDoc, PageByName, ShapeName }

    internal sealed class SheetSpec
    {
        internal SheetKind Kind;
        internal int Id;
        internal string Name;
    }

    internal abstract class Node { }

    internal sealed class NumNode : Node { internal double Value; }

    internal sealed class StrNode : Node { internal string Value; }

    internal sealed class RefNode : Node
    {
        internal List<SheetSpec> Chain;
        internal string Name;
    }

    internal sealed class FuncNode : Node
    {
        internal List<SheetSpec> Chain;
        internal string Name;
        internal List<Node> Args;
    }

    internal sealed class BinNode : Node
    {
        internal string Op;
        internal Node Left;
        internal Node Right;
    }

    internal sealed class NegNode : Node { internal Node Operand; }

    internal sealed class ParsedFormula
    {
        internal Node Root;
        internal bool Evaluable;
        internal readonly List<RefNode> Refs = new List<RefNode>();
    }

    internal static class FormulaParser
    {
        private enum T { Num, Str, Ident, PageSel, Op, LParen, RParen, Comma, Bang, End }

        private struct Tok
        {
            internal T Kind;
            internal string Text;
            internal double Num;
        }

        internal static readonly HashSet<string> Known = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "GUARD", "THEMEGUARD", "SETATREFEVAL", "SETATREFEXPR", "INDEX", "LOOKUP", "PNT", "PAR", "PNTX", "PNTY",
            "MAX", "MIN", "SUM", "IF", "IFERROR", "RGB", "PAGENAME", "NOT", "AND", "OR", "ABS", "INT", "ROUND",
            "STRSAME", "LEN", "TRUE", "FALSE", "TEXTWIDTH", "TEXTHEIGHT",
        };

        /// <summary>
        /// Visio also accepts other unit names, such as km and yd, that are missing from this
        /// table. The lexer does not read such a name as a unit. For example, "5 km" lexes as the
        /// number 5 followed by the name km. Parse then finds text left over after the expression,
        /// so Root is null and the formula is not evaluable. Visio would read the same formula as a
        /// length.
        /// </summary>
        private static readonly Dictionary<string, double> _units = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
        {
            { "in", 1.0 }, { "inch", 1.0 }, { "inches", 1.0 }, { "ft", 12.0 }, { "pt", 1.0 / 72.0 },
            { "mm", 1.0 / 25.4 }, { "cm", 1.0 / 2.54 }, { "m", 100.0 / 2.54 },
            { "deg", Math.PI / 180.0 }, { "rad", 1.0 },
        };

        internal static ParsedFormula Parse(string text)
        {
            var pf = new ParsedFormula();
            try
            {
                var toks = _lex(text);
                int pos = 0;
                bool evaluable = true;
                pf.Root = _expr(toks, ref pos, pf, ref evaluable, 0);
                if (toks[pos].Kind != T.End) throw new EvalException("Unexpected text in formula: " + text);
                pf.Evaluable = evaluable;
            }
            catch (EvalException)
            {
                pf.Root = null;
                pf.Evaluable = false;
            }
            return pf;
        }

        private static List<Tok> _lex(string s)
        {
            var list = new List<Tok>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    int start = i;
                    while (i < s.Length && char.IsDigit(s[i])) i++;
                    if (i < s.Length && s[i] == '.') { i++; while (i < s.Length && char.IsDigit(s[i])) i++; }
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E'))
                    {
                        int save = i;
                        i++;
                        if (i < s.Length && (s[i] == '+' || s[i] == '-')) i++;
                        if (i < s.Length && char.IsDigit(s[i])) { while (i < s.Length && char.IsDigit(s[i])) i++; }
                        else i = save;
                    }
                    double v = double.Parse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture);
                    // optional unit
                    int j = i;
                    while (j < s.Length && s[j] == ' ') j++;
                    int k = j;
                    while (k < s.Length && char.IsLetter(s[k])) k++;
                    if (k > j && _units.TryGetValue(s.Substring(j, k - j), out double factor)
                        && (k == s.Length || !(char.IsLetterOrDigit(s[k]) || s[k] == '_')))
                    {
                        v *= factor;
                        i = k;
                        if (i < s.Length && s[i] == '.' && string.Equals(s.Substring(j, k - j), "in", StringComparison.OrdinalIgnoreCase)
                            && (i + 1 == s.Length || !char.IsLetterOrDigit(s[i + 1])))
                            i++; // "1 in."
                    }
                    list.Add(new Tok { Kind = T.Num, Num = v });
                    continue;
                }
                if (c == '"')
                {
                    var sb = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= s.Length) throw new EvalException("Unterminated string");
                        if (s[i] == '"')
                        {
                            if (i + 1 < s.Length && s[i + 1] == '"') { sb.Append('"'); i += 2; continue; }
                            i++;
                            break;
                        }
                        sb.Append(s[i]);
                        i++;
                    }
                    list.Add(new Tok { Kind = T.Str, Text = sb.ToString() });
                    continue;
                }
                if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < s.Length)
                    {
                        char d = s[i];
                        if (char.IsLetterOrDigit(d) || d == '_') { i++; continue; }
                        if (d == '.' && i + 1 < s.Length && (char.IsLetterOrDigit(s[i + 1]) || s[i + 1] == '_')) { i++; continue; }
                        break;
                    }
                    string id = s.Substring(start, i - start);
                    if (string.Equals(id, "Pages", StringComparison.OrdinalIgnoreCase) && i < s.Length && s[i] == '[')
                    {
                        int close = s.IndexOf(']', i + 1);
                        if (close < 0) throw new EvalException("Unterminated Pages[");
                        list.Add(new Tok { Kind = T.PageSel, Text = s.Substring(i + 1, close - i - 1).Trim() });
                        i = close + 1;
                        continue;
                    }
                    list.Add(new Tok { Kind = T.Ident, Text = id });
                    continue;
                }
                switch (c)
                {
                    case '(': list.Add(new Tok { Kind = T.LParen }); i++; continue;
                    case ')': list.Add(new Tok { Kind = T.RParen }); i++; continue;
                    case ',': list.Add(new Tok { Kind = T.Comma }); i++; continue;
                    case '!': list.Add(new Tok { Kind = T.Bang }); i++; continue;
                    case '+': case '-': case '*': case '/': case '^': case '&': case '=':
                        list.Add(new Tok { Kind = T.Op, Text = c.ToString() }); i++; continue;
                    case '<':
                        if (i + 1 < s.Length && (s[i + 1] == '=' || s[i + 1] == '>')) { list.Add(new Tok { Kind = T.Op, Text = s.Substring(i, 2) }); i += 2; }
                        else { list.Add(new Tok { Kind = T.Op, Text = "<" }); i++; }
                        continue;
                    case '>':
                        if (i + 1 < s.Length && s[i + 1] == '=') { list.Add(new Tok { Kind = T.Op, Text = ">=" }); i += 2; }
                        else { list.Add(new Tok { Kind = T.Op, Text = ">" }); i++; }
                        continue;
                }
                throw new EvalException("Unexpected character '" + c + "'");
            }
            list.Add(new Tok { Kind = T.End });
            return list;
        }

        // precedence levels: 0 comparison, 1 concatenation, 2 additive, 3 multiplicative, 4 power
        private static int _level(string op)
        {
            switch (op)
            {
                case "=": case "<>": case "<": case ">": case "<=": case ">=": return 0;
                case "&": return 1;
                case "+": case "-": return 2;
                case "*": case "/": return 3;
                case "^": return 4;
            }
            return -1;
        }

        private static Node _expr(List<Tok> t, ref int p, ParsedFormula pf, ref bool ev, int level)
        {
            if (level > 4) return _unary(t, ref p, pf, ref ev);
            Node left = _expr(t, ref p, pf, ref ev, level + 1);
            while (t[p].Kind == T.Op && _level(t[p].Text) == level)
            {
                string op = t[p].Text;
                p++;
                Node right = _expr(t, ref p, pf, ref ev, level + 1);
                left = new BinNode { Op = op, Left = left, Right = right };
            }
            return left;
        }

        private static Node _unary(List<Tok> t, ref int p, ParsedFormula pf, ref bool ev)
        {
            if (t[p].Kind == T.Op && t[p].Text == "-") { p++; return new NegNode { Operand = _unary(t, ref p, pf, ref ev) }; }
            if (t[p].Kind == T.Op && t[p].Text == "+") { p++; return _unary(t, ref p, pf, ref ev); }
            return _primary(t, ref p, pf, ref ev);
        }

        private static Node _primary(List<Tok> t, ref int p, ParsedFormula pf, ref bool ev)
        {
            Tok tk = t[p];
            switch (tk.Kind)
            {
                case T.Num: p++; return new NumNode { Value = tk.Num };
                case T.Str: p++; return new StrNode { Value = tk.Text };
                case T.LParen:
                    {
                        p++;
                        Node inner = _expr(t, ref p, pf, ref ev, 0);
                        if (t[p].Kind != T.RParen) throw new EvalException("Missing )");
                        p++;
                        return inner;
                    }
                case T.Ident:
                case T.PageSel:
                    {
                        var chain = new List<SheetSpec>();
                        while (true)
                        {
                            tk = t[p];
                            if (tk.Kind == T.PageSel)
                            {
                                p++;
                                if (t[p].Kind != T.Bang) throw new EvalException("Pages[...] must be followed by !");
                                p++;
                                chain.Add(new SheetSpec { Kind = SheetKind.PageByName, Name = tk.Text });
                                continue;
                            }
                            if (tk.Kind != T.Ident) throw new EvalException("Name expected");
                            p++;
                            if (t[p].Kind == T.Bang)
                            {
                                p++;
                                chain.Add(_sheetSpec(tk.Text));
                                continue;
                            }
                            if (t[p].Kind == T.LParen)
                            {
                                p++;
                                var args = new List<Node>();
                                if (t[p].Kind != T.RParen)
                                {
                                    while (true)
                                    {
                                        args.Add(_expr(t, ref p, pf, ref ev, 0));
                                        if (t[p].Kind == T.Comma) { p++; continue; }
                                        break;
                                    }
                                }
                                if (t[p].Kind != T.RParen) throw new EvalException("Missing ) after arguments");
                                p++;
                                if (!Known.Contains(tk.Text)) ev = false;
                                return new FuncNode { Chain = chain, Name = tk.Text.ToUpperInvariant(), Args = args };
                            }
                            if (chain.Count == 0 && string.Equals(tk.Text, "TRUE", StringComparison.OrdinalIgnoreCase)) return new NumNode { Value = 1 };
                            if (chain.Count == 0 && string.Equals(tk.Text, "FALSE", StringComparison.OrdinalIgnoreCase)) return new NumNode { Value = 0 };
                            var r = new RefNode { Chain = chain, Name = tk.Text };
                            pf.Refs.Add(r);
                            return r;
                        }
                    }
            }
            throw new EvalException("Unexpected token");
        }

        private static SheetSpec _sheetSpec(string id)
        {
            if (id.StartsWith("Sheet.", StringComparison.OrdinalIgnoreCase)
                && int.TryParse(id.Substring(6), NumberStyles.None, CultureInfo.InvariantCulture, out int n))
                return new SheetSpec { Kind = SheetKind.SheetId, Id = n };
            if (string.Equals(id, "ThePage", StringComparison.OrdinalIgnoreCase)) return new SheetSpec { Kind = SheetKind.ThePage };
            if (string.Equals(id, "TheDoc", StringComparison.OrdinalIgnoreCase)) return new SheetSpec { Kind = SheetKind.TheDoc };
            return new SheetSpec { Kind = SheetKind.ShapeName, Name = id };
        }
    }

    internal static class FormulaEvaluator
    {
        private struct Ctx
        {
            internal Shape Sheet;
            internal Page Page;
        }

        internal static object Evaluate(ParsedFormula pf, Shape sheet)
        {
            if (pf.Root == null) throw new EvalException("Formula not parsed");
            return _eval(pf.Root, new Ctx { Sheet = sheet, Page = sheet.ContainingPage });
        }

        /// <summary>The sheet a chain of sheet references leads to (used by Dependents too).</summary>
        internal static Shape ResolveSheet(List<SheetSpec> chain, Shape sheet)
        {
            var ctx = _resolve(chain, new Ctx { Sheet = sheet, Page = sheet.ContainingPage });
            return ctx.Sheet;
        }

        private static Ctx _resolve(List<SheetSpec> chain, Ctx ctx)
        {
            foreach (SheetSpec spec in chain)
            {
                switch (spec.Kind)
                {
                    case SheetKind.PageByName:
                        {
                            Document doc = ctx.Sheet.Document ?? throw new EvalException("No document");
                            Page pg = doc.Pages.FindByName(spec.Name) ?? throw new EvalException("No page " + spec.Name);
                            ctx.Page = pg;
                            ctx.Sheet = pg.PageSheet;
                            break;
                        }
                    case SheetKind.ThePage:
                        if (ctx.Page == null) throw new EvalException("No page");
                        ctx.Sheet = ctx.Page.PageSheet;
                        break;
                    case SheetKind.TheDoc:
                        ctx.Sheet = (ctx.Sheet.Document ?? throw new EvalException("No document")).DocumentSheet;
                        break;
                    case SheetKind.SheetId:
                        {
                            Surface surface = ctx.Page != null ? ctx.Page.Surface : ctx.Sheet.Surface;
                            ctx.Sheet = surface?.FindById(spec.Id) ?? throw new EvalException("No shape Sheet." + spec.Id);
                            break;
                        }
                    case SheetKind.ShapeName:
                        {
                            Surface surface = ctx.Page != null ? ctx.Page.Surface : ctx.Sheet.Surface;
                            ctx.Sheet = surface?.FindByName(spec.Name) ?? throw new EvalException("No shape " + spec.Name);
                            break;
                        }
                }
            }
            return ctx;
        }

        private static object _eval(Node n, Ctx ctx)
        {
            switch (n)
            {
                case NumNode num: return num.Value;
                case StrNode str: return str.Value;
                case NegNode neg: return -ToNumber(_eval(neg.Operand, ctx));
                case RefNode r:
                    {
                        Ctx c = _resolve(r.Chain, ctx);
                        Cell cell = c.Sheet.Store.Find(r.Name, true);
                        if (cell == null)
                        {
                            if (string.Equals(r.Name, "TheText", StringComparison.OrdinalIgnoreCase)) return c.Sheet.Text ?? "";
                            throw new EvalException("No cell " + r.Name);
                        }
                        return cell.GetValue();
                    }
                case BinNode b: return _binary(b, ctx);
                case FuncNode f: return _func(f, _resolve(f.Chain, ctx));
            }
            throw new EvalException("Bad node");
        }

        private static object _binary(BinNode b, Ctx ctx)
        {
            object l = _eval(b.Left, ctx);
            object r = _eval(b.Right, ctx);
            switch (b.Op)
            {
                case "+": return ToNumber(l) + ToNumber(r);
                case "-": return ToNumber(l) - ToNumber(r);
                case "*": return ToNumber(l) * ToNumber(r);
                case "/":
                    {
                        double d = ToNumber(r);
                        if (d == 0) throw new EvalException("Division by zero");
                        return ToNumber(l) / d;
                    }
                case "^": return Math.Pow(ToNumber(l), ToNumber(r));
                case "&": return ToText(l) + ToText(r);
            }
            int cmp;
            if (l is string || r is string)
                cmp = string.Compare(ToText(l), ToText(r), StringComparison.OrdinalIgnoreCase);
            else
                cmp = ToNumber(l).CompareTo(ToNumber(r));
            bool res;
            switch (b.Op)
            {
                case "=": res = cmp == 0; break;
                case "<>": res = cmp != 0; break;
                case "<": res = cmp < 0; break;
                case ">": res = cmp > 0; break;
                case "<=": res = cmp <= 0; break;
                default: res = cmp >= 0; break;
            }
            return res ? 1.0 : 0.0;
        }

        private static object _arg(FuncNode f, int i, Ctx ctx)
        {
            if (i >= f.Args.Count) throw new EvalException(f.Name + " needs more arguments");
            return _eval(f.Args[i], ctx);
        }

        private static object _func(FuncNode f, Ctx ctx)
        {
            switch (f.Name)
            {
                case "GUARD":
                case "THEMEGUARD":
                case "SETATREFEVAL":
                    return _arg(f, 0, ctx);
                case "SETATREFEXPR":
                    return f.Args.Count == 0 ? 0.0 : _arg(f, 0, ctx);
                case "TRUE": return 1.0;
                case "FALSE": return 0.0;
                case "INDEX":
                    {
                        int idx = (int)Math.Floor(ToNumber(_arg(f, 0, ctx)));
                        string list = ToText(_arg(f, 1, ctx));
                        string delim = f.Args.Count > 2 ? ToText(_arg(f, 2, ctx)) : ";";
                        string[] items = delim.Length == 0 ? new[] { list } : list.Split(new[] { delim }, StringSplitOptions.None);
                        if (idx >= 0 && idx < items.Length) return items[idx];
                        return f.Args.Count > 3 ? _arg(f, 3, ctx) : "";
                    }
                case "LOOKUP":
                    {
                        string key = ToText(_arg(f, 0, ctx));
                        string list = ToText(_arg(f, 1, ctx));
                        string delim = f.Args.Count > 2 ? ToText(_arg(f, 2, ctx)) : ";";
                        string[] items = delim.Length == 0 ? new[] { list } : list.Split(new[] { delim }, StringSplitOptions.None);
                        for (int i = 0; i < items.Length; i++)
                            if (string.Equals(items[i], key, StringComparison.OrdinalIgnoreCase)) return (double)i;
                        return -1.0;
                    }
                case "PNT":
                    {
                        double x = ToNumber(_arg(f, 0, ctx));
                        double y = ToNumber(_arg(f, 1, ctx));
                        return new PointValue(x, y, _firstRefSheet(f.Args[0], ctx) ?? ctx.Sheet);
                    }
                case "PAR":
                    {
                        object v = _arg(f, 0, ctx);
                        if (!(v is PointValue p)) throw new EvalException("PAR needs a point");
                        if (p.Sheet == null) return p;
                        Geometry.LocalToPage(p.Sheet, p.X, p.Y, out double gx, out double gy);
                        Shape parent = ctx.Sheet.ContainingShape;
                        if (parent != null) Geometry.PageToLocal(parent, gx, gy, out gx, out gy);
                        return new PointValue(gx, gy, null);
                    }
                case "PNTX":
                    {
                        object v = _arg(f, 0, ctx);
                        return v is PointValue p ? p.X : ToNumber(v);
                    }
                case "PNTY":
                    {
                        object v = _arg(f, 0, ctx);
                        return v is PointValue p ? p.Y : ToNumber(v);
                    }
                case "MAX":
                case "MIN":
                case "SUM":
                    {
                        if (f.Args.Count == 0) throw new EvalException(f.Name + " needs arguments");
                        double acc = f.Name == "SUM" ? 0 : ToNumber(_arg(f, 0, ctx));
                        for (int i = f.Name == "SUM" ? 0 : 1; i < f.Args.Count; i++)
                        {
                            double v = ToNumber(_arg(f, i, ctx));
                            acc = f.Name == "MAX" ? Math.Max(acc, v) : f.Name == "MIN" ? Math.Min(acc, v) : acc + v;
                        }
                        return acc;
                    }
                case "IF":
                    return ToNumber(_arg(f, 0, ctx)) != 0 ? _arg(f, 1, ctx) : (f.Args.Count > 2 ? _arg(f, 2, ctx) : 0.0);
                case "IFERROR":
                    try { return _arg(f, 0, ctx); }
                    catch (EvalException) { return _arg(f, 1, ctx); }
                case "RGB":
                    {
                        Document doc = ctx.Sheet.Document ?? throw new EvalException("RGB needs a document");
                        int r = (int)ToNumber(_arg(f, 0, ctx)), g = (int)ToNumber(_arg(f, 1, ctx)), b = (int)ToNumber(_arg(f, 2, ctx));
                        return (double)doc.Colors.IndexOf(r, g, b, true);
                    }
                case "PAGENAME":
                    if (ctx.Page == null) throw new EvalException("No page");
                    return ctx.Page.Name;
                case "NOT": return ToNumber(_arg(f, 0, ctx)) == 0 ? 1.0 : 0.0;
                case "AND":
                    for (int i = 0; i < f.Args.Count; i++) if (ToNumber(_arg(f, i, ctx)) == 0) return 0.0;
                    return 1.0;
                case "OR":
                    for (int i = 0; i < f.Args.Count; i++) if (ToNumber(_arg(f, i, ctx)) != 0) return 1.0;
                    return 0.0;
                case "ABS": return Math.Abs(ToNumber(_arg(f, 0, ctx)));
                case "INT": return Math.Floor(ToNumber(_arg(f, 0, ctx)));
                // The digits argument is clamped to the range 0 to 15, so a negative value rounds
                // to a whole number. For example, ROUND(123.654,-1) gives 124 here. Visio rounds
                // to the left of the decimal point for negative digits and gives 120.
                case "ROUND":
                    {
                        int digits = f.Args.Count > 1 ? (int)ToNumber(_arg(f, 1, ctx)) : 0;
                        return Math.Round(ToNumber(_arg(f, 0, ctx)), Math.Max(0, Math.Min(15, digits)), MidpointRounding.AwayFromZero);
                    }
                case "STRSAME":
                    {
                        bool ignoreCase = f.Args.Count > 2 && ToNumber(_arg(f, 2, ctx)) != 0;
                        return string.Equals(ToText(_arg(f, 0, ctx)), ToText(_arg(f, 1, ctx)),
                            ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) ? 1.0 : 0.0;
                    }
                case "LEN": return (double)ToText(_arg(f, 0, ctx)).Length;
                case "TEXTWIDTH":
                case "TEXTHEIGHT":
                    return _textExtent(f, ctx);
                case "ID": return (double)ctx.Sheet.ID;
                case "QUEUEMARKEREVENT":
                    return (double)(ctx.Sheet.Application ?? throw new EvalException("No application")).QueueMarkerEvent(ToText(_arg(f, 0, ctx)));
            }
            throw new EvalException("Unknown function " + f.Name);
        }

        // Approximate text extents: a character is half the font size wide, a line 1.2 times it high.
        private static double _textExtent(FuncNode f, Ctx ctx)
        {
            string text = ToText(_arg(f, 0, ctx));
            Shape s = ctx.Sheet;
            double size = s.Store.Find("Char.Size", true).ResultNumber;
            double mx = s.Store.Find("LeftMargin", true).ResultNumber + s.Store.Find("RightMargin", true).ResultNumber;
            double my = s.Store.Find("TopMargin", true).ResultNumber + s.Store.Find("BottomMargin", true).ResultNumber;
            string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            double charW = size * 0.5;
            if (f.Name == "TEXTWIDTH")
            {
                double w = lines.Max(l => l.Length) * charW;
                if (f.Args.Count > 1) w = Math.Min(w, Math.Max(0, ToNumber(_arg(f, 1, ctx)) - mx));
                return w + mx;
            }
            double avail = f.Args.Count > 1 ? ToNumber(_arg(f, 1, ctx)) - mx : double.MaxValue;
            double count = 0;
            foreach (string l in lines)
                count += avail > charW ? Math.Max(1, Math.Ceiling(l.Length * charW / avail)) : 1;
            return count * size * 1.2 + my;
        }

        private static Shape _firstRefSheet(Node n, Ctx ctx)
        {
            switch (n)
            {
                case RefNode r: return _resolve(r.Chain, ctx).Sheet;
                case NegNode neg: return _firstRefSheet(neg.Operand, ctx);
                case BinNode b: return _firstRefSheet(b.Left, ctx) ?? _firstRefSheet(b.Right, ctx);
                case FuncNode f:
                    foreach (Node a in f.Args)
                    {
                        Shape s = _firstRefSheet(a, ctx);
                        if (s != null) return s;
                    }
                    return null;
            }
            return null;
        }

        internal static double ToNumber(object v)
        {
            switch (v)
            {
                case double d: return d;
                case string s:
                    if (s.Length == 0) return 0;
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double r)) return r;
                    throw new EvalException("Not a number: " + s);
                case PointValue p: return p.X;
                case null: return 0;
            }
            return Convert.ToDouble(v, CultureInfo.InvariantCulture);
        }

        internal static string ToText(object v)
        {
            switch (v)
            {
                case string s: return s;
                case double d: return FormatNumber(d);
                case null: return "";
            }
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>A number as result text: formatted like double.ToString() so it matches the callers' own ToString() of data values.</summary>
        internal static string FormatNumber(double d) => d.ToString(CultureInfo.CurrentCulture);

        /// <summary>A number as formula text (invariant, round-trips).</summary>
        internal static string FormulaNumber(double d) => d.ToString("R", CultureInfo.InvariantCulture);
    }
}
