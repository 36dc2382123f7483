/*
 * Batches cell writes for shapes on one Visio page so that many formulas or numeric results reach
 * Visio in a single SetFormulas or SetResults call. Callers queue entries with AddFormula and
 * AddResult, each of which keeps a cell-coordinate list aligned by index with a value list, and
 * then call one of the Set methods. Formulas are always sent before results, so a cell queued in
 * both ends with the result write. Queued entries survive a send, so Clear must run before the
 * instance is reused.
 */
namespace Microsoft.Office.Interop.Visio.VisioUtils
{
    using RalraTor.OrgChart.Tools;
    using RalraTor.OrgChart.Visio.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Office.Interop.Visio;

    /// <summary>
    /// Takes care of creating the arrays for sending many formula-set commands to Visio.
    /// </summary>
    public class MultiSetter
    {
        /// <summary>
        /// Visio page on which the shapes and/or formulas reside.
        /// It's assumed that the shapes have already been assigned a Visio document.
        /// </summary>
        private Page _visPg;

        /// <summary>
        /// Cell from which the formula is take. Like "Width".
        /// </summary>
        private List<SSRC_Cell> _ssrcFormulaCells = null;

        /// <summary>
        /// Formula to be set. Like "GUARD(8.1420913780315 mm)".
        /// </summary>
        private List<string> _formulas = null;

        /// <summary>
        /// Cell on which a formula is to be posted. Like "VerticalAlign".
        /// </summary>
        private List<SSRC_Cell> _ssrcResultCells = null;

        /// <summary>
        /// Number to be inserted as the result of a formula. Like 0 or 2.
        /// </summary>
        private List<double> _results = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="visPage"></param>
        public MultiSetter(Page visPage)
        {
            _visPg = visPage;
            this.Clear();
        }

        /// <summary>
        /// The coordinate and the formula are appended together, so position i in both lists refers
        /// to the same write.
        /// </summary>
        public void AddFormula(SSRC_Cell ssrcCell, string formula)
        {
            _ssrcFormulaCells.Add(ssrcCell);
            _formulas.Add(formula);
        }

        /// <summary>
        /// The shape ID fills the sheet part of the coordinate and is combined with the section,
        /// row and cell of srcCell.
        /// </summary>
        public void AddFormula(short shapeId, SRC_Cell srcCell, string formula)
        {
            _ssrcFormulaCells.Add(new SSRC_Cell(shapeId, srcCell));
            _formulas.Add(formula);
        }

        /// <summary>
        /// Result entries are kept aligned by index in their own lists, apart from formula entries,
        /// and are sent in a separate call.
        /// </summary>
        public void AddResult(SSRC_Cell ssrcCell, double resultIu)
        {
            _ssrcResultCells.Add(ssrcCell);
            _results.Add(resultIu);
        }

        public void AddResult(short shapeId, SRC_Cell srcCell, double resultIu)
        {
            _ssrcResultCells.Add(new SSRC_Cell(shapeId, srcCell));
            _results.Add(resultIu);
        }

        public void Clear()
        {
            _ssrcFormulaCells = new List<SSRC_Cell>();
            _formulas = new List<string>();
            _ssrcResultCells = new List<SSRC_Cell>();
            _results = new List<double>();
        }

        public void SetFormulasAndResults()
        {
            _setFormulas();
            _setResults();
        }

        public void SetFormulas()
        {
            _setFormulas();
        }

        public void SetResults()
        {
            _setResults();
        }

        private void _setFormulas()
        {
            int count = _formulas.Count;
            // With nothing queued, no COM call is made and no zero-length arrays are built.
            if (count == 0)
            {
                return;
            }

            // Each cell takes four consecutive shorts: sheet (shape ID), section, row and cell.
            // With two queued cells the array holds 8 values, and the second cell occupies
            // elements 4 to 7.
            Array arrayOfCellsToSetFormulaValuesFor = Array.CreateInstance(typeof(short), count * 4);
            int index;
            int thisIndex;
            for (index = 0; index < count; index++)
            {
                thisIndex = 4 * index;
                arrayOfCellsToSetFormulaValuesFor.SetValue(_ssrcFormulaCells[index].SheetIndex, thisIndex);
                arrayOfCellsToSetFormulaValuesFor.SetValue(_ssrcFormulaCells[index].SectionIndex, thisIndex + 1);
                arrayOfCellsToSetFormulaValuesFor.SetValue(_ssrcFormulaCells[index].RowIndex, thisIndex + 2);
                arrayOfCellsToSetFormulaValuesFor.SetValue(_ssrcFormulaCells[index].CellIndex, thisIndex + 3);
            }

            Array arrayOfNewFormulaValues = Array.CreateInstance(typeof(object), count);
            for (int i = 0; i < count; i++)
            {
                arrayOfNewFormulaValues.SetValue(_formulas[i], i);
            }
            
            try
            {
                // visSetUniversalSyntax makes Visio parse the formulas with universal cell and
                // function names rather than localized ones.
                _visPg.SetFormulas
                (   ref arrayOfCellsToSetFormulaValuesFor, ref arrayOfNewFormulaValues,
                    (short)VisGetSetArgs.visSetUniversalSyntax
                );
            }
            catch (System.Exception e)
            {
                // A failed batch is reported at Critical level and is not rethrown, so the caller
                // carries on. The loop below writes every queued coordinate to debug output.
                Tools.HandleError(Tools.enumErrorLevel.Critical, "Visio.VisioUtils.MultiSetter._setFormulas", e);

                System.Diagnostics.Debug.WriteLine("_ssrcFormulaCells");

                // Useful catch block for debugging any problems with setting the formulas.
                Shape visShape;
                foreach (SSRC_Cell ssrc in _ssrcFormulaCells)
                {
                    visShape = _visPg.GetShapeByIdSafe(ssrc.SheetIndex);
                    System.Diagnostics.Debug.WriteLine(ssrc.ToString());
                }
            }
        }

        private void _setResults()
        {
            int count = _results.Count;
            if (count == 0)
            {
                return;
            }

            // Uses the same four-shorts-per-cell layout as the formula array.
            Array arrayOfCellsToSetResultsFor = Array.CreateInstance(typeof(short), count * 4);
            int index;
            int thisIndex;
            SSRC_Cell ssrc;
            for (index = 0; index < count; index++)
            {
                thisIndex = 4 * index;
                ssrc = _ssrcResultCells[index];
                arrayOfCellsToSetResultsFor.SetValue(ssrc.SheetIndex, thisIndex);
                arrayOfCellsToSetResultsFor.SetValue(ssrc.SectionIndex, thisIndex + 1);
                arrayOfCellsToSetResultsFor.SetValue(ssrc.RowIndex, thisIndex + 2);
                arrayOfCellsToSetResultsFor.SetValue(ssrc.CellIndex, thisIndex + 3);
            }

            Array arrayOfResults = Array.CreateInstance(typeof(object), count);
            for (int i = 0; i < count; i++)
            {
                arrayOfResults.SetValue(_results[i], i);
            }

            Array arrayOfResultTypes = Array.CreateInstance(typeof(object), count);
            for (int i = 0; i < count; i++)
            {
                arrayOfResultTypes.SetValue(VisUnitCodes.visNoCast, i);
            }
            
            // visSetBlastGuards lets the results overwrite cells whose formulas are
            // GUARD-protected. Unlike the formula path, exceptions here reach the caller.
            _visPg.SetResults
            (   ref arrayOfCellsToSetResultsFor, ref arrayOfResultTypes, ref arrayOfResults,
                (short)VisGetSetArgs.visSetBlastGuards
            );
        }
    }
}
