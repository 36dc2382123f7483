// Stand-in for the host program (Microsoft Visio), NOT the real Visio interop assembly.
// Shapes (also used as page sheets and document sheets), the Shapes collection, glue (Connect /
// Connects) and the Hyperlink rows of a shape. A shape keeps its identity for its whole life; its
// ID is unique on its page (or master) and never reused there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Visio.StandIn;

namespace Microsoft.Office.Interop.Visio
{
    public class Shape
    {
        internal readonly CellStore Store;
        internal Surface Surface;              // page or master the shape lives on (page sheets: their page)
        internal Shape Parent;                 // containing group
        internal readonly List<Shape> Children = new List<Shape>();
        internal Page SheetOfPage;             // set on page sheets
        internal Document SheetOfDocument;     // set on document sheets
        internal int IdValue;
        internal string NameValue;             // null: the shape is called by its NameID
        internal string NameUValue;
        internal Master MasterValue;
        internal short TypeValue = (short)VisShapeTypes.visTypeShape;
        internal bool IsGroupValue;
        internal bool OneDim;
        private string _text = "";
        private bool _deleted;
        internal readonly Dictionary<int, int> Links = new Dictionary<int, int>();
        internal Shape BeginTarget;
        internal Shape EndTarget;
        internal readonly List<Shape> IncomingConnectors = new List<Shape>();

        internal Shape(Surface surface)
        {
            Surface = surface;
            Store = new CellStore(this);
        }

        // ---------------- identity, names, type ----------------

        public int ID => IdValue;

        public string NameID => SheetOfPage != null ? "ThePage" : SheetOfDocument != null ? "TheDoc" : "Sheet." + IdValue.ToString(CultureInfo.InvariantCulture);

        public string Name
        {
            get => NameValue ?? NameID;
            set => NameValue = string.IsNullOrEmpty(value) ? null : value;
        }

        public string NameU
        {
            get => NameUValue ?? Name;
            set => NameUValue = string.IsNullOrEmpty(value) ? null : value;
        }

        public short Type
        {
            get
            {
                if (SheetOfPage != null) return (short)VisShapeTypes.visTypePage;
                if (SheetOfDocument != null) return (short)VisShapeTypes.visTypeDoc;
                if (IsGroupValue || Children.Count > 0) return (short)VisShapeTypes.visTypeGroup;
                return TypeValue;
            }
        }

        /// <summary>visStatDeleted once the shape has been deleted, else 0.</summary>
        public short Stat => _deleted ? (short)VisStatCodes.visStatDeleted : (short)VisStatCodes.visStatNormal;

        public string Text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public string Data1 { get; set; } = "";
        public string Data2 { get; set; } = "";
        public string Data3 { get; set; } = "";

        /// <summary>The master this shape is an instance of (null for drawn shapes).</summary>
        public Master Master => MasterValue;

        public Master DataGraphic { get; set; }

        public Application Application => Document?.Application;

        public Document Document => SheetOfDocument ?? Surface?.Document;

        public Page ContainingPage => SheetOfPage ?? Surface?.Page;

        public Shape ContainingShape => Parent;

        public Shapes Shapes => new Shapes(this);

        // ---------------- cells ----------------

        /// <summary>Not in the Visio type library: shape["Width"] is the same as shape.Cells["Width"].</summary>
        public Cell this[string cellName] => get_Cells(cellName);

        public Cell get_Cells(string localeSpecificCellName) => _cell(localeSpecificCellName);

        public Cell get_CellsU(string cellName) => _cell(cellName);

        public IndexedProperty<string, Cell> Cells => new IndexedProperty<string, Cell>(_cell);

        public IndexedProperty<string, Cell> CellsU => new IndexedProperty<string, Cell>(_cell);

        public Cell get_CellsSRC(short Section, short Row, short Column)
        {
            Cell c = Store.FindSrc(Section, Row, Column, true);
            if (c == null)
                throw new COMException("Unexpected end of file: no cell at (" + Section + ", " + Row + ", " + Column + ") of " + Name + ".");
            return c;
        }

        public IndexedProperty<short, short, short, Cell> CellsSRC => new IndexedProperty<short, short, short, Cell>(get_CellsSRC);

        /// <summary>
        /// fExistsLocally is ignored here, and the same holds for get_CellExistsU below; in Visio a
        /// nonzero value counts only cells the shape holds locally, not cells inherited from its
        /// master.
        /// </summary>
        public short get_CellExists(string localeSpecificCellName, short fExistsLocally) => Store.Exists(localeSpecificCellName) ? (short)-1 : (short)0;

