/*
 * Pushes a FormattingSet onto Visio org-chart position shapes. SetToShapes, or SetToShape for a
 * single shape, creates a MultiSetter on the first shape's page and then runs up to three passes:
 * field and box formatting, photo refresh, and resizing. Each pass queues cell formulas and
 * results on that shared MultiSetter, writes them with SetFormulasAndResults and then clears it.
 * Before the per-shape formatting, the document's font table and the translated text-field values
 * are built once into _fontLookup and _valsAndFrmls, and each shape then reads them by index. Each
 * stage reports its exceptions to Tools.HandleError instead of letting them propagate.
 */
#region using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Interop.Visio.VisioUtils;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Wpf.Extensions;
using VisExt = RalraTor.OrgChart.Visio.Extensions;
using Orc = RalraTor.OrgChart.CustomControls;
#endregion

namespace RalraTor.OrgChart.Visio.Format
{
  /// <summary>
  /// Per-call state lives in the private fields: each SetToShapes call replaces _multiSetter, and
  /// each formatting pass rebuilds _fontLookup and _valsAndFrmls.
  /// </summary>
  public class FormatToVis
  {
    #region Public Properties
    #region FormatGraphicalAttributes
    /// <summary>
    /// When true, box fill, margin, picture size, photo and grid flags, and (together with
    /// FormatDisplayFields) per-field text and fill cells are written; either this or
    /// FormatDisplayFields also enables the photo refresh.
    /// </summary>
    public bool FormatGraphicalAttributes { get; set; }
    #endregion

    #region MatchSizes
    /// <summary>
    /// Resizing only runs when both this property and the matchSizes argument of SetToShapes are
    /// true.
    /// </summary>
    public bool MatchSizes { get; set; }
    #endregion

    #region FormatDisplayFields
    /// <summary>
    /// When true, the fifteen User.owFieldNN cells get their Prop formulas written.
    /// </summary>
    public bool FormatDisplayFields { get; set; }
    #endregion
    #endregion

    #region Private Members
    /// <summary>
    /// Maps font name to Visio font ID for the target document; it is filled before _getFontID is
    /// used.
    /// </summary>
    private Dictionary<string, int> _fontLookup;
    /// <summary>
    /// Batch writer bound to the first shape's page; every pass adds cells to it, flushes it and
    /// clears it, so passes never see each other's pending writes.
    /// </summary>
    private MultiSetter _multiSetter;
    /// <summary>
    /// Photo shapes collected by OwPositionShape.UpdatePhoto during the photo pass and removed
    /// together by _deleteShapes.
    /// </summary>
    private List<Microsoft.Office.Interop.Visio.Shape> _photoShpsToDelete;
    private string _photoFolderPath = string.Empty;
    /// <summary>
    /// Holds one entry per exact TextFieldFormat in the filtered set, in set order;
    /// _setFormattingForShape reads it with a counter that advances only on text fields.
    /// </summary>
    private List<ValsAndFormulas> _valsAndFrmls;
    private View.OwDocument _currentDocument;

    /// <summary>
    /// Visio cell values for one text field, translated from WPF types: sizes and margins are
    /// points divided by 72, CharStyle packs bold as 1 and italic as 2, ParaHorzAlign is 0, 1 or 2
    /// for left, center or right, and colors are RGB(...) formula strings.
    /// </summary>
    internal class ValsAndFormulas
    {
      internal int CharFont;
      internal double CharSize;
      internal double CharStyle;
      internal int ParaHorzAlign;
      internal string CharColor;
      internal string FillForegnd;
      internal string FillBkgnd;
      internal short FillPattern;
      internal double LeftMargin;
      internal double TopMargin;
      internal double RightMargin;
      internal double BottomMargin;
    }
    #endregion

