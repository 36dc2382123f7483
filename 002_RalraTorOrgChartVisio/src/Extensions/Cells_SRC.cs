/*
 * Builds section/row/cell coordinates for Visio ShapeSheet cells and uses them to read many cell
 * results in one batch. Cells_SRC hands out fresh SRC_Cell triples for fixed cells such as size,
 * pin, fill, margins and character cells, and looks up the coordinates of named cells on a live
 * shape, returning null when the cell is absent. SSRC_Cell and SetFormulasCell add a sheet index,
 * and for SetFormulasCell a formula, to a triple; ShapeData_SRC_Cell adds a label and a row name.
 * GetResultsCellCollection gathers requests through AddItem, packs them into the short and unit
 * arrays that GetResults takes, and writes each returned number back into the item at the same
 * position.
 */
using System;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Tools;
using System.Collections.Generic;

namespace RalraTor.OrgChart.Visio.Extensions
{
    /// <summary>
    /// Static factory for cell coordinates; each property or method builds a new SRC_Cell on every
    /// call, so a caller can change the returned object without affecting any other caller.
    /// </summary>
    public class Cells_SRC
    {
        //Section indexes
        internal const short Sec_Obj = (short)VisSectionIndices.visSectionObject;
        internal const short Sec_Prop = (short)VisSectionIndices.visSectionProp;
        internal const short Sec_User = (short)VisSectionIndices.visSectionUser;
        internal const short Sec_Char = (short)VisSectionIndices.visSectionCharacter;
        internal const short Sec_Paragraph = (short)VisSectionIndices.visSectionParagraph;

        //Row indexes
        internal const short Row_Xform = (short)VisRowIndices.visRowXFormOut;
        internal const short Row_1DXform = (short)VisRowIndices.visRowXForm1D;
        internal const short Row_Fill = (short)VisRowIndices.visRowFill;
        internal const short Row_GlueInfo = (short)VisRowIndices.visRowGlue;
        internal const short Row_ShapeLayout = (short)VisRowIndices.visRowShapeLayout;
        internal const short Row_Page = (short)VisRowIndices.visRowPage;
        internal const short Row_PageLayout = (short)VisRowIndices.visRowPageLayout;

        internal const short Row_Char = (short)VisRowIndices.visRowCharacter;
        internal const short Row_Text = (short)VisRowIndices.visRowText;
        internal const short Row_Paragraph = (short)VisRowIndices.visRowParagraph;

        internal const short RowTag_Default = (short)VisRowTags.visTagDefault;

        //Unit codes
        internal const short Uc_ResultString = 231;


        internal const short ExistsAnywhere = (short)VisExistsFlags.visExistsAnywhere;

