/*
 * Appends each item of the other list not already present; because the filter runs lazily, repeats
 * within the other list get added only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalraTor.OrgChart.Visio.Extensions
{
    public static class ListExtensions
    {
        public static void AddItemsNotContained<T>(this List<T> thisList, List<T> otherList)
        {
            foreach (T item in otherList.Where(item => !thisList.Contains(item)))
            {
                thisList.Add(item);
            }
        }
    }
}
