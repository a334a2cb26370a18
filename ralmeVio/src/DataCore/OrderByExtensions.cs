using System.Collections.Generic;
using System.Linq;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// Joins lists of orderings: an ordering that comes first decides, the later ones only break its ties.
    /// </summary>
    public static class OrderByExtensions
    {
        /// <summary>
        /// Appends the orderings of the other list whose fields this list does not order by yet.
        /// </summary>
        public static void CombineWith(this List<OrderByStruct> orderBy, IEnumerable<OrderByStruct> other)
        {
            foreach (OrderByStruct order in other)
                if (!orderBy.Any(o => o.FieldName == order.FieldName))
                    orderBy.Add(order);
        }

        /// <summary>
        /// Puts the other list's orderings in front of this list's, in their order.
        /// </summary>
        public static void AddFirst(this List<OrderByStruct> orderBy, IEnumerable<OrderByStruct> first)
        {
            orderBy.InsertRange(0, first);
        }
    }
}
