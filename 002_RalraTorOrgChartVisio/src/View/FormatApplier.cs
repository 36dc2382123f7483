/*
 * Copies the formatting of one key position shape onto other position shapes in a Visio org chart.
 * The constructor reads a FormattingSet from the key shape once. Each apply call builds a fresh
 * FormatToVis writer from the folder path and the three option flags, writes to the target shapes,
 * and then runs the optional layout callback. One overload formats a given list with the captured
 * set; the other expands the chosen shapes through a ShapeSelector and a selection scope, and
 * applies a caller-supplied set group by group.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;
using RalraTor.OrgChart.Visio.Format;

namespace RalraTor.OrgChart.Visio.View
{
    public class FormatApplier
    {
        /// <summary>
        /// Folder handed to every FormatToVis writer; it is stored as given and not checked here.
        /// </summary>
        private string _photoFolderPath;

        public FormattingSet FormatSet { get; private set; }
        public bool MatchSizes { get; set; }
        public bool FormatDisplayFields { get; set; }
        public bool FormatGraphicalAttributes { get; set; }
        /// <summary>
        /// Optional callback run after formatting, and null skips it. The first overload calls it
        /// once with the whole list; the second calls it once for each selection group.
        /// </summary>
        public Action<OwPositionShapes> PostFormattingLayoutAction { get; set; }

        public FormatApplier(OwPositionShape opshpKey, string photoFolderPath)
        {
            _photoFolderPath = photoFolderPath;
            MatchSizes = false;
            FormatDisplayFields = true;
            FormatGraphicalAttributes = true;
            PostFormattingLayoutAction = null;

            VisToFormat visToFormat = new VisToFormat(opshpKey.Shape);
            FormatSet = visToFormat.GetFormattingSet();
        }

        public void ApplyFormattingToShapes (OwPositionShapes opshps)
        {
            // FormatSet is null when the key shape yielded no formatting set. Nothing is written
            // then, and the layout callback is not run.
            if (FormatSet == null)
            {
                return;
            }
            FormatToVis setter = new FormatToVis(_photoFolderPath);
            setter.FormatGraphicalAttributes = FormatGraphicalAttributes;
            setter.FormatDisplayFields = FormatDisplayFields;
            setter.MatchSizes = MatchSizes;
            foreach (OwPositionShape opshp in opshps)
            {
                setter.SetToShape(opshp, FormatSet, MatchSizes); 
            }
            if (PostFormattingLayoutAction != null)
            {
                PostFormattingLayoutAction(opshps);
            }
        }

        public void ApplyFormattingToShapes(OwPositionShapes selectedPositionShapes, SelectionScope selscope, FormattingSet fmtset)
        {
            if (selectedPositionShapes == null)
            {
                return;
            }
            if (selectedPositionShapes.Count == 0)
            {
                return;
            }

            // The selection is created on the page of the first shape, so an empty list has to be
            // rejected above before each shape is added to it.
            Selection masterSel = selectedPositionShapes[0].Shape.ContainingPage.CreateEmptySelection();
            foreach (OwPositionShape opshp in selectedPositionShapes)
            {
                masterSel.Select(opshp.Shape);
            }
            ShapeSelector selector = new ShapeSelector(masterSel, selscope);
            var sels = selector.GetSelections();

            FormatToVis setter = new FormatToVis(_photoFolderPath);
            setter.FormatGraphicalAttributes = FormatGraphicalAttributes;
            setter.FormatDisplayFields = FormatDisplayFields;
            setter.MatchSizes = MatchSizes;
            
            foreach (Selection sel in sels)
            {
                OwPositionShapes posToFormat = OwPositionShapes.GetSelectedPositionShapes(sel);
                // This uses the fmtset argument rather than FormatSet, and passes false as the
                // third argument while the MatchSizes flag is still set on the writer.
                setter.SetToShapes(posToFormat, fmtset, false);
                if (PostFormattingLayoutAction != null)
                {
                    PostFormattingLayoutAction(posToFormat);
                }
            }
        }
    }

}
