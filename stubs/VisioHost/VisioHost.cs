// Stand-in: the host example. It plays Visio's part for the add-in, as Visio would load it: it makes
// the Visio stand-in application, loads the add-in through its start class (ThisAddIn), gives the
// ribbon XML's onLoad an IRibbonUI that records invalidations, creates a drawing from the org-chart
// template, links a CSV file as the drawing's data, then runs steps that stand for what a user does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.Ribbon;
using RalraTor.OrgChart.Visio.UI;
using RalraTor.OrgChart.Visio.View;
using Application = Microsoft.Office.Interop.Visio.Application;

namespace VisioHost
{
    public class RibbonUI : IRibbonUI
    {
        public readonly List<string> Invalidated = new List<string>();
        public string ActiveTab;
        /// <summary>
        /// Unlike Office, where Invalidate makes the ribbon call every getter callback again, this
        /// stub only records "*" in Invalidated and calls nothing back, so labels and pressed
        /// states are fetched only when Host's Label, Pressed or Callback call a getter.
        /// </summary>
        public void Invalidate() { Invalidated.Add("*"); }
        /// <summary>
        /// InvalidateControl likewise only records the control id, where Office would call that
        /// control's callbacks again.
        /// </summary>
        public void InvalidateControl(string controlId) { Invalidated.Add(controlId); }
        /// <summary>
        /// ActivateTab only stores the id for the "tab" step to print, unlike Office, which
        /// switches the ribbon to that tab.
        /// </summary>
        public void ActivateTab(string controlId) { ActiveTab = controlId; }
    }

