using Vis = Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.Format
{
    // Start and end of the format-paint mode: while it is on, every position shape the user selects
    // in the window takes the key shape's format, all inside one undo scope; it ends on Stop, on an
    // empty or non-position selection, or when the timer runs out.
    public partial class FormatPainter
    {
        private void _startFormatPaintMode(Vis.Window visWin)
        {
            _visWin = visWin;
            _currentPage = (Vis.Page)visWin.Page;
            _undoScopeId = _currentPage.Application.BeginUndoScope(_undoName);
            _visWin.SelectionChanged += _visWin_SelectionChanged;
            _currentPage.Application.NoEventsPending += Application_NoEventsPending;
            _timer.Elapsed += _timer_Elapsed;
            _timer.Start();
            _startAction();
        }

        private void _finishFormatPaintMode()
        {
            if (_visWin == null)
                return;
            _timer.Stop();
            _timer.Elapsed -= _timer_Elapsed;
            _visWin.SelectionChanged -= _visWin_SelectionChanged;
            _currentPage.Application.NoEventsPending -= Application_NoEventsPending;
            _currentPage.Application.EndUndoScope(_undoScopeId, true);
            _visWin = null;
            _endAction();
        }
    }
}