        /// <summary>
        /// Width, Height, the pins and Angle all sit in the object section on the XFormOut row and
        /// differ only in their cell index.
        /// </summary>
        public static SRC_Cell Width
        {
            get { return new SRC_Cell(Sec_Obj, Row_Xform, (short)VisCellIndices.visXFormWidth); }
        }
        public static SRC_Cell Height { get { return new SRC_Cell(Sec_Obj, Row_Xform, (short)VisCellIndices.visXFormHeight); } }
        public static SRC_Cell PinX { get { return new SRC_Cell(Sec_Obj, Row_Xform, (short)VisCellIndices.visXFormPinX); } }
        public static SRC_Cell PinY { get { return new SRC_Cell(Sec_Obj, Row_Xform, (short)VisCellIndices.visXFormPinY); } }
        public static SRC_Cell Angle { get { return new SRC_Cell(Sec_Obj, Row_Xform, (short)VisCellIndices.visXFormAngle); } }
        public static SRC_Cell LocPinX { get { return new SRC_Cell(Sec_Obj, Row_Xform, (short)VisCellIndices.visXFormLocPinX); } }
        public static SRC_Cell LocPinY { get { return new SRC_Cell(Sec_Obj, Row_Xform, (short)VisCellIndices.visXFormLocPinY); } }
        /// <summary>
        /// The 1-D begin and end points use the XForm1D row instead of XFormOut.
        /// </summary>
        public static SRC_Cell BeginX { get { return new SRC_Cell(Sec_Obj, Row_1DXform, (short)VisCellIndices.visX1DBeginX); } }
        public static SRC_Cell BeginY { get { return new SRC_Cell(Sec_Obj, Row_1DXform, (short)VisCellIndices.visX1DBeginY); } }
        public static SRC_Cell EndX { get { return new SRC_Cell(Sec_Obj, Row_1DXform, (short)VisCellIndices.visX1DEndX); } }
        public static SRC_Cell EndY { get { return new SRC_Cell(Sec_Obj, Row_1DXform, (short)VisCellIndices.visX1DEndY); } }
        public static SRC_Cell BeginTrigger { get { return new SRC_Cell(Sec_Obj, Row_GlueInfo, 11); } }
        public static SRC_Cell EndTrigger { get { return new SRC_Cell(Sec_Obj, Row_GlueInfo, 12); } }
        public static SRC_Cell WalkPreference { get { return new SRC_Cell(Sec_Obj, Row_GlueInfo, 10); } }
        public static SRC_Cell FillForegnd { get { return new SRC_Cell(Sec_Obj, Row_Fill, (short)VisCellIndices.visFillForegnd); } }
        public static SRC_Cell FillBkgnd { get { return new SRC_Cell(Sec_Obj, Row_Fill, (short)VisCellIndices.visFillBkgnd); } }
        public static SRC_Cell FillPattern { get { return new SRC_Cell(Sec_Obj, Row_Fill, (short)VisCellIndices.visFillPattern); } }
        /// <summary>
        /// Character cells are addressed on one fixed row of the character section, so they reach
        /// only that row's formatting.
        /// </summary>
        public static SRC_Cell CharColor { get { return new SRC_Cell(Sec_Char, Row_Char, (short)VisCellIndices.visCharacterColor); } }
        public static SRC_Cell CharFont { get { return new SRC_Cell(Sec_Char, Row_Char, (short)VisCellIndices.visCharacterFont); } }
        public static SRC_Cell CharSize { get { return new SRC_Cell(Sec_Char, Row_Char, (short)VisCellIndices.visCharacterSize); } }
        public static SRC_Cell CharStyle { get { return new SRC_Cell(Sec_Char, Row_Char, (short)VisCellIndices.visCharacterStyle); } }
        /// <summary>
        /// Text block margins sit in the object section under the text row, not in a section of
        /// their own.
        /// </summary>
        public static SRC_Cell LeftMargin { get { return new SRC_Cell(Sec_Obj, Row_Text, (short)VisCellIndices.visTxtBlkLeftMargin); } }
        public static SRC_Cell TopMargin { get { return new SRC_Cell(Sec_Obj, Row_Text, (short)VisCellIndices.visTxtBlkTopMargin); } }
        public static SRC_Cell RightMargin { get { return new SRC_Cell(Sec_Obj, Row_Text, (short)VisCellIndices.visTxtBlkRightMargin); } }
        public static SRC_Cell BottomMargin { get { return new SRC_Cell(Sec_Obj, Row_Text, (short)VisCellIndices.visTxtBlkBottomMargin); } }
        public static SRC_Cell HorzAlign { get { return new SRC_Cell(Sec_Paragraph, Row_Paragraph, (short)VisCellIndices.visHorzAlign); } }


        /// <summary>
        /// The row index is supplied by the caller and counts rows inside the Shape Data section;
        /// no check is made that the row exists.
        /// </summary>
        public static SRC_Cell PropLabel(short rowIndex)
        {
            return new SRC_Cell(Sec_Prop, rowIndex, (short)VisCellIndices.visCustPropsLabel);
        }
        public static SRC_Cell PropValue(short rowIndex)
        {
            return new SRC_Cell(Sec_Prop, rowIndex, (short)VisCellIndices.visCustPropsValue);
        }
        public static SRC_Cell PropInvisible(short rowIndex)
        {
            return new SRC_Cell(Sec_Prop, rowIndex, (short)VisCellIndices.visCustPropsInvisible);
        }

        /// <summary>
        /// Same pattern for the User section: the caller's row index combined with the Value
        /// column.
        /// </summary>
        public static SRC_Cell UserValue(short rowIndex)
        {
            return new SRC_Cell(Sec_User, rowIndex, (short)VisCellIndices.visUserValue);
        }
        /// <summary>
        /// Looks up the row of an existing User row by its cell name, for example "User.Dept", and
        /// builds the Value coordinate from it; when the row does not exist the result is null, so
        /// callers must check for null.
        /// </summary>
        public static SRC_Cell UserValueCell(Shape shp, string cellname)
        {
            if (shp.get_UserRowExists(cellname))
            {
                short row = shp.Cells[cellname].Row;
                return UserValue(row);
            }
            return null;
        }
        /// <summary>
        /// Copies section, row and column from the live cell, so the result works for a named cell
        /// in any section; it returns null when the shape has no such cell.
        /// </summary>
        public static SRC_Cell GetNamedCell(Shape shp, string cellname)
        {
            if (shp.get_CellExistsAnywhereU(cellname))
            {
                Cell cll = shp.Cells[cellname];
                return new SRC_Cell(cll.Section, cll.Row, cll.Column);
            }
            else
            {
                return null;
            }
        }

