/*
 * Wraps one Visio shape that stands for an org chart position and exposes its ShapeSheet cells as
 * typed properties: keys, parent and dotted-line keys, sort value, layout style, expansion state,
 * and photo and grid flags. Property reads go straight to the wrapped shape's cells. Most writes
 * in the photo, grid, size and contract methods are queued into a caller-supplied MultiSetter
 * instead of being written at once. Children, assistants, superior and descendants come from
 * OwConnections on the same shape, not from the key cells. Photo updates take the image path from
 * shape data, resolve it against a folder, and then keep, replace or remove an imported picture
 * sub-shape.
 */
using Microsoft.Office.Interop.Visio;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View
{
    /// <summary>
    /// Holds the wrapped Visio shape through the base class as _visShp. Every property and method
    /// here reads or writes that shape's cells, or its sub-shapes and connections.
    /// </summary>
    public class OwPositionShape : OwShapeBase
    {
        /// <summary>
        /// Name of the hyperlink row that HasPagelink, LinkTargetPageName and RemoveHyperlink pass
        /// to HyperlinkBuilder, so all three work on the same link.
        /// </summary>
        public const string HyperlinkName = "owHyperlink";
        /// <summary>
        /// Class tag that IsPositionShape checks. It is also the master name used to fetch a
        /// missing layout-style row in the LayoutStyleObject setter.
        /// </summary>
        public const string OwClassName = "owPosition";
        /// <summary>
        /// Prefix for the names built by _getFieldShapeAndCellName, for example "owField03".
        /// </summary>
        private const string FieldRefPrefix = "owField";
        /// <summary>
        /// Public and mutable, so any code can change it. Its five entries match ShapeDataCellNames
        /// IsListMember, ListPosition, NoOutline, PicturePath and PhotoSize.
        /// </summary>
        public static List<string> ShapeDataIgnoreList = new List<string>()
        {
            "Prop.owIsListMember",
            "Prop.owListPosition",
            "Prop.owNoOutline",
            "Prop.owImageFilePath",
            "Prop.owPictureSize"
        };


        /// <summary>
        /// Maps a ConnectionPoints value to the connection-point row name on the position shape.
        /// Side points use "Middle" in the name, so Left gives "owMiddleLeft".
        /// </summary>
        public static string ConnectionPointName(ConnectionPoints cp)
        {
            switch (cp)
            {
                case ConnectionPoints.Top:
                    return "owTopCenter";
                case ConnectionPoints.TopLeft:
                    return "owTopLeft";
                case ConnectionPoints.TopRight:
                    return "owTopRight";
                case ConnectionPoints.Bottom:
                    return "owBottomCenter";
                case ConnectionPoints.BottomLeft:
                    return "owBottomLeft";
                case ConnectionPoints.BottomRight:
                    return "owBottomRight";
                case ConnectionPoints.Left:
                    return "owMiddleLeft";
                case ConnectionPoints.UpperLeft:
                    return "owUpperLeft";
                case ConnectionPoints.LowerLeft:
                    return "owLowerLeft";
                case ConnectionPoints.Right:
                    return "owMiddleRight";
                case ConnectionPoints.UpperRight:
                    return "owUpperRight";
                case ConnectionPoints.LowerRight:
                    return "owLowerRight";
                // Any value not listed falls back to the same name as Top, so an unmapped point
                // still resolves to a real row.
                default:
                    return "owTopCenter";
            }
        }

        #region Fields
        #endregion Fields

        #region Properties

        /// <summary>
        /// True when either photo flag cell is set. It does not check whether a picture sub-shape
        /// actually exists.
        /// </summary>
        public bool HasPhoto
        {
            get
            {
                bool isLeft = ShapeExtensions.ResultBoolOrFalse(_visShp, UserCellNames.IsPictureLeft);
                bool isRight = ShapeExtensions.ResultBoolOrFalse(_visShp, UserCellNames.IsPictureRight);
                return isLeft || isRight;
            }
        }
        public bool HasGridLeft
        {
            get
            {
                return ShapeExtensions.ResultBoolOrFalse(_visShp, UserCellNames.IsGridLeft);
            }
        }

        public bool HasGridRight
        {
            get
            {
                return ShapeExtensions.ResultBoolOrFalse(_visShp, UserCellNames.IsGridRight);
            }
        }

        /// <summary>
        /// Trims double quotes from the target page name before checking its length. A formula
        /// string such as "\"\"" therefore counts as no link, and only a non-blank page name makes
        /// this true.
        /// </summary>
        public bool HasPagelink
        {
            get
            {
                HyperlinkBuilder hb = new HyperlinkBuilder();
                string targetPageName = hb.GetTargetPageName(_visShp, HyperlinkName);
                targetPageName = targetPageName.Trim(new char[] { '"' });
                return targetPageName.Length > 0;
            }
        }

        /// <summary>
        /// Returns false for a shape with no wrapper target. Otherwise HyperlinkBuilder decides
        /// whether the link points back rather than down.
        /// </summary>
        public bool IsLinkReturnLink
        {
            get
            {
                if (_visShp == null) { return false; }
                HyperlinkBuilder hb = new HyperlinkBuilder();
                return hb.IsReturnLink(_visShp);
            }
        }

        public bool IsExpanded
        {
            get
            {
                return ShapeExtensions.ResultBoolOrFalse(_visShp, UserCellNames.IsExpanded);
            }
            // Writes 1 or 0 to the flag cell first. When the value is false and a page link
            // exists, the link is then removed, so a collapsed shape keeps no hyperlink to a
            // sub-page.
            set
            {
                int newVal = value ? 1 : 0;
                ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsExpanded, newVal);
                if (value == false && this.HasPagelink)
                {
                    RemoveHyperlink();
                }
            }
        }

        /// <summary>
        /// An expanded shape whose hyperlink goes to another page, and is not a return link,
        /// reports false here. Its expansion lives on that page, and IsExpandedOnSubpage reports it
        /// instead.
        /// </summary>
        public bool IsExpandedOnPage
        {
            get
            {
                bool isExpanded = ShapeExtensions.ResultBoolOrFalse(_visShp, UserCellNames.IsExpanded);
                if (isExpanded && (this.HasPagelink) && (!this.IsLinkReturnLink))
                {
                    return false;
                }
                else
                {
                    return isExpanded;
                }
            }
        }

        /// <summary>
        /// Depends only on a page link being present. It ignores the IsExpanded cell and the
        /// return-link check.
        /// </summary>
        public bool IsExpandedOnSubpage
        {
            get
            {
                return this.HasPagelink;
            }
        }

        /// <summary>
        /// Reads only the data-driven assistant flag. The User.owIsAsstFromUser cell named in
        /// UserCellNames is not consulted here.
        /// </summary>
        public bool IsAssistant
        {
            get
            {
                bool returnVal = ShapeExtensions.ResultBoolOrFalse(this._visShp, UserCellNames.IsAssistantFromData);
                if (returnVal)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True if either the X or the Y move lock cell reads true. A shape locked on one axis only
        /// still counts as locked.
        /// </summary>
        internal bool IsLocked
        {
            get
            {
                if (ShapeExtensions.ResultBoolOrFalse(this._visShp, "LockMoveX")) 
                { return true; }
                if (ShapeExtensions.ResultBoolOrFalse(this._visShp, "LockMoveY"))
                { return true; }
                return false;
            }
        }

        public string LinkTargetPageName
        {
            get
            {
                HyperlinkBuilder hb = new HyperlinkBuilder();
                return hb.GetTargetPageName(_visShp, HyperlinkName);
            }
        }

        public string OrgId
        {
            get
            {
                return ShapeExtensions.ResultStrOrNull(_visShp, "Prop.owKey");
            }
        }

        /// <summary>
        /// An empty Prop.owParentKey formula means no explicit parent. The parent key is then
        /// derived from this shape's own OrgId through Tools.WBS_GetParent; otherwise the cell's
        /// value is returned.
        /// </summary>
        public string IdReportsTo
        {
            get
            {
                string returnVal;
                if (_visShp["Prop.owParentKey"].Formula.Length == 0)
                {
                    returnVal = Tools.Tools.WBS_GetParent(this.OrgId);
                }
                else
                {
                    returnVal = ShapeExtensions.ResultStrOrNull(_visShp, "Prop.owParentKey");
                }
                return returnVal;
            }
        }

        public string IdDottedReports1
        {
            get
            {
                return ShapeExtensions.ResultStrOrNull(_visShp, "Prop.owDlr1");
            }
        }

        public string IdDottedReports2
        {
            get
            {
                return ShapeExtensions.ResultStrOrNull(_visShp, "Prop.owDlr2");
            }
        }

        public string IdDottedReports3
        {
            get
            {
                return ShapeExtensions.ResultStrOrNull(_visShp, "Prop.owDlr3");
            }
        }

        public string LayoutStyleString
        {
            get
            {
                return ShapeExtensions.ResultStrOrNull(_visShp, UserCellNames.LayoutStyle);
            }
        }

        /// <summary>
        /// The getter turns the stored style string into an object through LayoutStyles.
        /// </summary>
        public LayoutStyleBase LayoutStyleObject
        {
            get
            {
                string layoutStyleString = ShapeExtensions.ResultStrOrNull(_visShp, UserCellNames.LayoutStyle);
                return LayoutStyles.GetLayoutStyleObjectFromString(layoutStyleString);
            }
            // If the row exists, the style string is written wrapped in quotes as a string
            // formula, with FormulaForceU so a guarded cell is still overwritten. If the row is
            // missing, the whole row is copied from the first shape of the owPosition master in
            // the active document.
            set
            {
                string styleString = LayoutStyles.GetLayoutStyleString(value);
                if (ShapeExtensions.CellExistsAnywhereU(this._visShp, UserCellNames.LayoutStyle))
                {
                    _visShp[UserCellNames.LayoutStyle].FormulaForceU = ("\"" + styleString + "\"");
                }
                else
                {
                    //get cell from master
                    Master PositionMaster = this._visShp.Application.ActiveDocument.Masters[OwClassName];
                    Shape MasterShape = PositionMaster.Shapes[1];
                    CellExtensions.CopyRowToOtherShape(MasterShape, this._visShp, UserCellNames.LayoutStyle, false);
                }
            }
        }

        public string Name
        {
            get
            {
                return ShapeExtensions.ResultStrOrNull(_visShp, ShapeDataCellNames.Name);
            }
        }

        /// <summary>
        /// Returns an object whose type follows the Prop.owSortBy row type. Number rows yield a
        /// double and all others yield the string. Callers comparing sort values must therefore
        /// handle both types.
        /// </summary>
        public object SortValue
        {
            get
            {
                string returnVal = ShapeExtensions.ResultStrOrNull(_visShp, ShapeDataCellNames.SortBy);
                string shapeDataType = _visShp[ShapeDataCellNames.SortBy + ".Type"].Formula;
                // The .Type cell formula is compared with the numeric code of visPropTypeNumber
                // rendered as text, so a number-typed row matches only when its formula is exactly
                // that code.
                if (shapeDataType == ((short)VisCellVals.visPropTypeNumber).ToString())
                {
                    return _visShp[ShapeDataCellNames.SortBy].ResultIU; // the number itself, not its text: an empty one is 0
                }
                return returnVal;
            }
        }

        public string TabName
        {
            get
            {
                return ShapeExtensions.ResultStrOrNull(_visShp, ShapeDataCellNames.TabName);
            }
        }

        public int OrgLevel
        {
            get
            {
                return ShapeExtensions.ResultIntOrZero(this._visShp, "Prop.owLevel");
            }
        }

        public int DirectReportCt
        {
            get
            {
                return ShapeExtensions.ResultIntOrZero(_visShp, ShapeDataCellNames.DirectReportCt);
            }
        }

        public double PhotoSize
        {
            get
            {
                return ShapeExtensions.ResultIuOrZero(_visShp, ShapeDataCellNames.PhotoSize);
            }
        }

        /// <summary>
        /// Left wins when both flags are set. Right is returned only when the left flag is off and
        /// the right flag is on; with neither set the result is None.
        /// </summary>
        public PhotoDisplayPositions PhotoDisplayPosition
        {
            get
            {
                bool isLeft = ShapeExtensions.ResultBoolOrFalse(_visShp, UserCellNames.IsPictureLeft);
                bool isRight = ShapeExtensions.ResultBoolOrFalse(_visShp, UserCellNames.IsPictureRight);
                if ((isLeft == false) && (isRight == false))
                {
                    return PhotoDisplayPositions.None;
                }
                else
                {
                    if (isLeft == true)
                    {
                        return PhotoDisplayPositions.Left;
                    }
                    else
                    {
                        return PhotoDisplayPositions.Right;
                    }
                }

            }
        }

        public double GridSize
        {
            get
            {
                return ShapeExtensions.ResultIuOrZero(_visShp, ShapeDataCellNames.GridSize);
            }
        }

        /// <summary>
        /// Reuses PhotoDisplayPositions for the grid and follows the same rule as the photo: left
        /// takes precedence, and None means both grid flags are off.
        /// </summary>
        public PhotoDisplayPositions GridDisplayPosition
        {
            get
            {
                bool isLeft = ShapeExtensions.ResultBoolOrFalse(_visShp, UserCellNames.IsGridLeft);
                bool isRight = ShapeExtensions.ResultBoolOrFalse(_visShp, UserCellNames.IsGridRight);
                if ((isLeft == false) && (isRight == false))
                {
                    return PhotoDisplayPositions.None;
                }
                else
                {
                    if (isLeft == true)
                    {
                        return PhotoDisplayPositions.Left;
                    }
                    else
                    {
                        return PhotoDisplayPositions.Right;
                    }
                }

            }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Delegates to the base class check of the shape's class against "owPosition".
        /// </summary>
        public static bool IsPositionShape(Shape visShape)
        {
            return OwShapeBase.IsOwClass(visShape, OwClassName);
        }

        public OwPositionShape(Shape visShape) : base(visShape) { }

        /// <summary>
        /// Writes immediately rather than through a MultiSetter. Width and height each shrink to
        /// their stored minimum only when the matching User cell exists on the shape or its master;
        /// otherwise that dimension is left unchanged.
        /// </summary>
        public void Contract(bool collapseWidth, bool collapseHeight)
        {
            if ((collapseWidth == false) && (collapseHeight == false)) { return; }
            if ((collapseWidth) && (ShapeExtensions.CellExistsAnywhereU(_visShp, UserCellNames.NoWrapWidth)))
            {
                ShapeCellExtensions.Cell_Width(_visShp).ResultIU = _visShp[UserCellNames.NoWrapWidth].ResultIU;
            }
            if ((collapseHeight) && (ShapeExtensions.CellExistsAnywhereU(_visShp, UserCellNames.MinimumHeight)))
            {
                ShapeCellExtensions.Cell_Height(_visShp).ResultIU = _visShp[UserCellNames.MinimumHeight].ResultIU;
            }
        }

        /// <summary>
        /// The queued variant. Width is set to the no-wrap width value, but a value of zero (also
        /// returned when the cell is absent) skips the width change entirely.
        /// </summary>
        public void Contract(bool collapseWidth, bool collapseHeight, Microsoft.Office.Interop.Visio.VisioUtils.MultiSetter ms)
        {
            if ((collapseWidth == false) && (collapseHeight == false)) { return; }
            if (collapseWidth)
            {
                double newWidth = ShapeExtensions.ResultIuOrZero(_visShp, UserCellNames.NoWrapWidth);
                if (newWidth != 0)
                {
                    ShapeExtensions.SetResultIuIfDifferent(_visShp, "Width", newWidth, ms);
                }
            }
            // Height gets the formula "User.owMinHeight" rather than its current number, so after
            // the MultiSetter runs the height keeps tracking that cell.
            if ((collapseHeight) && (ShapeExtensions.CellExistsAnywhereU(_visShp, UserCellNames.MinimumHeight)))
            {
                string formula = UserCellNames.MinimumHeight;
                ms.AddFormula((short)_visShp.ID, Cells_SRC.Height, formula);
            }
        }

        /// <summary>
        /// Collects the positions at the far end of outbound solid-line connections that are
        /// flagged as assistants. Dotted-line reports and connections without a position at the
        /// other end are skipped.
        /// </summary>
        public OwPositionShapes GetAssistants()
        {
            OwPositionShapes assistants = new OwPositionShapes();
            OwConnections Conns = OwConnections.GetConnections(this);
            foreach (OwConnection conn in Conns)
            {
                if ((conn.Direction == OwConnection.ConnectionDirection.Out) && (conn.IsDottedLine == false)
                    && (conn.PositionAtOtherEnd != null) && (conn.PositionAtOtherEnd.IsAssistant))
                {
                    assistants.Add(conn.PositionAtOtherEnd);
                }
            }
            return assistants;
        }

        /// <summary>
        /// Outbound solid-line connections with a position at the other end become children. When
        /// includeAssistants is false, assistants are also excluded. The result follows the order
        /// OwConnections returns.
        /// </summary>
        public OwPositionShapes GetChildren(bool includeAssistants)
        {
            OwPositionShapes returnVal = new OwPositionShapes();
            OwConnections Conns = OwConnections.GetConnections(this);
            foreach (OwConnection conn in Conns)
            {
                if (conn.Direction == OwConnection.ConnectionDirection.Out)
                {
                    if (conn.IsDottedLine == false)
                    {
                        if (includeAssistants == true)
                        {
                            if (conn.PositionAtOtherEnd != null)
                            {
                                returnVal.Add(conn.PositionAtOtherEnd);
                            }
                        }
                        else
                        {
                            if ((conn.PositionAtOtherEnd != null) && (conn.PositionAtOtherEnd.IsAssistant == false))
                            {
                                returnVal.Add(conn.PositionAtOtherEnd);
                            }
                        }
                    }
                }
            }
            return returnVal;
        }

        public OwConnections GetConnections()
        {
            return OwConnections.GetConnections(this);
        }

        public OwConnections GetConnections(bool getInbound, bool getOutbound)
        {
            return OwConnections.GetConnections(this, getInbound, getOutbound);
        }

        public OwPositionShapes GetDescendants(bool includeSelf)
        {
            PositionShapeTreeNode tree = this.GetTree();
            return tree.GetAllPositionShapes(includeSelf);
        }

        /// <summary>
        /// Returns the other end of the first inbound solid-line connection found, which may itself
        /// be null. Returns null when no such connection exists. Any later inbound solid lines are
        /// ignored.
        /// </summary>
        public OwPositionShape GetSuperior()
        {
            OwConnections Conns = OwConnections.GetConnections(this);
            foreach (OwConnection conn in Conns)
            {
                if ((conn.Direction == OwConnection.ConnectionDirection.In) && (conn.IsDottedLine == false))
                {
                    return conn.PositionAtOtherEnd;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the tree rooted at this shape with a depth limit of Int16.MaxValue, 32767, so in
        /// practice the depth is not limited.
        /// </summary>
        public PositionShapeTreeNode GetTree()
        {
            return PositionShapeTreeNode.GetTreeFromPositionShape(this, true, Int16.MaxValue);
        }

        /// <summary>
        /// Resolves the image file, then leaves an unchanged image in place, replaces a changed
        /// one, or removes it. Unlike _removePhoto, the old sub-shape is deleted at once rather
        /// than collected for the caller. Any exception goes to HandleError instead of leaving this
        /// method.
        /// </summary>
        private void _loadPhoto(string filepath, Microsoft.Office.Interop.Visio.VisioUtils.MultiSetter ms, bool leftColumn)
        {
            Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.View.OwPositionShape._loadPhoto");
            try
            {
                Microsoft.Office.Interop.Visio.Shape imageShape = ShapeExtensions.GetSubshapeByNameSafe(_visShp, SubshapeNames.Image);
                bool hasImage = false;
                string imagePath = string.Empty;
                // An existing file with no directory part, such as "a.jpg", is made absolute
                // against the process's current directory. That full path is stored on the
                // sub-shape and compared on later runs.
                if (System.IO.File.Exists(filepath))
                {
                    imagePath = filepath;
                    if (string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(imagePath)))
                    {
                        imagePath = System.IO.Path.Combine(System.Environment.CurrentDirectory, imagePath);
                    }
                    hasImage = true;
                }
                else if (string.IsNullOrEmpty(filepath) == false)
                {
                    Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.View.OwPositionShape._loadPhoto: using default photo");
                    imagePath = TelroRio.DefaultImageFilePath;
                    if (System.IO.File.Exists(imagePath))
                    {
                        hasImage = true;
                    }
                }
                short masterShapeId = (short)_visShp.ID;
                // With no usable image, the existing picture is deleted and both photo flags are
                // queued to 0.
                if (hasImage == false)
                {
                    if (imageShape != null)
                    {
                        imageShape.Delete();
                    }
                    ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsPictureLeft, 0, ms);
                    ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsPictureRight, 0, ms);
                    return;
                }
                //we have an image. Is the image in the master object newer than the one on the page?
                bool imageIsNew = true;
                FileInfo fi = new FileInfo(imagePath);
                // The file's last write time, formatted to the second, is stored in the
                // sub-shape's Data2. Comparing this text with Data2 detects a file replaced at the
                // same path.
                string newDate = fi.LastWriteTime.ToString("yyyy.MM.dd HH.mm.ss");
                if (imageShape != null)
                {
                    // Both the stored full path in Data1 and the date text are compared
                    // case-insensitively. Only a match on both keeps the existing picture.
                    if (fi.FullName.ToLower() == imageShape.Data1.ToLower())
                    {
                        //the new file is the same as the one on the page now
                        if (newDate.ToLower() == (imageShape.Data2 ?? string.Empty).ToLower())
                        {
                            //file on the page has the same modification date as the one we are trying to import, so leave it.
                            imageIsNew = false;
                        }
                    }
                }
                // The image is unchanged, so only the column flags are queued, setting exactly one
                // of the two to 1 according to leftColumn.
                if (imageIsNew == false)
                {
                    if (leftColumn)
                    {
                        ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsPictureLeft, 1, ms);
                        ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsPictureRight, 0, ms);
                    }
                    else
                    {
                        ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsPictureLeft, 0, ms);
                        ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsPictureRight, 1, ms);
                    }
                    return;
                }
                //We are importing a new image, or the file was changed since the page was saved. We need to add the pix and pin properties to the formula.
                Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.View.OwPositionShape._loadPhoto: using newer image");

                if (imageShape != null)
                {
                    imageShape.Delete();
                }
                Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.View.OwPositionShape._loadPhoto: before _visShp.Import of " + filepath);
                // Imports the file as a sub-shape of the position. The sub-shape is then named and
                // given the full path and write time that the next call compares against.
                imageShape = this._visShp.Import(imagePath);
                Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.View.OwPositionShape._loadPhoto: after _visShpImport, count is " + this._visShp.Application.ActiveWindow.Selection.Count);

                if (imageShape != null)
                {
                    imageShape.Name = SubshapeNames.Image;
                    imageShape.Data1 = fi.FullName;
                    imageShape.Data2 = newDate;
                }

                short imageShapeId = (short)imageShape.ID;
                ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsPictureLeft, (leftColumn ? 1 : 0), ms);
                ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsPictureRight, (leftColumn ? 0 : 1), ms);
                // Height-to-width ratio of the imported picture, for example 3 high by 2 wide
                // gives 1.5. A width of 0 leaves the ratio at 1.0, which avoids a division by
                // zero.
                double w = ShapeCellExtensions.Cell_Width(imageShape).ResultIU;
                double h = ShapeCellExtensions.Cell_Height(imageShape).ResultIU;
                double hToWRatio = 1.0;
                if (w != 0) { hToWRatio = h / w; }
                ms.AddResult(masterShapeId, Cells_SRC.UserValue(_visShp[UserCellNames.PictureAspectWtoH].Row), hToWRatio);
                // The local pin goes to the top-left corner (x 0, y Height). Position and size are
                // then tied by formula to the parent's owPictureLoc and owPictureSize point cells.
                // For parent ID 12 the X pin is "PNTX(Sheet.12!User.owPictureLoc)", so the picture
                // moves and resizes with those cells.
                ms.AddFormula(imageShapeId, Cells_SRC.LocPinX, "0");
                ms.AddFormula(imageShapeId, Cells_SRC.LocPinY, "Height");
                ms.AddFormula(imageShapeId, Cells_SRC.PinX, "PNTX(Sheet." + masterShapeId + "!" + UserCellNames.PictureLoc + ")");
                ms.AddFormula(imageShapeId, Cells_SRC.PinY, "PNTY(Sheet." + masterShapeId + "!" + UserCellNames.PictureLoc + ")");
                ms.AddFormula(imageShapeId, Cells_SRC.Width, "PNTX(Sheet." + masterShapeId + "!" + UserCellNames.PictureSize + ")");
                ms.AddFormula(imageShapeId, Cells_SRC.Height, "PNTY(Sheet." + masterShapeId + "!" + UserCellNames.PictureSize + ")");
            }
            catch (Exception ex)
            {
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.View.OwPositionShape._loadPhoto", ex);
            }
        }
        
        /// <summary>
        /// Only sets the grid column flags, exactly one to 1 according to leftColumn. No sub-shape
        /// is created or imported.
        /// </summary>
        private void _loadGrid(Microsoft.Office.Interop.Visio.VisioUtils.MultiSetter ms, bool leftColumn)
        {
            Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.View.OwPositionShape._loadGrid");
            try
            {
                ShapeExtensions.SetResultIuIfDifferent(this._visShp, UserCellNames.IsGridLeft, (leftColumn ? 1 : 0), ms);
                ShapeExtensions.SetResultIuIfDifferent(this._visShp, UserCellNames.IsGridRight, (leftColumn ? 0 : 1), ms);
                
            }
            catch (Exception ex)
            {
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.View.OwPositionShape._loadPhoto", ex);
            }
        }

        /// <summary>
        /// Removes the owHyperlink row through HyperlinkBuilder. The IsExpanded setter calls this
        /// when collapsing a shape that has a page link.
        /// </summary>
        public void RemoveHyperlink()
        {
            HyperlinkBuilder hb = new HyperlinkBuilder();
            hb.RemoveLink(_visShp, HyperlinkName, false);
        }

        /// <summary>
        /// Adds the picture sub-shape to the caller's shpsToDelete list instead of deleting it
        /// here. Both photo flags are queued to 0.
        /// </summary>
        private void _removePhoto(Microsoft.Office.Interop.Visio.VisioUtils.MultiSetter ms, List<Shape> shpsToDelete)
        {
            Microsoft.Office.Interop.Visio.Shape imageShape = ShapeExtensions.GetSubshapeByNameSafe(_visShp, SubshapeNames.Image);
            if (imageShape != null)
            {
                shpsToDelete.Add(imageShape);
            }
            ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsPictureLeft, 0, ms);
            ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsPictureRight, 0, ms);
        }

        private void _removeGrid(Microsoft.Office.Interop.Visio.VisioUtils.MultiSetter ms)
        {
            ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsGridLeft, 0, ms);
            ShapeExtensions.SetResultIuIfDifferent(_visShp, UserCellNames.IsGridRight, 0, ms);
        }

        /// <summary>
        /// Writes width and height directly and ignores User.owMinHeight, unlike the MultiSetter
        /// overload.
        /// </summary>
        public void SetSize(double width,double height)
        {
            ShapeCellExtensions.Cell_Width(_visShp).ResultIU = width;
            ShapeCellExtensions.Cell_Height(_visShp).ResultIU = height;
        }

        /// <summary>
        /// Width is queued as a plain value. When the min-height cell exists, height is queued as a
        /// formula taking the larger of the requested height and User.owMinHeight. For example,
        /// height 1.5 gives "SETATREFEVAL(MAX(SETATREFEXPR(1.5),User.owMinHeight))", which keeps
        /// the requested value inside SETATREFEXPR.
        /// </summary>
        public void SetSize(double width, double height, Microsoft.Office.Interop.Visio.VisioUtils.MultiSetter ms)
        {
            ms.AddResult((short)_visShp.ID, Cells_SRC.Width, width);
            if (ShapeExtensions.CellExistsAnywhereU(this._visShp, "User.owMinHeight"))
            {
                // Invariant formatting keeps the decimal point a dot, so the formula parses under
                // any locale.
                string inString = SystemExtensions.ToStringInvariant(height);
                string formula = "SETATREFEVAL(MAX(SETATREFEXPR(" + inString + "),User.owMinHeight))";
                ms.AddFormula((short)_visShp.ID, Cells_SRC.Height, formula);
            }
            else
            {
                ms.AddResult((short)_visShp.ID, Cells_SRC.Height, height);
            }
        }

        /// <summary>
        /// Reads the image path from shape data. An empty path removes the photo. When both photo
        /// flags are 0, nothing is done, so the flags decide whether a photo is shown at all. Any
        /// exception goes to HandleError.
        /// </summary>
        public void UpdatePhoto(string photoFolderPath, Microsoft.Office.Interop.Visio.VisioUtils.MultiSetter ms, List<Shape> shpsToDelete)
        {
            Tools.Tools.TraceMessage(Tools.Tools.enumTraceLevel.Detailed, "Visio.View.OwPositionShape.UpdatePhoto");
            try
            {
                string photoFilePath = ShapeExtensions.ResultStrOrNull(_visShp, ShapeDataCellNames.PicturePath);
                if (string.IsNullOrEmpty(photoFilePath))
                {
                    _removePhoto(ms, shpsToDelete);
                    return;
                }
                double currentLeft = _visShp["User.owIsPictureLeft"].ResultIU;
                double currentRight = _visShp["User.owIsPictureRight"].ResultIU;
                if ((currentLeft == 0) && (currentRight == 0))
                {
                    //nothing to do, don't import photo.
                    return;
                }
                string photoFilePathWithFolder = photoFilePath;
                // Only a path that does not exist as given is joined to photoFolderPath, for
                // example "photos" and "a.jpg" give "photos\a.jpg". Path.Combine returns an
                // absolute second argument unchanged. An empty folder leaves the path as is.
                if (System.IO.File.Exists(photoFilePathWithFolder) != true)
                {
                    if (string.IsNullOrEmpty(photoFolderPath))
                    {
                        //do nothing
                    }
                    else
                    {
                        photoFilePathWithFolder = System.IO.Path.Combine(photoFolderPath, photoFilePathWithFolder);
                    }
                }
                // The right column is used whenever the right flag is nonzero, for example left 1
                // and right 1 gives the right column. Otherwise the left column is used.
                bool leftColumn = true;
                if (currentRight != 0)
                {
                    leftColumn = false;
                }
                _loadPhoto(photoFilePathWithFolder, ms, leftColumn);
            }
            catch (Exception ex)
            {
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, "Visio.View.OwPositionShape.UpdatePhoto", ex);
            }

        }
        #endregion Methods

        #region Nested Types - Constants
        /// <summary>
        /// Names of the sub-shapes inside a position shape. Image is the name _loadPhoto gives the
        /// imported picture and then searches for on later calls.
        /// </summary>
        public static class SubshapeNames
        {
            public const string Background = "owBackground";
            public const string Image = "owPicture";
            public const string LeftColumn = "owLeftColumn";
            public const string RightColumn = "owRightColumn";
        }

        /// <summary>
        /// Names of the User cells the properties and methods read and write. PictureAspectWtoH
        /// names the cell that _loadPhoto fills with height divided by width.
        /// </summary>
        public static class UserCellNames
        {
            public const string OwClass = "User.owClass";
            public const string IsPictureLeft = "User.owIsPictureLeft";
            public const string IsPictureRight = "User.owIsPictureRight";
            public const string IsExpanded = "User.owIsExpanded";
            public const string PictureLoc = "User.owPictureLoc";
            public const string PictureSize = "User.owPictureSize";
            public const string PictureAspectWtoH = "User.owPictureHeightToWidth";
            public const string MinimumHeight = "User.owMinHeight";
            public const string NoWrapWidth = "User.owNoWrapWidth";
            public const string LayoutStyle = "User.owLayoutStyle";
            public const string UnusedField = "User.owUnusedField";
            public const string IsAssistantFromData = "User.owIsAsstFromData";
            public const string IsAssistantFromUser = "User.owIsAsstFromUser";
            public const string IsGridLeft = "User.owIsGridLeft";
            public const string IsGridRight = "User.owIsGridRight";
        }

        /// <summary>
        /// Names of the shape data (Prop) rows. The trailing comments record each row's type and
        /// whether it is required.
        /// </summary>
        public static class ShapeDataCellNames
        {
            public const string OrgLevel = "Prop.owLevel"; //number; required; level in org (0 is highest)
            public const string DirectReportCt = "Prop.owDirectReportCt";
            public const string SubCt = "Prop.owSubordinateCt"; //number; required; count of subordinates (including all levels)
            public const string OrgId = "Prop.owKey"; //text; required; must be unique
            public const string Name = "Prop.owName"; //text; required; display name for position
            public const string DottedReport1 = "Prop.owDlr1"; //text; optional; key of superior which this position has a dotted line to
            public const string DottedReport2 = "Prop.owDlr2"; //text; optional; key of second superior which this position has a dotted line to
            public const string DottedReport3 = "Prop.owDlr3"; //text; optional; key of third superior which this position has a dotted line to
            public const string SortBy = "Prop.owSortBy"; //text; required; sortby value for positions reporting to this position.
            public const string OrgReportsToId = "Prop.owParentKey"; //text; required; position key that this position reports to
            public const string PicturePath = "Prop.owImageFilePath"; //text; optional; path to image file for any transformation step that may need to read file to determine transform width/height
            public const string TabName = "Prop.owTabName"; //optional; text; 
            public const string DefaultField2 = "Prop.owDefaultField2"; //optional; text; to be displayed in DefaultField02
            public const string DefaultField3 = "Prop.owDefaultField3"; //optional;text; to be displayed in DefaultField03
            public const string PositionType = "Prop.owPositionType"; //optional; text; to indicate what type of position this is - used by transform step to alter fields displayed.
            public const string ReportsToName = "Prop.owReportsToName"; //optional; text; name of supervisor
            public const string IsListMember = "Prop.owIsListMember"; //optional; text; on or off; used by transform step to add field footer
            public const string ListPosition = "Prop.owListPosition"; //optional; text; starts with 0; used by transform step to create chevron headers and footers;
            public const string NoOutline = "Prop.owNoOutline"; //optional; text; used to indicate that this position should not have an outline - eg background position behind connector.
            public const string PhotoSize = "Prop.owPictureSize"; //number; optional; if not set, default is used
            public const string GridSize = "Prop.owGridSize"; //number; optional; if not set, default is used
            public const string GridRow = "Prop.owGridRow"; //number; optional; if not set, default is used
            public const string GridColumn = "Prop.owGridColumn"; //number; optional; if not set, default is used
            public const string GridColor = "Prop.owGridColor"; //text; optional; if not set, default is used
            public const string GridUseColor = "Prop.owGridUseColor"; //text; optional; if not set, default is used
            /// <summary>
            /// Returns the label of a shape data row. Results are cached by upper-cased row name,
            /// so "prop.owname" and "Prop.owName" share one entry. Labels are read from the first
            /// shape of the document's "Position" master. Rows not found there return an empty
            /// string and are not cached, so they are looked up again on every call.
            /// </summary>
            public static string LabelFromName(Microsoft.Office.Interop.Visio.Document thisDocument, string thisRowName)
            {
                //don't count on having a position shape instantiated - can be called from application level and look up master.
                string returnVal = string.Empty;
                if (nameLabelMap.ContainsKey(thisRowName.ToUpper()))
                {
                    returnVal = nameLabelMap[thisRowName.ToUpper()];
                }
                else
                {
                    Microsoft.Office.Interop.Visio.Master PositionMaster = thisDocument.Masters["Position"];
                    Microsoft.Office.Interop.Visio.Shape MasterShape = PositionMaster.Shapes[1];
                    if (ShapeExtensions.CellExistsAnywhere(MasterShape, thisRowName))
                    {
                        returnVal = CellExtensions.ResultString(MasterShape[thisRowName + ".Label"]);
                        nameLabelMap.Add(thisRowName.ToUpper(), returnVal);
                    }
                }
                return returnVal;
            }

            /// <summary>
            /// Static and keyed only by row name, so a label cached from one document is returned
            /// for every document in the same process.
            /// </summary>
            private static Dictionary<string, string> nameLabelMap = new Dictionary<string, string>();
        }

        #endregion Nested Types - Constants

        #region Nested Types - Support
        /// <summary>
        /// Formats the index with at least two digits: 3 gives "owField03", 12 gives "owField12",
        /// and 123 gives "owField123".
        /// </summary>
        private string _getFieldShapeAndCellName(int index)
        {
            return FieldRefPrefix + index.ToString("00");
        }

        #endregion Nested Types - Support

    }
}
