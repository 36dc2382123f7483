// Stand-in for the host program (Microsoft Visio), NOT the real Visio interop assembly.
// Pages, selections and windows. Page is abstract; the objects are PageClass instances, as the
// add-in compares type names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Visio.StandIn;

namespace Microsoft.Office.Interop.Visio
{
    public interface IVPage
    {
        Selection CreateSelection(VisSelectionTypes SelType, VisSelectMode IterationMode = VisSelectMode.visSelModeSkipSuper, object Data = null);
    }

    public abstract class Page : IVPage
    {
        internal readonly Surface Surface;
        private readonly Shape _pageSheet;
        private readonly EventList _eventList;
        private string _name;
        private string _nameU;
        internal bool IsDeleted;

        internal Page(Document doc, string name)
        {
            Surface = new Surface(doc) { Page = this };
            _pageSheet = new Shape(Surface) { SheetOfPage = this, IdValue = 0 };
            _name = name;
            _eventList = new EventList(doc.Application, this);
        }

        public Application Application => Document.Application;

        public Document Document => Surface.Document;

        public Shapes Shapes => new Shapes(Surface);

        public Shape PageSheet => _pageSheet;

        public EventList EventList => _eventList;

        public string Name
        {
            get => _name;
            set
            {
                if (string.IsNullOrEmpty(value)) throw new COMException("A page name cannot be empty.");
                Page other = Document.Pages.FindByName(value);
                if (other != null && other != this) throw new COMException("A page named '" + value + "' already exists.");
                _name = value;
            }
        }

