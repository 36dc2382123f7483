/*
 * Records which data-source columns feed each role in an org chart (name, ID, reports-to, dotted
 * lines, photo, assistant, sort and tab fields), how parents are resolved, and the settings for a
 * three-level grid on horizontal, vertical and color axes. The constructor gives every field a
 * value, so the Is...Mapped properties can be read without null checks. The core fields start as
 * default DataFields and the optional ones start as the sentinel empty field. ToString lists the
 * settings line by line, and CopyGridValues moves only the grid part between two mappings.
 */
using System.Text;
using System.Data;
using RalraTor.OrgChart.Visio.Extensions;
 
namespace RalraTor.OrgChart.Visio.Data
{
    public class DataMapping
    {
        /// <summary>
        /// ID reads the parent from its own column and WBS derives it from the key itself.
        /// Undefined, the constructor default, gives no parent at all, so DataTree makes every row
        /// a top node.
        /// </summary>
        public enum enumMappingType
        {
            ID = 1,
            WBS = 2,
            Undefined = 99
        }

        #region Properties

        public enumMappingType MappingType { get; set; }

        public DataField NameField { get; set; }
        public DataField IdField { get; set; }
        public DataField ReportsToField { get; set; }
    
        public DataField SortByField { get; set; }
        public DataField TabNameField { get; set; }

        public DataField DefaultField2 { get; set; }
        public DataField DefaultField3 { get; set; }
        public DataField DottedReportsTo1 { get; set; }
        public DataField DottedReportsTo2 { get; set; }
        public DataField DottedReportsTo3 { get; set; }
        public DataField SortByfield { get; set; }
        public DataField PhotoFilepathField { get; set; }
        public DataField PositionType { get; set; }
        public DataField Assistant { get; set; }

        /// <summary>
        /// False until a real column is assigned, because the constructor starts PhotoFilepathField
        /// as the empty sentinel.
        /// </summary>
        public bool IsPhotoFieldMapped 
        { 
            get 
            {
                return !PhotoFilepathField.IsEmptyDataField;
            } 
        }

        public bool IsAssistantFieldMapped
        {
            get
            {
                return !Assistant.IsEmptyDataField;
            }
        }

        /// <summary>
        /// All four grid fields must be mapped; any one left as the sentinel makes this false.
        /// </summary>
        public bool AreGridFieldsMapped
        {
            get
            {
                return (!GridHorizontalField.IsEmptyDataField &&
                    !GridVerticalField.IsEmptyDataField && 
                    !GridColorField.IsEmptyDataField &&
                    !GridUseColorField.IsEmptyDataField);
            }
        }

        public string PhotoFolderPath { get; set; }
        public string IsAssistantValue { get; set; }
        public string DataSourceName { get; set; }
        public string DataFilePath { get; set; }

        public DataField GridHorizontalField { get; set; }
        public string GridHorizontalValue_Low { get; set; }
        public string GridHorizontalValue_Medium { get; set; }
        public string GridHorizontalValue_High { get; set; }
        
        public DataField GridVerticalField { get; set; }
        public string GridVerticalValue_Low { get; set; }
        public string GridVerticalValue_Medium { get; set; }
        public string GridVerticalValue_High { get; set; }
        
        public DataField GridColorField { get; set; }
        public string GridColorValue_Low { get; set; }
        public string GridColorValue_Medium { get; set; }
        public string GridColorValue_High { get; set; }

        public DataField GridUseColorField { get; set; }
        public string GridUseColorValue_Use { get; set; }
        public string GridUseColorValue_Ignore { get; set; }

        #endregion

        #region Constructors

