/*
 * Holds the state for a format-painting mode: a key shape, a caller-supplied action that formats
 * position shapes, start and end callbacks, and an undo name. Start and Stop hand off to the
 * mode's entry and exit routines. While the mode runs, each selection change in a drawing page
 * window that picks position shapes restarts an eight-second timer and runs the formatting action
 * on them. An empty selection, or one with no position shapes, ends the mode, and so does the
 * timer's elapsed handler. The _busyFormatting flag makes selection changes raised during
 * formatting return early. It is cleared when the application reports no pending events.
 */
using System;
using System.Timers;

using Microsoft.Office.Interop.Visio;

using RalraTor.OrgChart.Visio.Extensions;


namespace RalraTor.OrgChart.Visio.View
{
   /// <summary>
   /// formatting actions that OrgPositionPainter can support using Visio's 
   ///    native format painter (which can be pretty difficult to use)
   /// </summary>
   public partial class FormatPainter
   {
      #region Fields

      OwPositionShape _keyShape;
      Action<OwPositionShapes> _formatShapesAction;
      Microsoft.Office.Interop.Visio.Page _currentPage;
      Microsoft.Office.Interop.Visio.Window _visWin;

      string _undoName;
      bool _bHuntAndPeckMode;
      int _undoScopeId = -1;

      Action _startAction;
      Action _endAction;

      System.Timers.Timer _timer;

      bool _busyFormatting;

      #endregion Fields 

      #region Constructors

      public FormatPainter(OwPositionShape keyShape,
         Action<OwPositionShapes> formattingShapesAction,
         Action startAction, Action endAction,  string undoName)
      {
         _keyShape = keyShape;
         _formatShapesAction = formattingShapesAction;
         _undoName = undoName;
         _startAction = startAction;
         _endAction = endAction;

         // The interval is 8000 ms; the timer is not started here, only when a selection change
         // finds position shapes.
         _timer = new System.Timers.Timer(8000); // 8 seconds
      }
      #endregion Constructors 

      #region Methods

      // Public Methods

      public void Start(Microsoft.Office.Interop.Visio.Window visWin)
      {
         _startFormatPaintMode(visWin);
      }

      public void Stop()
      {
         _finishFormatPaintMode();
      }
      // Private Methods

      void _timer_Elapsed(object sender, ElapsedEventArgs e)
      {
         _finishFormatPaintMode();
      }

      /// <summary>
      /// Called every time the Application does anything or the user
      /// moves the mouse around on the page
      /// </summary>
      /// <param name="app"></param>
      private void Application_NoEventsPending(Microsoft.Office.Interop.Visio.Application app)
      {
         if (_busyFormatting)
         {
            // Clears the guard once Visio has worked through the events caused by the last
            // formatting pass, so the user's next selection change is handled again.
            _busyFormatting = false;
         }
      }

      private void _visWin_SelectionChanged(Microsoft.Office.Interop.Visio.Window visWin)
      {
         if( ! visWin.IsDrawingPageWindow())
            return;

         if (_busyFormatting)
         {
            return;
         }

         var pg = (Microsoft.Office.Interop.Visio.Page)visWin.Page;
         // A selection change on another page or document only records that page as the current
         // one and formats nothing; _currentPage must already be non-null when this runs.
         if (pg.Name != _currentPage.Name || pg.Document != _currentPage.Document)
         {
            _currentPage = pg;
            return;
         }

         if (visWin.Selection.Count == 0)
         {
            _finishFormatPaintMode();
            return;
         }

         OwPositionShapes posShps = OwPositionShapes.GetSelectedPositionShapes(visWin.Selection);

         if (posShps.Count == 0)
         {
            _finishFormatPaintMode();
            return;
         }

         // Stop then Start resets the countdown, so the mode ends eight seconds after the latest
         // formatting pass rather than the first.
         _timer.Stop();
         _timer.Start();
         // Set before formatting so that selection changes raised by the formatting action itself
         // return early.
         _busyFormatting = true;
         _formatShapes(posShps);
      }


      private void _formatShapes(OwPositionShapes opshps)
      {
         // Any exception from the formatting action is swallowed, so one failing pass neither ends
         // the mode nor propagates into the Visio event handler.
         try
         {
            _formatShapesAction(opshps);
         }
         catch (Exception )
         {
         }
      }

      #endregion Methods 
   }
}