        public short get_CellExistsU(string cellName, short fExistsLocally) => Store.Exists(cellName) ? (short)-1 : (short)0;

        public IndexedProperty<short, short> RowCount => new IndexedProperty<short, short>(Store.RowCount);

        public IndexedProperty<short, Section> Section => new IndexedProperty<short, Section>(i => new Section(this, i));

        public IndexedProperty<short, short, short> SectionExists =>
            new IndexedProperty<short, short, short>((sec, local) => Store.SectionExists(sec) ? (short)-1 : (short)0);

        /// <summary>Adds a named row (Prop, User, Hyperlink, Connections) and returns its index.</summary>
        public short AddNamedRow(short Section, string RowName, short RowTag) => Store.AddRow(Section, RowName);

        public void DeleteRow(short Section, short Row) => Store.DeleteRow(Section, Row);

        private Cell _cell(string name)
        {
            Cell c = Store.Find(name, true);
            if (c == null)
                throw new COMException("Unexpected end of file: shape " + Name + " has no cell '" + name + "'.");
            return c;
        }

        /// <summary>Batch read, 4 shorts per cell (sheet ID, section, row, cell) as the add-in builds the stream.</summary>
        public void GetResults(ref Array SRCStream, short Flags, ref Array UnitsNamesOrCodes, out Array ResultArray)
        {
            // Flags and UnitsNamesOrCodes are ignored, and the stream is read as four shorts per
            // cell; Visio's Shape.GetResults takes three shorts per cell (section, row, cell) and
            // uses Flags to choose the result type and the units array to convert the results.
            ResultArray = Batch.GetResults(Surface, this, SRCStream);
        }

        // ---------------- geometry ----------------

        public void BoundingBox(short Flags, out double lpr8Left, out double lpr8Bottom, out double lpr8Right, out double lpr8Top)
        {
            // Flags is ignored here, while in Visio it chooses what the box covers and how it is
            // measured.
            Geometry.BoundingBox(this, out lpr8Left, out lpr8Bottom, out lpr8Right, out lpr8Top);
        }

        /// <summary>Shapes on the page in the given spatial relation to this one (contain: inside this shape's box).</summary>
        public IndexedProperty<short, double, short, Selection> SpatialNeighbors =>
            new IndexedProperty<short, double, short, Selection>(_spatialNeighbors);

        private Selection _spatialNeighbors(short relation, double tolerance, short flags)
        {
            Page page = ContainingPage;
            if (page == null) throw new COMException("The shape is not on a page.");
            var sel = new Selection(page, VisSelectMode.visSelModeSkipSuper);
            Geometry.BoundingBox(this, out double l, out double b, out double r, out double t);
            foreach (Shape s in page.Surface.Top.ToList())
            {
                if (s == this || s.IsAncestorOf(this) || this.IsAncestorOf(s)) continue;
                Geometry.BoundingBox(s, out double sl, out double sb, out double sr, out double st);
                bool hit = false;
                // The relation is matched only as one single code, and flags is ignored; Visio
                // accepts a combination of relation codes and uses flags for options such as
                // including hidden shapes, whereas here a combined code matches nothing.
                switch ((VisSpatialRelationCodes)relation)
                {
                    case VisSpatialRelationCodes.visSpatialContain:
                        hit = sl >= l - tolerance && sr <= r + tolerance && sb >= b - tolerance && st <= t + tolerance;
                        break;
                    case VisSpatialRelationCodes.visSpatialContainedIn:
                        hit = l >= sl - tolerance && r <= sr + tolerance && b >= sb - tolerance && t <= st + tolerance;
                        break;
                    case VisSpatialRelationCodes.visSpatialOverlap:
                        hit = sl < r + tolerance && sr > l - tolerance && sb < t + tolerance && st > b - tolerance;
                        break;
                    case VisSpatialRelationCodes.visSpatialTouching:
                        hit = sl <= r + tolerance && sr >= l - tolerance && sb <= t + tolerance && st >= b - tolerance
                              && !(sl < r - tolerance && sr > l + tolerance && sb < t - tolerance && st > b + tolerance);
                        break;
                }
                if (hit) sel.Add(s, false);
            }
            return sel;
        }

        // ---------------- glue ----------------

