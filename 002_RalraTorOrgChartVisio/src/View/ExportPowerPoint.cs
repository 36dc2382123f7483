/*
 * Copies each given Visio page into a new, visible PowerPoint presentation, one blank slide per
 * page. For every page, copyPasteShapes selects all shapes in the Visio window, copies them and
 * pastes them onto the slide as an enhanced metafile, falling back to a plain paste. ExportPages
 * then forces the slide size to a 4:3 proportion, shrinks the pasted picture to at most 95% of the
 * slide along its dominant dimension, and centres it. Any failure stops the export and is reported
 * as a critical error.
 */
using Microsoft.Office.Interop.PowerPoint;
using RalraTor.OrgChart.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RalraTor.OrgChart.Visio.View
{
    public class ExportPowerPoint
    {
        private ExportPowerPoint() { }

        /// <summary>
        /// Exports the listed Visio pages to PowerPoint.
        /// </summary>
        /// <param name="pagesToExport"></param>
        public static void ExportPages(List<Microsoft.Office.Interop.Visio.Page> pagesToExport)
        {
            Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.View.ExportPowerPoint.ExportPages");
            try
            {
                Microsoft.Office.Interop.PowerPoint.Application pptApp =
                    new Microsoft.Office.Interop.PowerPoint.Application();
                pptApp.Visible = Microsoft.Office.Core.MsoTriState.msoTrue;

                Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation =
                    pptApp.Presentations.Add(Microsoft.Office.Core.MsoTriState.msoTrue);

                Microsoft.Office.Interop.PowerPoint.Slides slides =
                    pptPresentation.Slides;

                int pptPageCt = 0;
                Microsoft.Office.Interop.PowerPoint.Slide pptSlide;
                Microsoft.Office.Interop.PowerPoint.ShapeRange pptShapes;
                Microsoft.Office.Interop.PowerPoint.Shape pptShape;
                float pptSlideHt;
                float pptSlideWd;
                float htFraction;
                float wdFraction;
                foreach (Microsoft.Office.Interop.Visio.Page visPage in pagesToExport)
                {
                    // Slides are added at index pptPageCt, which counts from 1, so each page lands
                    // after the previous one.
                    pptPageCt++;

                    pptSlide = slides.Add(pptPageCt, Microsoft.Office.Interop.PowerPoint.PpSlideLayout.ppLayoutBlank);

                    pptShapes = copyPasteShapes(pptSlide, visPage);
                    if (pptShapes.Count > 0)
                    {
                        // PowerPoint collections are 1-based, so this is the first pasted shape;
                        // any further shapes in the range are left as pasted.
                        pptShape = pptShapes[1];

                        // Page setup belongs to the whole presentation, so it is re-read and
                        // adjusted on every page; after the first page it already has the 4:3
                        // proportion and stays unchanged.
                        pptSlideHt = pptSlide.Application.ActivePresentation.PageSetup.SlideHeight;
                        pptSlideWd = pptSlide.Application.ActivePresentation.PageSetup.SlideWidth;
                        if (pptSlideWd > pptSlideHt)
                        {
                            // The longer side is recomputed from the shorter, so a 960 x 540 point
                            // slide becomes 720 x 540.
                            pptSlideWd = (4f * pptSlideHt) / 3f;
                            pptSlide.Application.ActivePresentation.PageSetup.SlideWidth = pptSlideWd;
                        }
                        else
                        {
                            // For a portrait or square slide the height becomes 4/3 of the width,
                            // so a slide 540 points wide becomes 720 points high.
                            pptSlideHt = (4f * pptSlideWd) / 3f;
                            pptSlide.Application.ActivePresentation.PageSetup.SlideHeight = pptSlideHt;
                        }

                        // Comparing the shape's fractions of slide height and width picks the side
                        // that fills more of the slide, and only that side is capped at 95%. For
                        // example, when height dominates, a 600-point-high picture on a
                        // 540-point-high slide is set to 513 points.
                        htFraction = pptShape.Height / pptSlideHt;
                        wdFraction = pptShape.Width / pptSlideWd;
                        if( htFraction > wdFraction )
                        {
                            if (pptShape.Height > pptSlideHt * 0.95f)
                            {
                                pptShape.Height = pptSlideHt * 0.95f;
                            }
                        }
                        else
                        {
                            if (pptShape.Width > pptSlideWd * 0.95f)
                            {
                                pptShape.Width = pptSlideWd * 0.95f;
                            }
                        }

                        // Centring uses the final size, so a 684-point-wide picture on a
                        // 720-point-wide slide gets a Left of 18.
                        pptShape.Left = (pptSlideWd - pptShape.Width) * 0.5f; // Left is the distance from upper-left of slide to upper-left of pic.
                        pptShape.Top = (pptSlideHt - pptShape.Height) * 0.5f; // Top is the distance from the upper-left of the slide to upper-left of pic.
                    }
                }

                // Clears the copied Visio shapes from the clipboard once all pages have been
                // pasted.
                Clipboard.Clear();
            }
            catch( Exception e )
            {
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Vew.ExportPowerPoint.ExportPages", e);
            }
        }

        private static Microsoft.Office.Interop.PowerPoint.ShapeRange copyPasteShapes(
            Microsoft.Office.Interop.PowerPoint.Slide slideToAddTo, Microsoft.Office.Interop.Visio.Page pageWithShapes)
        {
            // Copying goes through the application's active window, so that window is switched to
            // the page first, which also changes the page the user sees.
            Microsoft.Office.Interop.Visio.Application visApp = pageWithShapes.Application;

            // Copy the shapes from the Visio page in the Visio application.
            visApp.ActiveWindow.Page = pageWithShapes;
            // Deselecting before selecting all, and again after copying, leaves no selection
            // behind in the window.
            visApp.ActiveWindow.DeselectAll();
            visApp.ActiveWindow.SelectAll();
            visApp.ActiveWindow.Copy();
            visApp.ActiveWindow.DeselectAll();

            // Paste from the clipboard.
            ShapeRange pptShapes = null;
            try
            {
                pptShapes = slideToAddTo.Shapes.PasteSpecial(
                          Microsoft.Office.Interop.PowerPoint.PpPasteDataType.ppPasteEnhancedMetafile,
                          Microsoft.Office.Core.MsoTriState.msoFalse, "", 1, "",
                          Microsoft.Office.Core.MsoTriState.msoFalse);
            }
            catch
            {
                // PasteSpecial can fail when the clipboard content is not available in the requested format,
                // so fall back to a plain paste.
                pptShapes = slideToAddTo.Shapes.Paste();
            }
            return pptShapes;
        }

        /// <summary>
        /// When pastePicture is true, the Windows metafile picture format is used instead of
        /// enhanced metafile; the fallback to a plain paste is the same as in copyPasteShapes.
        /// </summary>
        private static ShapeRange pasteClipboard(Slide slideToAddTo, bool pastePicture)
        {
            ShapeRange pptShapes = null;
            try
            {
                Microsoft.Office.Interop.PowerPoint.PpPasteDataType pasteType =
                        Microsoft.Office.Interop.PowerPoint.PpPasteDataType.ppPasteEnhancedMetafile;
                if (pastePicture)
                {
                    pasteType = Microsoft.Office.Interop.PowerPoint.PpPasteDataType.ppPasteMetafilePicture;
                }
                pptShapes = slideToAddTo.Shapes.PasteSpecial(
                              pasteType,
                              Microsoft.Office.Core.MsoTriState.msoFalse, "", 1, "",
                              Microsoft.Office.Core.MsoTriState.msoFalse);
            }
            catch
            {
                // PasteSpecial can fail when the clipboard content is not available in the requested format,
                // so fall back to a plain paste.
                pptShapes = slideToAddTo.Shapes.Paste();
            }

            return pptShapes;
        }


    }
}
