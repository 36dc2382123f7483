/*
 * Static entry points called from ribbon buttons that run refresh and connection-correction work
 * on the active Visio document or page, plus private helpers that read the current selection and
 * compare sizing and moving approaches. Test1 and Test3 return early when there is no selection or
 * no active page. Test3 runs its work through Executor.RunCommand, passing two text labels along
 * with the body. _getFirstSelectedOps builds on _getFirstSelectedShape, and each sizing or moving
 * helper creates its own SizingAndMovingTests instance for the run.
 */
using System.Linq;
using Microsoft.Office.Interop.Visio;
using System.Windows.Forms;
using System.Windows;
using RalraTor.OrgChart.Visio.View;
using RalraTor.OrgChart.Visio.Utilities.Xml;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.Test {
  /// <summary>The methods are intended to be called from ribbon
  /// buttons for testing, are optimized for specific tests at hand,
  /// and are constantly being updated...</summary>
  public class TestFromRibbonButtons {


    public static void Test1(TelroRio owApp) {
      
      // Only a missing selection object stops the refresh; an empty selection still goes on to
      // DoPostDataRefreshOperations.
      if (owApp.VisApp.ActiveWindow.Selection == null) {
        return;
      }

      OwDocument doc = owApp.GetActiveOwDoc;

      doc.DoPostDataRefreshOperations();
    }

    



    public static void Test2(TelroRio owApp) {
      OwDocument doc = owApp.GetActiveOwDoc;

      // The AnythingToDo check after AnalyzeConnections decides whether CorrectConnections is
      // called at all.
      RefreshConnections rfc = new RefreshConnections(owApp.VisApp.ActivePage);
      rfc.AnalyzeConnections();

      if (rfc.AnythingToDo) {
        rfc.CorrectConnections();
      }
    }


    public static void Test3(TelroRio owApp) {
      Page pg = owApp.VisApp.ActivePage;
      if (pg == null) {
        return;
      }
      Executor.RunCommand(owApp.VisApp, () => {
        // The document comes from the page captured before RunCommand, so the refresh targets that
        // page's document.
        OwDocument doc = OwDocument.GetOwDocument(owApp, pg.Document);
        PageRefresher pageRefresher = new PageRefresher(pg, doc);
        pageRefresher.TestRefreshPage();
      }, "Additional refresh actions...", "Post-refresh Updates");
    }



    #region Visio Shape and Application objects retrieval


    /// <summary>Get the first selected Position shape</summary>
    /// <param name="visApp">Visio.Application object</param>
    /// <returns>The first selected PositionShape (not part shape)</returns>
    private static OwPositionShape _getFirstSelectedOps(Microsoft.Office.Interop.Visio.Application visApp) {
      // Returns null both when nothing is selected and when the first selected shape is not a
      // Position shape; later items in the selection are never checked.
      Microsoft.Office.Interop.Visio.Shape shp = _getFirstSelectedShape(visApp);
      if (shp == null) {
        return null;
      }
      if (OwPositionShape.IsPositionShape(shp) == false) {
        return null;
      }
      return new OwPositionShape(shp);
    }



    /// <summary>Get the first selected shape in the selection</summary>
    /// <param name="visApp">Visio.Application object</param>
    /// <returns>The first selected shape in the active window</returns>
    private static Microsoft.Office.Interop.Visio.Shape _getFirstSelectedShape(Microsoft.Office.Interop.Visio.Application visApp) {
      if (visApp.ActiveWindow == null) {
        return null;
      }

      if (visApp.ActiveWindow.Selection == null) {
        return null;
      } 

      // Visio collections are 1-based, so Selection[1] is the first item; this Count check keeps
      // that index from being read on an empty selection.
      if (visApp.ActiveWindow.Selection.Count == 0) {
        return null;
      } 

      return visApp.ActiveWindow.Selection[1] as Microsoft.Office.Interop.Visio.Shape;
    }



    #endregion // Visio Shape and Application objects retrieval


    #region Testing other moving and sizing algorithms


    private static void _testGetSizes(Microsoft.Office.Interop.Visio.Page pg) {
      // The measurements run by cells first and then by bounding box, on the same page and tester
      // instance.
      SizingAndMovingTests tester = new SizingAndMovingTests();
      
      tester.GetAllByCells(pg);

      tester.GetAllByBoundingBox(pg);
    }

    private static void _testMoveAll(Microsoft.Office.Interop.Visio.Page pg) {
      SizingAndMovingTests tester = new SizingAndMovingTests();
      
      // Each move runs right after the previous one, so each later method starts from positions
      // the earlier ones already changed.
      tester.MoveAllByMultiSetter(pg);

      tester.MoveAllByCells(pg);

      tester.MoveAllBySelection(pg);
    }


    #endregion // Testing other moving and sizing algorithms



  }
}
