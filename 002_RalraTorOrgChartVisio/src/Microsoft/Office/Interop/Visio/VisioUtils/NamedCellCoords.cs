/*
 * Pairs Visio cell names with their sheet-section-row-cell coordinates on a given shape, so that
 * later batch writes can address cells by number. NamedCellCoords builds a list from cell names or
 * from shape data labels, always keeping one entry per input in input order. Each NamedCellCoord
 * records whether its cell was found. Entries for missing cells have Exists false, an empty name
 * and a null Ssrc, so callers must check Exists before using Ssrc.
 */
using RalraTor.OrgChart.Tools;
using RalraTor.OrgChart.Visio;
using RalraTor.OrgChart.Visio.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Visio.VisioUtils
{
    /// <summary>
    /// List of NamedCellCoord, which contains a bool Exists, Cell name, and SSRC_Cell.
    /// Needed because the list knows how to construct itself from lists of either cell names
    /// or shape data labels.
    /// </summary>
    public class NamedCellCoords : List<NamedCellCoord>
    {
        /// <summary>
        /// Constructs a new NamedCellCoords from a list of cell names.
        /// This list will contain entries for all of the cell names, even if they don't 
        /// exist in the shape.
        /// </summary>
        /// <param name="cellnamesU">The universal cell names, like those for shape data.</param>
        /// <param name="visShape">The Visio shape in which to search for the cells.</param>
        /// <returns></returns>
        public static NamedCellCoords FromCellNames(IEnumerable<string> cellnamesU, Visio.Shape visShape)
        {
            NamedCellCoords ncc = new NamedCellCoords();

            // Apply new NamedCellCoord(string cellnameU, Shape visShape) to each item in the Ienumerable.
            ncc.AddRange(cellnamesU.Select(cellnameU => { return new NamedCellCoord(cellnameU, visShape); }));
            return ncc;
        }

        /// <summary>
        /// Constructs a new NamedCellCoords from a list of shape data labels.
        /// The NamedCellCoords will contain one entry per shape data label; labels that don't
        /// exist in the shape get a non-existent entry.
        /// </summary>
        /// <param name="labels">The shape data labels to search for.</param>
        /// <param name="visShape">The Visio shape in which to search for the cells.</param>
        /// <returns></returns>
        public static NamedCellCoords FromShapeDataLabels(IEnumerable<string> labels, Visio.Shape visShape)
        {
            // The shape's labels are read once up front, and each requested label is checked
            // against them.
            List<string> shapeDataLabels = visShape.ShapeDataLabels();
            Cell cell;
            NamedCellCoords ncc = new NamedCellCoords();
            foreach (string label in labels)
            {
                if( shapeDataLabels.Contains(label) )
                {
                    // The label is resolved to its value cell, and that cell's Name is passed to
                    // the searching constructor, which looks the cell up again.
                    cell = visShape.ShapeDataValueCellByLabel(label);
                    ncc.Add( new NamedCellCoord( cell.Name, visShape ));
                }
                else
                {
                    // A placeholder keeps the list aligned with the input labels when a label is
                    // absent.
                    ncc.Add(new NamedCellCoord());
                }
            }

            return ncc;
        }

        /// <summary>
        /// Adds a new NamedCellCoord to this list.
        /// </summary>
        /// <param name="cellnameU"></param>
        /// <param name="visShape"></param>
        private void _addItem(string cellnameU, Visio.Shape visShape)
        {
            this.Add(new NamedCellCoord(cellnameU, visShape));
        }
    }

    /// <summary>
    /// Contains the universal cell name and the SSRC (SheetID + SRC) of the cell.
    /// </summary>
    public class NamedCellCoord
    {
        /// <summary>
        /// is true iff the cell with the given name exists.
        /// </summary>
        public bool Exists { get; private set; }

        /// <summary>
        /// The universal cell name.
        /// </summary>
        public string NameU { get; private set; }

        /// <summary>
        /// The SSRC (sheet ID + SRC) of the cell.
        /// </summary>
        public SSRC_Cell Ssrc { get; private set; }

        /// <summary>
        /// Constructor which initializes everything to a non-existent state.
        /// </summary>
        public NamedCellCoord()
        {
            Exists = false;
            NameU = string.Empty;
            Ssrc = null;
        }

        /// <summary>
        /// Constructor which does a search for the given cell.
        /// </summary>
        /// <param name="cellnameU"></param>
        /// <param name="visShape"></param>
        public NamedCellCoord(string cellnameU, Visio.Shape visShape)
        {
            // The lookup by name decides existence; only when it succeeds is the cell fetched and
            // its coordinates paired with the shape ID, narrowed to short.
            if (visShape.CellExistsAnywhereU(cellnameU))
            {
                Exists = true;
                NameU = cellnameU;
                Cell cell = visShape.Cells[cellnameU];
                Ssrc = new SSRC_Cell((short)visShape.ID, cell);
            }
            else
            {
                Exists = false;
                NameU = string.Empty;
                Ssrc = null;
            }
        }

        /// <summary>
        /// Existence here rests only on src being non-null; no lookup on the shape is made, so the
        /// caller vouches that src belongs to cellnameU.
        /// </summary>
        public NamedCellCoord(string cellnameU, SRC_Cell src, Visio.Shape visShape)
        {
            if (src != null)
            {
                Exists = true;
                NameU = cellnameU;
                Ssrc = new SSRC_Cell((short)visShape.ID, src);
            }
            else
            {
                Exists = false;
                NameU = string.Empty;
                Ssrc = null;
            }
        }
    }
}
