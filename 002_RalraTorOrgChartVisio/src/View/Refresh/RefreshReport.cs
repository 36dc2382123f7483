/*
 * Writes refresh report text onto a named report page, creating and sizing that page on first use.
 * Each call adds one text-sized rectangle offset from the ones before it. Afterwards it tries to
 * show the page that was active when the report was built.
 */
using System;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;
using System.Globalization;

namespace RalraTor.OrgChart.Visio.View.Refresh {
	public class RefreshReport {
		private Document _visDoc;
		private Page _visPgOriginal;
		public RefreshReport(Document visDoc) {
			_visDoc = visDoc;
			_visPgOriginal = visDoc.Application.ActivePage;
		}

		/// <summary>
		/// Add the report of what happened on the Refresh to this document object.
		/// </summary>
		/// <param name="reportText"></param>
		public void AddReport(string reportText) {
			Page visPg = null;
			foreach (Page pg in _visDoc.Pages) {
				if (pg.Name == Properties.Settings.Default.RefreshReportPageName) {
					visPg = pg;
					break;
				}
			}
			if (visPg == null) {
				visPg = _visDoc.Pages.Add();
				visPg.Name = Properties.Settings.Default.RefreshReportPageName;
                double width = 8.5;
                double height = 11.0;
                CultureInfo cinf = CultureInfo.CurrentCulture;
                // Cultures other than LCID 1033 get an 8.2677 by 11.6929 page instead of 8.5 by
                // 11.
                if (cinf.LCID != 1033) {
                    //use A4 paper size
                    width = 8.2677;
                    height = 11.6929;
                }
				visPg.PageSheet.Cells["PageWidth"].ResultIU = width;
				visPg.PageSheet.Cells["PageHeight"].ResultIU = height;
				visPg.PageSheet.Cells["DrawingResizeType"].ResultIU = 2;
			}
			// The shape count is read before the rectangle is drawn, so the first report sits at
			// 15% of width and 85% of height. A third one, with i equal to 2, lands 0.5 further
			// right and 0.5 lower.
			int i = visPg.Shapes.Count;
			Shape shp = visPg.DrawRectangle(0.0, 0.0, 0.0, 0.0);
			shp.Cell_Width().FormulaForceU = "GUARD(TEXTWIDTH(TheText))";
			shp.Cell_Height().FormulaForceU = "GUARD(TEXTHEIGHT(TheText,Width))";
			// Setting LocPinY to Height puts the pin on the top edge, so PinY places the top of
			// the text block.
			shp.Cell_LocPinY().FormulaForceU = "Height";
			shp.Cell_PinX().FormulaForceU = "ThePage!PageWidth*0.15 + 0.25*" + i.ToString();
			shp.Cell_PinY().FormulaForceU = "ThePage!PageHeight*0.85 - 0.25*" + i.ToString();
			shp.Cells["Char.Size"].FormulaForceU = "8pt";
			shp.Cells["Para.HorzAlign"].ResultIU = 0;
			shp.Cells["VerticalAlign"].ResultIU = 0;
			shp.Text = reportText;
			// Any exception while restoring the page is ignored, and the report shape stays on its
			// page.
			try {
				shp.Application.ActiveWindow.Page = _visPgOriginal;
			} catch (Exception) {
			}
		}

	}//clas RefreshReport
}
