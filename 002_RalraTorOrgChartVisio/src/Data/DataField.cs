/*
 * Holds a data-source column as a display name plus a numeric column ID. A sentinel "none" value,
 * built from a resource string and ID -1, marks a field that is not mapped.
 */
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Tools;

namespace RalraTor.OrgChart.Visio.Data
{
    public class DataField
    {
        #region Properties

        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public long ColumnId { get; set; }

        /// <summary>
        /// Each read builds a new instance, so callers must test with IsEmptyDataField rather than
        /// by reference.
        /// </summary>
        public static DataField EmptyDataField
        {
            get
            {
                return new DataField(Resource.DataFieldDescriptionNone, -1);
            }
        }

        #endregion

        #region Constructors

        public DataField()
        {
        }

        public DataField(string columnName, long columnId)
        {
            this.Name = columnName;
            ColumnId = columnId;
        }

        #endregion

        #region Methods

        public bool IsEmptyDataField
        {
            get
            {
                // A default-constructed field (ColumnId 0) is not treated as empty; only ID -1
                // together with the matching name is.
                if (EmptyDataField.ColumnId != this.ColumnId)
                    return false;

                if (EmptyDataField.Name.EqualsCurrentCultureIgnoreCase(this.Name) == false)
                    return false;

                return true;
            }
        }

        #endregion

        #region Support

        public override string ToString()
        {
            return string.Format(Resource.DataFieldDescription, this.Name, this.ColumnId);
        }


        #endregion
    }

}
