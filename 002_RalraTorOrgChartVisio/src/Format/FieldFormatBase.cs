/*
 * Holds what every field format has in common: the Shape Data row name, a display label and
 * whether the field is mapped. When no label is given, one is built from the row name.
 */
using System.Windows;

namespace RalraTor.OrgChart.Visio.Format
{
    public class FieldFormatBase : FormatBase
    {

        #region Properties
        public string Label { get; set; }
        public string RowName { get; set; }
        public bool IsMapped { get; set; }
        #endregion

        #region Constructors
        public FieldFormatBase()
        {
        }
        public FieldFormatBase(string rowname, string label)
        {
            this.RowName = rowname;
            // A label of only spaces counts as none; a null label throws on Trim.
            if (label.Trim().Length == 0)
            {
                // The row name "ow_VisDM_First_Name" loses "ow", then "_VisDM_", then its
                // underscores, giving the label "First Name".
                string tmpStr = rowname;
                if (tmpStr.StartsWith(@"ow"))
                {
                    tmpStr = tmpStr.Substring(2);
                }
                if (tmpStr.StartsWith(@"_VisDM_"))
                {
                    tmpStr = tmpStr.Substring(7);
                }
                tmpStr = tmpStr.Replace('_', ' ');
                this.Label = tmpStr;
            }
            else
            {
                this.Label = label;
            }
        }
        #endregion

    }

}
