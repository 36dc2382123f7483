/*
 * Lets the user pick four recordset columns (row, column, color, use-color) and, for each, which
 * of that column's distinct values stand for low, medium and high, or for use and ignore. The
 * constructor copies the incoming grid settings into UpdatedMapping. _setControlsFromData fills
 * the four field combos from it, and each field selection raises a shared handler that refills
 * that group's value combos from values read out of the Visio recordset, cached per column.
 * _getDataFromControls writes every choice back into UpdatedMapping and sets the dialog result to
 * OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using RalraTor.OrgChart.Visio.Data;

namespace RalraTor.OrgChart.Visio.UI
{
    public class DataMappingForm_Grid : BaseOkCancelForm
    {
        /// <summary>
        /// Source of the value lists: row data is read by row ID and indexed by the field's
        /// ColumnId minus one.
        /// </summary>
        Microsoft.Office.Interop.Visio.DataRecordset _vdr;
        /// <summary>
        /// Every field combo offers all of these fields, in list order.
        /// </summary>
        List<DataField> _fieldsList;
        /// <summary>
        /// Sorted distinct values per column, keyed by the zero-based index ColumnId - 1. An entry
        /// is built on first use and kept for the form's lifetime, so choosing the same field again
        /// does not re-read the recordset.
        /// </summary>
        Dictionary<long, System.Collections.Specialized.StringCollection> _fieldValues = new Dictionary<long, System.Collections.Specialized.StringCollection>();

        internal DataMappingForm_Grid(Microsoft.Office.Interop.Visio.DataRecordset thisDataRecordset, List<DataField> allFields, DataMapping thisDataMapping)
        {
            // Must run first: it creates the combos and wires their SelectedIndexChanged handler
            // before any data is loaded.
            InitializeComponent();

            _vdr = thisDataRecordset;
            _fieldsList = allFields;
            // From here on the form reads and writes only UpdatedMapping, never the mapping passed
            // in.
            DataMapping.CopyGridValues(thisDataMapping, UpdatedMapping);
        }

        #region Properties

        /// <summary>
        /// Field initializers run before the constructor body, so this instance already exists when
        /// the constructor copies into it.
        /// </summary>
        internal DataMapping UpdatedMapping = new DataMapping();

        #endregion Properties

        #region Form Overridable Methods

        /// <summary>
        /// Selecting an item in each field combo raises SelectedIndexChanged, so the value combos
        /// are filled here too, preselecting the values already held in UpdatedMapping.
        /// </summary>
        protected override void _setControlsFromData()
        {
            // Set fields
            initializeFieldCombo(cboRowField, UpdatedMapping.GridHorizontalField);
            initializeFieldCombo(cboColumnField, UpdatedMapping.GridVerticalField);
            initializeFieldCombo(cboColorField, UpdatedMapping.GridColorField);
            initializeFieldCombo(cboUseColorField, UpdatedMapping.GridUseColorField);
        }

        /// <summary>
        /// Matches on Name, and the last match wins if names repeat; with no match the first field
        /// is chosen. Example: fields A, B, C with selectedField named "B" gives index 1.
        /// selectedField must be non-null because its Name is read, and an empty list leaves no
        /// selection.
        /// </summary>
        private void initializeFieldCombo(ComboBox thisComboBox, DataField selectedField)
        {
            int selectedIndex = 0;

            foreach (DataField thisField in _fieldsList)
            {
                int addedIndex = thisComboBox.Items.Add(thisField);
                if (selectedField.Name == thisField.Name)
                {
                    selectedIndex = addedIndex;
                }
            }
            if (thisComboBox.Items.Count > 0)
            {
                thisComboBox.SelectedIndex = selectedIndex;
            }
            // The list then shows each field's Name property rather than its ToString.
            thisComboBox.DisplayMember = "Name";
        }

        /// <summary>
        /// Builds or reuses the cached distinct values for the field's column, lists them, and
        /// selects thisValue, falling back to the first entry.
        /// </summary>
        private void initializeValueCombo(ComboBox thisComboBox, DataField thisDataField, string thisValue)
        {
            // Cleared first, so a null field or a ColumnId of 0 or less leaves the combo empty
            // instead of showing the previous field's values.
            thisComboBox.Items.Clear();

            if (thisDataField != null && thisDataField.ColumnId > 0)
            {
                if (!_fieldValues.ContainsKey(thisDataField.ColumnId - 1))
                {
                    SortedList<string, string> tempFieldValues = new SortedList<string, string>();
                    // Every row ID is taken with empty criteria, and each row's cell at the
                    // column's zero-based position is read as a string.
                    Array fieldRecords = _vdr.GetDataRowIDs(string.Empty);
                    foreach (int thisRowId in fieldRecords)
                    {
                        Array thisRowData = _vdr.GetRowData(thisRowId);
                        string thisRowValue = thisRowData.GetValue(thisDataField.ColumnId - 1).ToString();
                        // The SortedList both drops duplicates and sorts them with the default
                        // string comparer. Example: cells "B", "A", "B" become A, B.
                        if (!tempFieldValues.ContainsKey(thisRowValue))
                        {
                            tempFieldValues.Add(thisRowValue, thisRowValue);
                        }
                    }
                    System.Collections.Specialized.StringCollection valueCollection = new System.Collections.Specialized.StringCollection();
                    foreach (string thisString in tempFieldValues.Keys)
                    {
                        valueCollection.Add(thisString);
                    }

                    _fieldValues.Add(thisDataField.ColumnId - 1, valueCollection);
                }
                // Starts at 0, so a saved value that is no longer present falls back to the first
                // distinct value. Example: values A, B, C with saved "C" gives index 2.
                int selectedIndex = 0;

                foreach (string thisString in _fieldValues[thisDataField.ColumnId - 1])
                {

                    int addedIndex = thisComboBox.Items.Add(thisString);
                    if (thisString == thisValue)
                    {
                        selectedIndex = addedIndex;
                    }
                }
                if (thisComboBox.Items.Count > 0)
                {
                    thisComboBox.SelectedIndex = selectedIndex;
                }
            }
        }

        /// <summary>
        /// The value combos are DropDownList, so their Text is the selected entry or empty; field
        /// items are cast back to DataField.
        /// </summary>
        protected override void _getDataFromControls()
        {
            UpdatedMapping.GridHorizontalField = (DataField)cboRowField.SelectedItem;
            UpdatedMapping.GridHorizontalValue_Low = cboRowFieldValue_Low.Text;
            UpdatedMapping.GridHorizontalValue_Medium = cboRowFieldValue_Medium.Text;
            UpdatedMapping.GridHorizontalValue_High = cboRowFieldValue_High.Text;

            UpdatedMapping.GridVerticalField = (DataField)cboColumnField.SelectedItem;
            UpdatedMapping.GridVerticalValue_Low = cboColumnFieldValue_Low.Text;
            UpdatedMapping.GridVerticalValue_Medium = cboColumnFieldValue_Medium.Text;
            UpdatedMapping.GridVerticalValue_High = cboColumnFieldValue_High.Text;
            
            UpdatedMapping.GridColorField = (DataField)cboColorField.SelectedItem;
            UpdatedMapping.GridColorValue_Low = cboColorFieldValue_Low.Text;
            UpdatedMapping.GridColorValue_Medium = cboColorFieldValue_Medium.Text;
            UpdatedMapping.GridColorValue_High = cboColorFieldValue_High.Text;

            UpdatedMapping.GridUseColorField = (DataField)cboUseColorField.SelectedItem;
            UpdatedMapping.GridUseColorValue_Use = cboUseColorFieldValue_Use.Text;
            UpdatedMapping.GridUseColorValue_Ignore = cboUseColorFieldValue_Ignore.Text;

            // Setting DialogResult on a modal form closes it with OK.
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// No checks: any combination of selections is accepted.
        /// </summary>
        protected override bool _isDataValid()
        {
            return true;
        }

        /// <summary>
        /// One handler serves all four field combos, wired in InitializeComponent; the sender picks
        /// the group. The new field is stored first, then the value combos are refilled,
        /// preselecting the values in UpdatedMapping, which are updated only by
        /// _getDataFromControls.
        /// </summary>
        private void cboRowField_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Row Values
            if (sender as ComboBox == cboRowField)
            {
                UpdatedMapping.GridHorizontalField = (DataField)cboRowField.SelectedItem;
                initializeValueCombo(cboRowFieldValue_Low, UpdatedMapping.GridHorizontalField, UpdatedMapping.GridHorizontalValue_Low);
                initializeValueCombo(cboRowFieldValue_Medium, UpdatedMapping.GridHorizontalField, UpdatedMapping.GridHorizontalValue_Medium);
                initializeValueCombo(cboRowFieldValue_High, UpdatedMapping.GridHorizontalField, UpdatedMapping.GridHorizontalValue_High);
            }

            // Column Values
            if (sender as ComboBox == cboColumnField)
            {
                UpdatedMapping.GridVerticalField = (DataField)cboColumnField.SelectedItem;
                initializeValueCombo(cboColumnFieldValue_Low, UpdatedMapping.GridVerticalField, UpdatedMapping.GridVerticalValue_Low);
                initializeValueCombo(cboColumnFieldValue_Medium, UpdatedMapping.GridVerticalField, UpdatedMapping.GridVerticalValue_Medium);
                initializeValueCombo(cboColumnFieldValue_High, UpdatedMapping.GridVerticalField, UpdatedMapping.GridVerticalValue_High);
            }

            // Color Values
            if (sender as ComboBox == cboColorField)
            {
                UpdatedMapping.GridColorField = (DataField)cboColorField.SelectedItem;
                initializeValueCombo(cboColorFieldValue_Low, UpdatedMapping.GridColorField, UpdatedMapping.GridColorValue_Low);
                initializeValueCombo(cboColorFieldValue_Medium, UpdatedMapping.GridColorField, UpdatedMapping.GridColorValue_Medium);
                initializeValueCombo(cboColorFieldValue_High, UpdatedMapping.GridColorField, UpdatedMapping.GridColorValue_High);
            }

            // UseColor Values
            if (sender as ComboBox == cboUseColorField)
            {
                // The use-color group has only two value combos, use and ignore.
                UpdatedMapping.GridUseColorField = (DataField)cboUseColorField.SelectedItem;
                initializeValueCombo(cboUseColorFieldValue_Use, UpdatedMapping.GridUseColorField, UpdatedMapping.GridUseColorValue_Use);
                initializeValueCombo(cboUseColorFieldValue_Ignore, UpdatedMapping.GridUseColorField, UpdatedMapping.GridUseColorValue_Ignore);
            }            
        }

        #endregion Form Overridable Methods

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Disposes the designer component container, if one was created, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text, sizes and positions come from the form's resources. Every combo is DropDownList,
        /// so only listed items can be chosen, and all four field combos share one selection
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataMappingForm_Grid));
            this.grpGridHorizontal = new System.Windows.Forms.GroupBox();
            this.cboRowFieldValue_High = new System.Windows.Forms.ComboBox();
            this.lblRowValueHigh = new System.Windows.Forms.Label();
            this.lblRowFieldName = new System.Windows.Forms.Label();
            this.cboRowFieldValue_Medium = new System.Windows.Forms.ComboBox();
            this.cboRowFieldValue_Low = new System.Windows.Forms.ComboBox();
            this.lblRowValueLow = new System.Windows.Forms.Label();
            this.lblRowValueMedium = new System.Windows.Forms.Label();
            this.cboRowField = new System.Windows.Forms.ComboBox();
            this.grpGridVertical = new System.Windows.Forms.GroupBox();
            this.cboColumnFieldValue_High = new System.Windows.Forms.ComboBox();
            this.lblColumnValueHigh = new System.Windows.Forms.Label();
            this.lblColumnFieldName = new System.Windows.Forms.Label();
            this.cboColumnFieldValue_Medium = new System.Windows.Forms.ComboBox();
            this.cboColumnFieldValue_Low = new System.Windows.Forms.ComboBox();
            this.lblColumnValueLow = new System.Windows.Forms.Label();
            this.lblColumnValueMedium = new System.Windows.Forms.Label();
            this.cboColumnField = new System.Windows.Forms.ComboBox();
            this.grpGridColor = new System.Windows.Forms.GroupBox();
            this.cboColorFieldValue_High = new System.Windows.Forms.ComboBox();
            this.lblColorValueHigh = new System.Windows.Forms.Label();
            this.lblColorFieldName = new System.Windows.Forms.Label();
            this.cboColorFieldValue_Medium = new System.Windows.Forms.ComboBox();
            this.cboColorFieldValue_Low = new System.Windows.Forms.ComboBox();
            this.lblColorValueLow = new System.Windows.Forms.Label();
            this.lblColorValueMedium = new System.Windows.Forms.Label();
            this.cboColorField = new System.Windows.Forms.ComboBox();
            this.grpGridUseColor = new System.Windows.Forms.GroupBox();
            this.lblUseColorFieldName = new System.Windows.Forms.Label();
            this.cboUseColorFieldValue_Ignore = new System.Windows.Forms.ComboBox();
            this.cboUseColorFieldValue_Use = new System.Windows.Forms.ComboBox();
            this.lblUseColorValueUse = new System.Windows.Forms.Label();
            this.lblUseColorValueIgnore = new System.Windows.Forms.Label();
            this.cboUseColorField = new System.Windows.Forms.ComboBox();
            this.grpGridHorizontal.SuspendLayout();
            this.grpGridVertical.SuspendLayout();
            this.grpGridColor.SuspendLayout();
            this.grpGridUseColor.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpGridHorizontal
            // 
            this.grpGridHorizontal.Controls.Add(this.cboRowFieldValue_High);
            this.grpGridHorizontal.Controls.Add(this.lblRowValueHigh);
            this.grpGridHorizontal.Controls.Add(this.lblRowFieldName);
            this.grpGridHorizontal.Controls.Add(this.cboRowFieldValue_Medium);
            this.grpGridHorizontal.Controls.Add(this.cboRowFieldValue_Low);
            this.grpGridHorizontal.Controls.Add(this.lblRowValueLow);
            this.grpGridHorizontal.Controls.Add(this.lblRowValueMedium);
            this.grpGridHorizontal.Controls.Add(this.cboRowField);
            resources.ApplyResources(this.grpGridHorizontal, "grpGridHorizontal");
            this.grpGridHorizontal.Name = "grpGridHorizontal";
            this.grpGridHorizontal.TabStop = false;
            // 
            // cboRowFieldValue_High
            // 
            resources.ApplyResources(this.cboRowFieldValue_High, "cboRowFieldValue_High");
            this.cboRowFieldValue_High.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRowFieldValue_High.FormattingEnabled = true;
            this.cboRowFieldValue_High.Name = "cboRowFieldValue_High";
            // 
            // lblRowValueHigh
            // 
            resources.ApplyResources(this.lblRowValueHigh, "lblRowValueHigh");
            this.lblRowValueHigh.Name = "lblRowValueHigh";
            // 
            // lblRowFieldName
            // 
            resources.ApplyResources(this.lblRowFieldName, "lblRowFieldName");
            this.lblRowFieldName.Name = "lblRowFieldName";
            // 
            // cboRowFieldValue_Medium
            // 
            resources.ApplyResources(this.cboRowFieldValue_Medium, "cboRowFieldValue_Medium");
            this.cboRowFieldValue_Medium.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRowFieldValue_Medium.FormattingEnabled = true;
            this.cboRowFieldValue_Medium.Name = "cboRowFieldValue_Medium";
            // 
            // cboRowFieldValue_Low
            // 
            resources.ApplyResources(this.cboRowFieldValue_Low, "cboRowFieldValue_Low");
            this.cboRowFieldValue_Low.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRowFieldValue_Low.FormattingEnabled = true;
            this.cboRowFieldValue_Low.Name = "cboRowFieldValue_Low";
            // 
            // lblRowValueLow
            // 
            resources.ApplyResources(this.lblRowValueLow, "lblRowValueLow");
            this.lblRowValueLow.Name = "lblRowValueLow";
            // 
            // lblRowValueMedium
            // 
            resources.ApplyResources(this.lblRowValueMedium, "lblRowValueMedium");
            this.lblRowValueMedium.Name = "lblRowValueMedium";
            // 
            // cboRowField
            // 
            resources.ApplyResources(this.cboRowField, "cboRowField");
            this.cboRowField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRowField.FormattingEnabled = true;
            this.cboRowField.Name = "cboRowField";
            this.cboRowField.SelectedIndexChanged += new System.EventHandler(this.cboRowField_SelectedIndexChanged);
            // 
            // grpGridVertical
            // 
            this.grpGridVertical.Controls.Add(this.cboColumnFieldValue_High);
            this.grpGridVertical.Controls.Add(this.lblColumnValueHigh);
            this.grpGridVertical.Controls.Add(this.lblColumnFieldName);
            this.grpGridVertical.Controls.Add(this.cboColumnFieldValue_Medium);
            this.grpGridVertical.Controls.Add(this.cboColumnFieldValue_Low);
            this.grpGridVertical.Controls.Add(this.lblColumnValueLow);
            this.grpGridVertical.Controls.Add(this.lblColumnValueMedium);
            this.grpGridVertical.Controls.Add(this.cboColumnField);
            resources.ApplyResources(this.grpGridVertical, "grpGridVertical");
            this.grpGridVertical.Name = "grpGridVertical";
            this.grpGridVertical.TabStop = false;
            // 
            // cboColumnFieldValue_High
            // 
            resources.ApplyResources(this.cboColumnFieldValue_High, "cboColumnFieldValue_High");
            this.cboColumnFieldValue_High.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboColumnFieldValue_High.FormattingEnabled = true;
            this.cboColumnFieldValue_High.Name = "cboColumnFieldValue_High";
            // 
            // lblColumnValueHigh
            // 
            resources.ApplyResources(this.lblColumnValueHigh, "lblColumnValueHigh");
            this.lblColumnValueHigh.Name = "lblColumnValueHigh";
            // 
            // lblColumnFieldName
            // 
            resources.ApplyResources(this.lblColumnFieldName, "lblColumnFieldName");
            this.lblColumnFieldName.Name = "lblColumnFieldName";
            // 
            // cboColumnFieldValue_Medium
            // 
            resources.ApplyResources(this.cboColumnFieldValue_Medium, "cboColumnFieldValue_Medium");
            this.cboColumnFieldValue_Medium.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboColumnFieldValue_Medium.FormattingEnabled = true;
            this.cboColumnFieldValue_Medium.Name = "cboColumnFieldValue_Medium";
            // 
            // cboColumnFieldValue_Low
            // 
            resources.ApplyResources(this.cboColumnFieldValue_Low, "cboColumnFieldValue_Low");
            this.cboColumnFieldValue_Low.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboColumnFieldValue_Low.FormattingEnabled = true;
            this.cboColumnFieldValue_Low.Name = "cboColumnFieldValue_Low";
            // 
            // lblColumnValueLow
            // 
            resources.ApplyResources(this.lblColumnValueLow, "lblColumnValueLow");
            this.lblColumnValueLow.Name = "lblColumnValueLow";
            // 
            // lblColumnValueMedium
            // 
            resources.ApplyResources(this.lblColumnValueMedium, "lblColumnValueMedium");
            this.lblColumnValueMedium.Name = "lblColumnValueMedium";
            // 
            // cboColumnField
            // 
            resources.ApplyResources(this.cboColumnField, "cboColumnField");
            this.cboColumnField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboColumnField.FormattingEnabled = true;
            this.cboColumnField.Name = "cboColumnField";
            this.cboColumnField.SelectedIndexChanged += new System.EventHandler(this.cboRowField_SelectedIndexChanged);
            // 
            // grpGridColor
            // 
            this.grpGridColor.Controls.Add(this.cboColorFieldValue_High);
            this.grpGridColor.Controls.Add(this.lblColorValueHigh);
            this.grpGridColor.Controls.Add(this.lblColorFieldName);
            this.grpGridColor.Controls.Add(this.cboColorFieldValue_Medium);
            this.grpGridColor.Controls.Add(this.cboColorFieldValue_Low);
            this.grpGridColor.Controls.Add(this.lblColorValueLow);
            this.grpGridColor.Controls.Add(this.lblColorValueMedium);
            this.grpGridColor.Controls.Add(this.cboColorField);
            resources.ApplyResources(this.grpGridColor, "grpGridColor");
            this.grpGridColor.Name = "grpGridColor";
            this.grpGridColor.TabStop = false;
            // 
            // cboColorFieldValue_High
            // 
            resources.ApplyResources(this.cboColorFieldValue_High, "cboColorFieldValue_High");
            this.cboColorFieldValue_High.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboColorFieldValue_High.FormattingEnabled = true;
            this.cboColorFieldValue_High.Name = "cboColorFieldValue_High";
            // 
            // lblColorValueHigh
            // 
            resources.ApplyResources(this.lblColorValueHigh, "lblColorValueHigh");
            this.lblColorValueHigh.Name = "lblColorValueHigh";
            // 
            // lblColorFieldName
            // 
            resources.ApplyResources(this.lblColorFieldName, "lblColorFieldName");
            this.lblColorFieldName.Name = "lblColorFieldName";
            // 
            // cboColorFieldValue_Medium
            // 
            resources.ApplyResources(this.cboColorFieldValue_Medium, "cboColorFieldValue_Medium");
            this.cboColorFieldValue_Medium.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboColorFieldValue_Medium.FormattingEnabled = true;
            this.cboColorFieldValue_Medium.Name = "cboColorFieldValue_Medium";
            // 
            // cboColorFieldValue_Low
            // 
            resources.ApplyResources(this.cboColorFieldValue_Low, "cboColorFieldValue_Low");
            this.cboColorFieldValue_Low.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboColorFieldValue_Low.FormattingEnabled = true;
            this.cboColorFieldValue_Low.Name = "cboColorFieldValue_Low";
            // 
            // lblColorValueLow
            // 
            resources.ApplyResources(this.lblColorValueLow, "lblColorValueLow");
            this.lblColorValueLow.Name = "lblColorValueLow";
            // 
            // lblColorValueMedium
            // 
            resources.ApplyResources(this.lblColorValueMedium, "lblColorValueMedium");
            this.lblColorValueMedium.Name = "lblColorValueMedium";
            // 
            // cboColorField
            // 
            resources.ApplyResources(this.cboColorField, "cboColorField");
            this.cboColorField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboColorField.FormattingEnabled = true;
            this.cboColorField.Name = "cboColorField";
            this.cboColorField.SelectedIndexChanged += new System.EventHandler(this.cboRowField_SelectedIndexChanged);
            // 
            // grpGridUseColor
            // 
            this.grpGridUseColor.Controls.Add(this.lblUseColorFieldName);
            this.grpGridUseColor.Controls.Add(this.cboUseColorFieldValue_Ignore);
            this.grpGridUseColor.Controls.Add(this.cboUseColorFieldValue_Use);
            this.grpGridUseColor.Controls.Add(this.lblUseColorValueUse);
            this.grpGridUseColor.Controls.Add(this.lblUseColorValueIgnore);
            this.grpGridUseColor.Controls.Add(this.cboUseColorField);
            resources.ApplyResources(this.grpGridUseColor, "grpGridUseColor");
            this.grpGridUseColor.Name = "grpGridUseColor";
            this.grpGridUseColor.TabStop = false;
            // 
            // lblUseColorFieldName
            // 
            resources.ApplyResources(this.lblUseColorFieldName, "lblUseColorFieldName");
            this.lblUseColorFieldName.Name = "lblUseColorFieldName";
            // 
            // cboUseColorFieldValue_Ignore
            // 
            resources.ApplyResources(this.cboUseColorFieldValue_Ignore, "cboUseColorFieldValue_Ignore");
            this.cboUseColorFieldValue_Ignore.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboUseColorFieldValue_Ignore.FormattingEnabled = true;
            this.cboUseColorFieldValue_Ignore.Name = "cboUseColorFieldValue_Ignore";
            // 
            // cboUseColorFieldValue_Use
            // 
            resources.ApplyResources(this.cboUseColorFieldValue_Use, "cboUseColorFieldValue_Use");
            this.cboUseColorFieldValue_Use.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboUseColorFieldValue_Use.FormattingEnabled = true;
            this.cboUseColorFieldValue_Use.Name = "cboUseColorFieldValue_Use";
            // 
            // lblUseColorValueUse
            // 
            resources.ApplyResources(this.lblUseColorValueUse, "lblUseColorValueUse");
            this.lblUseColorValueUse.Name = "lblUseColorValueUse";
            // 
            // lblUseColorValueIgnore
            // 
            resources.ApplyResources(this.lblUseColorValueIgnore, "lblUseColorValueIgnore");
            this.lblUseColorValueIgnore.Name = "lblUseColorValueIgnore";
            // 
            // cboUseColorField
            // 
            resources.ApplyResources(this.cboUseColorField, "cboUseColorField");
            this.cboUseColorField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboUseColorField.FormattingEnabled = true;
            this.cboUseColorField.Name = "cboUseColorField";
            this.cboUseColorField.SelectedIndexChanged += new System.EventHandler(this.cboRowField_SelectedIndexChanged);
            // 
            // DataMappingForm_Grid
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpGridUseColor);
            this.Controls.Add(this.grpGridColor);
            this.Controls.Add(this.grpGridVertical);
            this.Controls.Add(this.grpGridHorizontal);
            this.Name = "DataMappingForm_Grid";

            this.Controls.SetChildIndex(this.grpGridHorizontal, 0);
            this.Controls.SetChildIndex(this.grpGridVertical, 0);
            this.Controls.SetChildIndex(this.grpGridColor, 0);
            this.Controls.SetChildIndex(this.grpGridUseColor, 0);
            this.grpGridHorizontal.ResumeLayout(false);
            this.grpGridHorizontal.PerformLayout();
            this.grpGridVertical.ResumeLayout(false);
            this.grpGridVertical.PerformLayout();
            this.grpGridColor.ResumeLayout(false);
            this.grpGridColor.PerformLayout();
            this.grpGridUseColor.ResumeLayout(false);
            this.grpGridUseColor.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        /// <summary>
        /// The four group boxes each hold a field combo, its value combos and their labels, with
        /// names following row, column, color and use-color.
        /// </summary>
        private System.Windows.Forms.GroupBox grpGridHorizontal;
        private System.Windows.Forms.ComboBox cboRowFieldValue_High;
        private System.Windows.Forms.Label lblRowValueHigh;
        private System.Windows.Forms.Label lblRowFieldName;
        private System.Windows.Forms.ComboBox cboRowFieldValue_Medium;
        private System.Windows.Forms.ComboBox cboRowFieldValue_Low;
        private System.Windows.Forms.Label lblRowValueLow;
        private System.Windows.Forms.Label lblRowValueMedium;
        private System.Windows.Forms.ComboBox cboRowField;
        private System.Windows.Forms.GroupBox grpGridVertical;
        private System.Windows.Forms.ComboBox cboColumnFieldValue_High;
        private System.Windows.Forms.Label lblColumnValueHigh;
        private System.Windows.Forms.Label lblColumnFieldName;
        private System.Windows.Forms.ComboBox cboColumnFieldValue_Medium;
        private System.Windows.Forms.ComboBox cboColumnFieldValue_Low;
        private System.Windows.Forms.Label lblColumnValueLow;
        private System.Windows.Forms.Label lblColumnValueMedium;
        private System.Windows.Forms.ComboBox cboColumnField;
        private System.Windows.Forms.GroupBox grpGridColor;
        private System.Windows.Forms.ComboBox cboColorFieldValue_High;
        private System.Windows.Forms.Label lblColorValueHigh;
        private System.Windows.Forms.Label lblColorFieldName;
        private System.Windows.Forms.ComboBox cboColorFieldValue_Medium;
        private System.Windows.Forms.ComboBox cboColorFieldValue_Low;
        private System.Windows.Forms.Label lblColorValueLow;
        private System.Windows.Forms.Label lblColorValueMedium;
        private System.Windows.Forms.ComboBox cboColorField;
        private System.Windows.Forms.GroupBox grpGridUseColor;
        private System.Windows.Forms.Label lblUseColorFieldName;
        private System.Windows.Forms.ComboBox cboUseColorFieldValue_Ignore;
        private System.Windows.Forms.ComboBox cboUseColorFieldValue_Use;
        private System.Windows.Forms.Label lblUseColorValueUse;
        private System.Windows.Forms.Label lblUseColorValueIgnore;
        private System.Windows.Forms.ComboBox cboUseColorField;
    }
}
