/*
 * Collects every owTeamFrame shape on a page, recording each frame's enclosed position shapes at
 * collection time, and later refits them all in one pass.
 */
namespace RalraTor.OrgChart.Visio.View
{
    using Microsoft.Office.Interop.Visio;
    using RalraTor.OrgChart.Visio.Extensions;
    using System;
    using System.Collections.Generic;

    internal class OwTeamFrames : List<OwTeamFrameShape>
    {
        internal static OwTeamFrames GetAllTeamFramesOnPage(Page visPage)
        {
            // The border margin is a quarter of the larger page avenue; avenues of 0.5 and 0.375
            // give 0.125.
            double avenueSize           = Math.Max(visPage.PageSheet.Cell_PageAvenueSizeX().ResultIU, visPage.PageSheet.Cell_PageAvenueSizeY().ResultIU);
            avenueSize                 *= 0.25;

            OwTeamFrames frames         = new OwTeamFrames();

            foreach (Shape visShape in visPage.Shapes)
            {
                if (OwTeamFrameShape.IsTeamFrameShape(visShape))
                {
                    OwTeamFrameShape frame      = new OwTeamFrameShape(visShape, avenueSize);
                    frame.GetPositionShapes();
                    frames.Add(frame);
                }
            }
            return frames;
        }
        /// <summary>
        /// Run this after positions move: each frame wraps the shapes it held when
        /// GetAllTeamFramesOnPage ran.
        /// </summary>
        internal void UpdateTeamFrames()
        {
            foreach (OwTeamFrameShape f in this)
            {
                f.UpdateTeamFrame();
            }
        }
    }
}
