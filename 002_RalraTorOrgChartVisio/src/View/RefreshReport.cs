/*
 * Writes report text into a rectangle on a report page of a Visio document, and creates that page
 * the first time it is needed. The constructor records the active page, and AddReport switches the
 * window back to it after drawing. Each call adds one more text shape, offset by the number of
 * shapes already on the page, so repeated reports step diagonally instead of stacking on top of
 * each other.
 */
using System;
using System.Globalization;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View
{
    public class RefreshReport
    {
        private Microsoft.Office.Interop.Visio.Document _visDoc;

        private Microsoft.Office.Interop.Visio.Page _visPgOriginal;

        public RefreshReport(Microsoft.Office.Interop.Visio.Document visDoc)
        {
            _visDoc = visDoc;
            // Captured only once, so every later AddReport call returns to this same page.
            _visPgOriginal = visDoc.Application.ActivePage;
        }


        public void AddReport(string reportText)
        {
            Microsoft.Office.Interop.Visio.Page visPg = null;

            string reportPgName = Resource.Dialog_RefreshReport_PageName;

            // The page is found by its localized resource name, and the first match is used.
            foreach (Microsoft.Office.Interop.Visio.Page pg in _visDoc.Pages)
            {
                if (pg.Name == reportPgName)
                {
                    visPg = pg;
                    break;
                }
            }

            if (visPg == null)
            {
                visPg = _visDoc.Pages.Add();
                visPg.Name = reportPgName;

                double paperWidth = 8.5;
                double paperHeight = 11.0;
                CultureInfo ci = CultureInfo.CurrentCulture;

                // Culture LCID 1033 keeps the 8.5 x 11 inch Letter size; every other culture gets
                // A4 expressed in inches.
                if (ci.LCID != 1033)
                {
                    paperWidth = 8.2677;
                    paperHeight = 11.6929;
                }

                visPg.PageSheet["PageWidth"].ResultIU = paperWidth;
                visPg.PageSheet["PageHeight"].ResultIU = paperHeight;
                visPg.PageSheet["DrawingResizeType"].ResultIU = 2;
            }

            int count = visPg.Shapes.Count;

            // The rectangle starts at zero size, and the guarded formulas below size it to fit its
            // text.
            Microsoft.Office.Interop.Visio.Shape newShp = visPg.DrawRectangle(0, 0, 0, 0);

            newShp.Cell_Width().FormulaForceU = "GUARD(TEXTWIDTH(TheText))";
            newShp.Cell_Height().FormulaForceU = "GUARD(TEXTHEIGHT(TheText,Width))";
            // Pinning to the top edge makes longer text grow downward from PinY.
            newShp.Cell_LocPinY().FormulaForceU = "Height";
            // With 2 existing shapes on an 8.5 inch wide page, PinX = 1.275 + 0.5 = 1.775 and PinY
            // = 11 × 0.85 − 0.5 = 8.85.
            newShp.Cell_PinX().FormulaForceU = "ThePage!PageWidth*0.15 + 0.25*" + count;
            newShp.Cell_PinY().FormulaForceU = "ThePage!PageHeight*0.85 - 0.25*" + count;
            newShp["Char.Size"].FormulaForceU = "8pt";
            newShp["Para.HorzAlign"].ResultIU = 0;
            newShp["VerticalAlign"].ResultIU = 0;


            newShp.Text = reportText;

            try
            {
                newShp.Application.ActiveWindow.Page = _visPgOriginal;
            }
            catch (Exception ex)
            {
                // Failures are routed to HandleError, so they do not propagate to the caller.
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Vew.RefreshReport.AddReport", ex);
            }
        }
    }
}
