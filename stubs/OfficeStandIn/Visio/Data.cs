// Stand-in for the host program (Microsoft Visio), NOT the real Visio interop assembly.
// Data recordsets read from CSV files (first line = column names). Numeric columns (every
// non-empty value a number) come back as double, empty cells as DBNull, others as string. Row IDs
// are 1, 2, 3, ... in file order; Refresh re-reads the file (row k keeps ID k), updates the linked
// shapes (a shape whose row is gone is unlinked) and raises the recordset-changed event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Visio
{
    public class DataRecordsets : IEnumerable
    {
        private readonly Document _doc;
        private readonly List<DataRecordset> _items = new List<DataRecordset>();
        private int _nextId = 1;

        internal DataRecordsets(Document doc) { _doc = doc; }

        public int Count => _items.Count;

        /// <summary>By 1-based index or by name.</summary>
        public DataRecordset this[object index]
        {
            get
            {
                if (index is string name)
                    return _items.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase))
                           ?? throw new COMException("No data recordset named " + name + ".");
                int i = Convert.ToInt32(index, CultureInfo.InvariantCulture);
                if (i < 1 || i > _items.Count) throw new COMException("Invalid data recordset index " + i + ".");
                return _items[i - 1];
            }
        }

        /// <summary>
        /// Host API: links a CSV file to the document as a new data recordset and raises
        /// visEvtAdd + visEvtDataRecordset on the document's (and application's) event list.
        /// </summary>
        public DataRecordset Add(string csvFilePath)
        {
            // The stub builds the recordset from nothing but a CSV file path, unlike Visio's
            // DataRecordsets.Add, which takes a connection (or connection string), a command
            // string, add options and a name.
            var rs = new DataRecordset(_doc, _nextId++, csvFilePath);
            _items.Add(rs);
            short code = unchecked((short)((int)VisEventCodes.visEvtAdd + (int)VisEventCodes.visEvtDataRecordset));
            _doc.EventList.Fire(code, rs, null);
            _doc.Application.EventList.Fire(code, rs, null);
            return rs;
        }

        internal DataRecordset FindById(int id) => _items.FirstOrDefault(r => r.ID == id);

        internal void Remove(DataRecordset rs) => _items.Remove(rs);

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    public class DataRecordset
    {
        private readonly Document _doc;
        private readonly EventList _eventList;
        private List<string> _columns = new List<string>();
        private readonly SortedDictionary<int, object[]> _rows = new SortedDictionary<int, object[]>();
        private bool _deleted;

        internal DataRecordset(Document doc, int id, string path)
        {
            _doc = doc;
            ID = id;
            DataConnection = new DataConnection(Path.GetFullPath(path));
            Name = Path.GetFileNameWithoutExtension(path);
            _eventList = new EventList(doc.Application, this);
            _read();
        }

        public int ID { get; }

        public string Name { get; set; }

        public Document Document => _doc;

        public DataConnection DataConnection { get; }

        public DataColumns DataColumns => new DataColumns(_columns);

        public EventList EventList => _eventList;

        /// <summary>
        /// Row IDs matching the criteria, in row order, as int[]: "" for all rows; [Col]='text'
        /// (exact; '' stands for '); [Col] LIKE 'pattern' (* or % any text, ? one character);
        /// [Col]=NULL / [Col] IS NULL.
        /// </summary>
        public Array GetDataRowIDs(string CriteriaString)
        {
            Func<object[], bool> match = _filter(CriteriaString);
            return _rows.Where(kv => match(kv.Value)).Select(kv => kv.Key).ToArray();
        }

        /// <summary>The row's values in column order (index 0 = first column).</summary>
        public Array GetRowData(int DataRowID)
        {
            // Row ID 0 throws here because no row gets ID 0, unlike Visio, where GetRowData(0)
            // returns the column names.
            if (!_rows.TryGetValue(DataRowID, out object[] values))
                throw new COMException("No data row with ID " + DataRowID + ".");
            return (object[])values.Clone();
        }

        /// <summary>Re-reads the file, refills the linked shapes' Prop rows (unlinks those whose row is gone) and raises visEvtMod + visEvtDataRecordset.</summary>
        public void Refresh()
        {
            if (_deleted) throw new COMException("The data recordset has been deleted.");
            // Rows are matched to their old IDs only by their position in the file, whereas Visio
            // can match refreshed rows by a primary key set on the recordset.
            _read();
            foreach (Page p in _doc.Pages)
                foreach (Shape s in p.Surface.AllShapes().ToList())
                    if (s.Links.TryGetValue(ID, out int row))
                    {
                        if (_rows.ContainsKey(row)) s.FillFromDataRow(this, row);
                        else s.Links.Remove(ID);   // its row is gone: the shape keeps its data, unlinked
                    }
            short code = (short)((int)VisEventCodes.visEvtMod + (int)VisEventCodes.visEvtDataRecordset);
            _eventList.Fire(code, this, null);
            _doc.EventList.Fire(code, this, null);
            _doc.Application.EventList.Fire(code, this, null);
        }

        /// <summary>Host API: removes the recordset (raises visEvtDel + visEvtDataRecordset first) and its links.</summary>
        public void Delete()
        {
            if (_deleted) return;
            short code = (short)((int)VisEventCodes.visEvtDel + (int)VisEventCodes.visEvtDataRecordset);
            _doc.EventList.Fire(code, this, null);
            _doc.Application.EventList.Fire(code, this, null);
            _deleted = true;
            _doc.DataRecordsets.Remove(this);
            foreach (Page p in _doc.Pages)
                foreach (Shape s in p.Surface.AllShapes())
                    s.Links.Remove(ID);
        }

        // ---- internals ----

        internal IReadOnlyList<string> ColumnNames => _columns;

        internal bool HasRow(int id) => _rows.ContainsKey(id);

        internal object[] RowValues(int id) => _rows.TryGetValue(id, out object[] v) ? v : null;

        private void _read()
        {
            List<List<string>> lines = StandIn.Csv.Read(DataConnection.FileName);
            if (lines.Count == 0) throw new COMException("The data file " + DataConnection.FileName + " has no header row.");
            var cols = lines[0].Select(c => c.Trim()).ToList();
            int n = cols.Count;
            var numeric = new bool[n];
            for (int c = 0; c < n; c++)
            {
                bool any = false, all = true;
                for (int r = 1; r < lines.Count; r++)
                {
                    string v = c < lines[r].Count ? lines[r][c] : "";
                    if (v.Length == 0) continue;
                    any = true;
                    if (!double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) { all = false; break; }
                }
                numeric[c] = any && all;
            }
            _columns = cols;
            _rows.Clear();
            for (int r = 1; r < lines.Count; r++)
            {
                var values = new object[n];
                for (int c = 0; c < n; c++)
                {
                    string v = c < lines[r].Count ? lines[r][c] : "";
                    if (v.Length == 0) values[c] = DBNull.Value;
                    else if (numeric[c]) values[c] = double.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture);
                    else values[c] = v;
                }
                _rows.Add(r, values);
            }
        }

        private static readonly Regex _eq = new Regex(@"^\s*\[?(?<col>[^\]=]+?)\]?\s*=\s*'(?<val>(?:[^']|'')*)'\s*$", RegexOptions.CultureInvariant);
        private static readonly Regex _like = new Regex(@"^\s*\[?(?<col>[^\]]+?)\]?\s+LIKE\s+'(?<val>(?:[^']|'')*)'\s*$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        private static readonly Regex _null = new Regex(@"^\s*\[?(?<col>[^\]=]+?)\]?\s*(=\s*NULL|\s+IS\s+NULL)\s*$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        private static readonly Regex _num = new Regex(@"^\s*\[?(?<col>[^\]=]+?)\]?\s*=\s*(?<val>-?[0-9.]+)\s*$", RegexOptions.CultureInvariant);

        private int _col(string name)
        {
            int i = _columns.FindIndex(c => string.Equals(c, name.Trim(), StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new COMException("No column [" + name + "] in data recordset " + Name + ".");
            return i;
        }

        private static string _text(object v) =>
            v is double d ? d.ToString(CultureInfo.InvariantCulture) : v is DBNull || v == null ? "" : Convert.ToString(v, CultureInfo.InvariantCulture);

        private Func<object[], bool> _filter(string criteria)
        {
            if (string.IsNullOrWhiteSpace(criteria)) return _ => true;
            Match m = _null.Match(criteria);
            if (m.Success)
            {
                int c = _col(m.Groups["col"].Value);
                return row => row[c] is DBNull;
            }
            m = _like.Match(criteria);
            if (m.Success)
            {
                int c = _col(m.Groups["col"].Value);
                string pattern = m.Groups["val"].Value.Replace("''", "'");
                var sb = new StringBuilder("^");
                foreach (char ch in pattern)
                {
                    if (ch == '*' || ch == '%') sb.Append(".*");
                    else if (ch == '?' || ch == '_') sb.Append('.');
                    else sb.Append(Regex.Escape(ch.ToString()));
                }
                sb.Append('$');
                var rx = new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
                return row => !(row[c] is DBNull) && rx.IsMatch(_text(row[c]));
            }
            m = _eq.Match(criteria);
            if (m.Success)
            {
                int c = _col(m.Groups["col"].Value);
                string val = m.Groups["val"].Value.Replace("''", "'");
                bool isNum = double.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out double dv);
                return row =>
                {
                    object v = row[c];
                    if (v is double d) return isNum && d == dv;
                    if (v is string s) return s == val;
                    return false;
                };
            }
            m = _num.Match(criteria);
            if (m.Success)
            {
                int c = _col(m.Groups["col"].Value);
                double dv = double.Parse(m.Groups["val"].Value, CultureInfo.InvariantCulture);
                return row => row[c] is double d && d == dv;
            }
            // Criteria outside the four forms matched above throw here, whereas Visio accepts
            // wider filter expressions (for example AND, OR or comparisons other than equality).
            throw new COMException("The stand-in cannot evaluate the criteria \"" + criteria + "\".");
        }
    }

    public class DataColumns : IEnumerable
    {
        private readonly List<DataColumn> _items;

        internal DataColumns(IEnumerable<string> names)
        {
            _items = names.Select((n, i) => new DataColumn(n, i + 1)).ToList();
        }

        public int Count => _items.Count;

        /// <summary>By 1-based index or by name.</summary>
        public DataColumn this[object index]
        {
            get
            {
                if (index is string name)
                    return _items.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
                           ?? throw new COMException("No column named " + name + ".");
                int i = Convert.ToInt32(index, CultureInfo.InvariantCulture);
                if (i < 1 || i > _items.Count) throw new COMException("Invalid column index " + i + ".");
                return _items[i - 1];
            }
        }

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    public class DataColumn
    {
        internal DataColumn(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public string Name { get; }

        /// <summary>1-based position.</summary>
        public int Index { get; }
    }

    public class DataConnection
    {
        internal DataConnection(string fileName) { FileName = fileName; }

        public string FileName { get; }

        /// <summary>
        /// The value is a fixed text built from the file path, not a connection string that a data
        /// provider could open, and it cannot be set, unlike Visio, where ConnectionString is
        /// read/write.
        /// </summary>
        public string ConnectionString => "Stand-in CSV: " + FileName;
    }
}

namespace Microsoft.Office.Interop.Visio.StandIn
{
    internal static class Csv
    {
        /// <summary>Reads a comma-separated file (RFC 4180 quoting); blank lines are skipped.</summary>
        internal static List<List<string>> Read(string path)
        {
            string text = File.ReadAllText(path);
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool inQuotes = false, fieldStarted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (inQuotes)
                {
                    if (c == '"')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                        else inQuotes = false;
                    }
                    else field.Append(c);
                    continue;
                }
                if (c == '"' && field.Length == 0) { inQuotes = true; fieldStarted = true; continue; }
                if (c == ',') { row.Add(field.ToString()); field.Clear(); fieldStarted = true; continue; }
                if (c == '\r') continue;
                if (c == '\n')
                {
                    if (fieldStarted || field.Length > 0 || row.Count > 0)
                    {
                        row.Add(field.ToString());
                        rows.Add(row);
                    }
                    row = new List<string>();
                    field.Clear();
                    fieldStarted = false;
                    continue;
                }
                if (c == '\uFEFF' && i == 0) continue;
                field.Append(c);
                fieldStarted = true;
            }
            if (fieldStarted || field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