        /// <summary>The glue of this 1-D shape's ends (begin first).</summary>
        public Connects Connects
        {
            get
            {
                var list = new List<Connect>();
                if (BeginTarget != null) list.Add(new Connect(this, (short)VisFromParts.visBegin, BeginTarget));
                if (EndTarget != null) list.Add(new Connect(this, (short)VisFromParts.visEnd, EndTarget));
                return new Connects(list);
            }
        }

        /// <summary>The ends of connectors glued to this shape.</summary>
        public Connects FromConnects
        {
            get
            {
                var list = new List<Connect>();
                foreach (Shape c in IncomingConnectors)
                {
                    if (c.BeginTarget == this) list.Add(new Connect(c, (short)VisFromParts.visBegin, this));
                    if (c.EndTarget == this) list.Add(new Connect(c, (short)VisFromParts.visEnd, this));
                }
                return new Connects(list);
            }
        }

        /// <summary>IDs of the shapes at the other end of connectors glued to this shape (outgoing: this shape is at the begin).</summary>
        public Array ConnectedShapes(VisConnectedShapesFlags Flags, string CategoryFilter)
        {
            // CategoryFilter is ignored here; in Visio a nonempty filter limits the result to
            // shapes of that category.
            var ids = new List<int>();
            foreach (Shape c in IncomingConnectors)
            {
                bool outgoing = Flags != VisConnectedShapesFlags.visConnectedShapesIncomingNodes;
                bool incoming = Flags != VisConnectedShapesFlags.visConnectedShapesOutgoingNodes;
                if (outgoing && c.BeginTarget == this && c.EndTarget != null && c.EndTarget != this && !ids.Contains(c.EndTarget.ID))
                    ids.Add(c.EndTarget.ID);
                if (incoming && c.EndTarget == this && c.BeginTarget != null && c.BeginTarget != this && !ids.Contains(c.BeginTarget.ID))
                    ids.Add(c.BeginTarget.ID);
            }
            return ids.ToArray();
        }

        private static readonly Regex _glueRef = new Regex(@"Sheet\.(\d+)!Connections\.", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        internal Shape GlueTargetOf(string formula)
        {
            if (string.IsNullOrEmpty(formula) || Surface == null) return null;
            if (formula.IndexOf("PAR(", StringComparison.OrdinalIgnoreCase) < 0 || formula.IndexOf("PNT(", StringComparison.OrdinalIgnoreCase) < 0)
                return null;
            Match m = _glueRef.Match(formula);
            if (!m.Success) return null;
            Shape target = Surface.FindById(int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture));
            return target == this ? null : target;
        }

        internal void SetGlue(bool begin, Shape target)
        {
            Shape old = begin ? BeginTarget : EndTarget;
            if (old == target) return;
            if (begin) BeginTarget = target; else EndTarget = target;
            if (old != null && old.BeginTargetOrEndIs(this) == false)
                old.IncomingConnectors.Remove(this);
            if (target != null && !target.IncomingConnectors.Contains(this))
                target.IncomingConnectors.Add(this);
        }

        private bool BeginTargetOrEndIs(Shape connector) => connector.BeginTarget == this || connector.EndTarget == this;

        /// <summary>Called after a cell's formula or result was written.</summary>
        internal void OnCellChanged(Cell c)
        {
            if (c.RowData.Section.Index != CellNames.SecObject || c.RowData.FixedIndex != CellNames.RowXForm1D) return;
            if (c.Col > 3) return;
            bool begin = c.Col <= 1;
            SetGlue(begin, GlueTargetOf(c.Formula));
        }

        /// <summary>Re-reads the glue of both ends from the Begin/End formulas (after a copy).</summary>
        internal void RefreshGlue()
        {
            Cell bx = Store.FindSrc(CellNames.SecObject, CellNames.RowXForm1D, 0, false);
            Cell ex = Store.FindSrc(CellNames.SecObject, CellNames.RowXForm1D, 2, false);
            SetGlue(true, bx == null ? null : GlueTargetOf(bx.Formula));
            SetGlue(false, ex == null ? null : GlueTargetOf(ex.Formula));
        }

        /// <summary>Turns the ends glued to target into fixed points (target is being deleted).</summary>
        internal void FreezeGlueTo(Shape target)
        {
            for (int end = 0; end < 2; end++)
            {
                bool begin = end == 0;
                if ((begin ? BeginTarget : EndTarget) != target) continue;
                Cell x = Store.FindSrc(CellNames.SecObject, CellNames.RowXForm1D, (short)(begin ? 0 : 2), true);
                Cell y = Store.FindSrc(CellNames.SecObject, CellNames.RowXForm1D, (short)(begin ? 1 : 3), true);
                double xv = x.ResultNumber, yv = y.ResultNumber;
                x.SetFormulaCore(FormulaEvaluator.FormulaNumber(xv), false);
                y.SetFormulaCore(FormulaEvaluator.FormulaNumber(yv), false);
                SetGlue(begin, null);
            }
        }

