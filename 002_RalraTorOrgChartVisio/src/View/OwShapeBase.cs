using System;
using Microsoft.Office.Interop.Visio;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.View
{
    public abstract class OwShapeBase
    {
        /*<summary>
      Defines whether the shape's "owClass" user cell has a specific value.
      </summary>*/
        protected static Boolean IsOwClass(Shape visShape, String className)
        {
            if (visShape == null) { return false; }
            if (visShape.get_CellExistsAnywhereU("User.owClass"))
            {
                string owClass = visShape.ResultStrOrNull("User.owClass");
                return owClass.EqualsInvariantCultureIgnoreCase(className);
            }
            return false;
        }
        /*<summary>
        The base class is expected to be initialized with a valid Shape.
        </summary>
            <param name="visShp">
            A Visio position Shape, test with 
                if() function.
            </param>
            */
        public OwShapeBase(Shape visShp)
        {
            this._visShp = visShp;
        }
        protected Shape _visShp;
        public Shape Shape { get { return this._visShp; } }

        /// <summary>
        /// Checks if there is a row for the position in a dataset (this shape) has reference to a row in database recordset
        /// that has the same id as the data recordset id set in this Visio drawing.
        /// </summary>
        public int GetLinkedDataRowInDataRecordset(int idDataRecordsetId)
        {
            System.Array IDs;
            this._visShp.GetLinkedDataRecordsetIDs(out IDs);
            foreach (int id in IDs)
            {
                if (id == idDataRecordsetId)
                {
                    return this._visShp.GetLinkedDataRow(id);
                }
            }
            return -1;
        }
    }
}
