// Stand-in for the host program PowerPoint (Microsoft.Office.Interop.PowerPoint), NOT the real
// PowerPoint interop assembly. It keeps presentations and slides in memory; Paste and PasteSpecial
// paste what a stand-in Visio Window.Copy() put on the stand-in clipboard (StandInClipboard): one
// picture whose size is the copied drawing's bounding box in points.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio.StandIn;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSlideLayout
    {
        ppLayoutTitle = 1,
        ppLayoutText = 2,
        ppLayoutBlank = 7,
    }

    public enum PpPasteDataType
    {
        ppPasteDefault = 0,
        ppPasteBitmap = 1,
        ppPasteEnhancedMetafile = 2,
        ppPasteMetafilePicture = 3,
    }

    /// <summary>The PowerPoint application; unlike the real one it is a plain class made with new.</summary>
    public class Application
    {
        private readonly Presentations _presentations;

        public Application()
        {
            _presentations = new Presentations(this);
            Started.Add(this);
        }

        /// <summary>Stand-in extra: every PowerPoint application made in this process, oldest first.</summary>
        public static readonly List<Application> Started = new List<Application>();

        public MsoTriState Visible { get; set; } = MsoTriState.msoFalse;

        public Presentations Presentations => _presentations;

        /// <summary>The presentation added or activated last.</summary>
        public Presentation ActivePresentation
        {
            get
            {
                if (_presentations.Active == null)
                    throw new COMException("No presentation is open.");
                return _presentations.Active;
            }
        }
    }

    public class Presentations : IEnumerable
    {
        private readonly Application _app;
        private readonly List<Presentation> _items = new List<Presentation>();
        internal Presentation Active;

        internal Presentations(Application app) { _app = app; }

        public int Count => _items.Count;

        public Presentation this[int index] => _items[index - 1];

        public Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            var p = new Presentation(_app);
            _items.Add(p);
            Active = p;
            return p;
        }

        public IEnumerator GetEnumerator() => _items.ToArray().GetEnumerator();
    }

    public class Presentation
    {
        internal Presentation(Application app)
        {
            Application = app;
            Slides = new Slides(this);
            PageSetup = new PageSetup();
        }

        public Application Application { get; }
        public Slides Slides { get; }
        public PageSetup PageSetup { get; }
    }

    /// <summary>Slide size in points; a new presentation is 4:3 (720 x 540).</summary>
    public class PageSetup
    {
        public float SlideWidth { get; set; } = 720f;
        public float SlideHeight { get; set; } = 540f;
    }

    public class Slides : IEnumerable
    {
        private readonly Presentation _presentation;
        private readonly List<Slide> _items = new List<Slide>();

        internal Slides(Presentation presentation) { _presentation = presentation; }

        public int Count => _items.Count;

        public Slide this[int index] => _items[index - 1];

        /// <summary>Inserts a slide at the 1-based index (Count + 1 appends).</summary>
        public Slide Add(int Index, PpSlideLayout Layout)
        {
            if (Index < 1 || Index > _items.Count + 1)
                throw new COMException("Slide index out of range: " + Index);
            var s = new Slide(_presentation, Layout);
            _items.Insert(Index - 1, s);
            return s;
        }

        public IEnumerator GetEnumerator() => _items.ToArray().GetEnumerator();
    }

    public class Slide
    {
        private readonly Presentation _presentation;

        internal Slide(Presentation presentation, PpSlideLayout layout)
        {
            _presentation = presentation;
            Layout = layout;
            Shapes = new Shapes(this);
        }

        public Application Application => _presentation.Application;
        public PpSlideLayout Layout { get; }
        public Shapes Shapes { get; }
        internal Presentation Presentation => _presentation;
    }

    public class Shapes : IEnumerable
    {
        private readonly Slide _slide;
        private readonly List<Shape> _items = new List<Shape>();

        internal Shapes(Slide slide) { _slide = slide; }

        public int Count => _items.Count;

        public Shape this[int index] => _items[index - 1];

        /// <summary>Pastes the copied drawing as a picture in the given format.</summary>
        public ShapeRange PasteSpecial(PpPasteDataType DataType = PpPasteDataType.ppPasteDefault,
            MsoTriState DisplayAsIcon = MsoTriState.msoFalse, string IconFileName = "", int IconIndex = 0,
            string IconLabel = "", MsoTriState Link = MsoTriState.msoFalse)
        {
            if (Link == MsoTriState.msoTrue)
                throw new COMException("The stand-in cannot paste a link.");
            return _paste();
        }

        public ShapeRange Paste() => _paste();

        private ShapeRange _paste()
        {
            ClipboardDrawing content = StandInClipboard.Content;
            if (content == null)
                throw new COMException("The clipboard is empty.");
            var range = new ShapeRange();
            if (content.ShapeCount == 0)
                return range;
            var setup = _slide.Presentation.PageSetup;
            var shp = new Shape { LockAspectRatio = MsoTriState.msoFalse };
            shp.Width = (float)(content.Width * 72.0);
            shp.Height = (float)(content.Height * 72.0);
            shp.ShapeCount = content.ShapeCount;
            shp.PageName = content.PageName;
            shp.LockAspectRatio = MsoTriState.msoTrue;
            shp.Left = (setup.SlideWidth - shp.Width) / 2f;
            shp.Top = (setup.SlideHeight - shp.Height) / 2f;
            _items.Add(shp);
            range.Add(shp);
            return range;
        }

        public IEnumerator GetEnumerator() => _items.ToArray().GetEnumerator();
    }

    public class ShapeRange : IEnumerable
    {
        private readonly List<Shape> _items = new List<Shape>();

        internal ShapeRange() { }

        internal void Add(Shape s) => _items.Add(s);

        public int Count => _items.Count;

        /// <summary>1-based, as in PowerPoint.</summary>
        public Shape this[object Index] => _items[Convert.ToInt32(Index) - 1];

        public IEnumerator GetEnumerator() => _items.ToArray().GetEnumerator();
    }

    /// <summary>
    /// A pasted picture; sizes and offsets in points. Like a pasted picture in PowerPoint its
    /// aspect ratio is locked, so setting Width or Height scales the other side too.
    /// </summary>
    public class Shape
    {
        private float _width;
        private float _height;

        public MsoTriState LockAspectRatio { get; set; } = MsoTriState.msoTrue;

        public float Width
        {
            get => _width;
            set
            {
                if (LockAspectRatio == MsoTriState.msoTrue && _width > 0f)
                    _height = _height * value / _width;
                _width = value;
            }
        }

        public float Height
        {
            get => _height;
            set
            {
                if (LockAspectRatio == MsoTriState.msoTrue && _height > 0f)
                    _width = _width * value / _height;
                _height = value;
            }
        }

        public float Left { get; set; }
        public float Top { get; set; }
        /// <summary>Stand-in extra: how many Visio shapes the pasted drawing held.</summary>
        public int ShapeCount { get; internal set; }
        /// <summary>Stand-in extra: the name of the Visio page the pasted drawing was copied from.</summary>
        public string PageName { get; internal set; }
    }
}
