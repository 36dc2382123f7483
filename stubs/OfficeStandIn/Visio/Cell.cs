// Stand-in for the host program (Microsoft Visio), NOT the real Visio interop assembly.
// ShapeSheet cells and their storage. A cell keeps its formula text exactly as written and a
// result; the result of an evaluable formula is recomputed whenever it is read, so it follows the
// cells the formula refers to. Every cell is reachable by name and by (section, row, column).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Visio.StandIn;

namespace Microsoft.Office.Interop.Visio
{
    /// <summary>One ShapeSheet cell.</summary>
    public class Cell
    {
        internal readonly RowData RowData;
        internal readonly short Col;
        private string _formula = "";
        private ParsedFormula _parsed;
        private object _value = "";
        private bool _evaluating;
        private readonly char _axis;

        internal Cell(RowData row, short col, string formula)
        {
            RowData = row;
            Col = col;
            string n = Name;
            string trimmed = n.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            _axis = trimmed.Length > 0 && (trimmed[trimmed.Length - 1] == 'X' || trimmed[trimmed.Length - 1] == 'Y') ? trimmed[trimmed.Length - 1] : ' ';
            SetFormulaCore(formula, false);
        }

        internal Shape Owner => RowData.Section.Store.Owner;

        public Shape Shape => Owner;

        public Application Application => Owner.Application;

        public Document Document => Owner.Document;

        /// <summary>The formula text exactly as it was written (a result write stores the number).</summary>
        public string Formula
        {
            // Formula and FormulaU read and write the same stored text in this stub, with no
            // translation between syntaxes, whereas Visio gives and takes locale-specific function
            // names, list separators and decimal signs through Formula and universal syntax
            // through FormulaU.
            get => _formula;
            set => SetFormula(value);
        }

        public string FormulaU
        {
            get => _formula;
            set => SetFormula(value);
        }

        /// <summary>Writes the formula even where the cell is guarded.</summary>
        public string FormulaForce
        {
            get => _formula;
            set => SetFormula(value);
        }

        /// <summary>Writes the formula even where the cell is guarded (universal syntax).</summary>
        public string FormulaForceU
        {
            get => _formula;
            set => SetFormula(value);
        }

        /// <summary>The result in internal units (inches, radians; string results that are numbers parse, others give 0).</summary>
        public double ResultIU
        {
            get => ResultNumber;
            set => SetResult(value, false);
        }

        public string get_ResultStr(object UnitsNameOrCode) => ResultText(UnitsNameOrCode);

        public IndexedProperty<object, string> ResultStr => new IndexedProperty<object, string>(ResultText);

        public string get_ResultStrU(object UnitsNameOrCode) => ResultText(UnitsNameOrCode);

        public IndexedProperty<object, string> ResultStrU => new IndexedProperty<object, string>(ResultText);

        /// <summary>The full cell name, e.g. "Width", "User.owField01", "Prop.owKey.Label".</summary>
        public string Name
        {
            get
            {
                SectionData sd = RowData.Section;
                if (!sd.IsList)
                {
                    StdCell std = CellNames.StdBySrc(sd.Index, RowData.FixedIndex, Col);
                    return std != null ? std.Name : "";
                }
                return CellNames.ListCellName(sd.Index, RowData.Name, RowData.Index, Col);
            }
        }

        /// <summary>The bare name of the row (named sections); setting it renames the row.</summary>
        public string RowName
        {
            get => RowData.Name ?? "";
            set => RowData.Section.Store.RenameRow(RowData, value);
        }

        public short Section => RowData.Section.Index;

        public short Row => RowData.Index;

        public short Column => Col;