    #region Constructors
    /// <summary>
    /// All three pass switches start out true, so a new instance formats, refreshes photos and
    /// resizes unless a caller turns them off.
    /// </summary>
    public FormatToVis(View.OwDocument currentDocument, string photoFolderPath)
    {
      _currentDocument = currentDocument;
      _photoFolderPath = photoFolderPath;
      _photoShpsToDelete = new List<Microsoft.Office.Interop.Visio.Shape>();

      //set default format settings
      FormatDisplayFields = true;
      FormatGraphicalAttributes = true;
      MatchSizes = true;
    }
    #endregion

    #region Public Methods
    #region SetToShapes
    /// <summary>
    /// A null or empty collection returns without creating a MultiSetter or touching any shape.
    /// </summary>
    public void SetToShapes(View.OwPositionShapes opshps, FormattingSet fms, bool matchSizes)
    {
      Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.Format.FormatToVis.SetToShapes");
      try
      {
        if (opshps == null)
        {
          return;
        }
        if (opshps.Count == 0)
        {
          return;
        }

        // Shape IDs queued later are page-local, so the batch is tied to the page of the first
        // shape.
        _multiSetter = new MultiSetter(opshps[0].Shape.ContainingPage);

        if (FormatDisplayFields || FormatGraphicalAttributes)
        {
          _setFormattingForShapes(opshps, fms);

          // Runs after the formatting batch has been written, so the picture size and left/right
          // flags set above are already in the cells when UpdatePhoto runs.
          _updatePhotos(opshps);
        }

        if (MatchSizes)
        {
          if (matchSizes)
          {
            _setSizesOfShapes(opshps, fms);
          }
        }
      }
      catch (Exception ex)
      {
        Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Format.FormatToVis.SetToShapes", ex);
      }
    }
    #endregion

    #region SetToShape
    /// <summary>
    /// Wraps the single shape in a one-item collection so it goes through the same passes as
    /// SetToShapes.
    /// </summary>
    public void SetToShape(View.OwPositionShape opshp, FormattingSet fms, bool matchSizes)
    {
      Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.Format.FormatToVis.SetToShape");
      try
      {
        var opshps = new View.OwPositionShapes();
        opshps.Add(opshp);
        SetToShapes(opshps, fms, matchSizes);
      }
      catch (Exception ex)
      {
        Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Format.FormatToVis.SetToShape", ex);
      }
    }
    #endregion
    #endregion

    #region Private Methods

    /// <summary>
    /// The target width gains PhotoSize when a photo is to be shown but the box had none. Example:
    /// Width 2.0, PhotoSize 0.75, PhotoDisplay ShowLeft and HadPhoto false gives 2.75; with
    /// HadPhoto true it stays 2.0.
    /// </summary>
    private void _setSizesOfShapes(IEnumerable<View.OwPositionShape> opshps, FormattingSet fms)
    {
      Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.Format.FormatToVis._setSizesOfShapes");
      try
      {
        var shpWidth = fms.Width;
        var shpHeight = fms.Height;
        if (fms.BoxFormatting.PhotoDisplay != Orc.OrgPhotoDisplayControl.OrgPhotoDisplayOptions.HideAutomatically && !fms.BoxFormatting.HadPhoto)
        {
          shpWidth += fms.BoxFormatting.PhotoSize;
        }

        foreach (View.OwPositionShape opshp in opshps)
        {
          opshp.SetSize(shpWidth, shpHeight, _multiSetter);
        }
        _multiSetter.SetFormulasAndResults();
        _multiSetter.Clear();
      }
      catch (Exception ex)
      {
        Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Format.FormatToVis._setSizesOfShapes", ex);
      }
    }

    /// <summary>
    /// Contracts every position shape found in the selection through the current _multiSetter, then
    /// flushes it; it relies on SetToShapes having created the MultiSetter first.
    /// </summary>
    private void _contractShapes(Selection visSel)
    {
      var opshps = View.OwPositionShapes.GetSelectedPositionShapes(visSel);
      foreach (View.OwPositionShape opsh in opshps)
      {
        opsh.Contract(true, true, _multiSetter);
      }
      _multiSetter.SetFormulasAndResults();
      _multiSetter.Clear();
    }

