// Stand-in for the host program (Microsoft Visio), NOT the real Visio interop assembly.
// The application: documents and windows, events (EventList / Event / IVisEventProc), queued
// marker events, undo scopes and recorded DoCmd calls. Application is abstract; the host makes
// the application with new ApplicationClass(), the class name the add-in compares.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Visio.StandIn;

namespace Microsoft.Office.Interop.Visio
{
    /// <summary>Implemented by event sinks passed to EventList.AddAdvise.</summary>
    public interface IVisEventProc
    {
        object VisEventProc(short eventCode, object source, int eventID, int eventSeqNum, object subject, object moreInfo);
    }

    public abstract class Application
    {
        /// <summary>Application event codes the add-in advises with (its own literals).</summary>
        public const short EventDocumentCreated = 1;
        public const short EventDocumentOpened = 2;
        public const short EventWindowActivated = 4224;
        public const short EventMarker = 4352;

        private readonly EventList _eventList;
        private readonly Documents _documents;
        internal readonly List<Window> WindowList = new List<Window>();
        private Window _activeWindow;
        private readonly Queue<string> _markers = new Queue<string>();
        private bool _pumping;
        private string _eventInfo = "";
        private int _nextEventId = 1;
        private int _eventSeq;
        private int _nextUndoId = 1;
        private readonly List<UndoScopeRecord> _openScopes = new List<UndoScopeRecord>();

        internal Application()
        {
            _eventList = new EventList(this, this);
            _documents = new Documents(this);
        }

        // ---------------- members the add-in calls ----------------

        public Window ActiveWindow => _activeWindow;

        public Page ActivePage => _activeWindow?.Page;

        public Document ActiveDocument => _activeWindow?.Document;

        public EventList EventList => _eventList;

        public string Version => "16.0";

        public bool ShowChanges { get; set; } = true;

        /// <summary>
        /// Not in the Visio type library: app[0] stands for Visio's EventInfo, the context string of
        /// the marker event being delivered ("" at other times).
        /// </summary>
        public string this[int index] => _eventInfo ?? "";

        public int BeginUndoScope(string bstrUndoScopeName)
        {
            var rec = new UndoScopeRecord(_nextUndoId++, bstrUndoScopeName, _openScopes.Count);
            _openScopes.Add(rec);
            UndoScopeHistory.Add(rec);
            return rec.Id;
        }

        /// <summary>
        /// Ends an undo scope (and any scope opened inside it that is still open). When the
        /// outermost scope ends, queued marker events are delivered. The stand-in records whether
        /// the scope was committed but does not roll back.
        /// </summary>
        public void EndUndoScope(int nScopeID, bool bCommit)
        {
            int i = _openScopes.FindIndex(r => r.Id == nScopeID);
            if (i < 0) throw new COMException("No open undo scope with ID " + nScopeID + ".");
            for (int j = _openScopes.Count - 1; j >= i; j--)
            {
                _openScopes[j].Ended = true;
                _openScopes[j].Committed = bCommit;
                _openScopes.RemoveAt(j);
            }
            if (_openScopes.Count == 0) PumpMarkerEvents();
        }

        /// <summary>Queues a marker event; it is delivered by PumpMarkerEvents or when the outermost undo scope ends.</summary>
        public int QueueMarkerEvent(string ContextString)
        {
            _markers.Enqueue(ContextString ?? "");
            return ++_eventSeq;
        }

        /// <summary>Records the command ID in DoCmdHistory (the stand-in has no built-in UI).</summary>
        public void DoCmd(short CommandID) => DoCmdHistory.Add(CommandID);

        // ---------------- host API ----------------

        public Documents Documents => _documents;

        /// <summary>Open windows, one per document.</summary>
        public IReadOnlyList<Window> Windows => WindowList.AsReadOnly();

        /// <summary>Every DoCmd command ID, in call order.</summary>
        public List<short> DoCmdHistory { get; } = new List<short>();

        /// <summary>Every undo scope opened, in order.</summary>
        public List<UndoScopeRecord> UndoScopeHistory { get; } = new List<UndoScopeRecord>();

        /// <summary>Number of undo scopes open now.</summary>
        public int OpenUndoScopeCount => _openScopes.Count;

        /// <summary>Marker events waiting for delivery.</summary>
        public int PendingMarkerEventCount => _markers.Count;

        /// <summary>
        /// Delivers queued marker events (code 4352, source = this application, subject = this
        /// application) to the application's advisers; app[0] gives each one's context string.
        /// Events queued meanwhile are delivered too; then NoEventsPending is raised. Returns how
        /// many marker events were delivered.
        /// </summary>
        public int PumpMarkerEvents()
        {
            int n = _pumpMarkers();
            if (!_pumping) NoEventsPending?.Invoke(this);
            return n;
        }

        /// <summary>Raised after queued events were delivered (PumpMarkerEvents, end of the outermost undo scope).</summary>
        public event Action<Application> NoEventsPending;

