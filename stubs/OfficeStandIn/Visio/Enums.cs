// Stand-in for the host program (Microsoft Visio), NOT the real Visio interop assembly.
// Enumerations the add-in passes to or compares with Visio. The numbers are this stand-in's own
// choice, except where the add-in's code fixes them (noted below); the three enums the add-in
// used to embed (VisConnectedShapesFlags, VisSelectMode, VisSelectionTypes) keep the numbers its
// Microsoft/Office/Interop/Visio/SelectionEnums.cs stated.
namespace Microsoft.Office.Interop.Visio
{
    /// <summary>ShapeSheet section numbers (stand-in numbering).</summary>
    public enum VisSectionIndices : short
    {
        visSectionObject = 1,
        visSectionCharacter = 2,
        visSectionParagraph = 3,
        visSectionProp = 5,
        visSectionUser = 6,
        visSectionHyperlink = 7,
        visSectionConnectionPts = 8,
        visSectionAction = 9,
        /// <summary>Geometry1; GeometryN is visSectionFirstComponent + N - 1.</summary>
        visSectionFirstComponent = 20,
    }

    /// <summary>Row numbers of the fixed rows (stand-in numbering; ShapeLayout 23 and PageLayout 24 and GlueInfo 17 are fixed by the add-in).</summary>
    public enum VisRowIndices : short
    {
        visRowCharacter = 0,
        visRowParagraph = 0,
        visRowXFormOut = 1,
        visRowXForm1D = 2,
        visRowFill = 3,
        visRowLine = 4,
        visRowText = 5,
        visRowPage = 6,
        visRowLock = 7,
        visRowMisc = 8,
        visRowEvent = 9,
        visRowTheme = 10,
        visRowGlue = 17,
        visRowShapeLayout = 23,
        visRowPageLayout = 24,
    }

    /// <summary>Cell (column) numbers inside a row (stand-in numbering; visSLORouteStyle = 10 is fixed by the add-in).</summary>
    public enum VisCellIndices : short
    {
        // XFormOut row
        visXFormPinX = 0,
        visXFormPinY = 1,
        visXFormWidth = 2,
        visXFormHeight = 3,
        visXFormLocPinX = 4,
        visXFormLocPinY = 5,
        visXFormAngle = 6,
        visXFormFlipX = 7,
        visXFormFlipY = 8,
        // XForm1D row
        visX1DBeginX = 0,
        visX1DBeginY = 1,
        visX1DEndX = 2,
        visX1DEndY = 3,
        // Fill row
        visFillForegnd = 0,
        visFillBkgnd = 1,
        visFillPattern = 2,
        visFillForegndTrans = 3,
        visFillBkgndTrans = 4,
        // Text block row
        visTxtBlkLeftMargin = 0,
        visTxtBlkRightMargin = 1,
        visTxtBlkTopMargin = 2,
        visTxtBlkBottomMargin = 3,
        visTxtBlkVerticalAlign = 4,
        // Page row
        visPageWidth = 0,
        visPageHeight = 1,
        // Shape layout row
        visSLORouteStyle = 10,
        // Character row
        visCharacterFont = 0,
        visCharacterColor = 1,
        visCharacterStyle = 2,
        visCharacterSize = 3,
        // Paragraph row
        visHorzAlign = 4,
        // Shape Data (Prop) rows
        visCustPropsValue = 0,
        visCustPropsPrompt = 1,
        visCustPropsLabel = 2,
        visCustPropsFormat = 3,
        visCustPropsSortKey = 4,
        visCustPropsType = 5,
        visCustPropsInvisible = 6,
        // User rows
        visUserValue = 0,
        visUserPrompt = 1,
        // Hyperlink rows
        visHLinkDescription = 0,
        visHLinkAddress = 1,
        visHLinkSubAddress = 2,
        visHLinkExtraInfo = 3,
        visHLinkInvalid = 8,
        // Connection point rows
        visCnnctX = 0,
        visCnnctY = 1,
        // Geometry vertex rows
        visX = 0,
        visY = 1,
    }