        /// <summary>The cells whose formulas refer to this cell (searched in this shape's group and the page sheet).</summary>
        public Array Dependents
        {
            get
            {
                var result = new List<Cell>();
                foreach (Shape s in Owner.DependentSearchScope())
                {
                    foreach (Cell c in s.Store.AllCells())
                    {
                        if (c == this || c._parsed == null) continue;
                        foreach (RefNode r in c._parsed.Refs)
                        {
                            Cell target = null;
                            try
                            {
                                Shape sheet = FormulaEvaluator.ResolveSheet(r.Chain, s);
                                target = sheet.Store.Find(r.Name, false);
                            }
                            catch (EvalException) { }
                            if (target == this)
                            {
                                result.Add(c);
                                break;
                            }
                        }
                    }
                }
                return result.ToArray();
            }
        }

        // ---- internals ----

        internal bool IsGuarded => _formula.TrimStart().StartsWith("GUARD(", StringComparison.OrdinalIgnoreCase);

        internal object Value => GetValue();

        internal double ResultNumber
        {
            get
            {
                object v = GetValue();
                switch (v)
                {
                    case double d: return d;
                    case PointValue p: return _axis == 'Y' ? p.Y : p.X;
                    case string s:
                        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double r)) return r;
                        if (double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out r)) return r;
                        return 0;
                }
                return 0;
            }
        }

        internal string ResultText(object units)
        {
            object v = GetValue();
            if (v is string s) return s;
            double d = ResultNumber;
            // Only the four unit codes below are converted here; any other VisUnitCodes value, and
            // a unit name passed as a string such as "mm", leaves the number in internal units.
            // Visio instead accepts unit names as strings and converts to each unit code it
            // defines.
            if (units is VisUnitCodes code)
            {
                switch (code)
                {
                    case VisUnitCodes.visUnitsPoint: d *= 72.0; break;
                    case VisUnitCodes.visUnitsMM: d *= 25.4; break;
                    case VisUnitCodes.visUnitsCM: d *= 2.54; break;
                    case VisUnitCodes.visUnitsDeg: d *= 180.0 / Math.PI; break;
                }
            }
            return FormulaEvaluator.FormatNumber(d);
        }

        internal object GetValue()
        {
            if (_parsed != null && _parsed.Evaluable && !_evaluating)
            {
                _evaluating = true;
                try
                {
                    object v = FormulaEvaluator.Evaluate(_parsed, Owner);
                    if (v is PointValue p && _axis != ' ')
                        v = _axis == 'X' ? p.X : p.Y;
                    _value = v;
                }
                catch (EvalException) { }
                finally { _evaluating = false; }
            }
            return _value;
        }

        /// <summary>Evaluates the formula now, whatever functions it holds (Visio does so when a shape's menu item or an event cell fires).</summary>
        public void Trigger()
        {
            if (_parsed?.Root == null) return;
            try { FormulaEvaluator.Evaluate(_parsed, Owner); }
            catch (EvalException) { }
        }

        internal void SetFormula(string formula)
        {
            SetFormulaCore(formula, true);
        }

        internal void SetFormulaCore(string formula, bool notify)
        {
            _formula = formula ?? "";
            string t = _formula.Trim();
            if (t.StartsWith("=") && t.Length > 1) t = t.Substring(1).Trim();
            if (t.Length == 0)
            {
                _parsed = null;
                _value = "";
            }
            else if (t == "=")
            {
                _parsed = null; // "inherit": keep the last result
            }
            else
            {
                _parsed = FormulaParser.Parse(t);
                GetValue();
            }
            if (notify) Owner.OnCellChanged(this);
        }

        /// <summary>A result write: replaces the formula by the number (ignored on a GUARD()ed cell unless blastGuards).</summary>
        internal void SetResult(double value, bool blastGuards)
        {
            if (!blastGuards && IsGuarded) return;
            _formula = FormulaEvaluator.FormulaNumber(value);
            _parsed = null;
            _value = value;
            Owner.OnCellChanged(this);
        }

        /// <summary>Sets a text result as a quoted string formula.</summary>
        internal void SetText(string text)
        {
            SetFormula(Quote(text));
        }

        internal static string Quote(string text) => "\"" + (text ?? "").Replace("\"", "\"\"") + "\"";

        internal void CopyFrom(Cell other)
        {
            _formula = other._formula;
            _parsed = other._parsed;
            _value = other._value;
        }

        internal void Reparse()
        {
            SetFormulaCore(_formula, false);
        }

        public override string ToString() => Name + " = " + _formula;
    }

    /// <summary>A ShapeSheet section; only its row count is exposed.</summary>
    public class Section
    {
        private readonly Shape _shape;
        private readonly short _index;

        internal Section(Shape shape, short index)
        {
            _shape = shape;
            _index = index;
        }

        public short Count
        {
            get
            {
                SectionData sd = _shape.Store.GetSection(_index, false);
                if (sd == null) return 0;
                return (short)(sd.IsList ? sd.Rows.Count : sd.Fixed.Count);
            }
        }

        public short Index => _index;

        public Shape Shape => _shape;
    }
}

