/*
 * Creates, reads and clears named jump links between shapes on different pages, kept as rows in
 * each shape's Hyperlink section. AddPageLinksToShapes writes a forward link on the first shape
 * and a return link on the second through _addLinkToShape. That method reuses a row with the same
 * name or adds one, points the double-click event at the link and marks the return side with a
 * User row. GetTargetPageName and _deleteLinkedPage both read the page name back out of the
 * sub-address, so the "page/sheet.id" form written here must stay in step with _getTargetPageName.
 * RemoveLink blanks the row instead of deleting it, and it can also delete the page the link
 * pointed to.
 */
using RalraTor.OrgChart.Visio.Extensions;
using System;

namespace RalraTor.OrgChart.Visio.View
{
    using Visio = Microsoft.Office.Interop.Visio;

    public class HyperlinkBuilder
    {
        /// <summary>
        /// Section index for the Hyperlink rows, whose cells are written by column number below.
        /// </summary>
        private const short Sec_Hlink = (short)Visio.VisSectionIndices.visSectionHyperlink;
        /// <summary>
        /// Full cell name used to test for and delete the marker; the row name on the next line is
        /// the same without the "User." prefix, which is the form GetOrAddUserRow takes.
        /// </summary>
        private const string IsReturnLinkCellname = "User.owLinkIsReturn";
        private const string IsReturnLinkRowname = "owLinkIsReturn";

        public void AddPageLinksToShapes(Visio.Shape shp1, Visio.Shape shp2, string linkname)
        {
            string zoom = "zoom=75";

            // Each sub-address is a ShapeSheet formula rather than text, so it evaluates to the
            // target page's current name plus the shape ID; for a second shape with ID 12 on page
            // "Sales" it yields "Sales/sheet.12". Each shape points at the other, hence
            // subaddress1 is built from shp2 and subaddress2 from shp1.
            string subaddress1 = "Pages[" + shp2.ContainingPage.Name + "]!ThePage!PAGENAME()&\"/sheet." + shp2.ID + "\"";
            string subaddress2 = "Pages[" + shp1.ContainingPage.Name + "]!ThePage!PAGENAME()&\"/sheet." + shp1.ID + "\"";

            _addLinkToShape(shp1, linkname, String.Empty, String.Empty, subaddress1, zoom, false);

            // Only the return link gets a description: a formula joining the resource prefix with
            // the source page's name. The forward link passes an empty description, so its
            // description cell is left untouched.
            var descriptionprefix = Resource.HyperlinkReturnToPrefix;
            string description = "\"" + descriptionprefix + "\"&Pages[" + shp1.ContainingPage.Name + "]!ThePage!PAGENAME()";

            _addLinkToShape(shp2, linkname, description, String.Empty, subaddress2, zoom, true);
        }

        /// <summary>
        /// Returns an empty string when the shape has no link of that name; otherwise it returns
        /// the page part of that link's sub-address.
        /// </summary>
        public string GetTargetPageName(Visio.Shape shp, string linkname)
        {
            var lnk = this._getLinkByName(shp, linkname);
            if (lnk == null) return String.Empty;
            return _getTargetPageName(lnk);
        }

        public bool IsReturnLink(Visio.Shape shp)
        {
            // The return marker is just the presence of the User cell; its value is never read.
            return shp.get_CellExistsAnywhereU(IsReturnLinkCellname);
        }

        /// <summary>
        /// Takes the text before the first slash, so "Sales/sheet.12" gives "Sales". With no slash,
        /// or a slash at index 0, the whole sub-address comes back.
        /// </summary>
        private string _getTargetPageName(Visio.Hyperlink lnk)
        {
            var targetAll = lnk.SubAddress;
            var slashIdx  = targetAll.IndexOf("/");
            if (slashIdx > 0) return targetAll.Substring(0, slashIdx);
            return targetAll;
        }

