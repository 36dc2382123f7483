using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Visio;

namespace RalraTor.OrgChart.Visio.Extensions
{
    public static class DataRecordsetExtensions
    {

        /// <summary>
        /// Gets all records that report directly to this record, based on the wbs of the input record.
        /// </summary>
        /// <param name="recset">The DataRecordSet</param>
        /// <param name="empId">wbs id of the employee the returned records report to</param>
        /// <param name="colnameID">The name of the id column</param>
        /// <returns>An integer array of the IDs of the immediate reports of this record</returns>
        public static int[] ChildRecords_WBS(this DataRecordset recset, string empId, string colnameID)
        {
            string wbsId = empId;
            if (empId.EndsWith(".0"))
            {
                wbsId = empId.Substring(0, empId.Length - 2);
            }
            string sqlFilter = "[" + colnameID + "] LIKE '" + wbsId.Replace(@"'", @"''") + ".*'";
            Array idsUnsorted = recset.GetDataRowIDs(sqlFilter);
            int[] idsArray = (int[])idsUnsorted;
            //find the index of the id column
            int colInt = -1;
            for (colInt = 0; colInt < recset.DataColumns.Count; colInt++)
            {
                if (recset.DataColumns[colInt + 1].Name == colnameID)
                {
                    break;
                }
            }
            int prefixLength = wbsId.Length + 1;
            //now we find those that match the criteria
            List<int> result = new List<int>();
            for (int i = 0; i < idsArray.Length; i++)
            {
              
                int rowid = idsArray[i];
                Array data = recset.GetRowData(rowid);
                string id = data.GetValue(colInt).ToString();
                string remainder = id.Substring(prefixLength, id.Length - prefixLength);
                if (remainder != "0" && remainder.IndexOf('.') < 0)
                {
                    result.Add(rowid);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Gets all records that match a given value
        /// </summary>
        /// <param name="recset">The dataset</param>
        /// <param name="empId">The id of employee which is the parent of returned records</param>
        /// <param name="colnameCheck">The name of the column to evaluate.</param>
        /// <returns>The ids of the matching records</returns>
        public static int[] MatchingRecords(this DataRecordset recset, string empId, string colnameCheck)
        {
            string formula = @"[" + colnameCheck + @"]='" + empId.Replace(@"'", @"''") + @"'";
            Array ids = recset.GetDataRowIDs(formula);
            return (int[])ids;
        }
        public static int GetIdFirstMatch(this DataRecordset recset, string value, string columnName)
        {
            string formula = @"[" + columnName + @"]='" + value.Replace(@"'", @"''") + @"'";
            Array ids = recset.GetDataRowIDs(formula);
            if (ids.Length > 0)
            {
                return (int)ids.GetValue(0);
            }
            else
            {
                return -1;
            }
        }
        public static int[] ReportsToNoRecords(this DataRecordset recset, string colnameReportsToId)
        {
            string formula = @"[" + colnameReportsToId + @"]=NULL";
            Array ids = recset.GetDataRowIDs(formula);
            return (int[])ids;
        }

    }
}
