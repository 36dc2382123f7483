/*
 * Runs a format-painting mode over a Visio window: once active, each selection of position shapes
 * on the current drawing page is handed to the supplied formatting action. The mode ends on Stop,
 * when the selection becomes empty or holds no position shapes, or when the eight-second timer
 * elapses; each formatting restarts that timer. _busyFormatting ignores selection changes caused
 * by formatting until Visio reports no events pending.
 */
using Vis = Microsoft.Office.Interop.Visio;
using OII = Microsoft.Office.Interop;
using System.Windows;
using System.Windows.Controls;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.View;
using System.Timers;
using System;

namespace RalraTor.OrgChart.Visio.Format
{
    public partial class FormatPainter
    {
        #region Fields

        private OwPositionShape _keyShape;
        private Action<OwPositionShapes> _formatShapesAction;
        private int _undoScopeId = -1;
        private Vis.Page _currentPage;
        private Vis.Window _visWin;
        private string _undoName;
        private bool _bHuntAndPeckMode;
        private Action _startAction;
        private Action _endAction;
        private System.Timers.Timer _timer;
        private bool _busyFormatting;

        #endregion

        #region Constructors

        public FormatPainter(OwPositionShape keyShape, Action<OwPositionShapes> formattingShapesAction, Action startAction, Action endAction, string undoName)
        {
            _keyShape = keyShape;
            _formatShapesAction = formattingShapesAction;
            _undoName = undoName;
            _startAction = startAction;
            _endAction = endAction;

            // The interval is in milliseconds; Stop then Start in the selection handler resets the
            // countdown.
            _timer = new System.Timers.Timer(8000);
        }

        #endregion

        #region Methods

        public void Start(Vis.Window visWin)
        {
            _startFormatPaintMode(visWin);
        }

        public void Stop()
        {
            _finishFormatPaintMode();
        }

        /// <summary>
        /// Ends the mode after eight seconds without a formatted selection.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _finishFormatPaintMode();
        }

        private void Application_NoEventsPending(Vis.Application app)
        {
            if (_busyFormatting == true)
            {
                _busyFormatting = false;
            }
        }

        /// <summary>
        /// Switching page or document only records the new page and returns, so the selection that
        /// reveals the switch is not formatted.
        /// </summary>
        private void _visWin_SelectionChanged(Vis.Window visWin)
        {
            if (false == visWin.IsDrawingPageWindow()) return;
            if (_busyFormatting == true) return;

            Vis.Page page = (Vis.Page)(visWin.Page);
            if (page.Name != _currentPage.Name || page.Document != _currentPage.Document)
            {
                _currentPage = page;
                return;
            }

            if (visWin.Selection.Count == 0)
            {
                _finishFormatPaintMode();
                return;
            }

            OwPositionShapes opshps = OwPositionShapes.GetSelectedPositionShapes(visWin.Selection);
            if (opshps.Count == 0)
            {
                _finishFormatPaintMode();
                return;
            }
            
            _timer.Stop();
            _timer.Start();

            // Set before formatting so that selection changes raised while the action runs are
            // skipped; Application_NoEventsPending clears it.
            _busyFormatting = true;

            _formatShapes(opshps);
        }

        /// <summary>
        /// Exceptions from the action are reported as critical errors and do not end the mode.
        /// </summary>
        private void _formatShapes(OwPositionShapes opshps)
        {
            Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.Format.FormatPainter._formatShapes");

            try
            {
                _formatShapesAction(opshps);
            }
            catch (Exception ex)
            {
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Format.FormatPainter._formatShapes", ex);
            }
        }

        #endregion

    }
}