namespace Microsoft.Office.Interop.Visio.StandIn
{
    internal sealed class SectionData
    {
        internal readonly CellStore Store;
        internal readonly short Index;
        internal readonly bool IsList;
        internal readonly List<RowData> Rows = new List<RowData>();
        internal readonly SortedDictionary<short, RowData> Fixed = new SortedDictionary<short, RowData>();

        internal SectionData(CellStore store, short index)
        {
            Store = store;
            Index = index;
            IsList = CellNames.IsListSection(index);
        }
    }

    internal sealed class RowData
    {
        internal readonly SectionData Section;
        internal string Name;
        internal readonly short FixedIndex;
        internal readonly SortedDictionary<short, Cell> Cells = new SortedDictionary<short, Cell>();

        internal RowData(SectionData section, string name, short fixedIndex)
        {
            Section = section;
            Name = name;
            FixedIndex = fixedIndex;
        }

        internal short Index => Section.IsList ? (short)Section.Rows.IndexOf(this) : FixedIndex;
    }

    /// <summary>The ShapeSheet of one shape (or page sheet, or document sheet).</summary>
    internal sealed class CellStore
    {
        internal readonly Shape Owner;
        internal readonly SortedDictionary<short, SectionData> Sections = new SortedDictionary<short, SectionData>();

        internal CellStore(Shape owner)
        {
            Owner = owner;
            GetSection(CellNames.SecObject, true);
        }

        internal SectionData GetSection(short index, bool create)
        {
            if (Sections.TryGetValue(index, out SectionData sd)) return sd;
            if (!create) return null;
            sd = new SectionData(this, index);
            Sections.Add(index, sd);
            return sd;
        }

        internal static RowData FindRow(SectionData sd, string name)
        {
            if (sd == null || name == null) return null;
            foreach (RowData r in sd.Rows)
                if (r.Name != null && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase))
                    return r;
            return null;
        }

        private Cell _stdCell(StdCell std, bool create)
        {
            SectionData sd = GetSection(std.Section, create);
            if (sd == null) return null;
            if (!sd.Fixed.TryGetValue(std.Row, out RowData row))
            {
                if (!create) return null;
                row = new RowData(sd, null, std.Row);
                sd.Fixed.Add(std.Row, row);
            }
            if (row.Cells.TryGetValue(std.Column, out Cell c)) return c;
            if (!create) return null;
            c = new Cell(row, std.Column, std.DefaultFormula);
            row.Cells.Add(std.Column, c);
            return c;
        }

        private void _ensureGeometryRows(SectionData sd, int index)
        {
            while (sd.Rows.Count <= index)
                sd.Rows.Add(new RowData(sd, null, 0));
        }

        private static Cell _cellInRow(RowData row, short col, bool create)
        {
            string[] cols = CellNames.Columns(row.Section.Index, row.Index);
            if (cols == null || col < 0 || col >= cols.Length) return null;
            if (row.Cells.TryGetValue(col, out Cell c)) return c;
            if (!create) return null;
            c = new Cell(row, col, CellNames.DefaultFormula(row.Section.Index, row.Index, col));
            row.Cells.Add(col, c);
            return c;
        }