    /// <summary>
    /// Photo cell writes are flushed before the queued photo shapes are deleted, and the
    /// MultiSetter is cleared last.
    /// </summary>
    private void _updatePhotos(IEnumerable<View.OwPositionShape> opshps)
    {
      Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.Format.FormatToVis._updatePhotos");
      try
      {
        foreach (View.OwPositionShape opshp in opshps)
        {
          opshp.UpdatePhoto(_photoFolderPath, _multiSetter, _photoShpsToDelete);
        }
        _multiSetter.SetFormulasAndResults();
        _deleteShapes();
        _multiSetter.Clear();
      }
      catch (Exception ex)
      {
        Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Format.FormatToVis._updatePhotos", ex);
      }
    }

    /// <summary>
    /// An empty or null list does nothing. Otherwise an empty selection is built on the first
    /// queued shape's page, all queued shapes are deleted at once, and the list is cleared so the
    /// next call starts empty.
    /// </summary>
    private void _deleteShapes()
    {
      if (_photoShpsToDelete == null)
      {
        return;
      }
      if (_photoShpsToDelete.Count == 0)
      {
        return;
      }
      var sel = _photoShpsToDelete[0].ContainingPage.CreateSelection(VisSelectionTypes.visSelTypeEmpty, VisSelectMode.visSelModeSkipSuper);
      foreach (var shp in _photoShpsToDelete)
      {
        _ = sel.Select(shp.ContainingShape, (short)VisSelectArgs.visSelect);//just select the photo stuff under a container to avoid selecting things like data graphics
        _ = sel.Select(shp, (short)VisSelectArgs.visSubSelect);//just select the photo stuff under a container to avoid selecting things like data graphics
      }
      if (sel.Count > 0)
      {
        sel.Delete();
      }
      _photoShpsToDelete.Clear();
    }

    /// <summary>
    /// Loads the font table from the first shape's document and translates the fields once, so the
    /// per-shape loop only reads prepared values.
    /// </summary>
    private void _setFormattingForShapes(View.OwPositionShapes opshps, FormattingSet fms)
    {
      Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.Format.FormatToVis._setFormattingForShapes");
      try
      {
        if (opshps.Count == 0)
        {
          return;
        }

        var visShp = opshps[0].Shape;
        _setFontLookupList(visShp.Document);

        // FilteredFields(true) is called again per shape; both calls must yield the same order, or
        // the text-field entries would be applied to the wrong subshapes.
        _setTranslatedValsAndFormulas(fms.FilteredFields(true));

        foreach (View.OwPositionShape opshp in opshps)
        {
          _setFormattingForShape(opshp, fms);
        }
        _multiSetter.SetFormulasAndResults();
        _multiSetter.Clear();
      }
      catch (Exception ex)
      {
        Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Format.FormatToVis._setFormattingForShapes", ex);
      }
    }