        public string NameU
        {
            get => _nameU ?? _name;
            set => _nameU = string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>1-based position in the document's Pages.</summary>
        public short Index => (short)(Document.Pages.IndexOf(this) + 1);

        /// <summary>0 for a foreground page.</summary>
        public short Background { get; internal set; }

        /// <summary>Whether the page grows with the drawing (set by the host or template).</summary>
        public bool AutoSize { get; set; } = true;

        /// <summary>Resizes the page to the drawing plus a quarter inch all round.</summary>
        public void AutoSizeDrawing()
        {
            if (!_drawingBounds(out double l, out double b, out double r, out double t)) return;
            _pageSheet.Store.Find("PageWidth", true).SetResult(Math.Max(1.0, (r - l) + 0.5), true);
            _pageSheet.Store.Find("PageHeight", true).SetResult(Math.Max(1.0, (t - b) + 0.5), true);
        }

        /// <summary>Moves the drawing so that its box is centred on the page.</summary>
        public void CenterDrawing()
        {
            if (!_drawingBounds(out double l, out double b, out double r, out double t)) return;
            double dx = _pageSheet.Store.Find("PageWidth", true).ResultNumber / 2 - (l + r) / 2;
            double dy = _pageSheet.Store.Find("PageHeight", true).ResultNumber / 2 - (b + t) / 2;
            CreateSelection(VisSelectionTypes.visSelTypeAll).Move(dx, dy);
        }

        private bool _drawingBounds(out double l, out double b, out double r, out double t)
        {
            Selection all = CreateSelection(VisSelectionTypes.visSelTypeAll);
            l = b = r = t = 0;
            if (all.Count == 0) return false;
            all.BoundingBox((short)VisBoundingBoxArgs.visBBoxUprightWH, out l, out b, out r, out t);
            return true;
        }

        public void Delete(short fRenumberPages)
        {
            // fRenumberPages is ignored in this stub; in Visio a nonzero value renumbers the
            // remaining pages that still carry default names after the deletion.
            Document.Pages.Remove(this);
        }

        public Selection CreateSelection(VisSelectionTypes SelType, VisSelectMode IterationMode = VisSelectMode.visSelModeSkipSuper, object Data = null)
        {
            var sel = new Selection(this, IterationMode);
            switch (SelType)
            {
                case VisSelectionTypes.visSelTypeEmpty:
                    break;
                case VisSelectionTypes.visSelTypeAll:
                    foreach (Shape s in Surface.Top) sel.Add(s, false);
                    break;
                case VisSelectionTypes.visSelTypeByMaster:
                    {
                        Master m = Data as Master;
                        if (m == null && Data is string name) m = Document.Masters.FindByName(name);
                        if (m == null) throw new ArgumentException("visSelTypeByMaster needs a Master.");
                        foreach (Shape s in Surface.Top)
                            if (s.MasterValue == m) sel.Add(s, false);
                        break;
                    }
                default:
                    throw new NotSupportedException("The stand-in does not support selection type " + SelType + ".");
            }
            return sel;
        }

        /// <summary>A new rectangle on top of the page.</summary>
        public Shape DrawRectangle(double x1, double y1, double x2, double y2)
        {
            Shape s = Surface.NewShape(null);
            Geometry.MakeRectangle(s, x1, y1, x2, y2);
            return s;
        }

        /// <summary>Drops a copy of a master or shape with its pin at (x, y).</summary>
        public Shape Drop(object ObjectToDrop, double xPos, double yPos) => Surface.DropCopy(ObjectToDrop, xPos, yPos, null);

        /// <summary>Drops objects[i] at (xy[2i], xy[2i+1]); returns the count, the IDs come back as shorts.</summary>
        public short DropManyU(ref Array ObjectsToInstance, ref Array xyArray, out Array IDArray)
        {
            int n = ObjectsToInstance.Length;
            var ids = new short[n];
            int lo = ObjectsToInstance.GetLowerBound(0), xlo = xyArray.GetLowerBound(0);
            for (int i = 0; i < n; i++)
            {
                double x = Convert.ToDouble(xyArray.GetValue(xlo + 2 * i), CultureInfo.InvariantCulture);
                double y = Convert.ToDouble(xyArray.GetValue(xlo + 2 * i + 1), CultureInfo.InvariantCulture);
                ids[i] = (short)Drop(ObjectsToInstance.GetValue(lo + i), x, y).ID;
            }
            IDArray = ids;
            return (short)n;
        }

        /// <summary>Drops objects[i] at (xy[2i], xy[2i+1]) and links it to data row rowIDs[i]; the IDs come back as Int32.</summary>
        public int DropManyLinkedU(ref Array ObjectsToInstance, ref Array xyArray, int DataRecordsetID, ref Array DataRowIDs, bool ApplyDataGraphicAfterLink, out Array ShapeIDs)
        {
            int n = ObjectsToInstance.Length;
            if (DataRowIDs.Length < n) throw new ArgumentException("One data row per object is needed.");
            var ids = new int[n];
            int lo = ObjectsToInstance.GetLowerBound(0), xlo = xyArray.GetLowerBound(0), rlo = DataRowIDs.GetLowerBound(0);
            for (int i = 0; i < n; i++)
            {
                double x = Convert.ToDouble(xyArray.GetValue(xlo + 2 * i), CultureInfo.InvariantCulture);
                double y = Convert.ToDouble(xyArray.GetValue(xlo + 2 * i + 1), CultureInfo.InvariantCulture);
                Shape s = Drop(ObjectsToInstance.GetValue(lo + i), x, y);
                s.LinkToData(DataRecordsetID, Convert.ToInt32(DataRowIDs.GetValue(rlo + i), CultureInfo.InvariantCulture), ApplyDataGraphicAfterLink);
                ids[i] = s.ID;
            }
            ShapeIDs = ids;
            return n;
        }

        /// <summary>Host API: drops a master or shape at (x, y) and links it to a data row.</summary>
        public Shape DropLinked(object masterOrShape, double x, double y, int dataRecordsetId, int dataRowId)
        {
            Shape s = Drop(masterOrShape, x, y);
            s.LinkToData(dataRecordsetId, dataRowId, false);
            return s;
        }

        /// <summary>
        /// Flags is ignored here, so flags such as visSetBlastGuards or visSetUniversalSyntax have
        /// no effect. Visio honours them when it sets the formulas.
        /// </summary>
        public short SetFormulas(ref Array SRCStream, ref Array formulaArray, short Flags) =>
            Batch.SetFormulas(Surface, _pageSheet, SRCStream, formulaArray);

        /// <summary>
        /// Only visSetBlastGuards is read from Flags, and UnitsNamesOrCodes is ignored, so the
        /// results are stored in internal units. Visio converts each result from the units given
        /// for it.
        /// </summary>
        public short SetResults(ref Array SRCStream, ref Array UnitsNamesOrCodes, ref Array ResultArray, short Flags) =>
            Batch.SetResults(Surface, _pageSheet, SRCStream, ResultArray, (Flags & (short)VisGetSetArgs.visSetBlastGuards) != 0);

        /// <summary>Results come back as boxed doubles in internal units, in stream order.</summary>
        public void GetResults(ref Array SRCStream, short Flags, ref Array UnitsNamesOrCodes, out Array ResultArray)
        {
            // Flags and UnitsNamesOrCodes are ignored, so the type and units of the results never
            // change. In Visio they select the result type, for example strings or floats, and the
            // units.
            ResultArray = Batch.GetResults(Surface, _pageSheet, SRCStream);
        }

        public void GetShapesLinkedToData(int DataRecordsetID, out Array ShapeIDs)
        {
            ShapeIDs = Surface.AllShapes().Where(s => s.Links.ContainsKey(DataRecordsetID)).Select(s => s.ID).ToArray();
        }

        public void GetShapesLinkedToDataRow(int DataRecordsetID, int DataRowID, out Array ShapeIDs)
        {
            ShapeIDs = Surface.AllShapes()
                .Where(s => s.Links.TryGetValue(DataRecordsetID, out int row) && row == DataRowID)
                .Select(s => s.ID).ToArray();
        }

        public override string ToString() => "Page " + _name;
    }

