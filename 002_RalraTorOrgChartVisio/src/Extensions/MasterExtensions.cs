/*
 * Edits the single shape of a Visio master by opening an editable copy, running the caller's
 * action on its one shape, and closing the copy to keep the changes.
 */
using System;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Tools;

namespace RalraTor.OrgChart.Visio.Extensions
{
    public static class MasterExtensions
    {
        public static bool EditMaster(this Master visMst, Action<Shape, object> shapeOperation, object arg1)
        {
            // Masters with zero shapes or several shapes are refused without being opened.
            if (visMst.Shapes.Count != 1)
            {
                return false;
            }
            //now we do it
            Master mst = visMst.Open();
            try
            {
                Shape shp = mst.Shapes[1];
                shapeOperation.Invoke(shp, arg1);
                shp = null;
                mst.Close();
                mst = null;
                return true;
            }
            catch (Exception ex)
            {
                Tools.Tools.HandleError(Tools.Tools.enumErrorLevel.Critical, @"Visio.Extensions.MasterExtensions.EditMaster", ex);
                // On failure the open copy is deleted instead of closed, so the master keeps its
                // previous content.
                mst.Delete();
                mst = null;
                return false;
            }
        }
    }
}
