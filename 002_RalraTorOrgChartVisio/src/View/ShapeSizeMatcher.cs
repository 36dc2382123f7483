/*
 * Makes shapes on the same org level the same size. Shapes are grouped by level: for a Visio
 * selection the level comes from Prop.owLevel, and for position shapes it comes from OrgLevel.
 * Each group tracks its largest width and height. A bottom-up pass then raises each level's maxima
 * to at least those of the deeper levels. Finally, any shape whose width or height differs from
 * its level's maximum by more than 0.01 is resized. Screen updates are turned off during the work
 * and turned back on on both the success and the error path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View {
    using Visio = Microsoft.Office.Interop.Visio;

    public class ShapeSizeMatcher {

        /// <summary>
        /// _levels is rebuilt on every MatchSizes call.
        /// </summary>
        private ShapeLevels _levels;

        public ShapeSizeMatcher() { }

        public void MatchSizes(Visio.Selection visSel) {
            if (visSel == null) return;
            if (visSel.Count < 1) return;

            try {
                visSel.Application.ShowChanges = false;
                _levels = new ShapeLevels(visSel);
                // The bottom-up pass must finish before resizing, so that each level's maxima are
                // final.
                _levels.OrderShapeLevelsWithBottomUpSizing();

                foreach (var sl in _levels) {
                    _matchShapeSizesForLevel(sl);
                }

                visSel.Application.ShowChanges = true;
            } catch (Exception ex) {
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Vew.ShapeSizeMatcher.MatchSizes", ex);
                visSel.Application.ShowChanges = true;
            }
        }

        public void MatchSizes(OwPositionShapes opshps) {
            if (opshps == null) return;
            if (opshps.Count == 0) return;

            try {
                // The Application is reached through the first shape only.
                opshps[0].Shape.Application.ShowChanges = false;
                _levels = new ShapeLevels(opshps);
                _levels.OrderShapeLevelsWithBottomUpSizing();

                foreach (var sl in _levels) {
                    _matchShapeSizesForLevel(sl);
                }
                opshps[0].Shape.Application.ShowChanges = true;
            } catch (Exception ex) {
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.Vew.ShapeSizeMatcher.MatchSizes", ex);
                opshps[0].Shape.Application.ShowChanges = true;
            }
        }

        private void _matchShapeSizesForLevel(ShapeLevel sl) {
            foreach (Visio.Shape shp in sl.Selection) {
                var width = shp.Cell_Width().ResultIU;
                var height = shp.Cell_Height().ResultIU;
                // The 0.01 tolerance, in internal units, skips writes to shapes that are already
                // close. For example, width 1.995 against a maximum of 2.0 is left unchanged.
                if (Math.Abs(width - sl.MaxWidth) > 0.01) {
                    shp.Cell_Width().ResultIU = sl.MaxWidth;
                }
                if (Math.Abs(height - sl.MaxHeight) > 0.01) {
                    shp.Cell_Height().ResultIU = sl.MaxHeight;
                }
            }
        }

        internal class ShapeLevels : List<ShapeLevel> {
            /// <summary>
            /// Shapes whose level text does not parse share this level. Because it is negative, the
            /// bottom-up pass never grows it or takes values from it.
            /// </summary>
            private const int NonNumericLevelIndex = Int32.MinValue;
            internal ShapeLevel NonNumericLevel { get { return _getLevel(NonNumericLevelIndex); } }

            internal ShapeLevels(Visio.Selection visSel) {
                _analyze(visSel);
            }

            internal ShapeLevels(OwPositionShapes opshps) {
                _analyze(opshps);
            }

            /// <summary>
            /// Example: levels 0, 1 and 2 with max widths 3, 2 and 2.5. Walking 2, 1, 0: level 2
            /// keeps 2.5, level 1 becomes 2.5, and level 0 stays 3. Each level ends up at least as
            /// large as every deeper non-negative level.
            /// </summary>
            internal void OrderShapeLevelsWithBottomUpSizing() {
                ShapeLevel finallvl = null;
                foreach (ShapeLevel sl in this.OrderByDescending(l => l.Level)) {
                    // bypass the non-numeric and other 'negative' levels
                    if (sl.Level >= 0) {
                        if (finallvl != null) {
                            sl.MaxWidth = Math.Max(sl.MaxWidth, finallvl.MaxWidth);
                            sl.MaxHeight = Math.Max(sl.MaxHeight, finallvl.MaxHeight);
                        }
                        finallvl = sl;
                    }
                }
            }

            private void _analyze(Visio.Selection sel) {
                foreach (Visio.Shape shp in sel) {
                    var sl = _getLevel(shp);
                    if (sl != null) sl.AddShape(shp);
                }
            }

            private void _analyze(OwPositionShapes opshps) {
                foreach (OwPositionShape ops in opshps) {
                    var sl = _getLevel(ops);
                    if (sl != null) sl.AddShape(ops);
                }
            }

            /// <summary>
            /// This creates the level on first use, so it never returns null and every position
            /// shape is sized.
            /// </summary>
            private ShapeLevel _getLevel(OwPositionShape ops) {
                foreach (var sl in this) {
                    if (sl.Level == ops.OrgLevel) return sl;
                }
                var newsl = new ShapeLevel(ops.OrgLevel);
                Add(newsl);
                return newsl;
            }

            /// <summary>
            /// Returns null only when the shape has no Prop.owLevel, so such shapes are ignored. A
            /// value like "2.7" truncates to level 2, and null or non-numeric text falls into
            /// NonNumericLevelIndex.
            /// </summary>
            private ShapeLevel _getLevel(Visio.Shape shp) {
                if (shp.get_CellExistsAnywhereU("Prop.owLevel") == false) return null;

                string lvlStr = shp.ResultStrOrNull("Prop.owLevel");
                double dbl;
                int lvlint;
                if (double.TryParse(lvlStr, out dbl)) lvlint = (int)dbl;
                else lvlint = NonNumericLevelIndex;
                
                var sl = _getLevel(lvlint);
                if (null == sl) {
                    sl = new ShapeLevel(lvlint);
                    this.Add(sl);
                }
                return sl;
            }

            private ShapeLevel _getLevel(int lvl) {
                foreach (var sl in this) {
                    if (sl.Level == lvl) return sl;
                }
                return null;
            }
        }

        internal class ShapeLevel {

            internal Visio.Selection Selection { get; private set; }
            /// <summary>
            /// Selection indexes are 1-based, so Selection[1] is the first shape added.
            /// </summary>
            internal Visio.Page Page { get { return (Selection == null) ? null : Selection[1].ContainingPage; } }
            internal int Level { get; private set; }
            /// <summary>
            /// The maxima start at 0 and only grow as shapes are added.
            /// </summary>
            internal double MaxWidth { get; set; }
            internal double MaxHeight { get; set; }

            internal ShapeLevel(int lvl) {
                this.Level = lvl;
            }

            internal void AddShape(OwPositionShape ops) {
                double width = ops.Shape.Cell_Width().ResultIU;
                double height = ops.Shape.Cell_Height().ResultIU;
                MaxWidth = Math.Max(MaxWidth, width);
                MaxHeight = Math.Max(MaxHeight, height);

                // The selection is created from the first shape's page, and later shapes are
                // selected into it.
                if (Selection == null) Selection = ops.Shape.ContainingPage.CreateEmptySelection();
                Selection.Select(ops.Shape);
            }

            internal void AddShape(Visio.Shape shp) {
                double width = shp.Cell_Width().ResultIU;
                double height = shp.Cell_Height().ResultIU;
                MaxWidth = Math.Max(MaxWidth, width);
                MaxHeight = Math.Max(MaxHeight, height);

                if (Selection == null) Selection = shp.ContainingPage.CreateEmptySelection();
                Selection.Select(shp);
            }
        }

    }
}
