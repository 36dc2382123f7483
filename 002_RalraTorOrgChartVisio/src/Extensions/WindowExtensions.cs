/*
 * Tests on Visio windows and the application's active window: whether a window shows a drawing
 * page, and replacing the active window's selection with shapes given by ID.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.Extensions
{
    public static class WindowExtensions
    {
        public static bool IsDrawingPageWindow(this Window visWin)
        {
            try
            {
                return visWin != null && visWin.Page is Page;
            }
            catch
            {
                return false;   // Windows without a page (stencils, ShapeSheet) throw.
            }
        }

        public static bool IsActiveWindowActivePageDrawingWindow(this Application visApp)
        {
            Window visWin = visApp.ActiveWindow;
            return visWin.IsDrawingPageWindow() && (visWin.Page as Page) == visApp.ActivePage;
        }

        public static void SelectShapesInActiveWindow(this Application visApp, IEnumerable<int> shapeIds)
        {
            Window visWin = visApp.ActiveWindow;
            if (!visWin.IsDrawingPageWindow())
                return;
            Selection sel = ((Page)visWin.Page).CreateEmptySelection();
            sel.SelectFromIDs(shapeIds);
            visWin.Selection = sel;
        }
    }
}
