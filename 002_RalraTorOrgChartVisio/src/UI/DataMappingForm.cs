/*
 * Runs a modal dialog that maps the columns of a Visio data recordset onto org-chart fields.
 * GetDataMappingObject builds the form: the constructor fills every combo box with the offered
 * fields, Load selects the saved picks by field name, and OK (through the base form) first checks
 * that ID, name and, for an ID mapping, reports-to are real columns, then writes every pick into
 * the caller's mapping in place, or into a new one when none was passed. The grid fields are kept
 * apart in _gridMapping, edited only through DataMappingForm_Grid and copied into the result last.
 * Cancel writes nothing, leaving the caller's mapping as it was.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.View;

namespace RalraTor.OrgChart.Visio.UI
{
    /// <summary>
    /// Lets the user map the data set's columns onto the org-chart fields (hierarchy, shown fields,
    /// dotted lines, photo, position type, assistant, and through DataMappingForm_Grid the grid fields).
    /// </summary>
    public class DataMappingForm : BaseOkCancelForm
    {
        /// <summary>
        /// Handed on only to the grid dialog.
        /// </summary>
        Microsoft.Office.Interop.Visio.DataRecordset _vdr;
        /// <summary>
        /// Shown as they are in the labels on Load.
        /// </summary>
        string _dataSourceName;
        string _dataFilePath;
        /// <summary>
        /// The caller's object, or null: read on Load and, on OK, overwritten in place, so the
        /// caller sees the changes through its own reference.
        /// </summary>
        DataMapping _originalMapping;

        // every field offered: <none>, the columns and the generated level field
        List<DataField> _fieldsList;

        // <none> and the real columns only: the generated level field (no column) is offered
        // for the two default fields alone, the other fields are read from a column
        List<DataField> _columnFieldsList;

        // grid fields as the grid dialog last left them; copied into the mapping on OK
        DataMapping _gridMapping = new DataMapping();

        /// <summary>
        /// Shows the data mapping dialog. On OK, dataMapping holds the mapping the user chose (created
        /// when it was null), every field set, unmapped ones to DataField.EmptyDataField. On Cancel
        /// dataMapping is left as it was.
        /// </summary>
        public static System.Windows.Forms.DialogResult GetDataMappingObject(OwDocument owDoc, Microsoft.Office.Interop.Visio.DataRecordset dr, string dataSourceName, string dataFilePath, ref List<DataField> dataFields, ref DataMapping dataMapping)
        {
            // Without a document the grid button stays disabled.
            bool gridSupported = owDoc != null && owDoc.GridSupported;

            // The form is disposed when the block ends, after its result and UpdatedMapping have
            // been read.
            using (DataMappingForm mappingForm = new DataMappingForm(dr, dataSourceName, dataFilePath, dataFields, dataMapping, gridSupported))
            {
                System.Windows.Forms.DialogResult result = mappingForm.ShowDialog();
                // When the caller passed a mapping, UpdatedMapping is that same object, so this
                // assignment changes the reference only when dataMapping was null.
                if (result == System.Windows.Forms.DialogResult.OK && mappingForm.UpdatedMapping != null)
                {
                    dataMapping = mappingForm.UpdatedMapping;
                }
                return result;
            }
        }

        internal DataMappingForm(Microsoft.Office.Interop.Visio.DataRecordset thisDataRecordset, string dataSourceName, string dataFilePath, List<DataField> allFields, DataMapping thisDataMapping, bool gridSupported)
        {
            InitializeComponent();

            this.Text = Resource.Dialog_owTitle;

            _vdr = thisDataRecordset;
            _dataSourceName = dataSourceName;
            _dataFilePath = dataFilePath;
            _originalMapping = thisDataMapping;

            // A null field list gives empty combo boxes: nothing gets selected, pickedField then
            // yields EmptyDataField and OK stops at IdNotMapped.
            _fieldsList = allFields ?? new List<DataField>();
            _columnFieldsList = _fieldsList.FindAll(thisField => thisField.ColumnId > 0 || thisField.IsEmptyDataField);

            if (thisDataMapping != null)
            {
                // Copied into a working object, so grid edits made before Cancel never reach the
                // caller's mapping.
                DataMapping.CopyGridValues(thisDataMapping, _gridMapping);
            }
            // Runs in both cases, so all four grid fields start as EmptyDataField instead of null.
            _fillUnsetGridFields(_gridMapping);

            // the choices are fixed by the field list; which one is picked is set on Load
            addFieldItems(cboIdField, _columnFieldsList);
            addFieldItems(cboReportsToField, _columnFieldsList);
            addFieldItems(cboNameField, _columnFieldsList);
            addFieldItems(cboDefaultField2, _fieldsList);
            addFieldItems(cboDefaultField3, _fieldsList);
            addFieldItems(cboSortByField, _columnFieldsList);
            addFieldItems(cboTabNameField, _columnFieldsList);
            addFieldItems(cboDottedReportsTo1, _columnFieldsList);
            addFieldItems(cboDottedReportsTo2, _columnFieldsList);
            addFieldItems(cboDottedReportsTo3, _columnFieldsList);
            addFieldItems(cboPhotoFilepathField, _columnFieldsList);
            addFieldItems(cboPositionType, _columnFieldsList);
            addFieldItems(cboAssistantField, _columnFieldsList);

            btnGrid.Enabled = gridSupported;
        }

        #region Properties

        /// <summary>
        /// The mapping accepted with OK (the one passed in, updated, or a new one); null until then.
        /// </summary>
        internal DataMapping UpdatedMapping;

        /// <summary>
        /// Tells the user why the mapping can't be accepted (a message box; tests replace it).
        /// </summary>
        internal Action<OwShowMessages.DataMappingErrors> ShowMappingError = OwShowMessages.Warning_DataMappingErrors;

        #endregion Properties

        #region Form Overridable Methods

        /// <summary>
        /// Runs on Load, after the constructor has filled the items, since it selects among them.
        /// </summary>
        protected override void _setControlsFromData()
        {
            lblDataSourceValue.Text = _dataSourceName;
            lblDataFileValue.Text = _dataFilePath;

            DataMapping currentMapping = _originalMapping ?? new DataMapping();

            bool isWbs = currentMapping.MappingType == DataMapping.enumMappingType.WBS;
            // Both buttons are set so the designer's default (ID checked) is replaced in the WBS
            // case; each change also raises rbMappingType_CheckedChanged, which sets
            // cboReportsToField.Enabled to the same state as the assignment below.
            rbMappingTypeWbs.Checked = isWbs;
            rbMappingTypeId.Checked = !isWbs;
            cboReportsToField.Enabled = !isWbs;

            initializeFieldCombo(cboIdField, currentMapping.IdField);
            initializeFieldCombo(cboReportsToField, currentMapping.ReportsToField);
            initializeFieldCombo(cboNameField, currentMapping.NameField);
            initializeFieldCombo(cboDefaultField2, currentMapping.DefaultField2);
            initializeFieldCombo(cboDefaultField3, currentMapping.DefaultField3);
            initializeFieldCombo(cboSortByField, currentMapping.SortByField);
            initializeFieldCombo(cboTabNameField, currentMapping.TabNameField);
            initializeFieldCombo(cboDottedReportsTo1, currentMapping.DottedReportsTo1);
            initializeFieldCombo(cboDottedReportsTo2, currentMapping.DottedReportsTo2);
            initializeFieldCombo(cboDottedReportsTo3, currentMapping.DottedReportsTo3);
            initializeFieldCombo(cboPhotoFilepathField, currentMapping.PhotoFilepathField);
            initializeFieldCombo(cboPositionType, currentMapping.PositionType);
            initializeFieldCombo(cboAssistantField, currentMapping.Assistant);

            // A null value shows as an empty box.
            txtPhotoFolder.Text = currentMapping.PhotoFolderPath ?? string.Empty;
            txtIsAssistantValue.Text = currentMapping.IsAssistantValue ?? string.Empty;
        }

        /// <summary>
        /// The DataField objects themselves are the items, shown by their Name property; the same
        /// objects are shared by every combo filled from a list.
        /// </summary>
        private void addFieldItems(ComboBox thisComboBox, List<DataField> fields)
        {
            thisComboBox.Items.Clear();
            foreach (DataField thisField in fields)
            {
                thisComboBox.Items.Add(thisField);
            }
            thisComboBox.DisplayMember = "Name";
        }

        /// <summary>
        /// With two fields of one name the first is picked; the comparison is exact and
        /// case-sensitive.
        /// </summary>
        private void initializeFieldCombo(ComboBox thisComboBox, DataField selectedField)
        {
            // fields are matched by name: a saved mapping holds its own DataField copies.
            // Anything not found (unset, a column since removed) shows the first item, <none>.
            int selectedIndex = 0;

            if (selectedField != null)
            {
                for (int i = 0; i < thisComboBox.Items.Count; i++)
                {
                    // The picked item is the combo's own object, not selectedField, so on OK the
                    // mapping gets the list's field back.
                    if (((DataField)thisComboBox.Items[i]).Name == selectedField.Name)
                    {
                        selectedIndex = i;
                        break;
                    }
                }
            }
            // An empty list keeps no selection: setting index 0 on it would throw.
            if (thisComboBox.Items.Count > 0)
            {
                thisComboBox.SelectedIndex = selectedIndex;
            }
        }

        private static DataField pickedField(ComboBox thisComboBox)
        {
            DataField thisField = thisComboBox.SelectedItem as DataField;
            if (thisField == null || thisField.IsEmptyDataField)
            {
                return DataField.EmptyDataField;
            }
            return thisField;
        }

        private static bool isColumn(DataField thisField)
        {
            // Only a positive ColumnId counts as a column, e.g. ColumnId 3 passes and 0 fails.
            return thisField.ColumnId > 0;
        }

        private static void _fillUnsetGridFields(DataMapping thisDataMapping)
        {
            // Only null entries are replaced; a grid field already set is kept.
            if (thisDataMapping.GridHorizontalField == null) thisDataMapping.GridHorizontalField = DataField.EmptyDataField;
            if (thisDataMapping.GridVerticalField == null) thisDataMapping.GridVerticalField = DataField.EmptyDataField;
            if (thisDataMapping.GridColorField == null) thisDataMapping.GridColorField = DataField.EmptyDataField;
            if (thisDataMapping.GridUseColorField == null) thisDataMapping.GridUseColorField = DataField.EmptyDataField;
        }

        private bool isWbsMapping
        {
            // Read live from the radio button, so the checks on OK follow the user's last choice.
            get { return rbMappingTypeWbs.Checked; }
        }

        /// <summary>
        /// The first thing that keeps the picks from making a usable hierarchy, or null.
        /// The WBS code gives each person's parent, so only the ID mapping needs a reports-to column.
        /// </summary>
        private OwShowMessages.DataMappingErrors? _findMappingError()
        {
            // Checks run in a fixed order and only the first failure is reported: ID, then
            // reports-to (ID mapping only), then name, then ID against reports-to.
            DataField idField = pickedField(cboIdField);
            DataField reportsToField = pickedField(cboReportsToField);
            DataField nameField = pickedField(cboNameField);

            if (!isColumn(idField))
            {
                return OwShowMessages.DataMappingErrors.IdNotMapped;
            }
            if (!isWbsMapping && !isColumn(reportsToField))
            {
                return OwShowMessages.DataMappingErrors.ReportsToIdNotMapped;
            }
            if (!isColumn(nameField))
            {
                return OwShowMessages.DataMappingErrors.NameNotMapped;
            }
            // Example: an ID mapping with ID and reports-to set to the same column passes the
            // three column checks and stops here; fields are compared by name.
            if (!isWbsMapping && idField.Name == reportsToField.Name)
            {
                return OwShowMessages.DataMappingErrors.IdAndReportsToIdIdentical;
            }
            return null;
        }

        protected override bool _isDataValid()
        {
            // The user is told through ShowMappingError, and returning false keeps the dialog open
            // with the controls as they were.
            OwShowMessages.DataMappingErrors? mappingError = _findMappingError();
            if (mappingError.HasValue)
            {
                ShowMappingError(mappingError.Value);
                return false;
            }
            return true;
        }

        protected override void _getDataFromControls()
        {
            // Edits the caller's object in place when there is one, so every field below is
            // overwritten, unmapped ones with EmptyDataField.
            DataMapping thisDataMapping = _originalMapping ?? new DataMapping();

            thisDataMapping.MappingType = isWbsMapping ? DataMapping.enumMappingType.WBS : DataMapping.enumMappingType.ID;

            thisDataMapping.IdField = pickedField(cboIdField);
            thisDataMapping.ReportsToField = pickedField(cboReportsToField);
            thisDataMapping.NameField = pickedField(cboNameField);

            thisDataMapping.DefaultField2 = pickedField(cboDefaultField2);
            thisDataMapping.DefaultField3 = pickedField(cboDefaultField3);
            thisDataMapping.SortByField = pickedField(cboSortByField);
            // DataMapping has both SortByField and SortByfield; both are given the same pick.
            thisDataMapping.SortByfield = thisDataMapping.SortByField;
            thisDataMapping.TabNameField = pickedField(cboTabNameField);

            thisDataMapping.DottedReportsTo1 = pickedField(cboDottedReportsTo1);
            thisDataMapping.DottedReportsTo2 = pickedField(cboDottedReportsTo2);
            thisDataMapping.DottedReportsTo3 = pickedField(cboDottedReportsTo3);

            thisDataMapping.PhotoFilepathField = pickedField(cboPhotoFilepathField);
            // The folder path is trimmed; IsAssistantValue below is stored exactly as typed,
            // spaces included.
            thisDataMapping.PhotoFolderPath = txtPhotoFolder.Text.Trim();

            thisDataMapping.PositionType = pickedField(cboPositionType);
            thisDataMapping.Assistant = pickedField(cboAssistantField);
            thisDataMapping.IsAssistantValue = txtIsAssistantValue.Text;

            // Grid fields come from the working copy, not the controls, and are written last.
            DataMapping.CopyGridValues(_gridMapping, thisDataMapping);

            UpdatedMapping = thisDataMapping;
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Raised by both radio buttons, so a switch runs it twice, once for each; both runs give
        /// the same result.
        /// </summary>
        private void rbMappingType_CheckedChanged(object sender, EventArgs e)
        {
            cboReportsToField.Enabled = !isWbsMapping;
        }

        private void btnBrowsePhotoFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
            {
                folderDialog.Description = Resource.Dialog_DataMapping_SelectPhotoFolder;
                // The folder is offered as a start only when it exists; cancelling the browser
                // leaves the text as it was.
                if (Directory.Exists(txtPhotoFolder.Text))
                {
                    folderDialog.SelectedPath = txtPhotoFolder.Text;
                }
                if (folderDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    txtPhotoFolder.Text = folderDialog.SelectedPath;
                }
            }
        }

        private void btnGrid_Click(object sender, EventArgs e)
        {
            // the grid fields are written to shape cells from a column, so no generated field
            using (DataMappingForm_Grid gridForm = new DataMappingForm_Grid(_vdr, _columnFieldsList, _gridMapping))
            {
                // Cancel in the grid dialog keeps the earlier grid fields; OK copies its result
                // back and fills any it left null.
                if (gridForm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    DataMapping.CopyGridValues(gridForm.UpdatedMapping, _gridMapping);
                    _fillUnsetGridFields(_gridMapping);
                }
            }
        }

        #endregion Form Overridable Methods

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each SetChildIndex(x, 0) below moves x to the front, so the controls end up ordered
        /// btnGrid, grpPositionType, grpPhoto, grpDottedLines, grpDisplayFields, grpHierarchy,
        /// grpDataSource, with the base form's button strip, added earlier, after them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataMappingForm));
            this.grpDataSource = new System.Windows.Forms.GroupBox();
            this.lblDataSource = new System.Windows.Forms.Label();
            this.lblDataSourceValue = new System.Windows.Forms.Label();
            this.lblDataFile = new System.Windows.Forms.Label();
            this.lblDataFileValue = new System.Windows.Forms.Label();
            this.grpHierarchy = new System.Windows.Forms.GroupBox();
            this.rbMappingTypeId = new System.Windows.Forms.RadioButton();
            this.rbMappingTypeWbs = new System.Windows.Forms.RadioButton();
            this.lblIdField = new System.Windows.Forms.Label();
            this.cboIdField = new System.Windows.Forms.ComboBox();
            this.lblReportsToField = new System.Windows.Forms.Label();
            this.cboReportsToField = new System.Windows.Forms.ComboBox();
            this.lblNameField = new System.Windows.Forms.Label();
            this.cboNameField = new System.Windows.Forms.ComboBox();
            this.grpDisplayFields = new System.Windows.Forms.GroupBox();
            this.lblDefaultField2 = new System.Windows.Forms.Label();
            this.cboDefaultField2 = new System.Windows.Forms.ComboBox();
            this.lblDefaultField3 = new System.Windows.Forms.Label();
            this.cboDefaultField3 = new System.Windows.Forms.ComboBox();
            this.lblSortByField = new System.Windows.Forms.Label();
            this.cboSortByField = new System.Windows.Forms.ComboBox();
            this.lblTabNameField = new System.Windows.Forms.Label();
            this.cboTabNameField = new System.Windows.Forms.ComboBox();
            this.grpDottedLines = new System.Windows.Forms.GroupBox();
            this.lblDottedReportsTo1 = new System.Windows.Forms.Label();
            this.cboDottedReportsTo1 = new System.Windows.Forms.ComboBox();
            this.lblDottedReportsTo2 = new System.Windows.Forms.Label();
            this.cboDottedReportsTo2 = new System.Windows.Forms.ComboBox();
            this.lblDottedReportsTo3 = new System.Windows.Forms.Label();
            this.cboDottedReportsTo3 = new System.Windows.Forms.ComboBox();
            this.grpPhoto = new System.Windows.Forms.GroupBox();
            this.lblPhotoFilepathField = new System.Windows.Forms.Label();
            this.cboPhotoFilepathField = new System.Windows.Forms.ComboBox();
            this.lblPhotoFolder = new System.Windows.Forms.Label();
            this.txtPhotoFolder = new System.Windows.Forms.TextBox();
            this.btnBrowsePhotoFolder = new System.Windows.Forms.Button();
            this.grpPositionType = new System.Windows.Forms.GroupBox();
            this.lblPositionType = new System.Windows.Forms.Label();
            this.cboPositionType = new System.Windows.Forms.ComboBox();
            this.lblAssistantField = new System.Windows.Forms.Label();
            this.cboAssistantField = new System.Windows.Forms.ComboBox();
            this.lblIsAssistantValue = new System.Windows.Forms.Label();
            this.txtIsAssistantValue = new System.Windows.Forms.TextBox();
            this.btnGrid = new System.Windows.Forms.Button();
            this.grpDataSource.SuspendLayout();
            this.grpHierarchy.SuspendLayout();
            this.grpDisplayFields.SuspendLayout();
            this.grpDottedLines.SuspendLayout();
            this.grpPhoto.SuspendLayout();
            this.grpPositionType.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpDataSource
            // 
            this.grpDataSource.Controls.Add(this.lblDataSource);
            this.grpDataSource.Controls.Add(this.lblDataSourceValue);
            this.grpDataSource.Controls.Add(this.lblDataFile);
            this.grpDataSource.Controls.Add(this.lblDataFileValue);
            resources.ApplyResources(this.grpDataSource, "grpDataSource");
            this.grpDataSource.Name = "grpDataSource";
            this.grpDataSource.TabStop = false;
            // 
            // lblDataSource
            // 
            resources.ApplyResources(this.lblDataSource, "lblDataSource");
            this.lblDataSource.Name = "lblDataSource";
            // 
            // lblDataSourceValue
            // 
            resources.ApplyResources(this.lblDataSourceValue, "lblDataSourceValue");
            this.lblDataSourceValue.AutoEllipsis = true;
            this.lblDataSourceValue.Name = "lblDataSourceValue";
            // 
            // lblDataFile
            // 
            resources.ApplyResources(this.lblDataFile, "lblDataFile");
            this.lblDataFile.Name = "lblDataFile";
            // 
            // lblDataFileValue
            // 
            resources.ApplyResources(this.lblDataFileValue, "lblDataFileValue");
            this.lblDataFileValue.AutoEllipsis = true;
            this.lblDataFileValue.Name = "lblDataFileValue";
            // 
            // grpHierarchy
            // 
            this.grpHierarchy.Controls.Add(this.rbMappingTypeId);
            this.grpHierarchy.Controls.Add(this.rbMappingTypeWbs);
            this.grpHierarchy.Controls.Add(this.lblIdField);
            this.grpHierarchy.Controls.Add(this.cboIdField);
            this.grpHierarchy.Controls.Add(this.lblReportsToField);
            this.grpHierarchy.Controls.Add(this.cboReportsToField);
            this.grpHierarchy.Controls.Add(this.lblNameField);
            this.grpHierarchy.Controls.Add(this.cboNameField);
            resources.ApplyResources(this.grpHierarchy, "grpHierarchy");
            this.grpHierarchy.Name = "grpHierarchy";
            this.grpHierarchy.TabStop = false;
            // 
            // rbMappingTypeId
            // 
            resources.ApplyResources(this.rbMappingTypeId, "rbMappingTypeId");
            this.rbMappingTypeId.Checked = true;
            this.rbMappingTypeId.TabStop = true;
            this.rbMappingTypeId.Name = "rbMappingTypeId";
            this.rbMappingTypeId.UseVisualStyleBackColor = true;
            this.rbMappingTypeId.CheckedChanged += new System.EventHandler(this.rbMappingType_CheckedChanged);
            // 
            // rbMappingTypeWbs
            // 
            resources.ApplyResources(this.rbMappingTypeWbs, "rbMappingTypeWbs");
            this.rbMappingTypeWbs.TabStop = true;
            this.rbMappingTypeWbs.Name = "rbMappingTypeWbs";
            this.rbMappingTypeWbs.UseVisualStyleBackColor = true;
            this.rbMappingTypeWbs.CheckedChanged += new System.EventHandler(this.rbMappingType_CheckedChanged);
            // 
            // lblIdField
            // 
            resources.ApplyResources(this.lblIdField, "lblIdField");
            this.lblIdField.Name = "lblIdField";
            // 
            // cboIdField
            // 
            resources.ApplyResources(this.cboIdField, "cboIdField");
            this.cboIdField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboIdField.FormattingEnabled = true;
            this.cboIdField.Name = "cboIdField";
            // 
            // lblReportsToField
            // 
            resources.ApplyResources(this.lblReportsToField, "lblReportsToField");
            this.lblReportsToField.Name = "lblReportsToField";
            // 
            // cboReportsToField
            // 
            resources.ApplyResources(this.cboReportsToField, "cboReportsToField");
            this.cboReportsToField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboReportsToField.FormattingEnabled = true;
            this.cboReportsToField.Name = "cboReportsToField";
            // 
            // lblNameField
            // 
            resources.ApplyResources(this.lblNameField, "lblNameField");
            this.lblNameField.Name = "lblNameField";
            // 
            // cboNameField
            // 
            resources.ApplyResources(this.cboNameField, "cboNameField");
            this.cboNameField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboNameField.FormattingEnabled = true;
            this.cboNameField.Name = "cboNameField";
            // 
            // grpDisplayFields
            // 
            this.grpDisplayFields.Controls.Add(this.lblDefaultField2);
            this.grpDisplayFields.Controls.Add(this.cboDefaultField2);
            this.grpDisplayFields.Controls.Add(this.lblDefaultField3);
            this.grpDisplayFields.Controls.Add(this.cboDefaultField3);
            this.grpDisplayFields.Controls.Add(this.lblSortByField);
            this.grpDisplayFields.Controls.Add(this.cboSortByField);
            this.grpDisplayFields.Controls.Add(this.lblTabNameField);
            this.grpDisplayFields.Controls.Add(this.cboTabNameField);
            resources.ApplyResources(this.grpDisplayFields, "grpDisplayFields");
            this.grpDisplayFields.Name = "grpDisplayFields";
            this.grpDisplayFields.TabStop = false;
            // 
            // lblDefaultField2
            // 
            resources.ApplyResources(this.lblDefaultField2, "lblDefaultField2");
            this.lblDefaultField2.Name = "lblDefaultField2";
            // 
            // cboDefaultField2
            // 
            resources.ApplyResources(this.cboDefaultField2, "cboDefaultField2");
            this.cboDefaultField2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDefaultField2.FormattingEnabled = true;
            this.cboDefaultField2.Name = "cboDefaultField2";
            // 
            // lblDefaultField3
            // 
            resources.ApplyResources(this.lblDefaultField3, "lblDefaultField3");
            this.lblDefaultField3.Name = "lblDefaultField3";
            // 
            // cboDefaultField3
            // 
            resources.ApplyResources(this.cboDefaultField3, "cboDefaultField3");
            this.cboDefaultField3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDefaultField3.FormattingEnabled = true;
            this.cboDefaultField3.Name = "cboDefaultField3";
            // 
            // lblSortByField
            // 
            resources.ApplyResources(this.lblSortByField, "lblSortByField");
            this.lblSortByField.Name = "lblSortByField";
            // 
            // cboSortByField
            // 
            resources.ApplyResources(this.cboSortByField, "cboSortByField");
            this.cboSortByField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSortByField.FormattingEnabled = true;
            this.cboSortByField.Name = "cboSortByField";
            // 
            // lblTabNameField
            // 
            resources.ApplyResources(this.lblTabNameField, "lblTabNameField");
            this.lblTabNameField.Name = "lblTabNameField";
            // 
            // cboTabNameField
            // 
            resources.ApplyResources(this.cboTabNameField, "cboTabNameField");
            this.cboTabNameField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTabNameField.FormattingEnabled = true;
            this.cboTabNameField.Name = "cboTabNameField";
            // 
            // grpDottedLines
            // 
            this.grpDottedLines.Controls.Add(this.lblDottedReportsTo1);
            this.grpDottedLines.Controls.Add(this.cboDottedReportsTo1);
            this.grpDottedLines.Controls.Add(this.lblDottedReportsTo2);
            this.grpDottedLines.Controls.Add(this.cboDottedReportsTo2);
            this.grpDottedLines.Controls.Add(this.lblDottedReportsTo3);
            this.grpDottedLines.Controls.Add(this.cboDottedReportsTo3);
            resources.ApplyResources(this.grpDottedLines, "grpDottedLines");
            this.grpDottedLines.Name = "grpDottedLines";
            this.grpDottedLines.TabStop = false;
            // 
            // lblDottedReportsTo1
            // 
            resources.ApplyResources(this.lblDottedReportsTo1, "lblDottedReportsTo1");
            this.lblDottedReportsTo1.Name = "lblDottedReportsTo1";
            // 
            // cboDottedReportsTo1
            // 
            resources.ApplyResources(this.cboDottedReportsTo1, "cboDottedReportsTo1");
            this.cboDottedReportsTo1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDottedReportsTo1.FormattingEnabled = true;
            this.cboDottedReportsTo1.Name = "cboDottedReportsTo1";
            // 
            // lblDottedReportsTo2
            // 
            resources.ApplyResources(this.lblDottedReportsTo2, "lblDottedReportsTo2");
            this.lblDottedReportsTo2.Name = "lblDottedReportsTo2";
            // 
            // cboDottedReportsTo2
            // 
            resources.ApplyResources(this.cboDottedReportsTo2, "cboDottedReportsTo2");
            this.cboDottedReportsTo2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDottedReportsTo2.FormattingEnabled = true;
            this.cboDottedReportsTo2.Name = "cboDottedReportsTo2";
            // 
            // lblDottedReportsTo3
            // 
            resources.ApplyResources(this.lblDottedReportsTo3, "lblDottedReportsTo3");
            this.lblDottedReportsTo3.Name = "lblDottedReportsTo3";
            // 
            // cboDottedReportsTo3
            // 
            resources.ApplyResources(this.cboDottedReportsTo3, "cboDottedReportsTo3");
            this.cboDottedReportsTo3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDottedReportsTo3.FormattingEnabled = true;
            this.cboDottedReportsTo3.Name = "cboDottedReportsTo3";
            // 
            // grpPhoto
            // 
            this.grpPhoto.Controls.Add(this.lblPhotoFilepathField);
            this.grpPhoto.Controls.Add(this.cboPhotoFilepathField);
            this.grpPhoto.Controls.Add(this.lblPhotoFolder);
            this.grpPhoto.Controls.Add(this.txtPhotoFolder);
            this.grpPhoto.Controls.Add(this.btnBrowsePhotoFolder);
            resources.ApplyResources(this.grpPhoto, "grpPhoto");
            this.grpPhoto.Name = "grpPhoto";
            this.grpPhoto.TabStop = false;
            // 
            // lblPhotoFilepathField
            // 
            resources.ApplyResources(this.lblPhotoFilepathField, "lblPhotoFilepathField");
            this.lblPhotoFilepathField.Name = "lblPhotoFilepathField";
            // 
            // cboPhotoFilepathField
            // 
            resources.ApplyResources(this.cboPhotoFilepathField, "cboPhotoFilepathField");
            this.cboPhotoFilepathField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPhotoFilepathField.FormattingEnabled = true;
            this.cboPhotoFilepathField.Name = "cboPhotoFilepathField";
            // 
            // lblPhotoFolder
            // 
            resources.ApplyResources(this.lblPhotoFolder, "lblPhotoFolder");
            this.lblPhotoFolder.Name = "lblPhotoFolder";
            // 
            // txtPhotoFolder
            // 
            resources.ApplyResources(this.txtPhotoFolder, "txtPhotoFolder");
            this.txtPhotoFolder.Name = "txtPhotoFolder";
            // 
            // btnBrowsePhotoFolder
            // 
            resources.ApplyResources(this.btnBrowsePhotoFolder, "btnBrowsePhotoFolder");
            this.btnBrowsePhotoFolder.Name = "btnBrowsePhotoFolder";
            this.btnBrowsePhotoFolder.UseVisualStyleBackColor = true;
            this.btnBrowsePhotoFolder.Click += new System.EventHandler(this.btnBrowsePhotoFolder_Click);
            // 
            // grpPositionType
            // 
            this.grpPositionType.Controls.Add(this.lblPositionType);
            this.grpPositionType.Controls.Add(this.cboPositionType);
            this.grpPositionType.Controls.Add(this.lblAssistantField);
            this.grpPositionType.Controls.Add(this.cboAssistantField);
            this.grpPositionType.Controls.Add(this.lblIsAssistantValue);
            this.grpPositionType.Controls.Add(this.txtIsAssistantValue);
            resources.ApplyResources(this.grpPositionType, "grpPositionType");
            this.grpPositionType.Name = "grpPositionType";
            this.grpPositionType.TabStop = false;
            // 
            // lblPositionType
            // 
            resources.ApplyResources(this.lblPositionType, "lblPositionType");
            this.lblPositionType.Name = "lblPositionType";
            // 
            // cboPositionType
            // 
            resources.ApplyResources(this.cboPositionType, "cboPositionType");
            this.cboPositionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPositionType.FormattingEnabled = true;
            this.cboPositionType.Name = "cboPositionType";
            // 
            // lblAssistantField
            // 
            resources.ApplyResources(this.lblAssistantField, "lblAssistantField");
            this.lblAssistantField.Name = "lblAssistantField";
            // 
            // cboAssistantField
            // 
            resources.ApplyResources(this.cboAssistantField, "cboAssistantField");
            this.cboAssistantField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAssistantField.FormattingEnabled = true;
            this.cboAssistantField.Name = "cboAssistantField";
            // 
            // lblIsAssistantValue
            // 
            resources.ApplyResources(this.lblIsAssistantValue, "lblIsAssistantValue");
            this.lblIsAssistantValue.Name = "lblIsAssistantValue";
            // 
            // txtIsAssistantValue
            // 
            resources.ApplyResources(this.txtIsAssistantValue, "txtIsAssistantValue");
            this.txtIsAssistantValue.Name = "txtIsAssistantValue";
            // 
            // btnGrid
            // 
            resources.ApplyResources(this.btnGrid, "btnGrid");
            this.btnGrid.Name = "btnGrid";
            this.btnGrid.UseVisualStyleBackColor = true;
            this.btnGrid.Click += new System.EventHandler(this.btnGrid_Click);
            // 
            // DataMappingForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnGrid);
            this.Controls.Add(this.grpPositionType);
            this.Controls.Add(this.grpPhoto);
            this.Controls.Add(this.grpDottedLines);
            this.Controls.Add(this.grpDisplayFields);
            this.Controls.Add(this.grpHierarchy);
            this.Controls.Add(this.grpDataSource);
            this.Name = "DataMappingForm";

            this.Controls.SetChildIndex(this.grpDataSource, 0);
            this.Controls.SetChildIndex(this.grpHierarchy, 0);
            this.Controls.SetChildIndex(this.grpDisplayFields, 0);
            this.Controls.SetChildIndex(this.grpDottedLines, 0);
            this.Controls.SetChildIndex(this.grpPhoto, 0);
            this.Controls.SetChildIndex(this.grpPositionType, 0);
            this.Controls.SetChildIndex(this.btnGrid, 0);
            this.grpDataSource.ResumeLayout(false);
            this.grpDataSource.PerformLayout();
            this.grpHierarchy.ResumeLayout(false);
            this.grpHierarchy.PerformLayout();
            this.grpDisplayFields.ResumeLayout(false);
            this.grpDisplayFields.PerformLayout();
            this.grpDottedLines.ResumeLayout(false);
            this.grpDottedLines.PerformLayout();
            this.grpPhoto.ResumeLayout(false);
            this.grpPhoto.PerformLayout();
            this.grpPositionType.ResumeLayout(false);
            this.grpPositionType.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        /// <summary>
        /// Designer-made controls; those marked internal can be read and set by other code in the
        /// same assembly, picks included.
        /// </summary>
        private System.Windows.Forms.GroupBox grpDataSource;
        private System.Windows.Forms.Label lblDataSource;
        private System.Windows.Forms.Label lblDataSourceValue;
        private System.Windows.Forms.Label lblDataFile;
        private System.Windows.Forms.Label lblDataFileValue;
        private System.Windows.Forms.GroupBox grpHierarchy;
        internal System.Windows.Forms.RadioButton rbMappingTypeId;
        internal System.Windows.Forms.RadioButton rbMappingTypeWbs;
        private System.Windows.Forms.Label lblIdField;
        internal System.Windows.Forms.ComboBox cboIdField;
        private System.Windows.Forms.Label lblReportsToField;
        /// <summary>
        /// Disabled while WBS is chosen; its pick is still written on OK.
        /// </summary>
        internal System.Windows.Forms.ComboBox cboReportsToField;
        private System.Windows.Forms.Label lblNameField;
        internal System.Windows.Forms.ComboBox cboNameField;
        private System.Windows.Forms.GroupBox grpDisplayFields;
        private System.Windows.Forms.Label lblDefaultField2;
        internal System.Windows.Forms.ComboBox cboDefaultField2;
        private System.Windows.Forms.Label lblDefaultField3;
        internal System.Windows.Forms.ComboBox cboDefaultField3;
        private System.Windows.Forms.Label lblSortByField;
        internal System.Windows.Forms.ComboBox cboSortByField;
        private System.Windows.Forms.Label lblTabNameField;
        internal System.Windows.Forms.ComboBox cboTabNameField;
        private System.Windows.Forms.GroupBox grpDottedLines;
        private System.Windows.Forms.Label lblDottedReportsTo1;
        internal System.Windows.Forms.ComboBox cboDottedReportsTo1;
        private System.Windows.Forms.Label lblDottedReportsTo2;
        internal System.Windows.Forms.ComboBox cboDottedReportsTo2;
        private System.Windows.Forms.Label lblDottedReportsTo3;
        internal System.Windows.Forms.ComboBox cboDottedReportsTo3;
        private System.Windows.Forms.GroupBox grpPhoto;
        private System.Windows.Forms.Label lblPhotoFilepathField;
        internal System.Windows.Forms.ComboBox cboPhotoFilepathField;
        private System.Windows.Forms.Label lblPhotoFolder;
        /// <summary>
        /// Its trimmed text becomes PhotoFolderPath on OK.
        /// </summary>
        internal System.Windows.Forms.TextBox txtPhotoFolder;
        private System.Windows.Forms.Button btnBrowsePhotoFolder;
        private System.Windows.Forms.GroupBox grpPositionType;
        private System.Windows.Forms.Label lblPositionType;
        internal System.Windows.Forms.ComboBox cboPositionType;
        private System.Windows.Forms.Label lblAssistantField;
        internal System.Windows.Forms.ComboBox cboAssistantField;
        private System.Windows.Forms.Label lblIsAssistantValue;
        /// <summary>
        /// Its text, untrimmed, becomes IsAssistantValue on OK.
        /// </summary>
        internal System.Windows.Forms.TextBox txtIsAssistantValue;
        /// <summary>
        /// Enabled in the constructor from gridSupported; its click opens DataMappingForm_Grid.
        /// </summary>
        internal System.Windows.Forms.Button btnGrid;
    }
}
