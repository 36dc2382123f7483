// Stand-in for the host program (Microsoft Visio), NOT the real Visio interop assembly.
// Documents, masters, fonts and colours. Document is abstract; the objects are DocumentClass
// instances, as the add-in compares type names. A document is made from a template file in the
// stand-in's own XML format (see StandIn.TemplateLoader) or blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Visio.StandIn;

namespace Microsoft.Office.Interop.Visio
{
    public abstract class Document
    {
        private readonly Application _app;
        private readonly Shape _docSheet;
        private readonly EventList _eventList;
        internal bool IsClosed;

        internal Document(Application app, string fullName)
        {
            _app = app;
            FullName = fullName ?? "";
            Name = string.IsNullOrEmpty(fullName) ? "Drawing" : Path.GetFileName(fullName);
            _docSheet = new Shape(null) { SheetOfDocument = this, IdValue = 0 };
            _eventList = new EventList(app, this);
            Pages = new Pages(this);
            Masters = new Masters(this);
            DataRecordsets = new DataRecordsets(this);
            Fonts = new Fonts();
            Colors = new Colors();
        }

        public Application Application => _app;

        public string Name { get; internal set; }

        public string FullName { get; }

        public Pages Pages { get; }

        public Masters Masters { get; }

        public DataRecordsets DataRecordsets { get; }

        public Shape DocumentSheet => _docSheet;

        public EventList EventList => _eventList;

        public Fonts Fonts { get; }

        public Colors Colors { get; }

        /// <summary>Host API: closes the document (raises visEvtDel + visEvtDoc first) and its windows.</summary>
        public void Close() => _app.CloseDocument(this);

        public override string ToString() => "Document " + Name;
    }

    public sealed class DocumentClass : Document
    {
        internal DocumentClass(Application app, string fullName) : base(app, fullName) { }
    }

    public class Documents : IEnumerable
    {
        private readonly Application _app;
        private readonly List<Document> _docs = new List<Document>();

        internal Documents(Application app) { _app = app; }

        public int Count => _docs.Count;