        // ---------------- data links ----------------

        public void LinkToData(int DataRecordsetID, int DataRowID, bool ApplyDataGraphic)
        {
            Document doc = Document ?? throw new COMException("The shape is not in a document.");
            DataRecordset rs = doc.DataRecordsets.FindById(DataRecordsetID) ?? throw new COMException("No data recordset with ID " + DataRecordsetID + ".");
            if (!rs.HasRow(DataRowID)) throw new COMException("No data row " + DataRowID + " in recordset " + DataRecordsetID + ".");
            // ApplyDataGraphic is ignored; in Visio a true value also applies the data graphic to
            // the shape.
            Links[DataRecordsetID] = DataRowID;
            FillFromDataRow(rs, DataRowID);
        }

        public int GetLinkedDataRow(int DataRecordsetID)
        {
            if (Links.TryGetValue(DataRecordsetID, out int row)) return row;
            throw new COMException("The shape is not linked to data recordset " + DataRecordsetID + ".");
        }

        public void GetLinkedDataRecordsetIDs(out Array DataRecordsetIDs)
        {
            DataRecordsetIDs = Links.Keys.OrderBy(k => k).ToArray();
        }

        /// <summary>Writes the row's values into the Prop rows whose Label equals a column name.</summary>
        internal void FillFromDataRow(DataRecordset rs, int rowId)
        {
            object[] values = rs.RowValues(rowId);
            if (values == null) return;
            SectionData props = Store.GetSection(CellNames.SecProp, false);
            if (props == null) return;
            for (int i = 0; i < rs.ColumnNames.Count && i < values.Length; i++)
            {
                string col = rs.ColumnNames[i];
                foreach (RowData row in props.Rows.ToList())
                {
                    if (!row.Cells.TryGetValue((short)VisCellIndices.visCustPropsLabel, out Cell label)) continue;
                    if (!string.Equals(FormulaEvaluator.ToText(label.Value), col, StringComparison.OrdinalIgnoreCase)) continue;
                    if (!row.Cells.TryGetValue((short)VisCellIndices.visCustPropsValue, out Cell value)) continue;
                    object v = values[i];
                    if (v == null || v is DBNull) value.SetFormula("");
                    else if (v is double d) value.SetFormula(FormulaEvaluator.FormulaNumber(d));
                    else value.SetText(Convert.ToString(v, CultureInfo.InvariantCulture));
                }
            }
        }

        // ---------------- drawing, dropping, deleting ----------------

        /// <summary>On a group: draws a rectangle subshape (local coordinates). On other shapes: adds a geometry section.</summary>
        public Shape DrawRectangle(double x1, double y1, double x2, double y2)
        {
            _checkAlive();
            if (Type == (short)VisShapeTypes.visTypeGroup && Surface != null)
            {
                Shape s = Surface.NewShape(this);
                Geometry.MakeRectangle(s, x1, y1, x2, y2);
                return s;
            }
            Geometry.AddRectangleSection(this, x1, y1, x2, y2);
            return this;
        }

        /// <summary>Drops a copy of a master or shape into this group at local (x, y).</summary>
        public Shape Drop(object ObjectToDrop, double x, double y)
        {
            _checkAlive();
            if (Surface == null) throw new COMException("Cannot drop onto this sheet.");
            IsGroupValue = true;
            return Surface.DropCopy(ObjectToDrop, x, y, this);
        }

        /// <summary>A copy of this shape at the same place, on top.</summary>
        public Shape Duplicate()
        {
            _checkAlive();
            if (Surface == null) throw new COMException("Cannot duplicate this sheet.");
            Shape copy = Surface.CopyTree(this, Parent, false);
            if (Parent == null) copy.NameValue = Surface.UniqueInstanceName(Surface.BaseName(this), copy);
            return copy;
        }

