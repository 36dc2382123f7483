/*
 * A list of field formats plus the box size and box format of one chart box. The constructor
 * starts from BoxFormat.Default; GetCopy builds an independent copy, and FilteredFields picks
 * fields by their mapped flag.
 */
using System.Collections.Generic;
using RalraTor.OrgChart.Tools;

namespace RalraTor.OrgChart.Visio.Format
{
    public class FormattingSet : List<FieldFormatBase>
    {
        #region Properties
        public double Width { get; set; }
        public double Height { get; set; }
        public BoxFormat BoxFormatting { get; set; }
        #endregion
        #region Constructors
        public FormattingSet()
            : base()
        {
            BoxFormatting = BoxFormat.Default();
        }
        #endregion
        #region Public methods
        public FormattingSet GetCopy()
        {
            // The object initializer replaces the default box format with a copy of this set's
            // format.
            FormattingSet result = new FormattingSet
            {
                BoxFormatting = this.BoxFormatting.GetCopy(),
                Height = this.Height,
                Width = this.Width
            };
            foreach (FieldFormatBase fm in this)
            {
                // Only items whose exact type is TextFieldFormat are copied; base or other derived
                // formats are left out of the copy.
                if (fm.GetType() == typeof(TextFieldFormat))
                {
                    TextFieldFormat tfm = fm as TextFieldFormat;
                    if (tfm != null)
                    {
                        result.Add(tfm.GetCopy());
                    }
                }
            }
            return result;
        }
        public FormattingSet FilteredFields(bool isMapped)
        {
            // The filtered set shares the field objects with this one, and its Width and Height
            // are left at 0 with a default box format.
            FormattingSet result = new FormattingSet();
            foreach (FieldFormatBase fm in this)
            {
                if (fm.IsMapped == isMapped)
                {
                    result.Add(fm);
                }
            }
            return result;
        }
        #endregion
    }
}