    public sealed class PageClass : Page
    {
        internal PageClass(Document doc, string name) : base(doc, name) { }
    }

    public class Pages : IEnumerable
    {
        private readonly Document _doc;
        private readonly List<Page> _pages = new List<Page>();

        internal Pages(Document doc) { _doc = doc; }

        public int Count => _pages.Count;

        /// <summary>By 1-based index or by name.</summary>
        public Page this[object index]
        {
            get
            {
                if (index is string name) return FindByName(name) ?? throw new COMException("Object name not found: " + name);
                int i = Convert.ToInt32(index, CultureInfo.InvariantCulture);
                if (i < 1 || i > _pages.Count) throw new COMException("Invalid page index " + i + ".");
                return _pages[i - 1];
            }
        }

        /// <summary>Adds a foreground page with a new default name ("Page-N").</summary>
        public Page Add()
        {
            int n = _pages.Count + 1;
            while (FindByName("Page-" + n.ToString(CultureInfo.InvariantCulture)) != null) n++;
            return AddNamed("Page-" + n.ToString(CultureInfo.InvariantCulture));
        }

        internal Page AddNamed(string name)
        {
            var p = new PageClass(_doc, name);
            _pages.Add(p);
            return p;
        }

        internal Page FindByName(string name)
        {
            foreach (Page p in _pages)
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) return p;
            foreach (Page p in _pages)
                if (string.Equals(p.NameU, name, StringComparison.OrdinalIgnoreCase)) return p;
            return null;
        }

        internal int IndexOf(Page p) => _pages.IndexOf(p);

        internal void Remove(Page p)
        {
            if (!_pages.Contains(p)) throw new COMException("The page has been deleted.");
            if (_pages.Count == 1) throw new COMException("The last page of a document cannot be deleted.");
            int idx = _pages.IndexOf(p);
            _pages.Remove(p);
            foreach (Shape s in p.Surface.Top.ToList()) s.DeleteCore();
            p.IsDeleted = true;
            foreach (Window w in _doc.Application.WindowList.Where(w => w.Document == _doc && w.PageValue == p).ToList())
                w.ShowPage(_pages[Math.Min(idx, _pages.Count - 1)]);
        }

        public IEnumerator GetEnumerator() => _pages.ToList().GetEnumerator();
    }

    /// <summary>
    /// A set of shapes of one page. Subselected shapes (visSubSelect) make their selected parent
    /// "superselected"; with visSelModeSkipSuper (the usual mode) such a parent is skipped when the
    /// selection is counted, enumerated, moved or deleted.
    /// </summary>
    public class Selection : IEnumerable
    {
        private readonly Page _page;
        private readonly VisSelectMode _mode;
        private readonly List<Shape> _items = new List<Shape>();
        private readonly HashSet<Shape> _sub = new HashSet<Shape>();

        internal Selection(Page page, VisSelectMode mode)
        {
            _page = page;
            _mode = mode == 0 ? VisSelectMode.visSelModeSkipSuper : mode;
        }

        internal void Add(Shape s, bool sub)
        {
            if (!_items.Contains(s)) _items.Add(s);
            if (sub) _sub.Add(s); else _sub.Remove(s);
        }

        internal void CopyFrom(Selection other)
        {
            _items.Clear();
            _sub.Clear();
            foreach (Shape s in other._items) Add(s, other._sub.Contains(s));
        }