    /// <summary>
    /// Queues writes for one shape: fill and pattern on its owBackground subshape, margin, picture
    /// size and photo/grid flags on the shape, then the fifteen field slots, then text styling on
    /// each owFieldNN subshape.
    /// </summary>
    private void _setFormattingForShape(View.OwPositionShape opshp, FormattingSet fms)
    {
      Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.Format.FormatToVis._setFormattingForShape");
      try
      {
        var filteredFms = fms.FilteredFields(true);
        var visShp = opshp.Shape;
        var shpID = (short)visShp.ID;
        if (FormatGraphicalAttributes)
        {
          // A shape without an owBackground subshape throws here, and the catch below then skips
          // the rest of that shape.
          var owBgID = (short)visShp.Shapes["owBackground"].ID;
          _getVisFillFgBgPattern(fms.BoxFormatting.FillColor, out string fillfgFml, out string fillbgFml, out double fillpat);

          _multiSetter.AddFormula(owBgID, VisExt.Cells_SRC.FillForegnd, fillfgFml);
          _multiSetter.AddFormula(owBgID, VisExt.Cells_SRC.FillBkgnd, fillbgFml);
          _multiSetter.AddResult(owBgID, VisExt.Cells_SRC.FillPattern, fillpat);
          // User.owMargin is optional and only written when the cell is found. The value is the
          // padding's Maximum() in points divided by 72, so 9 becomes 0.125.
          var marginCell = VisExt.Cells_SRC.UserValueCell(visShp, "User.owMargin");
          if (!(marginCell is null))
          {
            _multiSetter.AddResult(shpID, marginCell, fms.BoxFormatting.BoxPadding.Maximum() / 72d);
          }

          // The picture size is only written when the cell exists and its current value differs.
          if (visShp.get_CellExistsAnywhereU("Prop.owPictureSize"))
          {
            var pictureSize = visShp["Prop.owPictureSize"].ResultIU;
            if (pictureSize != fms.BoxFormatting.PhotoSize)
            {
              _multiSetter.AddResult(shpID, VisExt.Cells_SRC.GetNamedCell(visShp, "Prop.owPictureSize"), fms.BoxFormatting.PhotoSize);
            }
          }
          // Only ShowLeft or ShowRight set a flag; any other option leaves both flags at 0.
          var isLeftPhoto = 0;
          var isRightPhoto = 0;
          switch (fms.BoxFormatting.PhotoDisplay)
          {
            case Orc.OrgPhotoDisplayControl.OrgPhotoDisplayOptions.ShowLeft:
              isLeftPhoto = 1;
              break;
            case Orc.OrgPhotoDisplayControl.OrgPhotoDisplayOptions.ShowRight:
              isRightPhoto = 1;
              break;
            default: break;
          }
          _multiSetter.AddResult(shpID, VisExt.Cells_SRC.UserValueCell(visShp, "User.owIsPictureLeft"), isLeftPhoto);
          _multiSetter.AddResult(shpID, VisExt.Cells_SRC.UserValueCell(visShp, "User.owIsPictureRight"), isRightPhoto);
          // Grid flags are only written when the document supports grids, using the same
          // left/right mapping from ShowGrid.
          if (_currentDocument.GridSupported)
          {
            var isLeftGrid = 0;
            var isRightGrid = 0;
            switch (fms.BoxFormatting.ShowGrid)
            {
              case Orc.OrgPhotoDisplayControl.OrgPhotoDisplayOptions.ShowLeft:
                isLeftGrid = 1;
                break;
              case Orc.OrgPhotoDisplayControl.OrgPhotoDisplayOptions.ShowRight:
                isRightGrid = 1;
                break;
              default: break;
            }
            _multiSetter.AddResult(shpID, VisExt.Cells_SRC.UserValueCell(visShp, "User.owIsGridLeft"), isLeftGrid);
            _multiSetter.AddResult(shpID, VisExt.Cells_SRC.UserValueCell(visShp, "User.owIsGridRight"), isRightGrid);
          }
        }
        if (FormatDisplayFields)
        {
          // Slot i gets a formula only if the i-th filtered field is a TextFieldFormat; a non-text
          // field leaves its slot unchanged, and slots at or beyond the field count point to
          // User.owUnusedField. With ShowLabel and RowName Name, the formula is Prop.Name.Label&":
          // "&Prop.Name. Fields past the fifteenth get no slot.
          var fsCount = filteredFms.Count;
          for (int i = 0; i < 15; i++)
          {
            var owFieldCell = VisExt.Cells_SRC.UserValueCell(visShp, "User.owField" + i.ToString("00"));
            if (i < fsCount)
            {
              if (filteredFms[i] is TextFieldFormat tff)
              {
                string fieldFormula;
                if (tff.ShowLabel)
                {
                  fieldFormula = "Prop." + tff.RowName + ".Label&\": \"&Prop." + tff.RowName;
                }
                else
                {
                  fieldFormula = "Prop." + tff.RowName;
                }
                _multiSetter.AddFormula(shpID, owFieldCell, fieldFormula);
              }
            }
            else
            {
              _multiSetter.AddFormula(shpID, owFieldCell, "User.owUnusedField");
            }
          }

          // j advances on every filtered field and picks the owFieldNN subshape. For example, with
          // fields [text, other, text], owField00 and owField02 get translated entries 0 and 1.
          var j = 0;
          var k = 0; // index among the text fields, as _valsAndFrmls holds them
          foreach (FieldFormatBase fb in filteredFms)
          {
            // The exact type test leaves out subclasses of TextFieldFormat; it matches the test in
            // _setTranslatedValsAndFormulas, so the counts of both lists agree.
            if (fb.GetType() == typeof(TextFieldFormat))
            {
              if (fb is TextFieldFormat tff)
              {
                // shpID is reused for the subshape from here on; a missing owFieldNN subshape
                // throws and ends formatting for this shape.
                shpID = (short)visShp.Shapes["owField" + j.ToString("00")].ID;
                var v_fs = _valsAndFrmls[k++]; //v - val, f - formula, s - string
                if (FormatGraphicalAttributes)
                {
                  _multiSetter.AddFormula(shpID, VisExt.Cells_SRC.CharColor, v_fs.CharColor);
                  _multiSetter.AddFormula(shpID, VisExt.Cells_SRC.FillForegnd, v_fs.FillForegnd);
                  _multiSetter.AddFormula(shpID, VisExt.Cells_SRC.FillBkgnd, v_fs.FillBkgnd);
                  _multiSetter.AddResult(shpID, VisExt.Cells_SRC.FillPattern, v_fs.FillPattern);
                  _multiSetter.AddResult(shpID, VisExt.Cells_SRC.LeftMargin, v_fs.LeftMargin);
                  _multiSetter.AddResult(shpID, VisExt.Cells_SRC.TopMargin, v_fs.TopMargin);
                  _multiSetter.AddResult(shpID, VisExt.Cells_SRC.RightMargin, v_fs.RightMargin);
                  _multiSetter.AddResult(shpID, VisExt.Cells_SRC.BottomMargin, v_fs.BottomMargin);
                  _multiSetter.AddResult(shpID, VisExt.Cells_SRC.CharSize, v_fs.CharSize);
                  _multiSetter.AddResult(shpID, VisExt.Cells_SRC.CharFont, v_fs.CharFont);
                  _multiSetter.AddResult(shpID, VisExt.Cells_SRC.CharStyle, v_fs.CharStyle);
                  _multiSetter.AddResult(shpID, VisExt.Cells_SRC.HorzAlign, v_fs.ParaHorzAlign);
                }
              }
            }
            j++;
          }
        }
      }
      catch (Exception ex)
      {
        Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Format.FormatToVis._setFormattingForShape", ex);
      }
    }

