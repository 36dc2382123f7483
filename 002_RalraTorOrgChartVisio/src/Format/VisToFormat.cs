/*
 * Reads formatting back from one Visio position shape into a FormattingSet, using the same
 * encodings that FormatToVis writes. GetFormattingSet takes the shape's width and height, the box
 * fill and margin, and, for owPositionShapes, photo and grid placement. It then adds one
 * TextFieldFormat per mapped field that has a subshape, built from that subshape's cells, followed
 * by bare TextFieldFormat entries for the unmapped fields. Colors come from the document's color
 * table by index, and fonts from its font table by ID.
 */
#region using
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;
using VisExt = RalraTor.OrgChart.Visio.Extensions;
using Orc = RalraTor.OrgChart.CustomControls;
#endregion

namespace RalraTor.OrgChart.Visio.Format
{
  /// <summary>
  /// All lookups into font and color tables go through _visShp.Document, so the shape must stay
  /// valid while this object is used.
  /// </summary>
  public class VisToFormat
  {
    #region Private Members
    private readonly Microsoft.Office.Interop.Visio.Shape _visShp;
    #endregion

    #region Constructors
    public VisToFormat(Microsoft.Office.Interop.Visio.Shape visShp)
    {
      _visShp = visShp;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// The four margins collapse to one uniform padding: the largest, rounded. For example, 3.4,
    /// 6.6, 2 and 0 give Thickness(7).
    /// </summary>
    private TextFieldFormat _getTextFieldFormat(PositionSubshape subshp)
    {
      var tff = new TextFieldFormat(subshp.FieldInfo.RowName, subshp.FieldInfo.Label);

      // determine max padding
      var leftMargin = subshp.GetProperty(PositionSubshape.Properties.LeftMargin);
      var topMargin = subshp.GetProperty(PositionSubshape.Properties.TopMargin);
      var rightMargin = subshp.GetProperty(PositionSubshape.Properties.RightMargin);
      var bottomMargin = subshp.GetProperty(PositionSubshape.Properties.BottomMargin);
      var maxInside = Math.Round(Math.Max(leftMargin, Math.Max(topMargin, Math.Max(rightMargin, bottomMargin))));
      tff.BoxPadding = new Thickness(maxInside);

      //CharFont -- font name
      var fontID = subshp.GetProperty(PositionSubshape.Properties.CharFont);
      Microsoft.Office.Interop.Visio.Font visFnt = _visShp.Document.Fonts.ItemFromID[(int)fontID]; // the cell holds the font ID, not its place in the list
      tff.CharFontFamily = new FontFamily(visFnt.Name);

      // CharStyle -- char attributes
      var charStyle = (byte)subshp.GetProperty(PositionSubshape.Properties.CharStyle);
      if ((charStyle & 1) == 1)
      {
        tff.CharFontWeight = FontWeights.Bold;
      }
      else
      {
        tff.CharFontWeight = FontWeights.Normal;
      }
      if ((charStyle & 2) == 2)
      {
        tff.CharFontStyle = FontStyles.Italic;
      }
      else
      {
        tff.CharFontStyle = FontStyles.Normal;
      }

      // CharSize
      tff.CharPointSize = subshp.GetProperty(PositionSubshape.Properties.CharSize);

      // FillColor
      if (subshp.GetProperty(PositionSubshape.Properties.FillPattern) == 0)
      {
        tff.FillColor = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
      }
      else
      {
        var fillColorIndex = subshp.GetProperty(PositionSubshape.Properties.FillForegnd);
        tff.FillColor = _getSolidColorBrushFromVisColorIndex(fillColorIndex);
      }

      // ParagraphAlignment
      var paraHorzAlign = (int)subshp.GetProperty(PositionSubshape.Properties.ParaHorzAlign);
      var paragraphAlignment = TextAlignment.Center;//default
      if (paraHorzAlign == 0)
      {
        paragraphAlignment = TextAlignment.Left;
      }
      else if (paraHorzAlign == 2)
      {
        paragraphAlignment = TextAlignment.Right;
      }
      tff.ParagraphAlignment = paragraphAlignment;

      // ShowLabel
      tff.ShowLabel = subshp.ShowLabel;

      // TextColor -- font color
      var charColorIndex = subshp.GetProperty(PositionSubshape.Properties.CharColor);
      tff.TextColor = _getSolidColorBrushFromVisColorIndex(charColorIndex);

      return tff;
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// The box margin is converted back by multiplying by 72 and rounding, so 0.125 gives padding
    /// 9.
    /// </summary>
    public FormattingSet GetFormattingSet()
    {
      var pos = new PositionShape(_visShp);
      pos.GetFormattingInfo();
      var fms = new FormattingSet();

      fms.Width = _visShp.Cell_Width().ResultIU;
      fms.Height = _visShp.Cell_Height().ResultIU;

      var bfmt = new BoxFormat();

      if (pos.FillPattern == 0)
      {
        bfmt.FillColor = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
      }
      else
      {
        bfmt.FillColor = _getSolidColorBrushFromVisColorIndex(pos.FillForegnd);
      }
      bfmt.BoxPadding = new Thickness(Math.Round(pos.Margin * 72));

      // Photo and grid settings are only read for owPositionShapes; other shapes keep BoxFormat's
      // own defaults for them.
      if (Visio.View.OwPositionShape.IsPositionShape(_visShp))
      {
        var opshape = new Visio.View.OwPositionShape(_visShp);

        bfmt.PhotoSize = opshape.PhotoSize;
        var photoPosition = opshape.PhotoDisplayPosition;
        // HadPhoto is true only for a left or right photo; FormatToVis uses it to decide whether
        // to widen the box by PhotoSize.
        if (photoPosition == View.PhotoDisplayPositions.Left)
        {
          bfmt.HadPhoto = true;
          bfmt.PhotoDisplay = Orc.OrgPhotoDisplayControl.OrgPhotoDisplayOptions.ShowLeft;
        }
        else if (photoPosition == View.PhotoDisplayPositions.Right)
        {
          bfmt.HadPhoto = true;
          bfmt.PhotoDisplay = Orc.OrgPhotoDisplayControl.OrgPhotoDisplayOptions.ShowRight;
        }
        else
        {
          bfmt.HadPhoto = false;
          bfmt.PhotoDisplay = Orc.OrgPhotoDisplayControl.OrgPhotoDisplayOptions.HideAutomatically;
        }

        // If both grid flags are set, left wins.
        if (opshape.HasGridLeft)
        {
          bfmt.ShowGrid = Orc.OrgPhotoDisplayControl.OrgPhotoDisplayOptions.ShowLeft;
        }
        else if (opshape.HasGridRight)
        {
          bfmt.ShowGrid = Orc.OrgPhotoDisplayControl.OrgPhotoDisplayOptions.ShowRight;
        }
        else
        {
          bfmt.ShowGrid = Orc.OrgPhotoDisplayControl.OrgPhotoDisplayOptions.HideAutomatically;
        }
      }

      fms.BoxFormatting = bfmt;

      // Mapped fields come first, in MappedFields order; a mapped field whose subshape is missing
      // is left out of the set entirely.
      foreach (var fi in pos.MappedFields)
      {
        var subshp = pos.GetSubshape(fi.MappingKey);
        if (subshp != null)
        {
          var tff = _getTextFieldFormat(subshp);
          if (tff != null)
          {
            tff.IsMapped = true;
            fms.Add(tff);
          }
        }
      }

      foreach (var fi in pos.UnmappedFields)
      {
        var tff = new TextFieldFormat(fi.RowName, fi.Label);
        tff.IsMapped = false;
        fms.Add(tff);
      }

      return fms;
    }

    /// <summary>
    /// The index is truncated to int before the lookup; FromRgb gives an opaque color, so any alpha
    /// in the table entry is lost.
    /// </summary>
    private Brush _getSolidColorBrushFromVisColorIndex(double colorIndex)
    {
      var visClr = _visShp.Document.Colors[(int)colorIndex];
      var r = visClr.Red;
      var g = visClr.Green;
      var b = visClr.Blue;
      var wpfClr = System.Windows.Media.Color.FromRgb((byte)r, (byte)g, (byte)b);

      return new SolidColorBrush(wpfClr);
    }
    #endregion
  }
}