        internal void Clear()
        {
            _items.Clear();
            _sub.Clear();
        }

        private bool _isSuper(Shape s) => _sub.Count > 0 && !_sub.Contains(s) && _sub.Any(o => s.IsAncestorOf(o));

        internal List<Shape> Visible
        {
            get
            {
                var list = new List<Shape>();
                foreach (Shape s in _items)
                {
                    if (s.IsDeleted) continue;
                    bool sub = _sub.Contains(s);
                    bool super = _isSuper(s);
                    switch (_mode)
                    {
                        case VisSelectMode.visSelModeOnlySuper: if (super) list.Add(s); break;
                        case VisSelectMode.visSelModeSkipSub: if (!sub) list.Add(s); break;
                        case VisSelectMode.visSelModeOnlySub: if (sub) list.Add(s); break;
                        default: if (!super) list.Add(s); break;
                    }
                }
                return list;
            }
        }

        public int Count => Visible.Count;

        /// <summary>1-based.</summary>
        public Shape this[int index]
        {
            get
            {
                List<Shape> v = Visible;
                if (index < 1 || index > v.Count) throw new COMException("Invalid selection index " + index + ".");
                return v[index - 1];
            }
        }

        public IEnumerator GetEnumerator() => Visible.GetEnumerator();

        public Page ContainingPage => _page;

        public Document Document => _page.Document;

        public Application Application => _page.Application;

        /// <summary>Adds or removes a shape (VisSelectArgs); returns the number of shapes in the selection.</summary>
        public int Select(Shape SheetObject, short SelectAction)
        {
            switch ((VisSelectArgs)SelectAction)
            {
                case VisSelectArgs.visDeselectAll:
                    Clear();
                    return 0;
                case VisSelectArgs.visSelectAll:
                    foreach (Shape s in _page.Surface.Top) Add(s, false);
                    return Count;
            }
            if (SheetObject == null) throw new ArgumentNullException(nameof(SheetObject));
            if (SheetObject.IsDeleted) throw new COMException("The shape has been deleted.");
            if (SheetObject.ContainingPage != _page) throw new COMException("The shape is not on this selection's page.");
            switch ((VisSelectArgs)SelectAction)
            {
                case VisSelectArgs.visSelect: Add(SheetObject, false); break;
                case VisSelectArgs.visSubSelect: Add(SheetObject, true); break;
                case VisSelectArgs.visDeselect:
                    _items.Remove(SheetObject);
                    _sub.Remove(SheetObject);
                    break;
                default: throw new ArgumentException("Unknown select action " + SelectAction + ".");
            }
            return Count;
        }

        public void Delete()
        {
            foreach (Shape s in Visible) if (!s.IsDeleted) s.DeleteCore();
            Clear();
        }

        /// <summary>DelFlags 1 (visDeleteHealConnectors): the connectors glued to the deleted shapes are deleted too.</summary>
        public void DeleteEx(short DelFlags)
        {
            List<Shape> glued = (DelFlags & 1) == 0 ? new List<Shape>()
                : Visible.SelectMany(s => s.SelfAndDescendants()).SelectMany(s => s.IncomingConnectors).Distinct().ToList();
            Delete();
            foreach (Shape c in glued) if (!c.IsDeleted) c.DeleteCore();
        }

        /// <summary>Moves the selected shapes (their pins; 1-D shapes: their unglued ends).</summary>
        public void Move(double dx, double dy, object UnitsNameOrCode = null)
        {
            // UnitsNameOrCode is ignored, so dx and dy are taken as internal units. Visio reads
            // the offsets in the units given.
            List<Shape> v = Visible;
            foreach (Shape s in v)
                if (!v.Any(o => o.IsAncestorOf(s)))
                    Geometry.MoveBy(s, dx, dy, false);
        }

        /// <summary>The union of the selected shapes' boxes in page coordinates (all 0 when empty).</summary>
        public void BoundingBox(short Flags, out double lpr8Left, out double lpr8Bottom, out double lpr8Right, out double lpr8Top)
        {
            // Flags is ignored, and Geometry.BoundingBox gives the same kind of box whatever is
            // asked. In Visio the flags choose which box comes back, such as extents or upright
            // width and height.
            lpr8Left = lpr8Bottom = lpr8Right = lpr8Top = 0;
            bool first = true;
            foreach (Shape s in Visible)
            {
                Geometry.BoundingBox(s, out double l, out double b, out double r, out double t);
                if (first)
                {
                    lpr8Left = l; lpr8Bottom = b; lpr8Right = r; lpr8Top = t;
                    first = false;
                }
                else
                {
                    lpr8Left = Math.Min(lpr8Left, l);
                    lpr8Bottom = Math.Min(lpr8Bottom, b);
                    lpr8Right = Math.Max(lpr8Right, r);
                    lpr8Top = Math.Max(lpr8Top, t);
                }
            }
        }