    /// <summary>
    /// A document listing the same font name twice makes Add throw, which ends the formatting pass
    /// through the caller's catch.
    /// </summary>
    private void _setFontLookupList(Document visDoc)
    {
      _fontLookup = new Dictionary<string, int>();
      foreach (Microsoft.Office.Interop.Visio.Font font in visDoc.Fonts)
      {
        _fontLookup.Add(font.Name, font.ID); // CharFont takes the font ID
      }
    }

    /// <summary>
    /// An unknown font falls back to the ID of Calibri when the document has it, and to 1
    /// otherwise.
    /// </summary>
    private int _getFontID(string fontname)
    {
      if (_fontLookup.Keys.Contains(fontname))
      {
        return _fontLookup[fontname];
      }
      else if (_fontLookup.Keys.Contains("Calibri"))
      {
        return _fontLookup["Calibri"];
      }
      else
      {
        return 1;
      }
    }

    /// <summary>
    /// Entries are added in set order and only for exact TextFieldFormat instances.
    /// </summary>
    private void _setTranslatedValsAndFormulas(FormattingSet fms)
    {
      _valsAndFrmls = new List<ValsAndFormulas>();
      foreach (FieldFormatBase fb in fms)
      {
        if (fb.GetType() == typeof(TextFieldFormat))
        {
          if (fb is TextFieldFormat tff)
          {
            _valsAndFrmls.Add(_getTextFieldFormatValsAndFormulas(tff));
          }
        }
      }
    }

