// Stand-in for the host program (Microsoft Visio), NOT the real Visio interop assembly.
// Internals: the drawing surface of a page or master (its shapes and ID counter), copying shapes
// (drops, duplicates, master editing), coordinates and bounding boxes, the 4-shorts-per-cell batch
// streams, image sizes for Import, and the stand-in's clipboard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Visio.StandIn
{
    /// <summary>The shapes of one page or master.</summary>
    internal sealed class Surface
    {
        internal Document Document;
        internal Page Page;
        internal Master Master;
        internal readonly List<Shape> Top = new List<Shape>();
        private readonly Dictionary<int, Shape> _byId = new Dictionary<int, Shape>();
        private int _nextId = 1;

        internal Surface(Document doc) { Document = doc; }

        internal int AllocateId()
        {
            if (_nextId > 32767) throw new COMException("Too many shapes on this page (IDs are limited to 32767).");
            return _nextId++;
        }

        internal void Register(Shape s)
        {
            _byId[s.IdValue] = s;
            if (s.IdValue >= _nextId) _nextId = s.IdValue + 1;
        }

        internal void Unregister(Shape s)
        {
            if (_byId.TryGetValue(s.IdValue, out Shape x) && x == s) _byId.Remove(s.IdValue);
        }

        internal Shape FindById(int id) => _byId.TryGetValue(id, out Shape s) ? s : null;

        internal Shape FindByName(string name)
        {
            foreach (Shape s in Top)
                if (string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)) return s;
            foreach (Shape s in _byId.Values)
                if (string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }

        internal IEnumerable<Shape> AllShapes() => Top.ToList().SelectMany(t => t.SelfAndDescendants());

        /// <summary>A new empty 2-D shape, on top of the page or of the given group.</summary>
        internal Shape NewShape(Shape parent)
        {
            var s = new Shape(this) { IdValue = AllocateId() };
            _attach(s, parent);
            return s;
        }

        private void _attach(Shape s, Shape parent)
        {
            if (parent != null)
            {
                parent.Children.Add(s);
                s.Parent = parent;
                parent.IsGroupValue = true;
            }
            else Top.Add(s);
            Register(s);
        }

        /// <summary>Copies a shape and its subshapes onto this surface (new IDs unless keepIds).</summary>
        internal Shape CopyTree(Shape src, Shape parent, bool keepIds)
        {
            var idMap = new Dictionary<int, int>();
            Shape root = _clone(src, parent, keepIds, idMap);
            List<Shape> all = root.SelfAndDescendants().ToList();
            if (!keepIds)
                foreach (Shape s in all) s.Store.RemapSheetRefs(idMap);
            foreach (Shape s in all) s.RefreshGlue();
            return root;
        }

        private Shape _clone(Shape src, Shape parent, bool keepIds, Dictionary<int, int> idMap)
        {
            var s = new Shape(this) { IdValue = keepIds ? src.IdValue : AllocateId() };
            idMap[src.IdValue] = s.IdValue;
            s.NameValue = src.NameValue;
            s.NameUValue = src.NameUValue;
            s.MasterValue = src.MasterValue;
            s.TypeValue = src.TypeValue;
            s.IsGroupValue = src.IsGroupValue;
            s.OneDim = src.OneDim;
            s.Text = src.Text;
            s.Data1 = src.Data1;
            s.Data2 = src.Data2;
            s.Data3 = src.Data3;
            s.DataGraphic = src.DataGraphic;
            s.Store.CopyFrom(src.Store);
            _attach(s, parent);
            foreach (Shape c in src.Children.ToList())
                _clone(c, s, keepIds, idMap);
            return s;
        }

        /// <summary>Drops a copy of a master (its first shape) or of a shape at (x, y).</summary>
        internal Shape DropCopy(object objectToDrop, double x, double y, Shape parent)
        {
            Shape src;
            Master master = null;
            // Only a Master or a Shape is accepted here. Visio's Drop also takes other objects,
            // such as a Selection or a MasterShortcut.
            switch (objectToDrop)
            {
                case Master m:
                    master = m;
                    src = m.Surface.Top.FirstOrDefault() ?? throw new COMException("Master '" + m.Name + "' has no shape.");
                    break;
                case Shape sh:
                    if (sh.IsDeleted) throw new COMException("The shape has been deleted.");
                    src = sh;
                    break;
                case null:
                    throw new ArgumentNullException(nameof(objectToDrop));
                default:
                    throw new ArgumentException("Only a Master or a Shape can be dropped, not " + objectToDrop.GetType().Name + ".");
            }
            Shape copy = CopyTree(src, parent, false);
            if (master != null) copy.MasterValue = master;
            Geometry.MoveTo(copy, x, y);
            if (parent == null)
            {
                string baseName = master != null ? master.Name : BaseName(src);
                copy.NameValue = UniqueInstanceName(baseName, copy);
            }
            return copy;
        }

        internal string BaseName(Shape src)
        {
            string n = src.NameValue;
            if (n == null) return null;
            int dot = n.LastIndexOf('.');
            if (dot > 0 && dot < n.Length - 1 && n.Substring(dot + 1).All(char.IsDigit)) n = n.Substring(0, dot);
            return n;
        }

        internal string UniqueInstanceName(string baseName, Shape self)
        {
            if (baseName == null) return null;
            foreach (Shape s in Top)
                if (s != self && string.Equals(s.Name, baseName, StringComparison.OrdinalIgnoreCase))
                    return baseName + "." + self.ID.ToString(CultureInfo.InvariantCulture);
            return baseName;
        }

        /// <summary>A copy of this surface (same IDs), for editing a master.</summary>
        internal Surface CloneForEditing()
        {
            var copy = new Surface(Document) { Page = Page };
            foreach (Shape s in Top.ToList()) copy.CopyTree(s, null, true);
            copy._nextId = Math.Max(copy._nextId, _nextId);
            return copy;
        }
    }

    internal static class Geometry
    {
        private static double _n(Shape s, string cell) => s.Store.Find(cell, true).ResultNumber;

        private static bool _isSheet(Shape s) => s.SheetOfPage != null || s.SheetOfDocument != null;

        /// <summary>Local coordinates of shape s to page coordinates.</summary>
        internal static void LocalToPage(Shape s, double x, double y, out double gx, out double gy)
        {
            while (s != null && !_isSheet(s))
            {
                _toParent(s, ref x, ref y);
                s = s.Parent;
            }
            gx = x;
            gy = y;
        }

        private static void _toParent(Shape s, ref double x, ref double y)
        {
            double lx = x - _n(s, "LocPinX"), ly = y - _n(s, "LocPinY");
            if (_n(s, "FlipX") != 0) lx = -lx;
            if (_n(s, "FlipY") != 0) ly = -ly;
            double a = _n(s, "Angle");
            double c = Math.Cos(a), sn = Math.Sin(a);
            x = _n(s, "PinX") + lx * c - ly * sn;
            y = _n(s, "PinY") + lx * sn + ly * c;
        }

        /// <summary>Page coordinates to the local coordinates of shape s.</summary>
        internal static void PageToLocal(Shape s, double gx, double gy, out double lx, out double ly)
        {
            var chain = new List<Shape>();
            for (Shape p = s; p != null && !_isSheet(p); p = p.Parent) chain.Insert(0, p);
            double x = gx, y = gy;
            foreach (Shape p in chain)
            {
                double dx = x - _n(p, "PinX"), dy = y - _n(p, "PinY");
                double a = _n(p, "Angle");
                double c = Math.Cos(-a), sn = Math.Sin(-a);
                double rx = dx * c - dy * sn, ry = dx * sn + dy * c;
                if (_n(p, "FlipX") != 0) rx = -rx;
                if (_n(p, "FlipY") != 0) ry = -ry;
                x = rx + _n(p, "LocPinX");
                y = ry + _n(p, "LocPinY");
            }
            lx = x;
            ly = y;
        }

        /// <summary>The upright box around the shape in page coordinates (1-D shapes: around their ends).</summary>
        internal static void BoundingBox(Shape s, out double l, out double b, out double r, out double t)
        {
            var xs = new List<double>();
            var ys = new List<double>();
            if (s.OneDim)
            {
                foreach (var (cx, cy) in new[] { ("BeginX", "BeginY"), ("EndX", "EndY") })
                {
                    double x = _n(s, cx), y = _n(s, cy);
                    if (s.Parent != null) LocalToPage(s.Parent, x, y, out x, out y);
                    xs.Add(x);
                    ys.Add(y);
                }
            }
            else
            {
                double w = _n(s, "Width"), h = _n(s, "Height");
                foreach (var (cx, cy) in new[] { (0.0, 0.0), (w, 0.0), (w, h), (0.0, h) })
                {
                    LocalToPage(s, cx, cy, out double x, out double y);
                    xs.Add(x);
                    ys.Add(y);
                }
            }
            l = xs.Min();
            r = xs.Max();
            b = ys.Min();
            t = ys.Max();
        }

        /// <summary>Moves a dropped shape so that its pin (1-D: its middle) is at (x, y).</summary>
        internal static void MoveTo(Shape s, double x, double y)
        {
            if (s.OneDim)
            {
                double mx = (_n(s, "BeginX") + _n(s, "EndX")) / 2, my = (_n(s, "BeginY") + _n(s, "EndY")) / 2;
                MoveBy(s, x - mx, y - my, true);
            }
            else
            {
                s.Store.Find("PinX", true).SetResult(x, true);
                s.Store.Find("PinY", true).SetResult(y, true);
            }
        }

        /// <summary>Moves a shape (1-D: its unglued ends).</summary>
        internal static void MoveBy(Shape s, double dx, double dy, bool blastGuards)
        {
            if (s.OneDim)
            {
                if (s.BeginTarget == null)
                {
                    Cell bx = s.Store.Find("BeginX", true), by = s.Store.Find("BeginY", true);
                    bx.SetResult(bx.ResultNumber + dx, blastGuards);
                    by.SetResult(by.ResultNumber + dy, blastGuards);
                }
                if (s.EndTarget == null)
                {
                    Cell ex = s.Store.Find("EndX", true), ey = s.Store.Find("EndY", true);
                    ex.SetResult(ex.ResultNumber + dx, blastGuards);
                    ey.SetResult(ey.ResultNumber + dy, blastGuards);
                }
                return;
            }
            Cell px = s.Store.Find("PinX", true), py = s.Store.Find("PinY", true);
            px.SetResult(px.ResultNumber + dx, blastGuards);
            py.SetResult(py.ResultNumber + dy, blastGuards);
        }

        /// <summary>Makes s a rectangle between two corners given in its parent's coordinates.</summary>
        internal static void MakeRectangle(Shape s, double x1, double y1, double x2, double y2)
        {
            double w = Math.Abs(x2 - x1), h = Math.Abs(y2 - y1);
            s.Store.Find("Width", true).SetFormulaCore(FormulaEvaluator.FormulaNumber(w), false);
            s.Store.Find("Height", true).SetFormulaCore(FormulaEvaluator.FormulaNumber(h), false);
            s.Store.Find("PinX", true).SetFormulaCore(FormulaEvaluator.FormulaNumber((x1 + x2) / 2), false);
            s.Store.Find("PinY", true).SetFormulaCore(FormulaEvaluator.FormulaNumber((y1 + y2) / 2), false);
            string g = "Geometry" + (_nextGeometry(s) - CellNames.SecFirstGeometry + 1).ToString(CultureInfo.InvariantCulture);
            string[] xs = { "0", "Width", "Width", "0", g + ".X1" };
            string[] ys = { "0", "0", "Height", "Height", g + ".Y1" };
            for (int i = 0; i < 5; i++)
            {
                s.Store.Find(g + ".X" + (i + 1), true).SetFormulaCore(xs[i], false);
                s.Store.Find(g + ".Y" + (i + 1), true).SetFormulaCore(ys[i], false);
            }
        }

        /// <summary>Adds a geometry section tracing a rectangle (local coordinates).</summary>
        internal static void AddRectangleSection(Shape s, double x1, double y1, double x2, double y2)
        {
            string g = "Geometry" + (_nextGeometry(s) - CellNames.SecFirstGeometry + 1).ToString(CultureInfo.InvariantCulture);
            double[] xs = { x1, x2, x2, x1, x1 };
            double[] ys = { y1, y1, y2, y2, y1 };
            for (int i = 0; i < 5; i++)
            {
                s.Store.Find(g + ".X" + (i + 1), true).SetFormulaCore(FormulaEvaluator.FormulaNumber(xs[i]), false);
                s.Store.Find(g + ".Y" + (i + 1), true).SetFormulaCore(FormulaEvaluator.FormulaNumber(ys[i]), false);
            }
        }

        private static short _nextGeometry(Shape s)
        {
            short sec = CellNames.SecFirstGeometry;
            while (s.Store.GetSection(sec, false) != null) sec++;
            return sec;
        }
    }

    /// <summary>Page- and shape-level batch streams: 4 shorts per cell (sheet ID, section, row, cell).</summary>
    internal static class Batch
    {
        private static Cell _cellAt(Surface surface, Shape pageSheet, Array stream, int i)
        {
            int b = stream.GetLowerBound(0) + 4 * i;
            short sheet = Convert.ToInt16(stream.GetValue(b), CultureInfo.InvariantCulture);
            short sec = Convert.ToInt16(stream.GetValue(b + 1), CultureInfo.InvariantCulture);
            short row = Convert.ToInt16(stream.GetValue(b + 2), CultureInfo.InvariantCulture);
            short col = Convert.ToInt16(stream.GetValue(b + 3), CultureInfo.InvariantCulture);
            Shape s = sheet == 0 && pageSheet != null ? pageSheet : surface?.FindById(sheet);
            if (s == null) throw new COMException("Invalid sheet identifier " + sheet + " in stream entry " + i + ".");
            Cell c = s.Store.FindSrc(sec, row, col, true);
            if (c == null) throw new COMException("No cell (" + sec + ", " + row + ", " + col + ") in Sheet." + sheet + " (stream entry " + i + ").");
            return c;
        }

        private static int _count(Array stream)
        {
            if (stream == null || stream.Length % 4 != 0) throw new ArgumentException("The stream must hold 4 shorts per cell.");
            return stream.Length / 4;
        }

        private static object _at(Array a, int i) => a.GetValue(a.GetLowerBound(0) + i);

        internal static short SetFormulas(Surface surface, Shape pageSheet, Array stream, Array formulas)
        {
            int n = _count(stream);
            if (formulas == null || formulas.Length < n) throw new ArgumentException("One formula per cell is needed.");
            var cells = new Cell[n];
            for (int i = 0; i < n; i++) cells[i] = _cellAt(surface, pageSheet, stream, i);
            for (int i = 0; i < n; i++) cells[i].SetFormula(Convert.ToString(_at(formulas, i), CultureInfo.InvariantCulture));
            return (short)n;
        }

        /// <summary>
        /// Numbers are stored as given, in internal units. Visio's SetResults also takes a units
        /// array and converts each value by it, but this helper has no such parameter.
        /// </summary>
        internal static short SetResults(Surface surface, Shape pageSheet, Array stream, Array results, bool blastGuards)
        {
            int n = _count(stream);
            if (results == null || results.Length < n) throw new ArgumentException("One result per cell is needed.");
            var cells = new Cell[n];
            for (int i = 0; i < n; i++) cells[i] = _cellAt(surface, pageSheet, stream, i);
            for (int i = 0; i < n; i++)
            {
                object v = _at(results, i);
                if (v is string s) cells[i].SetText(s);
                else cells[i].SetResult(Convert.ToDouble(v, CultureInfo.InvariantCulture), blastGuards);
            }
            return (short)n;
        }

        /// <summary>Results as boxed doubles in internal units (the units array is not applied).</summary>
        internal static Array GetResults(Surface surface, Shape pageSheet, Array stream)
        {
            int n = _count(stream);
            var results = new object[n];
            for (int i = 0; i < n; i++) results[i] = _cellAt(surface, pageSheet, stream, i).ResultNumber;
            return results;
        }
    }

    /// <summary>Pixel size of PNG, GIF, BMP and JPEG files, turned into inches at 96 dpi.</summary>
    internal static class ImageSize
    {
        internal static void Get(string path, out double widthInches, out double heightInches)
        {
            int w = 0, h = 0;
            try
            {
                byte[] d = File.ReadAllBytes(path);
                if (d.Length > 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
                {
                    w = _be32(d, 16);
                    h = _be32(d, 20);
                }
                else if (d.Length > 10 && d[0] == (byte)'G' && d[1] == (byte)'I' && d[2] == (byte)'F')
                {
                    w = d[6] | (d[7] << 8);
                    h = d[8] | (d[9] << 8);
                }
                else if (d.Length > 26 && d[0] == (byte)'B' && d[1] == (byte)'M')
                {
                    w = BitConverter.ToInt32(d, 18);
                    h = Math.Abs(BitConverter.ToInt32(d, 22));
                }
                else if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
                {
                    int i = 2;
                    while (i + 9 < d.Length)
                    {
                        if (d[i] != 0xFF) { i++; continue; }
                        byte marker = d[i + 1];
                        if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                        int len = (d[i + 2] << 8) | d[i + 3];
                        if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        {
                            h = (d[i + 5] << 8) | d[i + 6];
                            w = (d[i + 7] << 8) | d[i + 8];
                            break;
                        }
                        i += 2 + len;
                    }
                }
            }
            catch (IOException) { }
            widthInches = w > 0 ? w / 96.0 : 1.0;
            heightInches = h > 0 ? h / 96.0 : 1.0;
        }

        private static int _be32(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
    }

    /// <summary>What a Visio Window.Copy() put on the clipboard: a drawing and its size in inches.</summary>
    public sealed class ClipboardDrawing
    {
        internal ClipboardDrawing(int shapeCount, double width, double height, string pageName)
        {
            ShapeCount = shapeCount;
            Width = width;
            Height = height;
            PageName = pageName;
        }

        public int ShapeCount { get; }
        public double Width { get; }
        public double Height { get; }
        public string PageName { get; }
    }

    /// <summary>The stand-in's own clipboard, shared by the Visio and PowerPoint stand-ins.</summary>
    public static class StandInClipboard
    {
        /// <summary>
        /// The drawing is kept only in this static property, unlike Visio's Window.Copy, which puts
        /// the data on the Windows clipboard. Other programs and the system clipboard APIs see
        /// nothing.
        /// </summary>
        public static ClipboardDrawing Content { get; internal set; }

        public static void Clear() => Content = null;
    }
}