        /// <summary>
        /// The cell of that name, or null. With create, standard cells and geometry cells are created
        /// on first use (rows of Prop, User, Hyperlink and Connections sections are never created here).
        /// </summary>
        internal Cell Find(string name, bool create)
        {
            CellNameRef r = CellNames.Parse(name);
            if (r == null) return null;
            if (r.Std != null) return _stdCell(r.Std, create);
            bool geometry = CellNames.IsGeometry(r.Section);
            SectionData sd = GetSection(r.Section, create && geometry);
            if (sd == null) return null;
            RowData row;
            if (geometry)
            {
                if (create) _ensureGeometryRows(sd, r.RowIndex);
                if (r.RowIndex >= sd.Rows.Count) return null;
                row = sd.Rows[r.RowIndex];
            }
            else if (r.RowName != null)
            {
                row = FindRow(sd, r.RowName);
            }
            else
            {
                row = r.RowIndex >= 0 && r.RowIndex < sd.Rows.Count ? sd.Rows[r.RowIndex] : null;
            }
            return row == null ? null : _cellInRow(row, r.Column, create);
        }

        internal bool Exists(string name)
        {
            CellNameRef r = CellNames.Parse(name);
            if (r == null) return false;
            if (r.Std != null) return true;
            return Find(name, false) != null || _rowExists(r);
        }

        private bool _rowExists(CellNameRef r)
        {
            SectionData sd = GetSection(r.Section, false);
            if (sd == null) return false;
            if (r.RowName != null) return FindRow(sd, r.RowName) != null;
            return r.RowIndex >= 0 && r.RowIndex < sd.Rows.Count;
        }

        internal Cell FindSrc(short section, short row, short column, bool create)
        {
            if (CellNames.IsListSection(section))
            {
                bool geometry = CellNames.IsGeometry(section);
                SectionData sd = GetSection(section, create && geometry);
                if (sd == null) return null;
                if (geometry && create) _ensureGeometryRows(sd, row);
                if (row < 0 || row >= sd.Rows.Count) return null;
                return _cellInRow(sd.Rows[row], column, create);
            }
            StdCell std = CellNames.StdBySrc(section, row, column);
            if (std != null) return _stdCell(std, create);
            return null;
        }

        internal bool SectionExists(short section)
        {
            if (!CellNames.IsListSection(section))
                return section == CellNames.SecObject || section == CellNames.SecChar || section == CellNames.SecPara;
            return Sections.ContainsKey(section);
        }

        internal short RowCount(short section)
        {
            SectionData sd = GetSection(section, false);
            if (sd == null) return CellNames.IsListSection(section) ? (short)0 : (short)1;
            return (short)(sd.IsList ? sd.Rows.Count : Math.Max(1, sd.Fixed.Count));
        }

        /// <summary>Adds a named row with all its cells; returns its index.</summary>
        internal short AddRow(short section, string name)
        {
            if (!CellNames.IsListSection(section))
                throw new COMException("Rows cannot be added to section " + section + ".");
            SectionData sd = GetSection(section, true);
            if (CellNames.IsGeometry(section))
            {
                if (sd.Rows.Count == 0) _ensureGeometryRows(sd, 0);
                sd.Rows.Add(new RowData(sd, null, 0));
                return (short)(sd.Rows.Count - 1);
            }
            if (string.IsNullOrEmpty(name))
            {
                if (section == CellNames.SecConnection)
                    name = null;
                else
                {
                    int n = sd.Rows.Count + 1;
                    while (FindRow(sd, "Row_" + n) != null) n++;
                    name = "Row_" + n;
                }
            }
            else if (!_validRowName(name))
                throw new COMException("Invalid row name '" + name + "'.");
            else if (FindRow(sd, name) != null)
                throw new COMException("A row named '" + name + "' already exists in section " + section + ".");
            var row = new RowData(sd, name, 0);
            sd.Rows.Add(row);
            string[] cols = CellNames.Columns(section, row.Index);
            for (short c = 0; c < cols.Length; c++)
                row.Cells.Add(c, new Cell(row, c, CellNames.DefaultFormula(section, row.Index, c)));
            return row.Index;
        }

