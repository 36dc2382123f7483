using System;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Tools;
using RalraTor.OrgChart.Visio.Data;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View {
    internal class OwPositionMaster {

        internal const string MasterName = "Position";
        internal const int BuiltInCell_OrgLevelColumnID = -2;

        internal static void UpdateShapeData(Document visDoc, DataMapping mapping) {
            // This rewrites the master shapes to match the data mapping specified (run at the end of the import process)
            Master visMaster = visDoc.Masters[MasterName];
            if (visMaster == null) return;
            visMaster.EditMaster(_editShapeData, mapping);
        }

        private static void _editShapeData(Shape visShp, object mapping) {
            // This is the method passed to the extension above, where it gets called for each shape in the master

            DataMapping dm = (DataMapping)mapping;

            _doCell(visShp, UserProps.owKey, dm.IdField);
            _doCell(visShp, UserProps.owParentKey, dm.ReportsToField);

            if (dm.IdField.Name == dm.NameField.Name) {
                // If the key and name are the same field, the key is hidden so that
                // only the name is displayed to the user
                visShp[UserProps.owKey + UserProps.InvisibleCellSuffix].ResultIU = 1;
            } else {
                visShp[UserProps.owKey + UserProps.InvisibleCellSuffix].ResultIU = 0;
            }
            _doCell(visShp, UserProps.owName, dm.NameField);

            if (dm.DefaultField2.IsEmptyDataField) {
                visShp[UserProps.owField01].FormulaForceU = VisioNames.owUnusedField;
            } else if (dm.DefaultField2.ColumnId == BuiltInCell_OrgLevelColumnID) {
                // For built-in shape fields, we just set the value to one of the shape cells
                visShp[UserProps.owField01].FormulaForceU = UserProps.owLevel;
            } else {
                _doCell(visShp, UserProps.owDefaultField2, dm.DefaultField2);
                visShp[UserProps.owField01].FormulaForceU = UserProps.owDefaultField2;
            }

            if (dm.DefaultField3.IsEmptyDataField) {
                visShp[UserProps.owField02].FormulaForceU = VisioNames.owUnusedField;
            } else if (dm.DefaultField3.ColumnId == BuiltInCell_OrgLevelColumnID) {
                // For built-in shape fields, we just set the value to one of the shape cells
                visShp[UserProps.owField02].FormulaForceU = UserProps.owLevel;
            } else {
                _doCell(visShp, UserProps.owDefaultField3, dm.DefaultField3);
                visShp[UserProps.owField02].FormulaForceU = UserProps.owDefaultField3;
            }

            _doCell(visShp, UserProps.owDlr1, dm.DottedReportsTo1);
            _doCell(visShp, UserProps.owDlr2, dm.DottedReportsTo2);
            _doCell(visShp, UserProps.owDlr3, dm.DottedReportsTo3);

            // normally you can edit the master to add a prop.* shape row, but
            // just in case you've got a rev1 master, we also add it if needed
            if (!visShp.get_CellExistsAnywhereU(UserProps.owSortBy)) {
                visShp.AddNamedRow((short)VisSectionIndices.visSectionProp,
                    UserProps.owSortBy.Substring(VisioNames.PropPrefix.Length), (short)VisRowTags.visTagDefault);
            }
            _doCell(visShp, UserProps.owSortBy, dm.SortByField);

            // normally you can edit the master to add a prop.* shape row, but
            // just in case you've got a rev1 master, we also add it if needed
            if (!visShp.get_CellExistsAnywhereU(UserProps.owTabName)) {
                visShp.AddNamedRow((short)VisSectionIndices.visSectionProp,
                    UserProps.owTabName.Substring(VisioNames.PropPrefix.Length), (short)VisRowTags.visTagDefault);
            }
            _doCell(visShp, UserProps.owTabName, dm.TabNameField);

            _doCell(visShp, UserProps.owImageFilePath, dm.PhotoFilepathField);

            _doCell(visShp, UserProps.owPositionType, dm.PositionType);

            _doCell(visShp, UserProps.owGridRow, dm.GridVerticalField,
                new[] {
                    dm.GridVerticalValue_Low,
                    dm.GridVerticalValue_Medium,
                    dm.GridVerticalValue_High
                });

            _doCell(visShp, UserProps.owGridColumn, dm.GridHorizontalField,
                new[] {
                    dm.GridHorizontalValue_Low,
                    dm.GridHorizontalValue_Medium,
                    dm.GridHorizontalValue_High
                });

            _doCell(visShp, UserProps.owGridColor, dm.GridColorField,
                new[] {
                    dm.GridColorValue_Low,
                    dm.GridColorValue_Medium,
                    dm.GridColorValue_High
                });

            _doCell(visShp, UserProps.owGridUseColor, dm.GridUseColorField,
                new[] {
                    dm.GridUseColorValue_Ignore,
                    dm.GridUseColorValue_Use
                });

        }

        private static void _doCell(Shape visShp, string cellname, DataField dmfield, string[] formatFields = null) {

            if (dmfield.IsEmptyDataField) {
                visShp[cellname + ".Label"].FormulaForceU = "";
                visShp[cellname].FormulaForceU = "";
                visShp[cellname + ".Invisible"].ResultIU = 1;
                visShp[cellname + ".Type"].ResultIU = (int)VisCellVals.visPropTypeString; // 0 is text
                return;
            }

            visShp[cellname + ".Label"].FormulaForceU = "\"" + dmfield.Name + "\"";
            visShp[cellname].FormulaForceU = "\"<" + dmfield.Name + ">\"";
            visShp[cellname + ".Invisible"].ResultIU = 0;

            if ((formatFields != null) && (formatFields.Count() > 0)) {
                visShp[cellname + ".Format"].FormulaForceU = "\"" + string.Join(";", formatFields) + "\"";
            }

            // now let's see what kind of data this field is... numeric fields get the Type set to 2
            System.Type typ = typeof(DBNull);
            Array al = visShp.Document.DataRecordsets[1].GetDataRowIDs(string.Empty);
            foreach (int rowId in al) {
                typ = visShp.Document.DataRecordsets[1].GetRowData(rowId).GetValue(dmfield.ColumnId - 1).GetType();
                if (typ != typeof(DBNull)) break;
            }
            if ((typ == typeof(double)) ||
                (typ == typeof(int)) ||
                (typ == typeof(float))) {
                visShp[cellname + ".Type"].ResultIU = (int)VisCellVals.visPropTypeNumber; // 2 is numeric
            } else {
                visShp[cellname + ".Type"].ResultIU = (int)VisCellVals.visPropTypeString; // a remapped field may have been numeric
            }
        }
    }


}
