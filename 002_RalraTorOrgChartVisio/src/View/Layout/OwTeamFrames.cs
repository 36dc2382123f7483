/*
 * Collects the team frame shapes on a Visio page and refreshes them as a group.
 * GetAllTeamFramesOnPage tests every shape on the page. Each shape that passes is wrapped with a
 * margin and loaded with its position shapes before it is added. UpdateTeamFrames then asks each
 * collected frame to update itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View.Layout
{
    internal class OwTeamFrames : List<OwTeamFrameShape>
    {
        /// <summary>
        /// Get the team frames on the specified page.
        /// </summary>
        internal static OwTeamFrames GetAllTeamFramesOnPage(Page visPage)
        {
            // The margin is a quarter of the larger page avenue size. For example, avenue sizes of
            // 0.375 and 0.5 give a margin of 0.125.
            double margin = Math.Max(visPage.PageSheet.Cell_PageAvenueSizeX().ResultIU, visPage.PageSheet.Cell_PageAvenueSizeY().ResultIU);
            //We don't want too big a margin so we'll divide by 4
            margin = margin * 0.25;

            OwTeamFrames results = new OwTeamFrames();
            OwTeamFrameShape tshp;
            foreach (Shape vshp in visPage.Shapes)
            {
                if (OwTeamFrameShape.IsTeamFrameShape(vshp))
                {
                    tshp = new OwTeamFrameShape(vshp, margin);
                    tshp.GetPositionShapes();
                    results.Add(tshp);
                }
            }
            return results;
        }

        internal void UpdateTeamFrames()
        {
            foreach (OwTeamFrameShape tshp in this)
            {
                tshp.UpdateTeamFrame();
            }
        }
    }
}