    /// <summary>Cell values (visPropTypeNumber = 2 is fixed by the add-in).</summary>
    public enum VisCellVals
    {
        visPropTypeString = 0,
        visPropTypeNumber = 2,
        visXFormResizeDontCare = 0,
        visXFormResizeScale = 1,
        visXFormResizeSpread = 2,
        visLOFlagsVisDecides = 0,
        visLOFlagsPlacable = 1,
        visLOFlagsRoutable = 2,
        visLOFlagsDont = 4,
    }

    /// <summary>
    /// Event code parts. The add-in adds them (visEvtDel + visEvtDoc etc.) into short constants, so
    /// those sums fit in a short and are distinct; visEvtAdd alone exceeds a short, as the add-in expects.
    /// </summary>
    public enum VisEventCodes
    {
        visEvtDoc = 2,
        visEvtPage = 4,
        visEvtShape = 8,
        visEvtDataRecordset = 64,
        visEvtMod = 0x2000,
        visEvtDel = 0x4000,
        visEvtAdd = 0x8000,
    }

    public enum VisExistsFlags : short
    {
        visExistsAnywhere = 0,
        visExistsLocally = 1,
    }

    public enum VisFromParts : short
    {
        visBegin = 1,
        visEnd = 2,
    }

    public enum VisGetSetArgs : short
    {
        visSetFormulas = 1,
        visSetBlastGuards = 2,
        visSetTestCircular = 4,
        visSetUniversalSyntax = 8,
    }

    public enum VisRowTags : short
    {
        visTagDefault = 0,
    }

    public enum VisSelectArgs : short
    {
        visDeselect = 1,
        visSelect = 2,
        visSubSelect = 3,
        visSelectAll = 4,
        visDeselectAll = 256,
    }

    public enum VisShapeTypes : short
    {
        visTypePage = 1,
        visTypeGroup = 2,
        visTypeShape = 3,
        visTypeForeignObject = 4,
        visTypeDoc = 5,
    }

    public enum VisSpatialRelationCodes : short
    {
        visSpatialContain = 1,
        visSpatialContainedIn = 2,
        visSpatialOverlap = 4,
        visSpatialTouching = 8,
    }

    public enum VisSpatialRelationFlags : short
    {
        visSpatialFrontToBack = 1,
        visSpatialIncludeGuides = 2,
        visSpatialIncludeHidden = 4,
        visSpatialIncludeDataGraphics = 8,
    }

    public enum VisStatCodes : short
    {
        visStatNormal = 0,
        visStatDeleted = 1,
    }

    /// <summary>Built-in UI commands passed to Application.DoCmd (stand-in numbering).</summary>
    public enum VisUICmds : short
    {
        visCmdSaveAsWeb = 1380,
        visCmdDataSelectDataForShapes = 2210,
    }

    /// <summary>Unit codes. The stand-in's batch GetResults always answers in internal units (inches, radians, indices).</summary>
    public enum VisUnitCodes
    {
        visNoCast = 1,
        visNumber = 2,
        visUnitsString = 3,
        visUnitsInches = 4,
        visUnitsPoint = 5,
        visUnitsColor = 6,
        visUnitsMM = 7,
        visUnitsCM = 8,
        visUnitsDeg = 9,
    }

    public enum VisBoundingBoxArgs : short
    {
        visBBoxUprightWH = 1,
        visBBoxUprightText = 2,
        visBBoxExtents = 4,
        visBBoxIncludeHidden = 0x10,
        visBBoxIncludeDataGraphics = 0x40,
    }

    // The next three keep the numbers stated in the add-in's former embedded copy.
    public enum VisConnectedShapesFlags
    {
        visConnectedShapesAllNodes = 0,
        visConnectedShapesIncomingNodes = 1,
        visConnectedShapesOutgoingNodes = 2,
    }

    public enum VisSelectMode
    {
        visSelModeSkipSuper = 0x100,
        visSelModeOnlySuper = 0x200,
        visSelModeSkipSub = 0x400,
        visSelModeOnlySub = 0x800,
    }

    public enum VisSelectionTypes
    {
        visSelTypeEmpty = 0,
        visSelTypeAll = 1,
        visSelTypeSingle = 2,
        visSelTypeByLayer = 3,
        visSelTypeByType = 4,
        visSelTypeByMaster = 5,
        visSelTypeByDataGraphic = 6,
        visSelTypeByRole = 7,
    }
}