    /// <summary>
    /// Example: a 12 pt bold italic font, right-aligned, with padding maximum 6 gives CharSize
    /// 12/72 ≈ 0.167, CharStyle 3, ParaHorzAlign 2 and all four margins 6/72 ≈ 0.083.
    /// </summary>
    private ValsAndFormulas _getTextFieldFormatValsAndFormulas(TextFieldFormat tff)
    {
      var vaf = new ValsAndFormulas();
      vaf.CharFont = _getFontID(tff.CharFontFamily.Source);
      vaf.CharSize = tff.CharPointSize / 72d;
      var style = 0d;
      // Only exactly Italic and exactly Bold set their bits; Oblique or SemiBold leave them clear.
      if (tff.CharFontStyle == FontStyles.Italic)
      {
        style += 2;
      }
      if (tff.CharFontWeight == FontWeights.Bold)
      {
        style += 1;
      }
      vaf.CharStyle = style;
      // Every alignment other than Left or Right, Justify included, stays at 1.
      vaf.ParaHorzAlign = 1; //center
      if (tff.ParagraphAlignment == TextAlignment.Left)
      {
        vaf.ParaHorzAlign = 0; //left
      }
      if (tff.ParagraphAlignment == TextAlignment.Right)
      {
        vaf.ParaHorzAlign = 2; //right
      }

      _setVisTextColorFromBrush(vaf, tff.TextColor);

      _setVisFillFromBrush(vaf, tff.FillColor);

      var pad = tff.BoxPadding.Maximum() / 72d;
      vaf.LeftMargin = pad;
      vaf.TopMargin = pad;
      vaf.RightMargin = pad;
      vaf.BottomMargin = pad;

      return vaf;
    }

    /// <summary>
    /// The brush must be a SolidColorBrush, because any other brush leaves sbr null and the next
    /// line throws. A fully transparent color (alpha 0) gives pattern 0 and "=" for both colors.
    /// Any other alpha, even partial, gives pattern 1 with the same RGB formula on foreground and
    /// background.
    /// </summary>
    private void _setVisFillFromBrush(ValsAndFormulas vaf, Brush br)
    {
      var sbr = br as SolidColorBrush;
      if (sbr.Color.A == 0)
      {
        vaf.FillPattern = 0;
        vaf.FillForegnd = "=";
        vaf.FillBkgnd = "=";
        return;
      }

      vaf.FillPattern = 1;
      var colorFormula = _getColorFormulaFromBrush(sbr);
      vaf.FillForegnd = colorFormula;
      vaf.FillBkgnd = colorFormula;
    }

    /// <summary>
    /// Same translation as _setVisFillFromBrush, but it returns the values through out parameters
    /// for the box's owBackground subshape.
    /// </summary>
    private void _getVisFillFgBgPattern(Brush br, out string foregnd, out string bkgnd, out double pattern)
    {
      var sbr = br as SolidColorBrush;
      if (sbr.Color.A == 0)
      {
        pattern = 0;
        foregnd = "=";
        bkgnd = "=";
        return;
      }

      pattern = 1;
      var colorFormula = _getColorFormulaFromBrush(sbr);
      foregnd = colorFormula;
      bkgnd = colorFormula;
    }

    /// <summary>
    /// The alpha channel is ignored, so a transparent text color is written as its plain RGB.
    /// </summary>
    private void _setVisTextColorFromBrush(ValsAndFormulas vaf, Brush br)
    {
      var sbr = br as SolidColorBrush;
      vaf.CharColor = _getColorFormulaFromBrush(sbr);
    }

    /// <summary>
    /// Alpha is dropped; color (255, 128, 0) gives "RGB(255,128,0)".
    /// </summary>
    private string _getColorFormulaFromBrush(SolidColorBrush sbr)
    {
      var c = sbr.Color;
      return @"RGB(" + c.R + "," + c.G + "," + c.B + ")";
    }
    #endregion
  }
}
