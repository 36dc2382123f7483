/*
 * Copies the formatting of one key position shape onto other position shapes. The constructor
 * captures a FormattingSet from the key shape once. Each apply call hands shapes to a FormatToVis
 * configured with the document, the photo folder and the three option flags, then runs the
 * optional layout callback. One overload applies the captured set shape by shape; the other groups
 * shapes by selection scope and applies a caller-supplied set group by group.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RalraTor.OrgChart.Visio.Extensions;
using Vis = Microsoft.Office.Interop.Visio;
using OII = Microsoft.Office.Interop;
using RalraTor.OrgChart.Tools;
using RalraTor.OrgChart.Visio.View;

namespace RalraTor.OrgChart.Visio.Format
{
    public class FormatApplier
    {
        #region Fields

        private OwDocument _currentDocument;
        private string _photoFolderPath;

        #endregion

        #region Properties

        public FormattingSet FormatSet { get; private set; }

        public bool MatchSizes { get; set; }

        public bool FormatDisplayFields { get; set; }

        public bool FormatGraphicalAttributes { get; set; }

        public Action<OwPositionShapes> PostFormattingLayoutAction { get; set; }

        #endregion

        #region Constructors

        public FormatApplier(OwDocument currentDocument, OwPositionShape opshpKey, string photoFolderPath)
        {
            _currentDocument = currentDocument;
            _photoFolderPath = photoFolderPath;

            // Set default format attributes
            MatchSizes = false;
            FormatDisplayFields = true;
            FormatGraphicalAttributes = true;
            PostFormattingLayoutAction = null;

            // Get key format from the selected, master key shape
            VisToFormat visToFormat = new VisToFormat(opshpKey.Shape);
            FormatSet = visToFormat.GetFormattingSet();
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Uses the FormatSet captured from the key shape and returns without work if that is null.
        /// The layout callback runs once, after all shapes are set. Any exception is caught and
        /// reported as a critical error instead of reaching the caller.
        /// </summary>
        public void ApplyFormattingToShapes(OwPositionShapes opshps)
        {
            Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.Format.FormatApplier.ApplyFormattingToShapes");

            try
            {
                if (FormatSet == null) return;

                FormatToVis setter = new FormatToVis(_currentDocument, _photoFolderPath);
                setter.FormatGraphicalAttributes = FormatGraphicalAttributes;
                setter.FormatDisplayFields = FormatDisplayFields;
                setter.MatchSizes = MatchSizes;

                foreach (OwPositionShape opshp in opshps)
                {
                    setter.SetToShape(opshp, FormatSet, this.MatchSizes);
                }

                if (PostFormattingLayoutAction != null)
                {
                    PostFormattingLayoutAction(opshps);
                }
            }
            catch (Exception ex)
            {
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Format.FormatApplier.ApplyFormattingToShapes", ex);
            }
        }

        /// <summary>
        /// Ignores FormatSet and the constructor's document, working instead from the arguments.
        /// The shapes are gathered into one Visio selection on the page of the first shape, which
        /// ShapeSelector splits by scope into groups. Each group is formatted and then passed to
        /// the layout callback, so the callback may run several times. Null or empty input does
        /// nothing, and exceptions are not caught here.
        /// </summary>
        public void ApplyFormattingToShapes(OwDocument currentDocument, OwPositionShapes selectedPositionShapes, SelectionScope selscope, FormattingSet fmtset)
        {
            if (selectedPositionShapes == null) return;
            if (selectedPositionShapes.Count == 0) return;

            Vis.Selection visSel = SelectionExtensions.CreateEmptySelection(selectedPositionShapes[0].Shape.ContainingPage);

            foreach (OwPositionShape opshp in selectedPositionShapes)
            {
                visSel.Select(opshp.Shape);
            }

            ShapeSelector shpsel = new ShapeSelector(visSel, selscope);
            List<Vis.Selection> fmtSelections = shpsel.GetSelections();

            FormatToVis setter = new FormatToVis(currentDocument, _photoFolderPath);
            setter.FormatGraphicalAttributes = FormatGraphicalAttributes;
            setter.FormatDisplayFields = FormatDisplayFields;
            setter.MatchSizes = MatchSizes;

            // do all format types for each selected shape
            foreach (Vis.Selection sel in fmtSelections)
            {
                // Format each type (only one at a time can be handled)
                OwPositionShapes opshps = OwPositionShapes.GetSelectedPositionShapes(sel);
                // false is passed for size matching here even though setter.MatchSizes was set
                // from the property above.
                setter.SetToShapes(opshps, fmtset, false);

                if (PostFormattingLayoutAction != null)
                {
                    PostFormattingLayoutAction(opshps);
                }
            }
        }
        #endregion
    }
}