        private static bool _validRowName(string name)
        {
            foreach (char ch in name)
                if (!(char.IsLetterOrDigit(ch) || ch == '_'))
                    return false;
            return name.Length > 0;
        }

        internal void DeleteRow(short section, short row)
        {
            SectionData sd = GetSection(section, false);
            if (sd == null || !sd.IsList || row < 0 || row >= sd.Rows.Count)
                throw new COMException("No row " + row + " in section " + section + ".");
            sd.Rows.RemoveAt(row);
        }

        internal void RenameRow(RowData row, string newName)
        {
            if (!CellNames.IsNamedRowSection(row.Section.Index))
                throw new COMException("Rows of this section have no names.");
            if (string.IsNullOrEmpty(newName) || !_validRowName(newName))
                throw new COMException("Invalid row name '" + newName + "'.");
            RowData other = FindRow(row.Section, newName);
            if (other != null && other != row)
                throw new COMException("A row named '" + newName + "' already exists.");
            row.Name = newName;
        }

        internal IEnumerable<Cell> AllCells()
        {
            foreach (SectionData sd in Sections.Values.ToList())
            {
                IEnumerable<RowData> rows = sd.IsList ? (IEnumerable<RowData>)sd.Rows.ToList() : sd.Fixed.Values.ToList();
                foreach (RowData r in rows)
                    foreach (Cell c in r.Cells.Values.ToList())
                        yield return c;
            }
        }

        /// <summary>Copies sections, rows and cells (formulas and last results) of another store.</summary>
        internal void CopyFrom(CellStore src)
        {
            Sections.Clear();
            foreach (SectionData ssd in src.Sections.Values)
            {
                SectionData sd = GetSection(ssd.Index, true);
                if (ssd.IsList)
                {
                    foreach (RowData sr in ssd.Rows)
                    {
                        var r = new RowData(sd, sr.Name, 0);
                        sd.Rows.Add(r);
                        foreach (var kv in sr.Cells)
                        {
                            var c = new Cell(r, kv.Key, "");
                            c.CopyFrom(kv.Value);
                            r.Cells.Add(kv.Key, c);
                        }
                    }
                }
                else
                {
                    foreach (var kvr in ssd.Fixed)
                    {
                        var r = new RowData(sd, null, kvr.Key);
                        sd.Fixed.Add(kvr.Key, r);
                        foreach (var kv in kvr.Value.Cells)
                        {
                            var c = new Cell(r, kv.Key, "");
                            c.CopyFrom(kv.Value);
                            r.Cells.Add(kv.Key, c);
                        }
                    }
                }
            }
        }

        private static readonly Regex _sheetRef = new Regex(@"(?<![A-Za-z0-9_.])Sheet\.(\d+)!", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>Rewrites Sheet.N! references for shapes that were copied with new IDs.</summary>
        internal void RemapSheetRefs(IDictionary<int, int> idMap)
        {
            foreach (Cell c in AllCells())
            {
                string f = c.Formula;
                if (f.IndexOf("Sheet.", StringComparison.OrdinalIgnoreCase) < 0) continue;
                string nf = _sheetRef.Replace(f, m =>
                {
                    int id = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                    return idMap.TryGetValue(id, out int nid) ? "Sheet." + nid.ToString(CultureInfo.InvariantCulture) + "!" : m.Value;
                });
                if (nf != f) c.SetFormulaCore(nf, false);
            }
        }
    }
}