        //page sheet
        public static SRC_Cell PageWidth
        {
            // Page-sheet cells use the object section too; the page sheet's rows, such as the page
            // and page layout rows, tell them apart from shape cells.
            get { return new SRC_Cell((short)VisSectionIndices.visSectionObject, Row_Page, (short)VisCellIndices.visPageWidth); }
        }
        public static SRC_Cell PageHeight
        {
            get { return new SRC_Cell((short)VisSectionIndices.visSectionObject, Row_Page, (short)VisCellIndices.visPageHeight); }
        }
        public static SRC_Cell AvenueSizeX
        {
            get { return new SRC_Cell((short)VisSectionIndices.visSectionObject, Row_PageLayout, 20); }
        }
        public static SRC_Cell AvenueSizeY
        {
            get { return new SRC_Cell((short)VisSectionIndices.visSectionObject, Row_PageLayout, 21); }
        }
        public static SRC_Cell ShapeRouteStyle
        {
            get { return new SRC_Cell((short)VisSectionIndices.visSectionObject, Row_ShapeLayout, (short)VisCellIndices.visSLORouteStyle); }
        }
    }
    /// <summary>
    /// A mutable triple of section, row and cell index, the order the GetResults arrays expect.
    /// </summary>
    public class SRC_Cell
    {
        public short SectionIndex { get; set; }
        public short RowIndex { get; set; }
        public short CellIndex { get; set; }
        public SRC_Cell() { }
        public SRC_Cell(short sec, short row, short cll)
        {
            this.SectionIndex = sec;
            this.RowIndex = row;
            this.CellIndex = cll;
        }
        /// <summary>
        /// Joins the three indices with commas; for example section 1, row 0, cell 2 gives "1,0,2".
        /// </summary>
        public override string ToString()
        {
            return SectionIndex + @"," + RowIndex + @"," + CellIndex;
        }
    }
    /// <summary>
    /// Adds the sheet (shape) index that page-level batch calls need in front of each triple.
    /// </summary>
    public class SSRC_Cell : SRC_Cell
    {
        public short SheetIndex { get; set; }
        public SSRC_Cell() { }
        public SSRC_Cell(short sheetId, SRC_Cell cllsrc)
            : base(cllsrc.SectionIndex, cllsrc.RowIndex, cllsrc.CellIndex)
        {
            this.SheetIndex = sheetId;
        }
        public SSRC_Cell(short sheetId, short sec, short row, short cll)
            : base(sec, row, cll)
        {
            this.SheetIndex = sheetId;
        }
        /// <summary>
        /// Takes the coordinates from a live Cell, so the triple matches that cell's actual
        /// section, row and column.
        /// </summary>
        public SSRC_Cell(short sheetId, Cell cell)
            : base(cell.Section, cell.Row, cell.Column)
        {
            this.SheetIndex = sheetId;
        }
    }
    /// <summary>
    /// Carries the Shape Data row name and label next to the coordinates, mainly for display.
    /// </summary>
    public class ShapeData_SRC_Cell : SRC_Cell
    {
        public string Label { get; set; }
        public string RowName { get; set; }
        /// <summary>
        /// For row name "Dept", label "Department" and coordinates 1,0,2 this gives
        /// "Dept{Department} (1,0,2)".
        /// </summary>
        public override string ToString()
        {
            return this.RowName + @"{" + this.Label + @"} (" + base.ToString() + @")";
        }
    }
    /// <summary>
    /// A sheet-qualified cell paired with the formula meant for it.
    /// </summary>
    public class SetFormulasCell : SSRC_Cell
    {
        public string Formula { get; set; }
        public SetFormulasCell(short sheetId, SRC_Cell cellsrc, string formula)
            : base(sheetId, cellsrc)
        {
            this.SheetIndex = sheetId;
            this.Formula = formula;
        }
        public SetFormulasCell(short sheetId, short sec, short row, short cll, string formula)
            : base(sheetId, sec, row, cll)
        {
            this.SheetIndex = sheetId;
            this.Formula = formula;
        }
        /// <summary>
        /// Puts the sheet index in front of the plain triple; sheet 5 with 1,0,2 gives "5,1,0,2".
        /// </summary>
        public override string ToString()
        {
            return SheetIndex + @"," + base.ToString();
        }
    }
    /// <summary>
    /// A list of cell read requests; after a GetDoubleResults call each item's ResultDouble holds
    /// the value read for it, matched by list position.
    /// </summary>
    public class GetResultsCellCollection : List<GetResultsCell>
    {
        /// <summary>
        /// adds a cell whose result is to be read
        /// </summary>
        public void AddItem(short id, SRC_Cell cellCoords, VisUnitCodes units)
        {
            //create the cell to read
            GetResultsCell newItem = new GetResultsCell(id, cellCoords, units);
            //add the cell to read
            this.Add(newItem);
        }
        /// <summary>
        /// gets results for all the shapes
        /// </summary>
        public void GetDoubleResults(Shape visShape)
        {
            Array ssrcArray;
            Array unitsArray;
            this._getResultArrays(out ssrcArray, out unitsArray);
            // a shape reads its own cells: three shorts (section, row, cell) a cell, no shape ID
            Array srcArray = Array.CreateInstance(typeof(System.Int16), this.Count * 3);
            for (int i = 0; i < this.Count; i++)
            {
                srcArray.SetValue(this[i].Src.SectionIndex, 3 * i);
                srcArray.SetValue(this[i].Src.RowIndex, 3 * i + 1);
                srcArray.SetValue(this[i].Src.CellIndex, 3 * i + 2);
            }

            Array results;
            // The shape version sends three shorts per item, so ShapeId is not used; with flags 0
            // the results come back as floating-point values, which is what the double cast in
            // _assignValuesDouble expects.
            visShape.GetResults(ref srcArray, 0, ref unitsArray, out results);
            //the GetResults method provides the results in the same order they go into the method
            //so we can store them in an array bare with all the information
            this._assignValuesDouble(results);
        }
        /// <summary>
        /// The page version reads cells from many shapes in one call, so every request carries its
        /// shape ID at a stride of four shorts.
        /// </summary>
        public void GetDoubleResults(Page visPage)
        {
            Array ssrcArray;
            Array unitsArray;
            this._getResultArrays(out ssrcArray, out unitsArray);

            Array results;
            // For two items the array is [id1, sec1, row1, cell1, id2, sec2, row2, cell2].
            visPage.GetResults(ref ssrcArray, 0, ref unitsArray, out results);
            //the GetResults method provides the results in the same order they go into the method
            //so we can store them in an array bare with all the information
            this._assignValuesDouble(results);
        }