        private int _pumpMarkers()
        {
            if (_pumping) return 0;
            _pumping = true;
            int n = 0;
            try
            {
                while (_markers.Count > 0 && n < 10000)
                {
                    string ctx = _markers.Dequeue();
                    string saved = _eventInfo;
                    _eventInfo = ctx;
                    try { _eventList.Fire(EventMarker, this, ctx); }
                    finally { _eventInfo = saved; }
                    n++;
                }
            }
            finally { _pumping = false; }
            return n;
        }

        // ---------------- internals ----------------

        internal int NewEventId() => _nextEventId++;

        internal int NextSequence() => ++_eventSeq;

        internal void OnDocumentOpened(Document doc, short appEventCode)
        {
            var win = new Window(this, doc, doc.Pages[1]);
            WindowList.Add(win);
            _activeWindow = win;
            _eventList.Fire(appEventCode, doc, null);
            _eventList.Fire(EventWindowActivated, win, null);
        }

        internal void ActivateWindow(Window win)
        {
            if (!WindowList.Contains(win)) throw new COMException("The window has been closed.");
            _activeWindow = win;
            _eventList.Fire(EventWindowActivated, win, null);
        }

        internal void CloseDocument(Document doc)
        {
            if (doc.IsClosed) return;
            short code = (short)((short)VisEventCodes.visEvtDel + (short)VisEventCodes.visEvtDoc);
            doc.EventList.Fire(code, doc, null);
            _eventList.Fire(code, doc, null);
            doc.IsClosed = true;
            _documents.Remove(doc);
            WindowList.RemoveAll(w => w.Document == doc);
            if (_activeWindow != null && _activeWindow.Document == doc)
            {
                _activeWindow = WindowList.LastOrDefault();
                if (_activeWindow != null) _eventList.Fire(EventWindowActivated, _activeWindow, null);
            }
        }
    }

    public sealed class ApplicationClass : Application
    {
        /// <summary>Host API: starts the stand-in Visio (no documents yet).</summary>
        public ApplicationClass() { }
    }

    /// <summary>The advise list of an object (application, document, page or data recordset).</summary>
    public class EventList : IEnumerable
    {
        private readonly Application _app;
        private readonly object _source;
        private readonly List<Event> _events = new List<Event>();

        internal EventList(Application app, object source)
        {
            _app = app;
            _source = source;
        }

        public int Count => _events.Count;

        /// <summary>Registers an IVisEventProc sink for one event code.</summary>
        public Event AddAdvise(short EventCode, object SinkIUnkOrIDisp, string IIDSink, string TargetArgs)
        {
            if (!(SinkIUnkOrIDisp is IVisEventProc)) throw new ArgumentException("The sink must implement IVisEventProc.");
            var e = new Event(this, _app.NewEventId(), EventCode, SinkIUnkOrIDisp, TargetArgs ?? "");
            _events.Add(e);
            return e;
        }

        /// <summary>The event with this ID.</summary>
        public Event this[int lIndex]
        {
            get
            {
                Event e = _events.FirstOrDefault(x => x.ID == lIndex);
                return e ?? throw new COMException("No event with ID " + lIndex + " in this list.");
            }
        }

        internal void Remove(Event e) => _events.Remove(e);

        /// <summary>Delivers an event to the sinks advised with exactly this code.</summary>
        internal void Fire(short code, object subject, object moreInfo)
        {
            List<Event> targets = _events.Where(e => e.EventCode == code).ToList();
            if (targets.Count == 0) return;
            int seq = _app.NextSequence();
            foreach (Event e in targets)
            {
                if (!_events.Contains(e)) continue;   // deleted by an earlier sink
                ((IVisEventProc)e.Target).VisEventProc(code, _source, e.ID, seq, subject, moreInfo);
            }
        }

        public IEnumerator GetEnumerator() => _events.ToList().GetEnumerator();
    }

    public class Event
    {
        private readonly EventList _list;

        internal Event(EventList list, int id, short code, object target, string targetArgs)
        {
            _list = list;
            ID = id;
            EventCode = code;
            Target = target;
            TargetArgs = targetArgs;
        }

        public int ID { get; }

        public short EventCode { get; }

        public object Target { get; }

        public string TargetArgs { get; }

        public EventList EventList => _list;

        /// <summary>Unregisters the sink.</summary>
        public void Delete() => _list.Remove(this);
    }
}

namespace Microsoft.Office.Interop.Visio.StandIn
{
    /// <summary>A record of one undo scope the add-in opened and closed.</summary>
    public sealed class UndoScopeRecord
    {
        internal UndoScopeRecord(int id, string name, int depth)
        {
            Id = id;
            Name = name;
            Depth = depth;
        }

        public int Id { get; }
        public string Name { get; }
        /// <summary>0 for an outermost scope.</summary>
        public int Depth { get; }
        public bool Ended { get; internal set; }
        public bool Committed { get; internal set; }
    }
}
