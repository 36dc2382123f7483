/*
 * Holds a Visio window and an optional shape id for collapsing a shape tree. The id stays -1 when
 * the window-only constructor is used, and Collapse has an empty body, so calling it changes
 * nothing.
 */
using Microsoft.Office.Interop.Visio;

using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View
{
   public class ShapeTreeCollapser
   {
      #region Fields

      Window _visWin;
      /// <summary>
      /// -1 means no shape id was supplied.
      /// </summary>
      int _shpId = -1;

      #endregion Fields 

      #region Constructors

      /// <summary>
      /// Constructor for when user wants to start
      /// </summary>
      /// <param name="visWin"></param>
      public ShapeTreeCollapser(Window visWin)
      {
         _visWin = visWin;
      }

      public ShapeTreeCollapser(Window visWin, int shapeId)
      {
         _shpId = shapeId;
         _visWin = visWin;
      }
      #endregion Constructors 

      #region Methods

      // Public Methods

      public void Collapse()
      {
      }
      #endregion Methods 
   }
}