        public DataMapping()
        {
            MappingType = enumMappingType.Undefined;

            // Core fields get a plain DataField (ID 0) rather than the sentinel, so they do not
            // count as empty under IsEmptyDataField.
            NameField = new DataField();
            IdField = new DataField();
            ReportsToField = new DataField();
            TabNameField = new DataField();

            DottedReportsTo1 = new DataField();
            DottedReportsTo2 = new DataField();
            DottedReportsTo3 = new DataField();
            SortByField = new DataField();

            // Optional fields start as the sentinel; each EmptyDataField read yields a separate
            // object.
            PhotoFilepathField = DataField.EmptyDataField;
            PositionType = DataField.EmptyDataField;
            Assistant = DataField.EmptyDataField;
            // Strings start empty rather than null, which keeps the DataSourceName.ToString() and
            // DataFilePath.ToString() calls in ToString from throwing as long as callers do not
            // set them to null.
            DataSourceName = string.Empty;
            DataFilePath = string.Empty;

            // The grid axis values start empty; AreGridFieldsMapped looks only at the four grid
            // fields, not at these strings.
            GridHorizontalField = DataField.EmptyDataField;
            GridHorizontalValue_Low = string.Empty;
            GridHorizontalValue_Medium = string.Empty;
            GridHorizontalValue_High = string.Empty;

            GridVerticalField = DataField.EmptyDataField;
            GridVerticalValue_Low = string.Empty;
            GridVerticalValue_Medium = string.Empty;
            GridVerticalValue_High = string.Empty;
            
            GridColorField = DataField.EmptyDataField;
            GridColorValue_Low = string.Empty;
            GridColorValue_Medium = string.Empty;
            GridColorValue_High = string.Empty;

            GridUseColorField = DataField.EmptyDataField;
            GridUseColorValue_Use = string.Empty;
            GridUseColorValue_Ignore = string.Empty;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a multi-line dump of the mapping with one setting per line; field entries use
        /// DataField.ToString, which formats the name and column ID.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sbDescription = new StringBuilder();

            sbDescription.AppendLine(this.NameField.ToString());
            sbDescription.AppendLine(this.ReportsToField.ToString());
            sbDescription.AppendLine(this.DottedReportsTo1.ToString());
            sbDescription.AppendLine(this.DottedReportsTo2.ToString());
            sbDescription.AppendLine(this.DottedReportsTo3.ToString());
            sbDescription.AppendLine(this.PhotoFilepathField.ToString());
            sbDescription.AppendLine(this.PositionType.ToString());
            sbDescription.AppendLine(this.Assistant.ToString());
            sbDescription.AppendLine(this.DataSourceName.ToString());
            sbDescription.AppendLine(this.DataFilePath.ToString());

            sbDescription.AppendLine(this.GridHorizontalField.ToString());
            sbDescription.AppendLine(this.GridHorizontalValue_Low);
            sbDescription.AppendLine(this.GridHorizontalValue_Medium);
            sbDescription.AppendLine(this.GridHorizontalValue_High);

            sbDescription.AppendLine(this.GridVerticalField.ToString());
            sbDescription.AppendLine(this.GridVerticalValue_Low);
            sbDescription.AppendLine(this.GridVerticalValue_Medium);
            sbDescription.AppendLine(this.GridVerticalValue_High);

            sbDescription.AppendLine(this.GridColorField.ToString());
            sbDescription.AppendLine(this.GridColorValue_Low);
            sbDescription.AppendLine(this.GridColorValue_Medium);
            sbDescription.AppendLine(this.GridColorValue_High);

            sbDescription.AppendLine(this.GridUseColorField.ToString());
            sbDescription.AppendLine(this.GridUseColorValue_Use);
            sbDescription.AppendLine(this.GridUseColorValue_Ignore);
            
            // These last three parts use Append, so the sort field, tab field and mapping type run
            // together on the final line without separators.
            sbDescription.Append(this.SortByField.ToString());
            sbDescription.Append(this.TabNameField.ToString());
            sbDescription.Append(this.MappingType.ToString());

            return sbDescription.ToString();
        }

        /// <summary>
        /// Copies the grid field references and their low/medium/high and use/ignore values from
        /// one mapping to another; no other property is touched. Because DataField is a class, both
        /// mappings share the same field objects afterwards, so changing a grid field's Name or
        /// ColumnId on one shows up on the other. Neither argument may be null.
        /// </summary>
        public static void CopyGridValues(DataMapping fromMapping, DataMapping toMapping)
        {
            toMapping.GridHorizontalField = fromMapping.GridHorizontalField;
            toMapping.GridHorizontalValue_Low = fromMapping.GridHorizontalValue_Low;
            toMapping.GridHorizontalValue_Medium = fromMapping.GridHorizontalValue_Medium;
            toMapping.GridHorizontalValue_High = fromMapping.GridHorizontalValue_High;

            toMapping.GridVerticalField = fromMapping.GridVerticalField;
            toMapping.GridVerticalValue_Low = fromMapping.GridVerticalValue_Low;
            toMapping.GridVerticalValue_Medium = fromMapping.GridVerticalValue_Medium;
            toMapping.GridVerticalValue_High = fromMapping.GridVerticalValue_High;
        
            toMapping.GridColorField = fromMapping.GridColorField;
            toMapping.GridColorValue_Low = fromMapping.GridColorValue_Low;
            toMapping.GridColorValue_Medium = fromMapping.GridColorValue_Medium;
            toMapping.GridColorValue_High = fromMapping.GridColorValue_High;

            toMapping.GridUseColorField = fromMapping.GridUseColorField;
            toMapping.GridUseColorValue_Use = fromMapping.GridUseColorValue_Use;
            toMapping.GridUseColorValue_Ignore = fromMapping.GridUseColorValue_Ignore;
        }

        #endregion
    }
}