        /// <summary>Imports an image file as a subshape of this shape, sized from the image (96 dpi).</summary>
        public Shape Import(string FileName)
        {
            _checkAlive();
            if (!File.Exists(FileName)) throw new FileNotFoundException("Cannot import " + FileName, FileName);
            if (Surface == null) throw new COMException("Cannot import into this sheet.");
            ImageSize.Get(FileName, out double w, out double h);
            Shape s = Surface.NewShape(this);
            s.TypeValue = (short)VisShapeTypes.visTypeForeignObject;
            s.Store.Find("Width", true).SetFormulaCore(FormulaEvaluator.FormulaNumber(w), false);
            s.Store.Find("Height", true).SetFormulaCore(FormulaEvaluator.FormulaNumber(h), false);
            s.Store.Find("PinX", true).SetFormulaCore(FormulaEvaluator.FormulaNumber(Store.Find("Width", true).ResultNumber / 2), false);
            s.Store.Find("PinY", true).SetFormulaCore(FormulaEvaluator.FormulaNumber(Store.Find("Height", true).ResultNumber / 2), false);
            Geometry.AddRectangleSection(s, 0, 0, w, h);
            s.Data1 = Path.GetFullPath(FileName);
            return s;
        }

        public void Delete()
        {
            _checkAlive();
            if (SheetOfPage != null || SheetOfDocument != null) throw new COMException("A page or document sheet cannot be deleted.");
            DeleteCore();
        }

        internal void DeleteCore()
        {
            if (_deleted) return;
            foreach (Shape d in SelfAndDescendants().Reverse().ToList())
            {
                foreach (Shape c in d.IncomingConnectors.ToList())
                    c.FreezeGlueTo(d);
                d.SetGlue(true, null);
                d.SetGlue(false, null);
                d._deleted = true;
                d.Links.Clear();
                Surface?.Unregister(d);
            }
            if (Parent != null) Parent.Children.Remove(this);
            else Surface?.Top.Remove(this);
        }

        public void SendToBack() => _reorder(true);

        public void BringToFront() => _reorder(false);

        private void _reorder(bool toBack)
        {
            _checkAlive();
            List<Shape> list = Parent != null ? Parent.Children : Surface?.Top;
            if (list == null || !list.Remove(this)) return;
            if (toBack) list.Insert(0, this); else list.Add(this);
        }

        private void _checkAlive()
        {
            if (_deleted) throw new COMException("The shape has been deleted.");
        }

        // ---------------- hyperlinks ----------------

        public Hyperlinks Hyperlinks => new Hyperlinks(this);

        // ---------------- internals ----------------

        internal bool IsDeleted => _deleted;

        internal IEnumerable<Shape> SelfAndDescendants()
        {
            yield return this;
            foreach (Shape c in Children.ToList())
                foreach (Shape d in c.SelfAndDescendants())
                    yield return d;
        }

        internal bool IsAncestorOf(Shape s)
        {
            for (Shape p = s.Parent; p != null; p = p.Parent)
                if (p == this) return true;
            return false;
        }

        internal Shape TopAncestor
        {
            get
            {
                Shape s = this;
                while (s.Parent != null) s = s.Parent;
                return s;
            }
        }

        /// <summary>The sheets searched for dependents: this shape's top-level group with all its subshapes, and the page sheet.</summary>
        internal IEnumerable<Shape> DependentSearchScope()
        {
            if (SheetOfPage != null || SheetOfDocument != null)
            {
                yield return this;
                yield break;
            }
            foreach (Shape s in TopAncestor.SelfAndDescendants())
                yield return s;
            if (ContainingPage != null) yield return ContainingPage.PageSheet;
        }

        public override string ToString() => Name + " (ID " + IdValue + ")";
    }

    /// <summary>The top-level shapes of a page or master, or the subshapes of a group.</summary>
    public class Shapes : IEnumerable
    {
        private readonly Surface _surface;
        private readonly Shape _group;

        internal Shapes(Surface surface) { _surface = surface; }

        internal Shapes(Shape group)
        {
            _group = group;
            _surface = group.Surface;
        }

        private List<Shape> _list => _group != null ? _group.Children : _surface.Top;

        public int Count => _list.Count;

        /// <summary>By 1-based index or by shape name.</summary>
        public Shape this[object index]
        {
            get
            {
                List<Shape> list = _list;
                if (index is string name)
                {
                    foreach (Shape s in list)
                        if (string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)) return s;
                    foreach (Shape s in list)
                        if (string.Equals(s.NameU, name, StringComparison.OrdinalIgnoreCase)) return s;
                    throw new COMException("Object name not found: " + name);
                }
                int i = Convert.ToInt32(index, CultureInfo.InvariantCulture);
                if (i < 1 || i > list.Count) throw new COMException("Invalid shape index " + i + ".");
                return list[i - 1];
            }
        }