        /// <summary>
        /// Calling this again with the same link name overwrites the row the lookup finds rather
        /// than adding a second one.
        /// </summary>
        private void _addLinkToShape(Visio.Shape shp, string linkname, string descriptionFormula, string address, string subaddressFormula, string zoom, bool isReturnLink)
        {
            Visio.Hyperlink lnk = this._getLinkByName(shp, linkname);

            if (lnk == null)
            {
                lnk = shp.Hyperlinks.Add();
            }

            lnk.Address = address;
            // Column 0 of the row is the description cell, written with FormulaForceU so it is set
            // even if the cell is guarded.
            if (!String.IsNullOrEmpty(descriptionFormula)) shp.get_CellsSRC(Sec_Hlink, lnk.Row, (short)Visio.VisCellIndices.visHLinkDescription).FormulaForceU = descriptionFormula;
            lnk.ExtraInfo = zoom;
            lnk.IsDefaultLink = 1; //if there are links in the shape, open the one with this attribute
            // Column 2 holds the sub-address formula and column 8 the invalid flag, which is
            // cleared here so a row that RemoveLink marked invalid becomes live again.
            shp.get_CellsSRC(Sec_Hlink, lnk.Row, (short)Visio.VisCellIndices.visHLinkSubAddress).FormulaForceU = subaddressFormula;
            shp.get_CellsSRC(Sec_Hlink, lnk.Row, (short)Visio.VisCellIndices.visHLinkInvalid).ResultIU = 0;

            // Double-clicking the shape runs HYPERLINK with an empty address, the link's
            // sub-address and its ExtraInfo zoom, so the jump lands on the target shape at 75
            // percent; the link is referred to by linkname inside the formula.
            const string formula = "HYPERLINK(\"\",Hyperlink.[LINKNAME].SubAddress,Hyperlink.[LINKNAME].ExtraInfo)";
            var shapeFormula = formula.Replace("[LINKNAME]", linkname);

            shp["EventDblClick"].FormulaForceU = shapeFormula;

            // Only the return side carries the User marker, and a shape rewritten as a forward
            // link loses it, so IsReturnLink keeps matching the shape's current role.
            if (isReturnLink)
            {
                shp.GetOrAddUserRow(IsReturnLinkRowname);
            }
            else _deleteReturnLinkUserRow(shp);
        }

        private Visio.Hyperlink _getLinkByName(Visio.Shape shp, string linkname)
        {
            // Names compare case-insensitively after ToLower, and the first match wins; null means
            // there is no such link, which _addLinkToShape treats as a cue to add a new row.
            var lowerName = linkname.ToLower();
            if (shp.Hyperlinks.Count == 0) return null;

            for (int index = 0; index < shp.Hyperlinks.Count; ++index)
            {
                if (shp.Hyperlinks[index].Name.ToLower() == lowerName)
                    return shp.Hyperlinks[index];
            }
            return null;
        }

        /// <summary>
        /// Does not delete the row in the hyperlink section, marks it as invalid
        /// </summary>
        /// <param name="shp"></param>
        /// <param name="linkname"></param>
        public void RemoveLink(Visio.Shape shp, string linkname, bool deleteLinkedPage)
        {
            // A shape with no links at all returns here, before the return marker is touched.
            if (shp.Hyperlinks.Count == 0) return;

            Visio.Hyperlink lnk = this._getLinkByName(shp, linkname);

            if (lnk != null)
            {
                // The page is deleted before the sub-address is cleared, because _deleteLinkedPage
                // reads the target page name from it.
                if (deleteLinkedPage) _deleteLinkedPage(lnk);

                lnk.Address = string.Empty;
                lnk.SubAddress = string.Empty;
                lnk.Name = linkname;
                lnk.ExtraInfo = String.Empty;

                // Setting the invalid flag in column 8 to 1 keeps the row but marks it unusable.
                shp.get_CellsSRC(Sec_Hlink, lnk.Row, (short)Visio.VisCellIndices.visHLinkInvalid).ResultIU = 1;

                var formula = shp["EventDblClick"].Formula;

                // The double-click formula is cleared only when it exactly matches this text; any
                // other formula is left as it is.
                if (formula == "HYPERLINK(\"\",Hyperlink." + linkname + ".SubAddress,Hyperlink." + linkname + ".ExtraInfo)") shp["EventDblClick"].FormulaForceU = ""; //only delete if fits our formula
            }
            // The return marker is removed even when no link of that name was found.
            _deleteReturnLinkUserRow(shp);
        }

        private void _deleteReturnLinkUserRow(Visio.Shape shp)
        {
            //** Delete our User-defined cell owLinkIsReturn if it exists
            if (shp.get_CellExistsAnywhereU(IsReturnLinkCellname))
            {
                var cell = shp[IsReturnLinkCellname];
                shp.DeleteRow(cell.Section, cell.Row);
            }
        }

        private void _deleteLinkedPage(Visio.Hyperlink lnk)
        {
            Visio.Document doc = lnk.Shape.Document;

            // Page names are compared in lower case; an empty name means there is nothing to
            // delete.
            var targetPageName = _getTargetPageName(lnk).ToLower();
            if (String.IsNullOrEmpty(targetPageName)) return;

            foreach (Visio.Page visPg in doc.Pages)
            {
                if (visPg.Name.ToLower() == targetPageName)
                {
                    // Only the first page whose name matches is deleted. Convert.ToInt16(true) is
                    // 1, which is passed as the argument to Page.Delete that asks Visio to
                    // renumber the remaining pages.
                    visPg.Delete(Convert.ToInt16(true));
                    break;
                }
            }
        }
    }
}
