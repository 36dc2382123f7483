/*
 * Acts as the add-in's application object. It holds one OwDocument for each open Visio document it
 * tracks, routes ribbon and marker-event commands to the OwDocument of the active document, and
 * keeps the ribbon tab in step with window and document events delivered by OwAppEventSink. Most
 * page-changing commands first stop any running format painter, then run through
 * Executor.RunCommand, so each becomes one undo step and errors are reported instead of thrown.
 * Shutdown drops the event subscriptions made in the constructor.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using Microsoft.Office.Interop.Visio;

using RalraTor.OrgChart.Visio;
using RalraTor.OrgChart.Visio.Format;
using RalraTor.OrgChart.Visio.Ribbon;
using RalraTor.OrgChart.Visio.UI;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.Properties;
using RalraTor.OrgChart.Visio.OwExtensions;
using RalraTor.OrgChart.Tools;

namespace RalraTor.OrgChart.Visio.View
{
	public class TelroRio : List<OwDocument>
	{
		private Microsoft.Office.Interop.Visio.Application _visApp = null;		// Reference to the Visio application.
		private OwAppEventSink _visEventSink = null;					// Event sink for various application events.
		private OwOrgChartRibbon _ribbon = null;						// Reference to our ribbon component.

		private string _addinPath = string.Empty;
		
		private FormatPainter _formatPainter = null;
		
		public static string DefaultImageFilePath { get; set; }
		public static bool BusyImportingImage { get; set; }	// Intended for all Orgchart.Visio commands.
		
		/// <summary>
		/// The ribbon must be non-null because it is linked back to this instance at once. The
		/// event sink is created before the initial document is handled, and setting NodeLimit here
		/// also saves it to the user settings.
		/// </summary>
		public TelroRio(Microsoft.Office.Interop.Visio.Application visApp, Document visDoc, OwOrgChartRibbon ribbon, string addinPath, int daysRemaining, int nodeLimit, CultureInfo desiredCulture)
		{
			// The static flag outlives any one instance, so it is reset on each construction.
			BusyImportingImage = false;
			
			this._visApp = visApp;
			this._ribbon = ribbon;
			this._ribbon.OwApp = this;
			this._visEventSink = new OwAppEventSink(this);
			this._addinPath = addinPath;
			this.DaysRemaining = daysRemaining;
			this.NodeLimit = nodeLimit;
			
			DefaultImageFilePath = Path.Combine(this._addinPath, "DefaultPerson.png");

			// visDoc is null when no document is given at load time; otherwise it is registered
			// through the same path as a document opened later.
			if (visDoc != null)
				this.HandleDocOpenedOrCreated(visDoc);
			
			Tools.Tools.ErrorMessageCaption = Resource.Dialog_ErrorCaption;
			if (UserSettings.Obj.TurnOnTrace)
				Tracer.WantTracing(true, string.Empty, Tools.Tools.enumErrorLevelToShow.All, Tools.Tools.enumTraceLevelToShow.All);
		}
		
		internal void CenterDrawing()
		{
			// Every command that edits the page calls this first, ending paint mode before the
			// edit runs.
			this._killFormatPainter();
			Executor.RunCommand(this._visApp, 
			                    delegate 
			{
				Window win = this._visApp.ActiveWindow;
				if (win.IsDrawingPageWindow())
				{
					Page pg = win.Page as Page;
					if (pg != null)
						pg.CenterAndViewFit();
				}
			},
			                    Resource.Command_CenterDrawingStatus,
			                    Resource.Command_CenterDrawingUndo);
		}
		
		internal void ChangeLicense(bool bUsingLicenseKeyCheck)
		{
			// The queued strings do not start with the command prefix checked in
			// HandleMarkerEvent, so that method returns early for them.
			this._visApp.QueueMarkerEvent(bUsingLicenseKeyCheck ? "OrgChartForVisio.ShowRegistrationDialog" : "OrgChartForVisio.ShowTrialRegistrationMessage");
		}
		
		internal void Collapse()
		{
			this._killFormatPainter();
			// Passes -1 as the shape id, the same value HandleMarkerEvent leaves when no shape id
			// is given.
			Executor.RunCommand(this._visApp, delegate
			{
				OwDocument owdoc = this._getActiveOwDoc();
				if (owdoc != null)
					owdoc.Collapse(-1);
			},
			                    Resource.Command_CollapseStatus,
			                    Resource.Command_CollapseUndo);
		}
		
		internal void Collapse(int shapeId)
		{
			this._killFormatPainter();
			Executor.RunCommand(this._visApp, delegate
			{
				OwDocument owdoc = this._getActiveOwDoc();
				if (owdoc != null)
					owdoc.Collapse(shapeId);
			},
			                    Resource.Command_CollapseStatus,
			                    Resource.Command_CollapseUndo);
		}
		
		internal void ConfigureData()
		{
			this._killFormatPainter();
			OwDocument owdoc = this._getActiveOwDoc();
			if (owdoc != null)
				owdoc.ConfigureData();
		}
		
		internal void ExpandOnPage(int shapeId)
		{
			this._killFormatPainter();
			Executor.RunCommand
				(this._visApp, delegate
				 			{
				 				OwDocument owdoc = this._getActiveOwDoc();
				                if (owdoc != null) 
				                	owdoc.ExpandOnPage(shapeId);
				 			},
				                    Resource.Command_ExpandOnPageStatus,
				                    Resource.Command_ExpandOnPageUndo);
		}
		
		internal void ExpandOnNewPage(int shapeId)
		{
			this._killFormatPainter();
			Executor.RunCommand
				(this._visApp, delegate
				 			{
				 				OwDocument owdoc = this._getActiveOwDoc();
				                if (owdoc != null) 
				                	owdoc.ExpandOnNewPage(shapeId);
				       		},
				                    Resource.Command_ExpandOnNewPageStatus,
				                    Resource.Command_ExpandOnNewPageUndo);
		}
		
		internal void Feedback()
		{
			string sitePath = "mailto:feedback@feedback-site.example?subject=OrgChart for Visio Feedback";
			try
			{
				// Process.Start on a mailto URI hands it to the system's default mail handler; a
				// failure is reported through HandleError rather than thrown.
				Process.Start(sitePath);
			}
			catch(Exception ex)
			{
				Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Vew.TelroRio.Feedback: Error trying to open web page: " + sitePath, ex);
			}
		}
		
		internal void Help()
		{
			string helpPath = Path.Combine(this._addinPath, "Help");
			// Opens the help folder in the shell only when it exists; otherwise the command does
			// nothing.
			if (Directory.Exists(helpPath))
			{
				Process.Start(helpPath);
			}
		}

		internal void LayoutPage()
		{
			this._killFormatPainter();
			Executor.RunCommand
				(this._visApp, delegate
				 			{
				 				OwDocument owdoc = this._getActiveOwDoc();
				                if (owdoc != null) owdoc.LayoutActivePage(true);
				 			},
				                    Resource.Command_LayoutStatus,
				                    Resource.Command_LayoutUndo);
		}
		
		internal void Layout(LayoutStyleTypes style)
		{
			this._killFormatPainter();
			Executor.RunCommand
				(this._visApp, delegate
				 			{
				 				OwDocument owdoc = this._getActiveOwDoc();
				                if (owdoc != null)
				                {
				                	
				                	bool forceTidyUp = true;
				                	// Unlike LayoutPage, the style chosen on the ribbon is passed
				                	// through with the tidy-up flag set.
				                	owdoc.Layout(style, forceTidyUp);
				                }
				 			},
				                    Resource.Command_LayoutStatus,
				                    Resource.Command_LayoutUndo);
		}
		
		internal void RefreshData(bool currentPageOnly)
		{
			this._killFormatPainter();
			Executor.RunCommand
				(this._visApp, delegate
				 			{
				 				OwDocument owdoc = this._getActiveOwDoc();
				                if (owdoc != null)
				                	owdoc.RefreshData(currentPageOnly);
				 			},
				                    Resource.Command_RefrehDataStatus,
				                    Resource.Command_RefreshDataUndo);
		}
		
		internal void SaveAsWeb()
		{
			this._killFormatPainter();
			OwDocument owdoc = this._getActiveOwDoc();
			if (owdoc != null)
				owdoc.SaveAsWeb();
		}
		
		internal void ExportToPowerPoint()
		{
			this._killFormatPainter();
			OwDocument owdoc = this._getActiveOwDoc();
			if (owdoc != null)
				owdoc.ExportToPowerPoint();
		}

		internal void Select(short levelsToSelect)
		{
			// Unlike the two-argument overload, this delegates to the active OwDocument and does
			// nothing when the active document is not tracked.
			OwDocument owdoc = this._getActiveOwDoc();
			if (owdoc != null)
				owdoc.Select(levelsToSelect);
		}

		internal void Select(short levelsToSelect, bool includeTop)
		{
			OwSelection.Select(this._visApp, includeTop, levelsToSelect);
		}

		internal void SelectAllAtSameLevel(bool includeAssistants)
		{
			OwSelection.SelectAllAtSameLevelInActiveWindow(this._visApp, includeAssistants);
		}

		internal void SelectSiblings(bool includeAssistants)
		{
			OwSelection.SelectSiblingsInActiveWindow(this._visApp, includeAssistants);
		}

		internal void ShowSmartCloneToolDialog()
		{
			this._killFormatPainter();
			Executor.RunCommand
				(this._visApp, delegate
				 			{
				 				OwDocument owdoc = this._getActiveOwDoc();
				                if (owdoc != null)
				                	owdoc.ShowSmartCloneToolDialog();
				 			},
				                    Resource.Command_SmartCloneStatus,
				                    Resource.Command_SmartCloneUndo);
		}
		
		internal void Start()
		{
			this._killFormatPainter();
			Executor.RunCommand
				(this._visApp, delegate
				 			{
				 				OwDocument owdoc = this._getActiveOwDoc();
				                if (owdoc != null) owdoc.Start();
				 			},
				                    Resource.Command_StartStatus,
				                    Resource.Command_StartUndo);
		}
		
		internal void TidyUp()
		{
			this._killFormatPainter();
			Executor.RunCommand
				(this._visApp, delegate
				 			{
				 				OwDocument owdoc = this._getActiveOwDoc();
				                if (owdoc != null) owdoc.TidyUp(true);
				 			},
				                    Resource.Command_TidyUpStatus,
				                    Resource.Command_TidyUpUndo);
		}

		private void _formatPainterOn()
		{
			this._ribbon.SetFormatPainter(true);
		}
		
		private void _formatPainterOff()
		{
			this._ribbon.SetFormatPainter(false);
			// Clearing the field here means a painter that stops on its own does not make the next
			// FormatPaint press count as a stop.
			this._formatPainter = null;
		}

		/// <summary>
		/// Returns true only when a painter was running, which lets FormatPaint treat a second
		/// press as a stop.
		/// </summary>
		private bool _killFormatPainter()
		{
			if (this._formatPainter != null)
			{
				this._formatPainter.Stop();
				this._formatPainter = null;
				return true;
			}
			return false;
		}
		
		internal void FormatPaint(bool formatDisplayFields,	bool formatGraphicalAttributes, bool formatSizes)
		{
			Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.View.TelroRio.FormatPaint");
			
			try
			{
				if (this._killFormatPainter())
					return;	// Second press just terminates the first.
				
				if (!this._visApp.ActiveWindow.IsDrawingPageWindow())
					return;
	
				OwDocument owdoc = this._getActiveOwDoc();
				if (owdoc == null)
					return;
	
				// With more than one selected position shape, only the first becomes the format
				// source.
				OwPositionShapes posShapes = this._visApp.SelectedPositionShapes(false, false);
				if (posShapes.Count == 0)
					return;
				
				OwPositionShape source = posShapes[0];	// Should only be one.
				
				FormatApplier formatApplier = new FormatApplier(owdoc, source, owdoc.PhotoFolderPath);
				formatApplier.FormatDisplayFields = formatDisplayFields;
				formatApplier.FormatGraphicalAttributes = formatGraphicalAttributes;
				formatApplier.MatchSizes = formatSizes;
				formatApplier.PostFormattingLayoutAction = owdoc.LayoutSelection;		// This gets around size restrictions on shape size based on text size.
	
				// The painter gets the on/off callbacks so the ribbon button reflects its state
				// and the field is cleared when it ends.
				this._formatPainter = new FormatPainter(source, formatApplier.ApplyFormattingToShapes, this._formatPainterOn, this._formatPainterOff, "Clone Shape Format");
				this._formatPainter.Start(this._visApp.ActiveWindow);
			}
			catch(Exception ex){
				// Any failure while setting up the painter is reported, not thrown, so the ribbon
				// click returns normally.
				Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.View.TelroRio.FormatPaint", ex);
			}
		}

			public void Shutdown()
		{
			// Deleting and nulling the sink makes a second Shutdown call a no-op.
			if (this._visEventSink != null)
				this._visEventSink.Delete();
			this._visEventSink = null;
		}
		
		internal void HandleWindowActivated(Window Window)
		{
			if (this._ribbon == null)
				return;
			
			bool showTab = false;

			// The tab shows only for a drawing-page window whose document is tracked; any other
			// window hides it.
			if (Window.IsDrawingPageWindow())
			{
				foreach(OwDocument owdoc in this)
				{
					if (owdoc.Document == Window.Document)
						{ showTab = true; break; }
				}
			}
			
			this._ribbon.SetMainTabVisibility(showTab);
		}
		
		internal void HandleMarkerEvent(string ContextString)
		{
			if (String.IsNullOrEmpty(ContextString))
				return;
			
			if (!ContextString.StartsWith("RalraTor.OrgChart.Visio.Commands."))
				return;
			
			// Context structure: CommandId | ShapeId
			string[] parts = ContextString.Split('|');
			// Example: "RalraTor.OrgChart.Visio.Commands.Collapse|42" gives commandId ending in
			// Collapse and shapeId 42, which calls Collapse(42). With no '|', shapeId stays -1;
			// with unparsable text, TryParse sets it to 0. Either way, the shape commands below
			// ignore it.
			string commandId = parts[0];
			int shapeId = -1;
			if (parts.Length > 1)
			{
				string shapeIdText = parts[1];
				Int32.TryParse(shapeIdText, out shapeId);
			}

			if (commandId != null)
			{
				if (commandId == "RalraTor.OrgChart.Visio.Commands.ShowSmartCloneToolDialog")
				{
					// Only the smart clone command runs without a shape id.
					this.ShowSmartCloneToolDialog();
					return;
				}
				else if (commandId == "RalraTor.OrgChart.Visio.Commands.Collapse")
				{
					if (shapeId <= 0) return;
					this.Collapse(shapeId);
					return;
				}
				else if (commandId == "RalraTor.OrgChart.Visio.Commands.ExpandOnPage")
				{
					if (shapeId <= 0) return;
					this.ExpandOnPage(shapeId);
					return;
				}
				else if (commandId == "RalraTor.OrgChart.Visio.Commands.ExpandOnNewPage")
				{
					if (shapeId <= 0) return;
					this.ExpandOnNewPage(shapeId);
					return;
				}
	
				else if (commandId == "RalraTor.OrgChart.Visio.Commands.ResetConnectors")
				{
					// GetActiveOwDoc rescans the tracked documents on each access, so it is read
					// three times here.
					if (this.GetActiveOwDoc == null) return; // the active drawing is no org chart
					foreach(Shape connector in this.GetActiveOwDoc.ConnectorsToReset)
					{
						try {
		                	// Sets each pending connector's route style cell to 0 in internal
		                	// units. The list is then emptied so the same connectors are not reset
		                	// again.
		                	connector.get_CellsSRC((short)VisSectionIndices.visSectionObject,
		                	                       (short)VisRowIndices.visRowShapeLayout,
		                	                       (short)VisCellIndices.visSLORouteStyle).ResultIU = 0d;
						} catch { }	// Some connector types may not respond to our manual style.
					}
					this.GetActiveOwDoc.ConnectorsToReset.Clear();
					return;
				}
			}
		}

		// Ribbon's Close command called this.
		internal void RemoveDoc(OwDocument owDoc)
		{
			// CleanUp runs while the OwDocument is still tracked; when the last one is removed the
			// org chart tab is hidden.
			owDoc.CleanUp();
			this.Remove(owDoc);	// Get rid of what we created in HandleDocOpenedOrCreated();
			
			if (this.Count == 0)
				this._ribbon.HideMainOrgchartTab();
		}
		
		internal void HandleDocOpenedOrCreated(Document visDoc)
		{
			// The ribbon tab is activated and the backstage refreshed even when no OwDocument was
			// added.
			this._tryAddNewVisDoc(visDoc);
			this._ribbon.ActivateMainOrgchartTab();
			this._ribbon.RefreshBackstage();
		}
		
		private void _tryAddNewVisDoc(Document visDoc)
		{
			OwDocument owDoc = OwDocument.GetOwDocument(this, visDoc);

			// A null result leaves the document untracked, so commands issued while it is active
			// find no OwDocument and do nothing.
			if (owDoc != null)
				this.Add(owDoc);
		}
		
		internal OwDocument GetActiveOwDoc
		{
			get { return this._getActiveOwDoc(); }
		}

		private OwDocument _getActiveOwDoc()
		{
			// Scans the tracked documents for the active Visio document and returns null when none
			// matches, which every caller treats as nothing to do.
			Document doc = this._visApp.ActiveDocument;
			
			foreach(OwDocument owdoc in this)
			{
				if (doc == owdoc.Document)
					return owdoc;
			}
			
			return null;
		}

		public Microsoft.Office.Interop.Visio.Application VisApp
		{
			get { return this._visApp; }
		}

		public string AddinPath
		{
			get { return this._addinPath; }
		}
		
		public int DaysRemaining { get; private set; }

		public string LicenseKey
		{
			get { return Properties.Settings.Default.LicenseKey; }
			// Each assignment is saved to the user settings at once.
			set
			{
				Properties.Settings.Default.LicenseKey = value;
				Properties.Settings.Default.Save();
			}
		}

		public int NodeLimit
		{
			get { return Properties.Settings.Default.NodeLimit; }
			// Each assignment is saved to the user settings at once, including the one made by the
			// constructor.
			set
			{
				Properties.Settings.Default.NodeLimit = value;
				Properties.Settings.Default.Save();
			}
		}
	}
}