        public Shape get_ItemU(object index) => this[index];

        /// <summary>Finds a shape (also a subshape) by ID; throws for an unknown ID.</summary>
        public Shape get_ItemFromID(int nID)
        {
            Shape s = null;
            if (_group == null) s = _surface?.FindById(nID);
            else s = _group.SelfAndDescendants().Skip(1).FirstOrDefault(x => x.ID == nID);
            if (s == null) throw new COMException("Invalid sheet identifier " + nID + ".");
            return s;
        }

        public IndexedProperty<int, Shape> ItemFromID => new IndexedProperty<int, Shape>(get_ItemFromID);

        public IEnumerator GetEnumerator() => _list.ToList().GetEnumerator();
    }

    /// <summary>One glued end of a 1-D shape.</summary>
    public class Connect
    {
        internal Connect(Shape from, short fromPart, Shape to)
        {
            FromSheet = from;
            FromPart = fromPart;
            ToSheet = to;
        }

        public Shape FromSheet { get; }
        public short FromPart { get; }
        public Shape ToSheet { get; }
        public Document Document => FromSheet.Document;
        public Application Application => FromSheet.Application;
    }

    public class Connects : IEnumerable
    {
        private readonly List<Connect> _items;

        internal Connects(List<Connect> items) { _items = items; }

        public int Count => _items.Count;

        /// <summary>1-based.</summary>
        public Connect this[int index] => _items[index - 1];

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    /// <summary>The rows of a shape's Hyperlink section, indexed from 0 as the add-in uses them.</summary>
    public class Hyperlinks : IEnumerable
    {
        private readonly Shape _shape;

        internal Hyperlinks(Shape shape) { _shape = shape; }

        private List<RowData> _rows => _shape.Store.GetSection(CellNames.SecHyperlink, false)?.Rows ?? new List<RowData>();

        public int Count => _rows.Count;

        public Hyperlink this[int index]
        {
            get
            {
                List<RowData> rows = _rows;
                if (index < 0 || index >= rows.Count) throw new COMException("Invalid hyperlink index " + index + ".");
                return new Hyperlink(_shape, rows[index]);
            }
        }

        /// <summary>Appends a row to the Hyperlink section.</summary>
        public Hyperlink Add()
        {
            short row = _shape.Store.AddRow(CellNames.SecHyperlink, null);
            return new Hyperlink(_shape, _shape.Store.GetSection(CellNames.SecHyperlink, false).Rows[row]);
        }

        public IEnumerator GetEnumerator() => _rows.Select(r => new Hyperlink(_shape, r)).ToList().GetEnumerator();
    }

    /// <summary>One Hyperlink row: properties read and write that row's cells.</summary>
    public class Hyperlink
    {
        private readonly RowData _row;

        internal Hyperlink(Shape shape, RowData row)
        {
            Shape = shape;
            _row = row;
        }

        public Shape Shape { get; }

        public short Row => _row.Index;

        public string Name
        {
            get => _row.Name ?? "";
            set => _row.Section.Store.RenameRow(_row, value);
        }

        private Cell _c(VisCellIndices col) => _row.Cells[(short)col];

        public string Description
        {
            get => FormulaEvaluator.ToText(_c(VisCellIndices.visHLinkDescription).Value);
            set => _c(VisCellIndices.visHLinkDescription).SetText(value);
        }

        public string Address
        {
            get => FormulaEvaluator.ToText(_c(VisCellIndices.visHLinkAddress).Value);
            set => _c(VisCellIndices.visHLinkAddress).SetText(value);
        }

        /// <summary>The evaluated sub-address (its cell may hold a formula).</summary>
        public string SubAddress
        {
            get => FormulaEvaluator.ToText(_c(VisCellIndices.visHLinkSubAddress).Value);
            set => _c(VisCellIndices.visHLinkSubAddress).SetText(value);
        }

        public string ExtraInfo
        {
            get => FormulaEvaluator.ToText(_c(VisCellIndices.visHLinkExtraInfo).Value);
            set => _c(VisCellIndices.visHLinkExtraInfo).SetText(value);
        }

        public short IsDefaultLink
        {
            get => (short)_row.Cells[7].ResultNumber;
            set => _row.Cells[7].SetFormula(value != 0 ? "1" : "0");
        }
    }
}
