/*
 * Routes Visio document and data recordset events to an OwDocument. The constructor subscribes
 * this sink to the document's before-close, recordset-added and recordset-deleted events, and to
 * the change event of one data recordset. Every callback arrives in VisEventProc, which dispatches
 * on the event code and reports any exception to the shared error handler. When recordsets are
 * added or removed, the change subscription is moved to another recordset. Delete removes all
 * subscriptions, so call it before the sink is dropped.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.View {

    // Receives Visio document and data recordset events and passes them on to the OwDocument
    [ComVisible(true)]
    public class OwDocEventSink : IVisEventProc {

        #region Constants

        /// <summary>
        /// Each event code adds an action flag to an object-class flag. unchecked is required
        /// because visEvtAdd does not fit in a short, so the cast wraps it to the negative value
        /// that matches the short eventCode Visio passes in.
        /// </summary>
        private const short visEvtAdd = unchecked((short)VisEventCodes.visEvtAdd);
        private const short evtBeforeDocClose = (short)VisEventCodes.visEvtDel + (short)VisEventCodes.visEvtDoc;
        private const short evtDataRecordsetAdd = unchecked((short)((int)VisEventCodes.visEvtAdd + (int)VisEventCodes.visEvtDataRecordset));
        private const short evtDataRecordsetDelete = (short)VisEventCodes.visEvtDel + (short)VisEventCodes.visEvtDataRecordset;
        private const short evtDataRecordsetChanges = (short)VisEventCodes.visEvtMod + (short)VisEventCodes.visEvtDataRecordset;

        #endregion

        #region Instance variables

        private OwDocument _owDoc;
        /// <summary>
        /// This is the event list of the recordset currently being watched, or null when the
        /// document has no recordset.
        /// </summary>
        private EventList _visDrEvents;
        /// <summary>
        /// Only one change subscription exists at a time, because _setupDataRecordsetEvents deletes
        /// the old one before adding a new one.
        /// </summary>
        private Event _dataRecordsetChanged;
        private EventList _visDocEvents;
        private Event _beforeDocClosedEvent;
        private Event _dataRecordsetAddedEvent;
        private Event _beforeRecordsetDeleteEvent;

        #endregion

        #region Instance methods

        /// <summary>
        /// The three document subscriptions are made here, so the sink receives events as soon as
        /// it is constructed.
        /// </summary>
        public OwDocEventSink(OwDocument owDoc) {
            _owDoc = owDoc;
            _visDocEvents = owDoc.Document.EventList;

            // set up basic events
            _beforeDocClosedEvent = _visDocEvents.AddAdvise(evtBeforeDocClose, this, string.Empty, "owBeforeDocumentClose");
            _dataRecordsetAddedEvent = _visDocEvents.AddAdvise(evtDataRecordsetAdd, this, string.Empty, "owDataRecordsetAdd");
            _beforeRecordsetDeleteEvent = _visDocEvents.AddAdvise(evtDataRecordsetDelete, this, string.Empty, "owDataRecordsetDelete");

            // if there's a data recordset, set it up to handle the changed event
            _setupDataRecordsetEvents();
        }

        /// <summary>
        /// Each subscription is checked for null and then cleared, so a second call does nothing.
        /// </summary>
        public void Delete() {
            if (_beforeDocClosedEvent != null) _beforeDocClosedEvent.Delete();
            _beforeDocClosedEvent = null;
            if (_dataRecordsetAddedEvent != null) _dataRecordsetAddedEvent.Delete();
            _dataRecordsetAddedEvent = null;
            if (_beforeRecordsetDeleteEvent != null) _beforeRecordsetDeleteEvent.Delete();
            _beforeRecordsetDeleteEvent = null;
            if (_dataRecordsetChanged != null) _dataRecordsetChanged.Delete();
            _dataRecordsetChanged = null;
        }

        /// <summary>
        /// leaving is the recordset being deleted; it is excluded from the search so that the
        /// change event moves to a recordset that remains.
        /// </summary>
        private void _setupDataRecordsetEvents(object leaving = null) {
            if (_dataRecordsetChanged != null) _dataRecordsetChanged.Delete();
            _dataRecordsetChanged = null;
            // With two recordsets A and B, deleting A makes this pick B, and adding a recordset
            // picks the first one in the collection. Without a leaving argument, the first
            // recordset is always taken.
            DataRecordset drs = _owDoc.Document.DataRecordsets.Cast<DataRecordset>().FirstOrDefault(r => r != leaving);
            if (drs == null) {
                _visDrEvents = null;
                return;
            }
            _visDrEvents = drs.EventList;
            _dataRecordsetChanged = _visDrEvents.AddAdvise(evtDataRecordsetChanges, this, string.Empty, "owDataRecordsetChanged");
        }

        public object VisEventProc(short eventCode, object source, int eventId, int eventSequenceNumber, object subject, object moreInformation) {

            string dbgmsg = "";
            const bool allowEdit = true;
            // The result is always boxed true, except when source is null.
            object retVal = allowEdit;

            // must have a source
            if (source == null) return null;

            // wrap the whole thing in a try block to catch any errors
            try {

                // see if this is a type of event we need to handle
                switch (eventCode) {

                    case evtBeforeDocClose:
                        _handleBeforeDocClosed();
                        break;

                    case evtDataRecordsetAdd:

                        // setup the data recordset events AFTER one is added
                        _setupDataRecordsetEvents();
                        break;

                    case evtDataRecordsetDelete:
                        _setupDataRecordsetEvents(subject);
                        break;

                    case evtDataRecordsetChanges:
                        _owDoc.DoPostDataRefreshOperations();
                        break;
                }

                // if we have a visible document, include this information in a debug trace message
                if (_owDoc != null && _owDoc.Document != null && _owDoc.Document.Application != null) {
                    var s = _owDoc.Document.Application[0];
                    if (s != null) dbgmsg += "\n" + s;
                    Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, dbgmsg);
                }
            } catch (Exception ex) {

                // pass any errors on...
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.View.OwDocEventSink.VisEventProc", ex);
            }
            return retVal;
        }

        private void _handleBeforeDocClosed() {
            if (_owDoc == null) return;
            _owDoc.RemoveDoc();
        }

        #endregion

        #region IVisEventProc Members

        /// <summary>
        /// The explicit interface member forwards to the public method, so both paths share one
        /// implementation.
        /// </summary>
        object IVisEventProc.VisEventProc(short eventCode, object source, int eventId, int eventSequenceNumber, object subject, object moreInformation) {
            return this.VisEventProc(eventCode, source, eventId, eventSequenceNumber, subject, moreInformation);
        }

        #endregion
    }
}
