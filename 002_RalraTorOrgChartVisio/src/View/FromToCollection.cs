using System.Collections.Generic;

namespace RalraTor.OrgChart.Visio.View
{
    /// <summary>
    /// Pairs of "from" and "to" values, e.g. the shape IDs of a manager and a report to connect.
    /// </summary>
    public class FromToCollection<T> : List<FromTo<T>>
    {
        public void Add(T from, T to)
        {
            this.Add(new FromTo<T> { FromInfo = from, ToInfo = to });
        }
    }

    public class FromTo<T>
    {
        public T FromInfo { get; set; }
        public T ToInfo { get; set; }
    }
}
