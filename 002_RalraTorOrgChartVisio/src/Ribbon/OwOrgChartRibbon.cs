/*
 * Supplies the Office ribbon and backstage for an org-chart add-in. Office gets the ribbon XML
 * from an embedded resource through GetCustomUI and hands over the ribbon object in Ribbon_Load.
 * It then calls the public get and on callbacks with a control id to fetch labels, tips, images,
 * visibility and pressed states, and to report clicks. Most actions go on to the TelroRio object
 * held in OwApp, and most of them return early while it is unset. A few fields hold tab
 * visibility, the format-painter flag and the layout gallery; code that changes one of them calls
 * InvalidateControl so Office asks the matching getter again.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Windows;
using RalraTor.OrgChart.Tools;
using RalraTor.OrgChart.Visio.View;
using Office = Microsoft.Office.Core;
using RalraTor.OrgChart.Visio.UI;

namespace RalraTor.OrgChart.Visio.Ribbon {
  /// <summary>
  /// COM visibility lets Office reach the IRibbonExtensibility members and the public callback
  /// methods through COM.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  public class OwOrgChartRibbon : Office.IRibbonExtensibility {

    /// <summary>
    /// GetTarget returns this in place of a link target while no TelroRio object is attached.
    /// </summary>
    private const string _notLoadedMessage = "";

    /// <summary>
    /// Set in Ribbon_Load and null before it, so the methods that invalidate controls mostly check
    /// it first.
    /// </summary>
    private Office.IRibbonUI _ribbon;
    /// <summary>
    /// Attached from outside through OwApp; while it is null, many callbacks return a fallback
    /// value and GetResourceImage returns no image.
    /// </summary>
    private TelroRio _owApp;
    /// <summary>
    /// Holds the gallery entries, whose index order is also the order shown in the gallery; built
    /// by _initLayoutGalleryData.
    /// </summary>
    private GalleryDataSet _layoutGalleryData;
    /// <summary>
    /// Keeps _initLayoutGalleryData from building the entries more than once, even though both
    /// Ribbon_Load and ActivateMainOrgchartTab call it.
    /// </summary>
    private bool _layoutGalleryInitialized;
    /// <summary>
    /// Read back by GetTabVisible and written only by SetMainTabVisibility.
    /// </summary>
    private bool _showMainTab;
    /// <summary>
    /// GetImage reads this to choose between the busy icon and the normal icon for the default
    /// clone button.
    /// </summary>
    private bool _isFormatPainterOn;

    public TelroRio OwApp {
      get { return _owApp; }
      set { _owApp = value; }
    }
    /// <summary>
    /// Passed unchanged to ChangeLicense when the backstage license button is clicked.
    /// </summary>
    public bool UsingLicenseKeyCheck { get; set; }

    public OwOrgChartRibbon() {
      GetCustomUI(string.Empty);
    }
    /// <summary>
    /// Stores the flag and invalidates the tab so Office calls GetTabVisible again. If no ribbon
    /// has been loaded yet, the request is dropped and the flag is not stored. Activation runs in
    /// its own try, so a failure there leaves the visibility change in place. All exceptions are
    /// swallowed.
    /// </summary>
    public void SetMainTabVisibility(bool isVisible) {
      try {
        if (_ribbon == null) { return; }
        _showMainTab = isVisible;
        _ribbon.InvalidateControl("owMainTab");
        if (isVisible) {
          try {
            _ribbon.ActivateTab("owMainTab");
          }
          catch { }
        }
      }
      catch { }
    }
    /// <summary>
    /// Invalidating the default clone button makes Office call GetImage again, which then picks the
    /// busy or normal icon from the flag stored here.
    /// </summary>
    public void SetFormatPainter(bool isOn) {
      _isFormatPainterOn = isOn;
      _ribbon.InvalidateControl("owFormatCloneDefault");
    }

    #region IRibbonExtensibility Members

    /// <summary>
    /// The ribbonID argument is ignored, so the same XML serves every ribbon; GetResourceText
    /// matches the name case-insensitively and yields null if no such resource exists.
    /// </summary>
    public string GetCustomUI(string ribbonID) {
      return GetResourceText("RalraTor.OrgChart.Visio.Ribbon.OwOrgChartRibbon.xml");
    }

    #endregion

    #region Ribbon callbacks
    #region Callbacks
    /// <summary>
    /// The ribbon must be stored before SetMainTabVisibility runs, because that method does nothing
    /// while _ribbon is null. After that the tab is shown and the gallery is built.
    /// </summary>
    public void Ribbon_Load(Office.IRibbonUI ribbonUI) {
      _ribbon = ribbonUI;
      SetMainTabVisibility(true);
      _initLayoutGalleryData();
    }
    /// <summary>
    /// Building the gallery is a no-op after the first run, so calling this repeatedly only shows
    /// and activates the tab again.
    /// </summary>
    public void ActivateMainOrgchartTab() {
      if (_ribbon == null) { return; }
      _initLayoutGalleryData();
      SetMainTabVisibility(true);
    }
    public void HideMainOrgchartTab() {
      try {
        if (_ribbon == null) { return; }
        SetMainTabVisibility(false);
      }
      catch { }
    }
    /// <summary>
    /// Every control asking through this callback is enabled.
    /// </summary>
    public bool GetEnabled(Office.IRibbonControl control) {
      return true;
    }
    public bool GetTabVisible(Office.IRibbonControl control) {
      return _showMainTab;
    }
    /// <summary>
    /// Only the debug group is hidden; any other id is visible.
    /// </summary>
    public bool GetVisible(Office.IRibbonControl control) {
      switch (control.Id) {
        case "groupDebug":
          return false;
        default:
          return true;
      }
    }
    public bool GetBackstageVisible(Office.IRibbonControl control) {
      return true;
    }
    /// <summary>
    /// Only the getting-started link resolves to a file under the add-in folder; every other id
    /// gets the same fixed web address.
    /// </summary>
    public string GetTarget(Office.IRibbonControl control) {
      if (_owApp == null) { return _notLoadedMessage; }
      switch (control.Id) {
        case "owNewToVisLnk2":
          return Path.Combine(_owApp.AddinPath, @"Help\Getting Started Guide.pdf");
        default:
          return "http://www.product-site.example";
      }
    }
    public string GetDescription(Office.IRibbonControl control) {
      switch (control.Id) {
        case "owBackstageHelp":
          return Resource.GetText_owBackstageHelp_Description;
        default:
          return string.Empty;
      }
    }
    public string GetText(Office.IRibbonControl control) {
      switch (control.Id) {
        case "owMainTab":
          // TryParse sets visioVer to 0 when parsing fails, so the initial 14 never decides the
          // outcome. Traces: "15.0" parses to 15 and gives the alternate caption; "14.0" or an
          // unparsable string falls through to the standard caption. The invariant culture keeps
          // the decimal point parsing the same on every user locale.
          double visioVer = 14;
          if (_owApp != null) {
            if (double.TryParse(_owApp.VisApp.Version, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out visioVer)) {
              if (visioVer >= 15.0) {
                return Resource.GetText_owMainTab_Visio2013;
              }
            }
          }
          return Resource.GetText_owMainTab;
        case "owBackstageInstallInfo":
          // With no app attached, the base directory of the current app domain is shown instead of
          // the add-in path.
          if (_owApp == null) { return System.AppDomain.CurrentDomain.BaseDirectory; }
          return _owApp.AddinPath;
        case "owDaysRemainingValue":
          if (_owApp == null) { return string.Empty; }
          int days = _owApp.DaysRemaining;
          // A value of -1 shows the unlimited text; any other value is printed as is, so 30
          // becomes "30".
          if (days == -1) { return Resource.GetText_owDaysRemainingValue_Unlimited; }
          return days.ToString();
        case "owLicenseRecordCtValue":
          if (_owApp == null) { return string.Empty; }
          int ct = _owApp.NodeLimit;
          // Zero, a negative value or anything from 1,000,000 upward shows the unlimited text. For
          // example, 500 prints "500" and 0 shows unlimited.
          if ((ct <= 0) || (ct >= 1000000)) { return Resource.GetText_owLicenseRecordCtValue_Unlimited; }
          return ct.ToString();
        case "owVersionValue":
          // Reports the version of this executing assembly, not the host's version.
          return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        case "owBtnToggleTracing":
          // The label names the opposite of the current state, so while tracing is on the button
          // offers to switch it off; OnAction invalidates this control after each toggle so the
          // label flips.
          if (Tracer.TracingOn) { return Resource.GetText_owBtnToggleTracing_Off; }
          return Resource.GetText_owBtnToggleTracing_On;

        // Tab one: 
        case "groupData": return Resource.GetText_groupData;
        // From here on, each id maps one-to-one to a resource string of the same name.
        case "owConfigureData": return Resource.GetText_owConfigureData;

        // Gr one: draw 
        case "groupDraw": return Resource.GetText_groupDraw;
        case "owStart": return Resource.GetText_owStart;
        case "owDataRefresh": return Resource.GetText_owDataRefresh;
        case "owTidyAfterRefresh": return Resource.GetText_owTidyAfterRefresh;
        case "owAutoTidyUp": return Resource.GetText_owAutoTidyUp; 
        case "owDataRefreshCurrentPage": return Resource.GetText_owDataRefreshCurrentPage;
        case "owDataRefreshAllPages": return Resource.GetText_owDataRefreshAllPages; 
        case "owExpand": return Resource.GetText_owExpand;
        case "owExpandOnPage": return Resource.GetText_owExpandOnPage; 
        case "owExpandOnNewPage": return Resource.GetText_owExpandOnNewPage;
        case "owCollapse": return Resource.GetText_owCollapse;
        case "owLayoutGallery": return Resource.GetText_owLayoutGallery; 
        case "owTidyUp": return Resource.GetText_owTidyUp; 
        case "owCenterDrawing": return Resource.GetText_owCenterDrawing;


        // gr two: format
        case "groupFormat": return Resource.GetText_groupFormat;
        case "owSelect": return Resource.GetText_owSelect;
        case "owSelectSep1": return Resource.GetText_owSelectSep1;
        case "owSelect2": return Resource.GetText_owSelect2;
        case "owSelect3": return Resource.GetText_owSelect3;
        case "owSelect4": return Resource.GetText_owSelect4; 
        case "owSelect5": return Resource.GetText_owSelect5;
        case "owSelectAll": return Resource.GetText_owSelectAll;
        case "owSelectSep2": return Resource.GetText_owSelectSep2;
        case "owSelectBelow1": return Resource.GetText_owSelectBelow1;
        case "owSelectBelow2": return Resource.GetText_owSelectBelow2;
        case "owSelectBelowAll": return Resource.GetText_owSelectBelowAll;
        case "owSelectSep3": return Resource.GetText_owSelectSep3;
        case "owSelectSiblingsNoAssts": return Resource.GetText_owSelectSiblingsNoAssts;
        case "owSelectAllAtSameLevelNoAssts": return Resource.GetText_owSelectAllAtSameLevelNoAssts;
        case "owSelectSep4": return Resource.GetText_owSelectSep4;
        case "owSelectSiblings": return Resource.GetText_owSelectSiblings;
        case "owSelectAllAtSameLevel": return Resource.GetText_owSelectAllAtSameLevel;
        
        case "owSmartCloneTool": return Resource.GetText_owSmartCloneTool;

        // gr two extra: format clone
        case "owFormatCloneDefault": return Resource.GetText_owFormatCloneDefault;
        case "owFormatCloneDataOnly": return Resource.GetText_owFormatCloneDataOnly; 
        case "owFormatCloneSizesOnly": return Resource.GetText_owFormatCloneSizesOnly;
        


        // Gr three: share
        case "groupPresentation": return Resource.GetText_groupPresentation;
        case "owSaveAsWebPage": return Resource.GetText_owSaveAsWebPage; 
        case "owExportToPowerPoint": return Resource.GetText_owExportToPowerPoint;

      // Tab two:
        case "groupTools": return Resource.GetText_groupTools;
        case "groupEditing": return Resource.GetText_groupEditing;
        case "groupView": return Resource.GetText_groupView;
        case "groupExtra": return Resource.GetText_groupExtra;
        case "owHelp": return Resource.GetText_owHelp;
        case "owFeedback": return Resource.GetText_owFeedback;

      // Tab three:
        case "groupDebug": return Resource.GetText_groupDebug;
        case "owDebugTest1": return Resource.GetText_owDebugTest1;
        case "owDebugTest2": return Resource.GetText_owDebugTest2;
        case "owDebugTest3": return Resource.GetText_owDebugTest3;

      // backstage items
        case "owBackstage": return Resource.GetText_owBackstage;
        case "owSupportCategory": return Resource.GetText_owSupportCategory;
        case "owBackstageHelp": return Resource.GetText_owBackstageHelp;

        case "grpLicenseInfo": return Resource.GetText_grpLicenseInfo;
        case "owLicenseRecordCtLabel": return Resource.GetText_owLicenseRecordCtLabel;
        case "owDaysRemainingLabel": return Resource.GetText_owDaysRemainingLabel;
        case "owVersionLabel": return Resource.GetText_owVersionLabel;
        case "owChangeLicenseKeyLabel": return Resource.GetText_owChangeLicenseKeyLabel;
        case "owChangeLicenseKeyButton": return Resource.GetText_owChangeLicenseKeyButton;
        case "owInstallLocationLabel": return Resource.GetText_owInstallLocationLabel;
        
      // Tracing:
        case "grpTracing": return Resource.GetText_grpTracing;

      // trailers
        case "grpThree":return Resource.GetText_grpThree;
        case "owOrgChartLink": return Resource.GetText_owOrgChartLink;    

        case "owGrpNewToVisio": return Resource.GetText_owGrpNewToVisio;    
        case "owLblNewToVisio1": return Resource.GetText_owLblNewToVisio1;
        case "owLblNewToVisio2": return Resource.GetText_owLblNewToVisio2;
        case "owNewToVisLnk2": return Resource.GetText_owNewToVisLnk2; 
        case "owLblNewToVisio3": return Resource.GetText_owLblNewToVisio3;
        case "owNewToVisLnk3": return Resource.GetText_owNewToVisLnk3;

      // ads
        case "owDataLinkDataToShapes": return Resource.GetText_msoDataLinkDataToShapes;
        case "owShapeReports": return Resource.GetText_msoShapeReports;
        case "owAutoSizePage": return Resource.GetText_msoAutoSizePage;

        // Any id not listed gets an empty label.
        default: return string.Empty;
      }
    } // GetText

    /// <summary>
    /// Only the ids listed here have tips; all others get an empty tip.
    /// </summary>
    public string GetTip(Office.IRibbonControl control) {
      switch (control.Id) {
        // tab one
	      case "owConfigureData": return Resource.GetTip_owConfigureData;
        
        // gr one
        case "owStart": return Resource.GetTip_owStart;
        case "owDataRefresh": return Resource.GetTip_owDataRefresh;
        case "owTidyAfterRefresh": return Resource.GetTip_owTidyAfterRefresh;
        case "owAutoTidyUp": return Resource.GetTip_owAutoTidyUp;
        case "owDataRefreshCurrentPage": return Resource.GetTip_owDataRefreshCurrentPage;
        case "owDataRefreshAllPages": return Resource.GetTip_owDataRefreshAllPages; 
        case "owExpandOnPage": return Resource.GetTip_owExpandOnPage; 
        case "owExpandOnNewPage": return Resource.GetTip_owExpandOnNewPage; 
       
      // format clone: 
        case "owFormatCloneDefault": return Resource.GetTip_owFormatCloneDefault;
        case "owFormatCloneDataOnly": return Resource.GetTip_owFormatCloneDataOnly;
        case "owFormatCloneSizesOnly": return Resource.GetTip_owFormatCloneSizesOnly;

      // trail
        case "owHelp": return Resource.GetTip_owHelp;
        case "owFeedback": return Resource.GetTip_owFeedback;

      // ads
        case "owDataLinkDataToShapes": return Resource.GetTip_msoDataLinkDataToShapes;

        default: return string.Empty;
      }
    } // GetTip

    /// <summary>
    /// The auto-tidy toggle shows the per-document setting that LayoutManager reads from the active
    /// document, which is the same setting OnChecked writes. Every other toggle reports pressed.
    /// </summary>
    public bool GetPressed(Office.IRibbonControl control) {
      switch (control.Id) {
        case "owAutoTidyUp": return LayoutManager.GetDocumentAutoLayout(_owApp.VisApp.ActiveDocument);
        default: return true;
      }
    }
    /// <summary>
    /// Only the license key box reacts, by echoing the entered text back in a message; the test
    /// edit box and any other id are ignored.
    /// </summary>
    public void OnChange(Office.IRibbonControl control, string text) {
      switch (control.Id)  {
        case "owTestEditBox":
          break;
        case "owLicenseKeyValue":
          string msg = "You entered: \n\n" + text + "\n\nThis feature is not implemented in the pre-release version of OrgChart for Visio.";
          OwShowMessages.TODO_Message(msg);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Ignored while no app is attached; only the change-license button has an action here.
    /// </summary>
    public void OnBackstageAction(Office.IRibbonControl control) {
      if (_owApp == null) { return; }
      switch (control.Id) {
        case "owChangeLicenseKeyButton": 
          _owApp.ChangeLicense(UsingLicenseKeyCheck);
          break;
        default:
          break;
      }
    }
    public void OnAction(Office.IRibbonControl control) {
      // Handled before the _owApp check so tracing can be toggled with no app attached;
      // invalidating the control makes GetText read the flipped label.
      if (control.Id == "owBtnToggleTracing") {
        bool tracingOn = Tracer.TracingOn;
        Tracer.WantTracing(!tracingOn, string.Empty, Tools.Tools.enumErrorLevelToShow.All, Tools.Tools.enumTraceLevelToShow.All);
        _ribbon.InvalidateControl(control.Id);
        return;
      }

      // Every remaining action needs the app, so clicks are silently ignored until OwApp is set.
      if (_owApp == null) { return; }
      switch (control.Id) {

      // layout
        case "owCenterDrawing": _owApp.CenterDrawing(); break;

      // data
	      case "owConfigureData": _owApp.ConfigureData(); break;
	      case "owDataRefresh": _owApp.RefreshData(true); break;
        // The plain refresh and the current-page refresh both pass true; only the all-pages
        // refresh passes false.
        case "owDataRefreshCurrentPage": _owApp.RefreshData(true); break;
        case "owDataRefreshAllPages": _owApp.RefreshData(false);  break;
        case "owExpand": _owApp.ExpandOnPage(-1);  break;
        // Both expand buttons make the identical call with -1; the new-page variant passes the
        // same value to a different method.
        case "owExpandOnPage": _owApp.ExpandOnPage(-1);  break;
        case "owExpandOnNewPage": _owApp.ExpandOnNewPage(-1);  break;
        case "owSmartCloneTool": _owApp.ShowSmartCloneToolDialog();  break;
        
      // clone
        case "owFormatCloneDefault":
          // The three clone buttons differ only in their flags. The default passes all three true,
          // data-only clears the second flag, and sizes-only clears the first two. The third flag
          // is true in every case.
          _owApp.FormatPaint(true, true, true);
          break;
        
        case "owFormatCloneDataOnly":
          _owApp.FormatPaint(true, false, true);
          break;
        
        case "owFormatCloneSizesOnly":
          _owApp.FormatPaint(false, false, true); 
          break;

      // share
        case "owSaveAsWebPage": _owApp.SaveAsWeb();  break;
	      case "owExportToPowerPoint": _owApp.ExportToPowerPoint();  break;
	
      // edit
        case "owCollapse": _owApp.Collapse();  break;
	    
      // format
        case "owSelect": _owApp.Select(32767, true);  break;
    	  case "owSelect2": _owApp.Select(2, true); break;
	      case "owSelect3": _owApp.Select(3, true); break;
	      case "owSelect4": _owApp.Select(4, true);  break; 
	      case "owSelect5": _owApp.Select(5, true);  break;
	      case "owSelectAll": _owApp.Select(32767, true);  break;
	      case "owSelectBelow1": _owApp.Select(2, false);  break;
	      case "owSelectBelow2": _owApp.Select(3, false);  break;
	      case "owSelectBelowAll": _owApp.Select(32767, false);  break;
	      // Each sibling and same-level pair differs only in its flag: the NoAssts variants pass
	      // false and the others pass true.
	      case "owSelectSiblingsNoAssts": _owApp.SelectSiblings(false);  break;
	      case "owSelectAllAtSameLevelNoAssts": _owApp.SelectAllAtSameLevel(false);  break;
	      case "owSelectSiblings": _owApp.SelectSiblings(true);  break;
	      case "owSelectAllAtSameLevel": _owApp.SelectAllAtSameLevel(true);  break;
	      case "owSelectConditional": OwShowMessages.TODO_Message("TODO: select shapes by data conditons");  break;
	      case "owStart": _owApp.Start();  break;
	      case "owTidyUp": _owApp.TidyUp();  break;

      // Trailer
	      case "owHelp": _owApp.Help();  break;
	      case "owFeedback": _owApp.Feedback();  break;

      // Advanced data controls
	      case "owDataLinkDataToShapes": try { _owApp.VisApp.DoCmd(2011); } catch { } break;
	      case "owShapeReports": try { _owApp.VisApp.DoCmd(1335); } catch { } break;
	      case "owAutoSizePage": try { _owApp.VisApp.DoCmd(2333); } catch { } break;
        
        // Backstage help does the same as the tab's help button.
        case "owBackstageHelp": _owApp.Help(); break;

        default:
          // Any id without its own case reaches this branch and shows an info message naming the
          // id.
          OwShowMessages.Info_RibbonItemClicked(control.Id);
          break;
	    }
    } // OnAction

    /// <summary>
    /// For auto-tidy, the checked state is written into the active document, where GetPressed reads
    /// it back. owTidyAfterRefresh is accepted but nothing is stored.
    /// </summary>
    public void OnChecked(Office.IRibbonControl control, bool isChecked) {
      switch (control.Id) {
        case "owTidyAfterRefresh": break;
        case "owAutoTidyUp": { 
          LayoutManager.SetDocumentAutoLayout(_owApp.VisApp.ActiveDocument, isChecked); 
          break;  
        }
        default:
          break;
      }
    }

    /// <summary>
    /// Invalidates the backstage control first and then the whole ribbon, so every getter runs
    /// again and the license details are re-read.
    /// </summary>
    public void RefreshBackstage() {
      if (_ribbon == null) { return; }
      _ribbon.InvalidateControl("owBackstage"); // refresh the license key and info
      _ribbon.Invalidate();
    }
    /// <summary>
    /// Builds nine entries in display order, each holding an id, a label, an image file name and an
    /// action. The anonymous methods read _owApp when clicked, not when built, so an app attached
    /// later is still the one used. The flag is set only once all entries have been added.
    /// </summary>
    private void _initLayoutGalleryData() {
      GalleryData gd;

      if (_layoutGalleryInitialized) { return; }
      _layoutGalleryData = new GalleryDataSet();

      gd = new GalleryData("owLayoutAll",
                            Resource.LayoutGallery_owLayoutAll, 
                            "LayoutAll.png",
                            delegate { _owApp.LayoutPage(); });
      _layoutGalleryData.Add(gd);

      gd = new GalleryData("owLayoutHorizontal",
                            Resource.LayoutGallery_owLayoutHorizontal, 
                            "LayoutHorizontal.png",
                            delegate { _owApp.Layout(LayoutStyleTypes.Horizontal); });
      _layoutGalleryData.Add(gd);
      
      gd = new GalleryData("owLayoutStaggered",
                            Resource.LayoutGallery_owLayoutStaggered, 
                            "LayoutStaggered.png",
                            delegate { _owApp.Layout(LayoutStyleTypes.Staggered); });
      _layoutGalleryData.Add(gd);
      
      gd = new GalleryData("owLayout_2_Col",
                            Resource.LayoutGallery_owLayout_2_Col, 
                            "Layout_2_Col.png",
                            delegate { _owApp.Layout(LayoutStyleTypes.Columns_2); });
      _layoutGalleryData.Add(gd);
      
      gd = new GalleryData("owLayout_4_Col",
                            Resource.LayoutGallery_owLayout_4_Col, 
                            "Layout_4_Col.png",
                            delegate { _owApp.Layout(LayoutStyleTypes.Columns_4); });
      _layoutGalleryData.Add(gd);

      gd = new GalleryData("owLayout_6_Col",
                            Resource.LayoutGallery_owLayout_6_Col, 
                            "Layout_6_Col.png",
                            delegate { _owApp.Layout(LayoutStyleTypes.Columns_6); });
      _layoutGalleryData.Add(gd);
      
      gd = new GalleryData("owLayoutVerticalLeft", 
                            Resource.LayoutGallery_owLayoutVerticalLeft, 
                            "LayoutVerticalLeft.png",
                            delegate { _owApp.Layout(LayoutStyleTypes.VerticalLeft); });
      _layoutGalleryData.Add(gd);
      
      gd = new GalleryData("owLayoutVerticalRight",
                            Resource.LayoutGallery_owLayoutVerticalRight, 
                            "LayoutVerticalRight.png",
                            delegate { _owApp.Layout(LayoutStyleTypes.VerticalRight); });
      _layoutGalleryData.Add(gd);

      gd = new GalleryData("owLayoutCompactListSimple",
                            Resource.LayoutGallery_owLayoutCompactListSimple,
                            "Layout_CompactSimple.png",
                            delegate { _owApp.Layout(LayoutStyleTypes.CompactListSimple); });
      _layoutGalleryData.Add(gd);

      _layoutGalleryInitialized = true;
    }
    /// <summary>
    /// Office takes this count and then asks for labels, ids and images by index, from 0 to count
    /// minus 1.
    /// </summary>
    public int GetLayoutItemCount(Office.IRibbonControl control) {
      return _layoutGalleryData.Count;
    }
    /// <summary>
    /// Runs the stored action for the clicked index through DynamicInvoke; if no delegate is
    /// returned, the click does nothing.
    /// </summary>
    public void GetLayoutItemAction(Office.IRibbonControl control, string selectedId, int selectedIndex) {
      Delegate dg = _layoutGalleryData.GetAction(selectedIndex);
      if (dg != null) {
        dg.DynamicInvoke();
      }
    }
    public string GetLayoutItemLabel(Office.IRibbonControl control, int index) {
      return _layoutGalleryData.GetLabel(index);
    }
    public string GetLayoutItemId(Office.IRibbonControl control, int index) {
      return _layoutGalleryData.GetId(index);
    }
    /// <summary>
    /// The image comes from the file name stored in the gallery entry and goes through
    /// GetResourceImage, so it is null while no app is attached.
    /// </summary>
    public Image GetLayoutItemImage(Office.IRibbonControl control, int index) {
      string imgName = _layoutGalleryData.GetImageFilename(index);
      return GetResourceImage(imgName);
    }
    #region static functions
    /// <summary>
    /// Only the listed ids get an icon, and any other id gets null. The default clone button shows
    /// a busy icon while the format painter flag is on.
    /// </summary>
    public Bitmap GetImage(Office.IRibbonControl control) {

      switch (control.Id) {
        case "owCenterDrawing": return GetResourceImage("CenterDrawing.png");
        case "owCollapse": return GetResourceImage("Collapse.png");
        case "owExpand": return GetResourceImage("Expand.png");
        case "owSmartCloneTool": return GetResourceImage("SmartCloneTool.png");
        case "owFormatCloneDefault": 
          if (_isFormatPainterOn) { return GetResourceImage("FormatCloneDefault-Busy.png"); } 
          return GetResourceImage("FormatCloneDefault.png");
        case "owFormatCloneDataOnly": return GetResourceImage("FormatCloneDataOnly.png");
        case "owFormatCloneSizesOnly": return GetResourceImage("FormatCloneSizesOnly.png");
        case "owSelect": return GetResourceImage("Select.png");
        case "owOrgChartImage": return GetResourceImage("OrgChartLogoSmall.png");
        case "owOwsImage": return GetResourceImage("OwsLogoSmall.jpg");
        case "owLayoutGallery": return GetResourceImage("LayoutHorizontal.png");
        default: return null;
      }
    }
    /// <summary>
    /// Loads the image from a WPF resource in the assembly named in the relative pack URI. It
    /// returns null while no app is attached, so icons appear only once the app is set and Office
    /// asks for them again.
    /// </summary>
    private Bitmap GetResourceImage(string image) {
      Uri resourceUri;
      Stream imageStream;

      if (_owApp == null) { return null; }
      resourceUri = new Uri("/TelroRio;component/Ribbon/Images/" + image, UriKind.Relative);
      using (imageStream = Application.GetResourceStream(resourceUri).Stream) {
        // a Bitmap needs its stream as long as it lives: hand on a copy that doesn't
        using (Bitmap streamBitmap = new Bitmap(imageStream)) { return new Bitmap(streamBitmap); }
      }
    }
    /// <summary>
    /// Manifest resource names are compared ordinally, ignoring case. The first match is read in
    /// full, and null is returned when none matches.
    /// </summary>
    private static string GetResourceText(string resourceName) {
      Assembly asm = Assembly.GetExecutingAssembly();
      string[] resourceNames = asm.GetManifestResourceNames();
      for (int i = 0; i < resourceNames.Length; ++i) {
        if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0) {
          using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i]))) {
            if (resourceReader != null) {
              return resourceReader.ReadToEnd();
            }
          }
        }
      }
      return null;
    }
    #endregion static functions
    #endregion Callbacks
    #endregion Ribbon callbacks
  }
}
