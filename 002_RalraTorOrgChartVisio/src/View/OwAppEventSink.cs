using System;

using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.View
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class OwAppEventSink : IVisEventProc 
	{
		#region [Private Fields...]

		// Event codes for events that we want to listen for.
		private const short evtCodeDocCreated = 1;		// DocumentCreated
		private const short evtCodeDocOpened = 2;		// DocumentOpened
		private const short evtCodeMarker = 4352;		// MarkerEvent
		private const short evtWinActivated = 4224;		// WindowActivated

		private TelroRio _owApp = null;
		private EventList _visAppEvents = null;
		private Event _docCreatedEvent = null;
		private Event _docOpenedEvent = null;
		private Event _markerEvent = null;
		private Event _windowActivated = null;
		#endregion

		#region [ Constructor...]

		public OwAppEventSink(TelroRio owApp)
		{
			// Save a reference to the add-in.
			this._owApp = owApp;
			// Get the Visio application's application event list.
			this._visAppEvents = this._owApp.VisApp.EventList;
			// Add the add-in as a handler for each of our events.
			this._docCreatedEvent = this._visAppEvents.AddAdvise(evtCodeDocCreated, this, string.Empty, "owDocumentCreated");
			this._docOpenedEvent = this._visAppEvents.AddAdvise(evtCodeDocOpened, this, string.Empty, "owDocumentOpened");
			this._markerEvent = this._visAppEvents.AddAdvise(evtCodeMarker, this, string.Empty, "owMarkerEvent");
			this._windowActivated = this._visAppEvents.AddAdvise(evtWinActivated, this, string.Empty, "owWindowActivated");
		}

		#endregion

		#region [Delete()...]

		public void Delete()
		{
			// Remove event handler subscriptions for the add-in.
			if (this._docCreatedEvent != null)
				this._docCreatedEvent.Delete();
			this._docCreatedEvent = null;
			if (this._docOpenedEvent != null)
				this._docOpenedEvent.Delete();
			this._docOpenedEvent = null;
			if (this._markerEvent != null)
				this._markerEvent.Delete();
			this._markerEvent = null;
			if (this._windowActivated != null)
				this._windowActivated.Delete();
			this._windowActivated = null;
		}

		#endregion

		#region [Event Handlers...]
		// Event Handler...
		public object VisEventProc (short eventCode, object source, int eventId, int eventSequenceNumber, object subject, object moreInformation)
		{
			string returnToVisioString = "";
			object returnValue = true;	// Return true if event OK to proceed, else will cancel event.
			// Could the source be null?
			if (source == null)
				return null;
			// Wrap event handler so that add-in doesn't crash.
			try
			{
				switch (eventCode)
				{
					// The add-in has been notified that a document
					// has been created.
					case evtCodeDocCreated:
						this._handleDocCreated(subject as Document);
						break;
					// The add-in has been notified that a document has
					// been opened. Check to see whether the document
					// has an OrgChart, and update the add-in to enable
					// or disable the add-in's GUI accordingly.				
					case evtCodeDocOpened:
						this._handleDocOpened(subject as Document);
						break;
					// The add-in has been notified of marker event.
					case evtCodeMarker:
						Microsoft.Office.Interop.Visio.Application visApp = subject as Microsoft.Office.Interop.Visio.Application;

						if (visApp != null)
						{
							string eventInfo = visApp[0];
							this._handleMarker(eventInfo);
						}
				
						EventList eventList = null;
						Event eventItem = null;
						string evtInformation = "";
						string sourceType = source.GetType().FullName;
						
						if (sourceType == "Microsoft.Office.Interop.Visio.ApplicationClass")
							eventList = ((Microsoft.Office.Interop.Visio.Application)source).EventList;

						if (sourceType == "Microsoft.Office.Interop.Visio.ApplicationClass")
							eventList = ((Microsoft.Office.Interop.Visio.Application)source).EventList;
						else if (sourceType == "Microsoft.Office.Interop.Visio.DocumentClass")
							eventList = ((Microsoft.Office.Interop.Visio.Document)source).EventList;
						else if (sourceType == "Microsoft.Office.Interop.Visio.PageClass")
							eventList = ((Microsoft.Office.Interop.Visio.Page)source).EventList;
			
						if (eventList != null)
						{
							eventItem = eventList[eventId];
							evtInformation = eventItem.TargetArgs;
							if (evtInformation.Length > 0)
								returnToVisioString += " " + evtInformation;
						}
						
						break;
						
					case evtWinActivated:
						this._handleWinActivated(subject as Window);
					break;
					
				}
				
				string returnedInfo = this._owApp.VisApp[0];
				if (returnedInfo != null){
					returnToVisioString += "\n" + returnedInfo;
				}
			}
			catch (Exception)
			{
				// If anything happens while handling events, swallow the exception
				// so that the add-in doesn't crash.
			}
			return returnValue;
		}

		object IVisEventProc.VisEventProc(short eventCode, object source, int eventId, int eventSequenceNumber, object subject, object moreInformation)
		{
			return this.VisEventProc(eventCode, source, eventId, eventSequenceNumber, subject, moreInformation);
		}
		
		private void _handleDocCreated(Document visDoc)
		{
			if (visDoc == null)
				return;

			if (this._owApp == null)
				return;
				
			this._owApp.HandleDocOpenedOrCreated(visDoc);
		}
		
		private void _handleDocOpened(Document visDoc)
		{
			if (visDoc == null)
				return;
			
			if (this._owApp == null)
				return;
			
			this._owApp.HandleDocOpenedOrCreated(visDoc);
		}
		
		private void _handleMarker(string eventInfo)
		{
			this._owApp.HandleMarkerEvent(eventInfo);
		}

		private void _handleWinActivated(Window visWin)
		{
			if (visWin == null)
				return;
			
			this._owApp.HandleWindowActivated(visWin);
		}
		#endregion
	}
}