        public void BringToFront()
        {
            foreach (Shape s in Visible) s.BringToFront();
        }

        public void SendToBack()
        {
            foreach (Shape s in Visible.AsEnumerable().Reverse()) s.SendToBack();
        }
    }

    /// <summary>A drawing window: shows one page of a document and holds the user's selection.</summary>
    public class Window
    {
        private readonly Application _app;
        private readonly Document _doc;
        internal Page PageValue;
        private Selection _selection;

        internal Window(Application app, Document doc, Page page)
        {
            _app = app;
            _doc = doc;
            PageValue = page;
            _selection = new Selection(page, VisSelectMode.visSelModeSkipSuper);
        }

        public Application Application => _app;

        public Document Document => _doc;

        /// <summary>The page shown; setting it switches the page (and empties the selection).</summary>
        public Page Page
        {
            get => PageValue;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (value.Document != _doc) throw new COMException("The page belongs to another document.");
                if (value.IsDeleted) throw new COMException("The page has been deleted.");
                ShowPage(value);
            }
        }

        internal void ShowPage(Page page)
        {
            if (PageValue == page) return;
            List<Shape> before = _selection.Visible;
            PageValue = page;
            _selection = new Selection(page, VisSelectMode.visSelModeSkipSuper);
            _selectionChanged(before);
        }

        /// <summary>A snapshot of the current selection; setting it replaces the selection.</summary>
        public Selection Selection
        {
            get
            {
                var s = new Selection(PageValue, VisSelectMode.visSelModeSkipSuper);
                s.CopyFrom(_selection);
                return s;
            }
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                List<Shape> before = _selection.Visible;
                if (value.ContainingPage != PageValue) Page = value.ContainingPage;
                _selection.CopyFrom(value);
                _selectionChanged(before);
            }
        }

        public void DeselectAll()
        {
            List<Shape> before = _selection.Visible;
            _selection.Clear();
            _selectionChanged(before);
        }

        public void SelectAll()
        {
            List<Shape> before = _selection.Visible;
            foreach (Shape s in PageValue.Surface.Top) _selection.Add(s, false);
            _selectionChanged(before);
        }

        /// <summary>Raised (synchronously) after the window's selection changed.</summary>
        public event Action<Window> SelectionChanged;

        private void _selectionChanged(List<Shape> before)
        {
            if (before.SequenceEqual(_selection.Visible)) return;
            SelectionChanged?.Invoke(this);
        }

        /// <summary>Puts the selected drawing on the stand-in clipboard (StandInClipboard.Content).</summary>
        public void Copy()
        {
            List<Shape> v = _selection.Visible;
            double w = 0, h = 0;
            if (v.Count > 0)
            {
                _selection.BoundingBox((short)VisBoundingBoxArgs.visBBoxUprightWH, out double l, out double b, out double r, out double t);
                w = r - l;
                h = t - b;
            }
            // Only the shape count, the box size and the page name are kept, not the shapes
            // themselves. Visio puts the real drawing on the system clipboard.
            StandInClipboard.Content = new ClipboardDrawing(v.Count, w, h, PageValue.Name);
        }

        /// <summary>Zoom-to-fit flag; the stand-in only records it.</summary>
        public int ViewFit { get; set; }

        /// <summary>Host API: makes this the active window and raises WindowActivated.</summary>
        public void Activate() => _app.ActivateWindow(this);

        /// <summary>Host API: replaces the selection with the top-level or sub-shapes of the shown page that have these IDs.</summary>
        public void SelectShapesById(params int[] shapeIds)
        {
            var shapes = new List<Shape>();
            foreach (int id in shapeIds)
                shapes.Add(PageValue.Surface.FindById(id) ?? throw new COMException("No shape with ID " + id + " on page " + PageValue.Name + "."));
            List<Shape> before = _selection.Visible;
            _selection.Clear();
            foreach (Shape s in shapes) _selection.Add(s, false);
            _selectionChanged(before);
        }
    }
}