        public Document this[object index]
        {
            get
            {
                if (index is string name)
                    return _docs.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)
                                                     || string.Equals(d.FullName, name, StringComparison.OrdinalIgnoreCase))
                           ?? throw new COMException("Object name not found: " + name);
                int i = Convert.ToInt32(index, CultureInfo.InvariantCulture);
                if (i < 1 || i > _docs.Count) throw new COMException("Invalid document index " + i + ".");
                return _docs[i - 1];
            }
        }

        /// <summary>
        /// Host API: makes a new document from a stand-in template file (or a blank one for "" / null),
        /// opens a window on its first page, makes it active and raises DocumentCreated, then
        /// WindowActivated.
        /// </summary>
        public Document Add(string FileName)
        {
            Document doc = _create(FileName);
            _app.OnDocumentOpened(doc, Application.EventDocumentCreated);
            return doc;
        }

        /// <summary>Host API: like Add, but raises DocumentOpened (an existing drawing opened).</summary>
        public Document Open(string FileName)
        {
            if (string.IsNullOrEmpty(FileName)) throw new ArgumentException("A file name is needed.");
            Document doc = _create(FileName);
            _app.OnDocumentOpened(doc, Application.EventDocumentOpened);
            return doc;
        }

        private Document _create(string fileName)
        {
            var doc = new DocumentClass(_app, string.IsNullOrEmpty(fileName) ? "" : Path.GetFullPath(fileName));
            if (string.IsNullOrEmpty(fileName)) doc.Pages.AddNamed("Page-1");
            else TemplateLoader.Load(doc, fileName);
            if (doc.Pages.Count == 0) doc.Pages.AddNamed("Page-1");
            _docs.Add(doc);
            return doc;
        }

        internal void Remove(Document d) => _docs.Remove(d);

        public IEnumerator GetEnumerator() => _docs.ToList().GetEnumerator();
    }

    /// <summary>A master: a shape (or shapes) that drops copy. Instances remember their master.</summary>
    public class Master
    {
        private readonly Document _doc;
        internal Surface Surface;
        private Master _editedFrom;   // set on the editable copy made by Open()
        private bool _closed;

        internal Master(Document doc, string name, string nameU)
        {
            _doc = doc;
            Name = name;
            NameU = string.IsNullOrEmpty(nameU) ? name : nameU;
            Surface = new Surface(doc) { Master = this };
        }

        public string Name { get; set; }

        public string NameU { get; set; }

        public Document Document => _doc;

        public Shapes Shapes => new Shapes(Surface);

        /// <summary>An editable copy of the master; Close() puts the edits into the master, Delete() drops them.</summary>
        public Master Open()
        {
            if (_editedFrom != null) throw new COMException("This master copy is already open for editing.");
            var copy = new Master(_doc, Name, NameU) { _editedFrom = this };
            copy.Surface = Surface.CloneForEditing();
            copy.Surface.Master = copy;
            return copy;
        }

        public void Close()
        {
            if (_editedFrom == null) throw new COMException("Only a master opened for editing can be closed.");
            if (_closed) return;
            _closed = true;
            Surface.Master = _editedFrom;
            _editedFrom.Surface = Surface;
        }

        public void Delete()
        {
            if (_editedFrom != null)
            {
                _closed = true;   // discard the edits
                return;
            }
            _doc.Masters.Remove(this);
        }

        public override string ToString() => "Master " + Name;
    }

    public class Masters : IEnumerable
    {
        private readonly Document _doc;
        private readonly List<Master> _items = new List<Master>();

        internal Masters(Document doc) { _doc = doc; }

        public int Count => _items.Count;

        /// <summary>By 1-based index, or by name (null when there is no master of that name).</summary>
        public Master this[object index]
        {
            get
            {
                if (index is string name) return FindByName(name);
                int i = Convert.ToInt32(index, CultureInfo.InvariantCulture);
                if (i < 1 || i > _items.Count) throw new COMException("Invalid master index " + i + ".");
                return _items[i - 1];
            }
        }

        /// <summary>By universal name (null when missing) or 1-based index.</summary>
        public IndexedProperty<object, Master> ItemU => new IndexedProperty<object, Master>(i =>
            i is string n ? _items.FirstOrDefault(m => string.Equals(m.NameU, n, StringComparison.OrdinalIgnoreCase)) : this[i]);

        internal Master FindByName(string name) =>
            _items.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase))
            ?? _items.FirstOrDefault(m => string.Equals(m.NameU, name, StringComparison.OrdinalIgnoreCase));

        internal Master Add(string name, string nameU)
        {
            var m = new Master(_doc, name, nameU);
            _items.Add(m);
            return m;
        }

        internal void Remove(Master m) => _items.Remove(m);

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    public class Font
    {
        internal Font(short id, string name)
        {
            ID = id;
            Name = name;
        }

        /// <summary>The number written to Char.Font cells.</summary>
        public short ID { get; }

        /// <summary>Same as ID: the number written to Char.Font cells.</summary>
        public short Index => ID;

        public string Name { get; }
    }

    /// <summary>The document's fonts, looked up by the ID that Char.Font cells hold (or by name).</summary>
    public class Fonts : IEnumerable
    {
        private readonly List<Font> _items = new List<Font>();

        internal Fonts()
        {
            string[] names = { "Calibri", "Arial", "Segoe UI", "Times New Roman", "Verdana", "Tahoma", "Courier New", "Georgia", "Cambria", "Trebuchet MS" };
            for (int i = 0; i < names.Length; i++) _items.Add(new Font((short)(i + 1), names[i]));
        }

        public int Count => _items.Count;

        public Font this[object index]
        {
            get
            {
                Font f = index is string n
                    ? _items.FirstOrDefault(x => string.Equals(x.Name, n, StringComparison.OrdinalIgnoreCase))
                    : _items.FirstOrDefault(x => x.ID == Convert.ToInt32(index, CultureInfo.InvariantCulture));
                return f ?? throw new COMException("No font " + index + ".");
            }
        }

        public Font get_ItemFromID(int nID) => this[nID];

        public IndexedProperty<int, Font> ItemFromID => new IndexedProperty<int, Font>(get_ItemFromID);

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    public class Color
    {
        internal Color(short r, short g, short b)
        {
            Red = r;
            Green = g;
            Blue = b;
        }

        public short Red { get; }
        public short Green { get; }
        public short Blue { get; }
    }

    /// <summary>The document's colour table, indexed from 0. RGB(r,g,b) formulas evaluate to an index here (new colours are appended).</summary>
    public class Colors : IEnumerable
    {
        private readonly List<Color> _items = new List<Color>();

        internal Colors()
        {
            int[,] std =
            {
                { 0, 0, 0 }, { 255, 255, 255 }, { 255, 0, 0 }, { 0, 255, 0 }, { 0, 0, 255 }, { 255, 255, 0 },
                { 255, 0, 255 }, { 0, 255, 255 }, { 128, 0, 0 }, { 0, 128, 0 }, { 0, 0, 128 }, { 128, 128, 0 },
                { 128, 0, 128 }, { 0, 128, 128 }, { 192, 192, 192 }, { 128, 128, 128 },
            };
            for (int i = 0; i < std.GetLength(0); i++) _items.Add(new Color((short)std[i, 0], (short)std[i, 1], (short)std[i, 2]));
        }

        public int Count => _items.Count;

        public Color this[int index]
        {
            get
            {
                if (index < 0 || index >= _items.Count) throw new COMException("No colour " + index + ".");
                return _items[index];
            }
        }

        internal int IndexOf(int r, int g, int b, bool add)
        {
            for (int i = 0; i < _items.Count; i++)
                if (_items[i].Red == r && _items[i].Green == g && _items[i].Blue == b) return i;
            if (!add) return -1;
            _items.Add(new Color((short)r, (short)g, (short)b));
            return _items.Count - 1;
        }

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }
}
