/*
 * Reads and writes a shape's ShapeSheet cells by name without throwing for absent cells: the
 * ResultXxxOrYyy readers give a default when the cell does not exist anywhere (locally or through
 * the master), SetResultIuIfDifferent writes only changed values (directly, or queued on a
 * MultiSetter), and the User-row helpers add a row when asked to.
 */
using System;
using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Interop.Visio.VisioUtils;

namespace RalraTor.OrgChart.Visio.Extensions
{
    /// <summary>
    /// The readers test with the universal-name form (CellExistsU), so the names passed to them
    /// must be universal names; only CellExistsAnywhere takes a local name.
    /// </summary>
    public static class ShapeExtensions
    {
        private const string UserPrefix = "User.";

        public static bool CellExistsAnywhere(this Shape visShp, string cellName)
        {
            return visShp.get_CellExists(cellName, Cells_SRC.ExistsAnywhere) != 0;
        }

        public static bool CellExistsAnywhereU(this Shape visShp, string cellName)
        {
            return visShp.get_CellExistsU(cellName, Cells_SRC.ExistsAnywhere) != 0;
        }

        /// <summary>
        /// Same result as CellExistsAnywhereU, under the get_ name style of the Visio interop
        /// accessors.
        /// </summary>
        public static bool get_CellExistsAnywhereU(this Shape visShp, string cellName)
        {
            return CellExistsAnywhereU(visShp, cellName);
        }

        // Accepts "User.owX" or "owX".
        public static bool get_UserRowExists(this Shape visShp, string rowOrCellName)
        {
            // The prefix test is case-sensitive, so "user.owX" is not recognised and becomes
            // "User.user.owX".
            return CellExistsAnywhereU(visShp, _userCellName(rowOrCellName));
        }

        public static bool ResultBoolOrFalse(this Shape visShp, string cellName)
        {
            // Any nonzero result counts as true, so 0.5 or -1 both give true; a missing cell gives
            // false without being read.
            return CellExistsAnywhereU(visShp, cellName) && visShp.CellsU[cellName].ResultIU != 0;
        }

        public static int ResultIntOrZero(this Shape visShp, string cellName)
        {
            // Math.Round uses banker's rounding here: 2.5 gives 2 and 3.5 gives 4.
            return CellExistsAnywhereU(visShp, cellName) ? (int)Math.Round(visShp.CellsU[cellName].ResultIU) : 0;
        }

        public static double ResultIuOrZero(this Shape visShp, string cellName)
        {
            return CellExistsAnywhereU(visShp, cellName) ? visShp.CellsU[cellName].ResultIU : 0d;
        }

        public static string ResultStrOrNull(this Shape visShp, string cellName)
        {
            // Null marks a missing cell, so callers can tell it apart from a cell whose result is
            // an empty string.
            return CellExistsAnywhereU(visShp, cellName) ? visShp.CellsU[cellName].ResultString() : null;
        }

        public static void SetResultIuIfDifferent(this Shape visShp, string cellName, double value)
        {
            SetResultIuIfDifferent(visShp, cellName, value, null);
        }

        /// <summary>
        /// Unlike the readers, nothing checks that the cell exists first. The comparison is exact
        /// and reads the cell's present value, not one already queued on ms, so two calls with the
        /// same new value both queue it.
        /// </summary>
        public static void SetResultIuIfDifferent(this Shape visShp, string cellName, double value, MultiSetter ms)
        {
            Cell cll = visShp.CellsU[cellName];
            if (cll.ResultIU == value)
                return;
            if (ms == null)
                cll.ResultIU = value;
            else
                ms.AddResult((short)visShp.ID, new SRC_Cell(cll.Section, cll.Row, cll.Column), value);
        }

        /// <summary>
        /// Direct write only: this overload takes no MultiSetter.
        /// </summary>
        public static void SetResultIuIfDifferent(this Shape visShp, SRC_Cell src, double value)
        {
            Cell cll = visShp.get_CellsSRC(src);
            if (cll.ResultIU != value)
                cll.ResultIU = value;
        }

        /// <summary>
        /// Searches only the shape's own sub-shapes, not those nested inside them, comparing names
        /// exactly and case-sensitively; the first match wins and null means none.
        /// </summary>
        public static Shape GetSubshapeByNameSafe(this Shape visShp, string subshapeName)
        {
            foreach (Shape sub in visShp.Shapes)
            {
                if (sub.Name == subshapeName)
                    return sub;
            }
            return null;
        }

        public static Cell get_CellsSRC(this Shape visShp, SRC_Cell src)
        {
            return visShp.get_CellsSRC(src.SectionIndex, src.RowIndex, src.CellIndex);
        }

        public static string get_ResultString(this Shape visShp, SRC_Cell src)
        {
            return visShp.get_CellsSRC(src).ResultString();
        }

        public static string get_ShapeDataByLabel_ResultStr(this Shape visShp, string label)
        {
            Cell cll = ShapeDataValueCellByLabel(visShp, label);
            return cll == null ? null : cll.ResultString();
        }

        public static Cell ShapeDataValueCellByLabel(this Shape visShp, string label)
        {
            // The label's position in ShapeDataLabels is used as the Prop row index, so the list
            // must follow row order: a label third in the list reads PropValue(2). A missing label
            // gives -1 and so null.
            short row = (short)visShp.ShapeDataLabels().IndexOf(label);
            return row < 0 ? null : visShp.get_CellsSRC(Cells_SRC.PropValue(row));
        }

        public static short ShapeDataCount(this Shape visShp)
        {
            return (short)visShp.ShapeDataLabels().Count;
        }

        // Takes the row name without "User."; the row is added when missing.
        public static Cell GetOrAddUserRow(this Shape visShp, string rowName)
        {
            // Only the existence check and the cell lookup add the prefix; AddNamedRow receives
            // rowName untouched.
            if (!get_UserRowExists(visShp, rowName))
                visShp.AddNamedRow(Cells_SRC.Sec_User, rowName, Cells_SRC.RowTag_Default);
            return visShp.CellsU[_userCellName(rowName)];
        }

        /// <summary>
        /// FormulaForceU writes into the cell even when its formula is protected with GUARD. With
        /// the row missing and addIfMissing false the call does nothing.
        /// </summary>
        public static void UserValFormulaForceU(this Shape visShp, string rowName, string formula, bool addIfMissing)
        {
            if (!get_UserRowExists(visShp, rowName))
            {
                if (!addIfMissing)
                    return;
                visShp.AddNamedRow(Cells_SRC.Sec_User, rowName, Cells_SRC.RowTag_Default);
            }
            visShp.CellsU[_userCellName(rowName)].FormulaForceU = formula;
        }

        public static Selection CreateEmptySelection(this Shape visShp)
        {
            return visShp.ContainingPage.CreateEmptySelection();
        }

        private static string _userCellName(string rowOrCellName)
        {
            // Example: "owLevel" becomes "User.owLevel"; "User.owLevel" is returned as it is.
            return rowOrCellName.StartsWith(UserPrefix) ? rowOrCellName : UserPrefix + rowOrCellName;
        }
    }
}