        /// <summary>
        /// Writes result i into item i, so the results array must be in request order and no longer
        /// than the list; a result that is not a boxed double makes the cast throw.
        /// </summary>
        public void _assignValuesDouble(Array resultsArray)
        {
            for (int i = 0; i < resultsArray.Length; i++)
            {
                this[i].ResultDouble = (double)resultsArray.GetValue(i);
            }
        }
        /// <summary>
        /// Builds the four-short-per-item request array and one unit entry per item, both in list
        /// order.
        /// </summary>
        public void _getResultArrays(out Array ssrcArray, out Array unitsArray)
        {
            int count = this.Count;
            //we have to format 4 times the number of items as an array of shorts
            ssrcArray = Array.CreateInstance(typeof(System.Int16), count * 4);
            for (int i = 0; i < count; i++)
            {
                int j = 4 * i;
                ssrcArray.SetValue(this[i].ShapeId, j);
                ssrcArray.SetValue(this[i].Src.SectionIndex, j + 1);
                ssrcArray.SetValue(this[i].Src.RowIndex, j + 2);
                ssrcArray.SetValue(this[i].Src.CellIndex, j + 3);
            }
            //we also have to format the number of items to number of object types requests to return
            unitsArray = Array.CreateInstance(typeof(object), count);
            for (int i = 0; i < count; i++)
            {
                // Each unit code is stored boxed in an object array, one entry per requested cell.
                unitsArray.SetValue(this[i].UnitCode, i);
            }
        }
    }
    /// <summary>
    /// One read request: ShapeId is used only by the page overload, and ResultDouble stays 0 until
    /// a GetDoubleResults call fills it.
    /// </summary>
    public class GetResultsCell
    {
        public short ShapeId { get; set; }
        public SRC_Cell Src { get; set; }
        public VisUnitCodes UnitCode { get; set; }
        public double ResultDouble { get; set; }
        public GetResultsCell(short id, SRC_Cell cellCoords, VisUnitCodes units)
        {
            this.ShapeId = id;
            this.Src = cellCoords;
            this.UnitCode = units;
        }
    }
}
