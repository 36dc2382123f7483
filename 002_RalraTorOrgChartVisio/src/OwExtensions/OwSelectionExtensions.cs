/*
 * Extension methods on the Visio application that collect position shapes from the active window's
 * selection or from the active page. Both return an empty list when the active window is not a
 * drawing window. Selected position shapes take priority, and only when none are selected are the
 * selected connectors used to reach the positions at their ends.
 */
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.View;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalraTor.OrgChart.Visio.OwExtensions
{
    using Visio = Microsoft.Office.Interop.Visio;

    public static class OwSelectionExtensions
    {
        /// <summary>
        /// Shape IDs in added stop a shape from being listed twice, whether it was selected
        /// directly or reached through a connector.
        /// </summary>
        public static OwPositionShapes SelectedPositionShapes(this Visio.Application visApp, bool checkConnectorBegin, bool checkConnectorEnd)
        {
            OwPositionShapes opshps = new OwPositionShapes();
            if (!visApp.IsActiveWindowActivePageDrawingWindow()) return opshps; //not an drawing window (custom ribbon already shown)

            var added = new List<int>();

            foreach (Visio.Shape visShp in visApp.ActiveWindow.Selection)
            {
                if (OwPositionShape.IsPositionShape(visShp) && !added.Contains(visShp.ID))
                {
                    opshps.Add(new OwPositionShape(visShp));
                    added.Add(visShp.ID);
                }
            }
            // If any position shape is selected, the connectors in the selection are ignored
            // entirely.
            if (opshps.Count > 0) return opshps;

            // With both flags false, a selection holding only connectors gives an empty list.
            if (!checkConnectorBegin && !checkConnectorEnd) return opshps;

            // For a selected connector running from shape 3 to shape 7 with both flags set, the
            // list becomes 3 then 7; an end that comes back null is skipped.
            foreach (Visio.Shape visShp in visApp.ActiveWindow.Selection)
            {
                if (OwConnectorShape.IsOwConnectorShape(visShp))
                {
                    OwConnectorShape owc = new OwConnectorShape(visShp);
                    if (checkConnectorBegin)
                    {
                        OwPositionShape opshpBegin = owc.GetSuperiorPosition();
                        if (opshpBegin != null && !added.Contains(opshpBegin.Shape.ID))
                        {
                            opshps.Add(opshpBegin);
                            added.Add(opshpBegin.Shape.ID);
                        }
                    }
                    if (checkConnectorEnd)
                    {
                        OwPositionShape opshpEnd = owc.GetSubordinatePosition();
                        if (opshpEnd != null && !added.Contains(opshpEnd.Shape.ID))
                        {
                            opshps.Add(opshpEnd);
                            added.Add(opshpEnd.Shape.ID);
                        }
                    }
                }
            }
            return opshps;
        }

        /// <summary>
        /// Return a position for each shape that matches
        /// </summary>
        /// <param name="visApp"></param>
        /// <returns></returns>
        public static OwPositionShapes AllPositionShapesOnActivePage(this Visio.Application visApp)
        {
            OwPositionShapes opshps = new OwPositionShapes();

            if (!visApp.IsActiveWindowActivePageDrawingWindow()) return opshps; //not an drawing window (custom ribbon already shown)

            foreach (Visio.Shape visShp in visApp.ActivePage.Shapes)
            {
                if (OwPositionShape.IsPositionShape(visShp)) opshps.Add(new OwPositionShape(visShp));
            }
            return opshps;
        }

    }
}