    /// <summary>
    /// Office's IRibbonControl also carries Context and Tag; this one gives only the Id passed to
    /// its constructor.
    /// </summary>
    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id) { Id = id; }
        public string Id { get; }
    }

    /// <summary>
    /// The user at the keyboard while a modal dialog is open: a timer ticking inside the dialog's
    /// own message loop prints each message box, then clicks the next queued answer, if any (with
    /// none queued the box waits for a person). The data mapping form gets the queued column picks.
    /// </summary>
    public class DialogAnswerer : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 50 };
        public readonly Queue<string> Answers = new Queue<string>();
        public readonly List<string> Seen = new List<string>();
        public string[] MappingPicks;
        public TextWriter Out;

        public DialogAnswerer() { _timer.Tick += delegate { _answer(); }; _timer.Start(); }

        private void _answer()
        {
            // only the topmost modal dialog takes input (a refused OK opens a message box over the mapping form)
            foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().Take(1).ToList())
            {
                if (form is DataMappingForm mappingForm && MappingPicks != null)
                {
                    _pick(mappingForm, MappingPicks);
                    MappingPicks = null;
                    continue;
                }
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                string seen = form.Text + ": " + (text != null ? text.GetValue(form) : form is ShowDataErrors report ? report.txtReport.Text : form.GetType().Name);
                if (Seen.LastOrDefault() != seen)
                {
                    Seen.Add(seen);
                    Out?.WriteLine("dialog " + seen);
                }
                if (Answers.Count == 0)
                    continue;
                string answer = Answers.Dequeue();
                Button button = _controls(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answer);
                if (button != null)
                    button.PerformClick();
                else
                    form.Close();
            }
        }

        private static IEnumerable<Control> _controls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(_controls(c)));

        /// <summary>Picks "Field=Column" (e.g. "IdField=ID", "DottedReportsTo1=Dotted"), types "Box=text" into a text box (e.g. "IsAssistantValue=yes") and presses OK.</summary>
        private static void _pick(DataMappingForm form, string[] picks)
        {
            foreach (string pick in picks)
            {
                string[] kv = pick.Split('=');
                FieldInfo box = typeof(DataMappingForm).GetField("txt" + kv[0], BindingFlags.NonPublic | BindingFlags.Instance);
                if (box != null) { ((TextBox)box.GetValue(form)).Text = kv[1]; continue; }   // e.g. "IsAssistantValue=yes"
                var combo = (ComboBox)typeof(DataMappingForm).GetField("cbo" + kv[0], BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                combo.SelectedItem = combo.Items.Cast<DataField>().First(f => f.Name == kv[1]);
            }
            form.BeginInvoke((Action)form.AcceptDialog);   // after this tick, so that later ticks answer a refused OK's message box
        }

        public void Dispose() { _timer.Stop(); _timer.Dispose(); }
    }

    /// <summary>Records the context string of every marker event Visio delivers (what the add-in queued).</summary>
    public class MarkerRecorder : IVisEventProc
    {
        private readonly Application _app;
        public readonly List<string> Delivered = new List<string>();
        public MarkerRecorder(Application app) { _app = app; app.EventList.AddAdvise(Application.EventMarker, this, "", "host"); }
        public object VisEventProc(short eventCode, object source, int eventID, int eventSeqNum, object subject, object moreInfo)
        {
            Delivered.Add(_app[0]);
            return true;
        }
    }

    public class Host : IDisposable
    {
        public readonly ApplicationClass App = new ApplicationClass();
        public readonly ThisAddIn AddIn;
        public readonly OwOrgChartRibbon Ribbon;
        public readonly RibbonUI RibbonUI = new RibbonUI();
        public readonly XDocument CustomUI;
        public Document Drawing { get; private set; }
        public readonly DialogAnswerer Dialogs = new DialogAnswerer();
        public readonly MarkerRecorder Markers;
        public TextWriter Out { get => Dialogs.Out; set => Dialogs.Out = value; }

        public static string AddinFolder => Path.GetDirectoryName(typeof(ThisAddIn).Assembly.Location);
        public static string TemplatePath => Path.Combine(AddinFolder, "Template", "OrgChart.vstx.xml");

        /// <summary>Loads the add-in as Visio does: ribbon first, then startup.</summary>
        public Host()
        {
            Out = Console.Out;
            Markers = new MarkerRecorder(App);
            AddIn = new ThisAddIn { Application = App };
            Ribbon = (OwOrgChartRibbon)AddIn.CreateRibbonExtensibilityObject();
            CustomUI = XDocument.Parse(Ribbon.GetCustomUI("Microsoft.Visio.Drawing"));
            _call(CustomUI.Root.Attribute("onLoad").Value, RibbonUI);
            AddIn.ThisAddIn_Startup(App, EventArgs.Empty);
        }

        public TelroRio OwApp => Ribbon.OwApp;

        public Document NewDrawing(string templatePath = null)
        {
            Drawing = App.Documents.Add(templatePath ?? TemplatePath);
            return Drawing;
        }

        /// <summary>Visio's Link Data: the CSV file becomes the drawing's data recordset.</summary>
        public DataRecordset LinkData(string csvPath) => Drawing.DataRecordsets.Add(Path.GetFullPath(csvPath));

        private XElement _control(string id) =>
            CustomUI.Descendants().FirstOrDefault(e => (string)e.Attribute("id") == id)
            ?? throw new ArgumentException("no ribbon control " + id);

        private object _call(string callback, params object[] args) =>
            typeof(OwOrgChartRibbon).GetMethod(callback).Invoke(Ribbon, args);

        /// <summary>Presses a button, or toggles a check box, as the ribbon would.</summary>
        public void Press(string id)
        {
            XElement e = _control(id);
            var control = new RibbonControl(id);
            if (e.Name.LocalName == "checkBox" || e.Name.LocalName == "toggleButton")
                _call((string)e.Attribute("onAction"), control, !(bool)_call((string)e.Attribute("getPressed"), control));
            else
                _call((string)e.Attribute("onAction"), control);
            App.PumpMarkerEvents();
        }

        public bool Pressed(string id) => (bool)_call((string)_control(id).Attribute("getPressed"), new RibbonControl(id));

        public void PickGalleryItem(string galleryId, int index)
        {
            XElement e = _control(galleryId);
            var control = new RibbonControl(galleryId);
            string itemId = (string)_call((string)e.Attribute("getItemID"), control, index);
            _call((string)e.Attribute("onAction"), control, itemId, index);
            App.PumpMarkerEvents();
        }

        public void Type(string id, string text) => _call((string)_control(id).Attribute("onChange"), new RibbonControl(id), text);

        public string Label(string id)
        {
            XElement e = _control(id);
            string callback = (string)e.Attribute("getLabel") ?? (string)e.Attribute("getTitle");
            return callback != null ? (string)_call(callback, new RibbonControl(id)) : (string)e.Attribute("label");
        }

        public string Callback(string attribute, string id) => (string)_call((string)_control(id).Attribute(attribute), new RibbonControl(id));

        public void Select(params int[] shapeIds) => App.ActiveWindow.SelectShapesById(shapeIds);

        /// <summary>Drags a data row onto the active page, as a Position shape linked to that row.</summary>
        public Shape DragRow(int rowId, double x = 1, double y = 1) =>
            App.ActivePage.DropLinked(Drawing.Masters["Position"], x, y, Drawing.DataRecordsets[1].ID, rowId);

        /// <summary>Right-clicks a shape and picks its menu item for the command, as Visio does: the shape is selected and its Actions row's formula runs.</summary>
        public void MenuCommand(string command, int shapeId)
        {
            Select(shapeId);
            App.ActivePage.Shapes.get_ItemFromID(shapeId).get_CellsU("Actions.ow" + command + ".Action").Trigger();
            App.PumpMarkerEvents();
        }

        public void SwitchPage(string name)
        {
            foreach (Page p in Drawing.Pages)
                if (p.Name == name)
                    App.ActiveWindow.Page = p;
        }

        /// <summary>What the user picks in the add-in's WPF person picker (which cannot open here).</summary>
        public void PickInDataTreeForm(int dataRowId, int levels, string divisionLevels)
        {
            Executor.RunCommand(App, () => OwApp.GetActiveOwDoc.DrawPicked(dataRowId, levels, divisionLevels),
                                Resource.Command_StartStatus, Resource.Command_StartUndo);
        }

        /// <summary>Presses Configure Data and, in the mapping form, picks "Field=Column" for each given field, then OK.</summary>
        public void ConfigureData(params string[] picks)
        {
            Dialogs.MappingPicks = picks;
            Press("owConfigureData");
        }

        public void Shutdown() => AddIn.ThisAddIn_Shutdown(App, EventArgs.Empty);

        /// <summary>The PowerPoint presentations the add-in made: each slide's pasted pictures.</summary>
        public static string PrintSlides()
        {
            var sb = new StringBuilder();
            foreach (Microsoft.Office.Interop.PowerPoint.Application ppt in Microsoft.Office.Interop.PowerPoint.Application.Started)
                foreach (Microsoft.Office.Interop.PowerPoint.Presentation pres in ppt.Presentations)
                {
                    sb.AppendLine("presentation " + pres.PageSetup.SlideWidth + "x" + pres.PageSetup.SlideHeight + " pt, " + pres.Slides.Count + " slides" + (ppt.Visible == MsoTriState.msoTrue ? ", visible" : ""));
                    int i = 0;
                    foreach (Microsoft.Office.Interop.PowerPoint.Slide slide in pres.Slides)
                        sb.AppendLine("  slide " + ++i + " " + slide.Layout + ": " + string.Join("; ", slide.Shapes.Cast<Microsoft.Office.Interop.PowerPoint.Shape>()
                            .Select(p => "page " + p.PageName + " (" + p.ShapeCount + " shapes) " + p.Width.ToString("0.#", CultureInfo.InvariantCulture) + "x" + p.Height.ToString("0.#", CultureInfo.InvariantCulture)
                                         + " at " + p.Left.ToString("0.#", CultureInfo.InvariantCulture) + "," + p.Top.ToString("0.#", CultureInfo.InvariantCulture))));
                }
            return sb.ToString();
        }

        public void Dispose() => Dialogs.Dispose();

        private static string _cell(Shape s, string name) => RalraTor.OrgChart.Visio.Extensions.ShapeExtensions.ResultStrOrNull(s, name) ?? "";

        private static string _num(Shape s, string name) =>
            s.CellsU[name].ResultIU.ToString("0.###", CultureInfo.InvariantCulture);

        public string PrintPages()
        {
            var sb = new StringBuilder();
            foreach (Page page in Drawing.Pages)
            {
                sb.AppendLine("page " + page.Name + (page == App.ActivePage ? " (active)" : ""));
                foreach (Shape s in page.Shapes)
                {
                    sb.Append("  " + s.ID + " " + (s.Master != null ? s.Master.Name : "-"));
                    if (s.Connects.Count > 0)
                        sb.Append(" " + string.Join(" ", s.Connects.Cast<Connect>().Select(c => (c.FromPart == (short)VisFromParts.visBegin ? "from " : "to ") + c.ToSheet.ID)));
                    else
                        sb.Append(" \"" + (_cell(s, "Prop.owName") != "" ? _cell(s, "Prop.owName") : s.Text) + "\" at " + _num(s, "PinX") + "," + _num(s, "PinY") + " size " + _num(s, "Width") + "x" + _num(s, "Height"));
                    s.GetLinkedDataRecordsetIDs(out Array recordsets);
                    if (recordsets.Length > 0)
                        sb.Append(" row " + s.GetLinkedDataRow((int)recordsets.GetValue(0)));
                    sb.AppendLine();
                }
            }
            sb.AppendLine("selection " + string.Join(",", App.ActiveWindow.Selection.Cast<Shape>().Select(s => s.ID)));
            return sb.ToString();
        }

        /// <summary>Runs one step; see the README for the words.</summary>
        public void Step(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return;
            Out.WriteLine("> " + line.Trim());
            switch (w[0])
            {
                case "press": Press(w[1]); break;
                case "map": ConfigureData(w.Skip(1).ToArray()); break;
                case "answer": Dialogs.Answers.Enqueue(string.Join(" ", w.Skip(1))); break;
                case "gallery": PickGalleryItem("owLayoutGallery", int.Parse(w[1])); break;
                case "type": Type(w[1], string.Join(" ", w.Skip(2))); break;
                case "select": Select(w.Skip(1).Select(int.Parse).ToArray()); break;
                case "drag": Out.WriteLine("dropped " + DragRow(int.Parse(w[1])).ID); break;
                case "menu": MenuCommand(w[1], int.Parse(w[2])); break;
                case "pick": PickInDataTreeForm(int.Parse(w[1]), int.Parse(w[2]), w.Length > 3 ? w[3] : ""); break;
                case "label": Out.WriteLine(w[1] + " = " + Label(w[1])); break;
                case "page": SwitchPage(string.Join(" ", w.Skip(1))); break;
                case "edit": File.Copy(w[1], Drawing.DataRecordsets[1].DataConnection.FileName, true); break;
                case "print": Out.Write(PrintPages()); break;
                case "docmd": Out.WriteLine("Visio commands: " + string.Join(",", App.DoCmdHistory)); break;
                case "new": Drawing = App.Documents.Add(w.Length > 1 && w[1] == "blank" ? "" : TemplatePath); break;
                case "open": Drawing = App.Documents.Open(w.Length > 1 ? w[1] : TemplatePath); break;
                case "close": App.ActiveDocument.Close(); Drawing = App.ActiveDocument; break;
                case "window": App.Windows[int.Parse(w[1]) - 1].Activate(); Drawing = App.ActiveDocument; break;
                case "shutdown": Shutdown(); break;
                case "tab": Out.WriteLine("tab " + (_call((string)_control("owMainTab").Attribute("getVisible"), new RibbonControl("owMainTab")).Equals(true) ? "shown" : "hidden") + ", active tab " + RibbonUI.ActiveTab + ", org-chart drawings " + OwApp.Count + ", active drawing " + App.ActiveDocument?.Name); break;
                case "callback": Out.WriteLine(w[1] + " " + w[2] + " = " + Callback(w[1], w[2])); break;
                case "markers": Out.WriteLine("marker events: " + string.Join(", ", Markers.Delivered)); break;
                case "slides": Out.Write(PrintSlides()); break;
                default: Out.WriteLine("unknown step " + w[0]); break;
            }
        }

        /// <summary>VisioHost.exe data.csv [step ...]; with no steps, reads one step a line from input.</summary>
        public static int Main(string[] args)
        {
            var host = new Host();
            host.NewDrawing();
            if (args.Length > 0)
                host.LinkData(args[0]);
            IEnumerable<string> steps = args.Length > 1 ? args.Skip(1) : _lines(Console.In);
            foreach (string step in steps)
                host.Step(step);
            host.Shutdown();
            host.Dispose();
            return 0;
        }

        private static IEnumerable<string> _lines(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
                yield return line;
        }
    }
}
