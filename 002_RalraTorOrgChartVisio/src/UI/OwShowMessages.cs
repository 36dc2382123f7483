/*
 * Builds every user-facing message box from Resource strings and shows it under a common title
 * through three private helpers. These show information, a warning, or a Yes/No question whose
 * result is true only for Yes. The Proceed_ methods return that answer so callers can stop an
 * operation. They skip the question and return true when there is nothing to confirm.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using RalraTor.OrgChart.Visio;


namespace RalraTor.OrgChart.Visio.UI
{
    /// <summary>
    /// Static class that centralizes UI message boxes for MS Visio orgchart
    /// </summary>
    public static class OwShowMessages
    {
        /// <summary>
        /// Use this when in development only
        /// </summary>
        /// <param name="msg"></param>
        /// <remarks></remarks>
        public static void TODO_Message(string msg)
        {
            _showInfo(msg);
        }

        public static Boolean Proceed_DeleteSubpages(String[] pagenamesToDelete)
        {
            // With no pages to delete there is nothing to confirm, so it proceeds without asking.
            if (pagenamesToDelete == null || pagenamesToDelete.Count() == 0)
            {
                return true;
            }

            var msg = Resource.Dialog_DeleteSubpages;
            // Each page name goes on its own tab-indented line, prefixed with a dash, below the
            // dialog text.
            foreach (var item in pagenamesToDelete)
            {
                msg = msg + "\n\t-" + item;
            }
            return _showYesNoIsYes(msg);
        }

        public static Boolean Proceed_DrawManyNodes(int nodesToDrawCt)
        {
            // Up to NewNodeWarningLimit (20) nodes proceed without asking. A count of 25 puts "25"
            // in place of {0} in the dialog text and asks.
            if (nodesToDrawCt <= NewNodeWarningLimit) { return true; }

            var msg = Resource.Dialog_DrawManyNodes;
            msg = msg.Replace("{0}", nodesToDrawCt.ToString());
            return _showYesNoIsYes(msg);
        }

        /// <summary>
        /// Pass in Ex.Message.ToString to display a message to the user
        /// </summary>
        /// <param name="exceptionMessage"></param>
        public static void Error_ShowException(string exceptionMessage)
        {
            var msg = Resource.Dialog_UnexpectedError;
            // The detail is appended after a blank line only when it is not empty; otherwise only
            // the generic text is shown.
            if (!string.IsNullOrEmpty(exceptionMessage))
            {
                msg = msg + "\n\n" + exceptionMessage; //Exception shown to end user
            }

            _showWarning(msg);
        }

        /// <summary>
        /// Help Text for the SmartCloneTool
        /// </summary>
        /// <remarks></remarks>
        public static void Help_SmartCloneToolDialogInfo()
        {
            var msg = Resource.Dialog_SmartCloneToolInfo;
            _showInfo(msg);
        }

        public static void Info_RibbonItemClicked(String ribbonItemIdOrName)
        {
            // msgbox here
            var msg = String.Format(Resource.Dialog_RibbonItemClicked, ribbonItemIdOrName);
            _showInfo(msg);
        }

        public static void Warning_AlreadyExpanded(int shapeCt, int alreadyExpandedCt)
        {
            // Nothing is shown when there are no shapes or none of them is already expanded.
            if (shapeCt == 0) { return; }
            if (alreadyExpandedCt == 0) { return; }

            string msg;
            // A single shape picks the first text. Otherwise, all shapes expanded picks the second
            // text and a partial count picks the third. So 5 of 5 gives Dialog_AlreadyExpanded2,
            // and 2 of 5 gives Dialog_AlreadyExpanded3.
            if (shapeCt == 1)
            {
                msg = Resource.Dialog_AlreadyExpanded1;
            }
            else if (alreadyExpandedCt == shapeCt)
            {
                msg = Resource.Dialog_AlreadyExpanded2;
            }
            else
            {
                msg = Resource.Dialog_AlreadyExpanded3;
            }

            _showWarning(msg);
        }

        public static void Warning_DataRecordLimitExceeded()
        {
            String msg = Resource.Warning_DataRecordLimitExceeded;
            _showWarning(msg);
        }

        public static void Warning_NoDataSets()
        {
            string msg = Resource.Warning_NoDataSets;
            _showWarning(msg);
        }

        public enum DataMappingErrors
        {
            IdNotMapped,
            ReportsToIdNotMapped,
            NameNotMapped,
            IdAndReportsToIdIdentical
        }

        public static void Warning_DataMappingErrors(DataMappingErrors mappingError)
        {
            string msg;

            switch (mappingError)
            {
                case DataMappingErrors.IdNotMapped:
                    msg = Resource.DataMappingErrors_IdNotMapped;
                    break;
                case DataMappingErrors.NameNotMapped:
                    msg = Resource.DataMappingErrors_NameNotMapped;
                    break;
                case DataMappingErrors.ReportsToIdNotMapped:
                    msg = Resource.DataMappingErrors_ReportsToIdNotMapped;
                    break;
                case DataMappingErrors.IdAndReportsToIdIdentical:
                    msg = Resource.DataMappingErrors_IdAndReportsToIdIdentical;
                    break;
                // Reached only for values outside the four named members, such as an integer cast
                // to the enum.
                default:
                    msg = Resource.DataMappingErrors_Default;
                    break;
            }

            _showWarning(msg);
        }

        /// <summary>
        /// Both fields are set once when the class is first used, so the title is read from
        /// Resource at that point.
        /// </summary>
        private static string OwTitle = Resource.Dialog_owTitle;
        private static int NewNodeWarningLimit = 20;

        private static void _showInfo(string msg)
        {
            MessageBox.Show(msg, OwTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private static bool _showYesNoIsYes(string msg)
        {
            return MessageBox.Show(msg, OwTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private static void _showWarning(string msg)
        {
            MessageBox.Show(msg, OwTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
