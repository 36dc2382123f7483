/*
 * Helpers for a Visio document: a User row check on the document sheet, a case-insensitive page
 * name lookup, and adding a page under a name that does not clash with an existing one.
 */
using System;
using Microsoft.Office.Interop.Visio;
using System.Diagnostics.Eventing.Reader;

namespace RalraTor.OrgChart.Visio.Extensions
{
    public static class DocumentExtensions
    {
        //checks the document sheet only
        public static bool get_UserRowExists(this Document visDoc, string rowOrCellName)
        {
            return visDoc.DocumentSheet.get_UserRowExists(rowOrCellName);
        }
        public static bool PageExists(this Document visDoc, string pagename)
        {
            // Both names are lowered, so "Org" and "ORG" count as the same page.
            string pgn = pagename.ToLower();
            foreach (Page visPage in visDoc.Pages)
            {
                if (pgn == visPage.Name.ToLower())
                {
                    return true;
                }
            }
            return false;
        }
        public static Page AddPageWithUniqueName(this Document visDoc, string desiredPagename, string suffixSeparator)
        {
            // The name is chosen before the page is added, so the new page's own default name
            // cannot affect the search.
            string uniqueName = visDoc.GetUniquePageName(desiredPagename, suffixSeparator);
            Page newPage = visDoc.Pages.Add();
            newPage.Name = uniqueName;
            return newPage;
        }
        public static string GetUniquePageName(this Document visDoc, string desiredPagename, string suffixSeparator)
        {
            string unique = desiredPagename;
            // The counter is raised before its first use, so the first suffix is 2: with "Org"
            // taken and separator "-", the result is "Org-2", then "Org-3".
            int i = 1;
            while (visDoc.PageExists(unique))
            {
                i++;
                unique = desiredPagename + suffixSeparator + i;
            }
            return unique;
        }
    }
}
