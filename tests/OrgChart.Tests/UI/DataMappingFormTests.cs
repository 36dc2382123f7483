/*
 * Exercises the data mapping dialog without showing it. LoadableForm hands the constructor a fixed
 * field list and raises Load directly, and ShowMappingError is replaced so that refusals land in
 * _shownErrors instead of a message box. Tests pick fields in the combo boxes by reference, call
 * AcceptDialog or CancelDialog, and inspect DialogResult and UpdatedMapping. The cases cover a new
 * mapping, which combos offer the generated level field, the hierarchy checks in ID mode, WBS mode
 * without a reports-to field, loading a saved mapping made of separate DataField copies, and
 * cancelling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.UI;
using Xunit;

namespace OrgChart.Tests.UI
{
    /// <summary>
    /// The data mapping dialog, driven through its own Load / OK / Cancel handling: nothing is shown,
    /// and the mapping-error message box is replaced by a recorder.
    /// </summary>
    [Collection("WinForms")]
    public class DataMappingFormTests
    {
        // the field list as OwDocument._getDataMappingFromUi builds it: <none>, the columns (1-based), the level field
        private readonly DataField _none = DataField.EmptyDataField;
        /// <summary>
        /// Tests expect these exact instances back, so Assert.Same can tell a list entry from an
        /// equal copy.
        /// </summary>
        private readonly DataField _empId = new DataField("EmpId", 1);
        private readonly DataField _mgrId = new DataField("MgrId", 2);
        private readonly DataField _name = new DataField("Name", 3);
        private readonly DataField _title = new DataField("Title", 4);
        private readonly DataField _photo = new DataField("Photo", 5);
        private readonly DataField _level = new DataField("Level", -2);

        /// <summary>
        /// Filled by the replaced ShowMappingError; a refused OK adds exactly one entry.
        /// </summary>
        private readonly List<OwShowMessages.DataMappingErrors> _shownErrors = new List<OwShowMessages.DataMappingErrors>();

        private List<DataField> _fields()
        {
            // A fresh list on each call, always holding the same instances in the same order.
            return new List<DataField> { _none, _empId, _mgrId, _name, _title, _photo, _level };
        }

        /// <summary>The form as the static entry point builds it, with Load reachable without showing it.</summary>
        private class LoadableForm : DataMappingForm
        {
            /// <summary>
            /// The base constructor gets the field list and the mapping under test; its other
            /// arguments stay the same for every test.
            /// </summary>
            internal LoadableForm(List<DataField> fields, DataMapping mapping)
                : base(null, "Staff", "/data/staff.xlsx", fields, mapping, false)
            {
            }

            internal void RaiseLoad()
            {
                // Runs the form's Load handling, which fills the combos and shows the mapping,
                // without the form being shown.
                OnLoad(EventArgs.Empty);
            }
        }

        private LoadableForm _openForm(DataMapping mapping)
        {
            LoadableForm form = new LoadableForm(_fields(), mapping);
            // Must be in place before AcceptDialog, or a refused OK would show a real message box.
            form.ShowMappingError = error => _shownErrors.Add(error);
            form.RaiseLoad();
            return form;
        }

        private static DataField _pick(System.Windows.Forms.ComboBox combo, DataField field)
        {
            // The Same check fails if the combo does not hold this very instance, so a field the
            // combo does not offer cannot pass unnoticed.
            combo.SelectedItem = field;
            Assert.Same(field, combo.SelectedItem);
            return field;
        }

        [Fact]
        public void Ok_OnNewMapping_CreatesItFromThePicks_UnmappedFieldsEmpty()
        {
            // A null mapping makes the form build a new one.
            using (LoadableForm form = _openForm(null))
            {
                _pick(form.cboIdField, _empId);
                _pick(form.cboReportsToField, _mgrId);
                _pick(form.cboNameField, _name);
                _pick(form.cboDefaultField2, _level);
                _pick(form.cboDottedReportsTo1, _title);
                // The surrounding spaces are expected to be trimmed off in PhotoFolderPath.
                form.txtPhotoFolder.Text = "  photos ";

                form.AcceptDialog();

                Assert.Equal(System.Windows.Forms.DialogResult.OK, form.DialogResult);
                Assert.Empty(_shownErrors);
                DataMapping result = form.UpdatedMapping;
                Assert.NotNull(result);
                // ID mode is the result when no mapping-type radio button is changed.
                Assert.Equal(DataMapping.enumMappingType.ID, result.MappingType);
                Assert.Same(_empId, result.IdField);
                Assert.Same(_mgrId, result.ReportsToField);
                Assert.Same(_name, result.NameField);
                Assert.Same(_level, result.DefaultField2);
                Assert.Same(_title, result.DottedReportsTo1);
                Assert.Equal("photos", result.PhotoFolderPath);

                // Every field not picked must come back as the empty field, not null, so
                // IsEmptyDataField can be read on each one.
                DataField[] unmapped =
                {
                    result.DefaultField3, result.SortByField, result.SortByfield, result.TabNameField,
                    result.DottedReportsTo2, result.DottedReportsTo3, result.PhotoFilepathField,
                    result.PositionType, result.Assistant,
                    result.GridHorizontalField, result.GridVerticalField, result.GridColorField, result.GridUseColorField,
                };
                Assert.All(unmapped, field =>
                {
                    Assert.NotNull(field);
                    Assert.True(field.IsEmptyDataField, field.Name + " should be the empty field");
                });
                // A folder path alone does not count as a mapped photo field; with no grid fields
                // picked, the grid is unmapped too.
                Assert.False(result.IsPhotoFieldMapped);
                Assert.False(result.AreGridFieldsMapped);
            }
        }

        [Fact]
        public void GeneratedLevelField_IsOfferedOnlyForTheDefaultFields()
        {
            // the level field has no column: shape cells other than the two default fields read it from one
            using (LoadableForm form = _openForm(null))
            {
                Assert.Contains(_level, form.cboDefaultField2.Items.Cast<DataField>());
                Assert.Contains(_level, form.cboDefaultField3.Items.Cast<DataField>());

                // Every other field combo offers real columns such as Photo but never the level
                // field.
                var columnOnly = new[]
                {
                    form.cboIdField, form.cboReportsToField, form.cboNameField, form.cboSortByField, form.cboTabNameField,
                    form.cboDottedReportsTo1, form.cboDottedReportsTo2, form.cboDottedReportsTo3,
                    form.cboPhotoFilepathField, form.cboPositionType, form.cboAssistantField,
                };
                Assert.All(columnOnly, combo =>
                {
                    Assert.DoesNotContain(_level, combo.Items.Cast<DataField>());
                    Assert.Contains(_photo, combo.Items.Cast<DataField>());
                });
            }
        }

        [Theory]
        [InlineData("none", "MgrId", "Name", OwShowMessages.DataMappingErrors.IdNotMapped)]
        [InlineData("EmpId", "none", "Name", OwShowMessages.DataMappingErrors.ReportsToIdNotMapped)]
        [InlineData("EmpId", "MgrId", "none", OwShowMessages.DataMappingErrors.NameNotMapped)]
        [InlineData("EmpId", "EmpId", "Name", OwShowMessages.DataMappingErrors.IdAndReportsToIdIdentical)]
        public void Ok_InIdMode_WithUnusableHierarchy_IsRefusedWithItsMessage(string id, string reportsTo, string name, OwShowMessages.DataMappingErrors expected)
        {
            using (LoadableForm form = _openForm(null))
            {
                _pick(form.cboIdField, _byName(id));
                _pick(form.cboReportsToField, _byName(reportsTo));
                _pick(form.cboNameField, _byName(name));

                form.AcceptDialog();

                // Exactly one message per refusal; the dialog does not close with OK, and
                // UpdatedMapping stays null.
                Assert.Equal(expected, Assert.Single(_shownErrors));
                Assert.NotEqual(System.Windows.Forms.DialogResult.OK, form.DialogResult);
                Assert.Null(form.UpdatedMapping);
            }
        }

        [Fact]
        public void Ok_InWbsMode_NeedsNoReportsToField()
        {
            using (LoadableForm form = _openForm(null))
            {
                // WBS mode drops the reports-to requirement that ID mode enforces.
                form.rbMappingTypeWbs.Checked = true;
                _pick(form.cboIdField, _empId);
                _pick(form.cboReportsToField, _none);
                _pick(form.cboNameField, _name);

                form.AcceptDialog();

                Assert.Empty(_shownErrors);
                Assert.Equal(System.Windows.Forms.DialogResult.OK, form.DialogResult);
                Assert.Equal(DataMapping.enumMappingType.WBS, form.UpdatedMapping.MappingType);
                Assert.Same(_empId, form.UpdatedMapping.IdField);
            }
        }

        [Fact]
        public void Load_ShowsTheSavedMapping_AndOkKeepsIt()
        {
            // a mapping read back from the document: its own DataField copies, some fields never set
            DataMapping saved = new DataMapping
            {
                MappingType = DataMapping.enumMappingType.WBS,
                IdField = new DataField("EmpId", 1),
                NameField = new DataField("Name", 3),
                PhotoFilepathField = new DataField("Photo", 5),
                DefaultField3 = new DataField("Level", -2),
                PhotoFolderPath = "photos",
                IsAssistantValue = "Yes",
                GridColorField = new DataField("Title", 4),
                GridColorValue_High = "Boss",
            };

            // Load must match each saved copy to the list's own instance, so the combos show list
            // entries.
            using (LoadableForm form = _openForm(saved))
            {
                Assert.True(form.rbMappingTypeWbs.Checked);
                Assert.Same(_empId, form.cboIdField.SelectedItem);
                Assert.Same(_photo, form.cboPhotoFilepathField.SelectedItem);

                form.AcceptDialog();

                DataMapping result = form.UpdatedMapping;
                // OK updates the saved object in place and returns it, with its fields swapped for
                // the list's instances. Values outside these combos, such as IsAssistantValue and
                // GridColorValue_High, survive unchanged.
                Assert.Same(saved, result);
                Assert.Equal(DataMapping.enumMappingType.WBS, result.MappingType);
                Assert.Same(_empId, result.IdField);
                Assert.Same(_name, result.NameField);
                Assert.Same(_photo, result.PhotoFilepathField);
                Assert.Same(_level, result.DefaultField3);
                Assert.Equal("photos", result.PhotoFolderPath);
                Assert.Equal("Yes", result.IsAssistantValue);
                Assert.Equal("Title", result.GridColorField.Name);
                Assert.Equal("Boss", result.GridColorValue_High);
                // never set in the saved mapping: new DataField() / null become the empty field
                Assert.True(result.TabNameField.IsEmptyDataField);
                Assert.True(result.DefaultField2.IsEmptyDataField);
            }
        }

        [Fact]
        public void Cancel_LeavesTheMappingUntouched()
        {
            DataMapping saved = new DataMapping
            {
                MappingType = DataMapping.enumMappingType.ID,
                IdField = new DataField("EmpId", 1),
                ReportsToField = new DataField("MgrId", 2),
                NameField = new DataField("Name", 3),
            };
            // References to the saved objects, so after Cancel the test can show they were not
            // replaced, even by equal copies.
            DataField savedName = saved.NameField;
            DataField savedTab = saved.TabNameField;

            using (LoadableForm form = _openForm(saved))
            {
                // Edits made before Cancel, a different name field and WBS mode, neither of which
                // may reach the saved mapping.
                _pick(form.cboNameField, _title);
                form.rbMappingTypeWbs.Checked = true;

                form.CancelDialog();

                Assert.Equal(System.Windows.Forms.DialogResult.Cancel, form.DialogResult);
                Assert.Null(form.UpdatedMapping);
            }
            Assert.Same(savedName, saved.NameField);
            Assert.Same(savedTab, saved.TabNameField);
            Assert.Equal(DataMapping.enumMappingType.ID, saved.MappingType);
        }

        private DataField _byName(string name)
        {
            return name == "none" ? _none : _fields().Single(field => field.Name == name);
        }
    }
}
