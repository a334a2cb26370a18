using System;
using System.Collections.Generic;
using System.Linq;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The criteria text of DataCore applied to single rows and to queries of entities.
    /// </summary>
    public static class QueryExtensions
    {
        /// <summary>
        /// Whether the row matches the criteria text; an empty text matches.
        /// </summary>
        public static bool Evaluate(this string expression, object item, Type type)
        {
            return ralmeVio.DataCore.QueryExtensions.Evaluate(expression, item, type);
        }

        /// <summary>
        /// Whether the row matches the criteria text; whenEmpty is the answer for an empty text.
        /// </summary>
        public static bool Evaluate(this string expression, object item, Type type, bool whenEmpty)
        {
            if (string.IsNullOrEmpty(expression))
                return whenEmpty;
            return ralmeVio.DataCore.QueryExtensions.Evaluate(expression, item, type);
        }

        public static bool Evaluate<T>(string expression, T item)
        {
            return ralmeVio.DataCore.QueryExtensions.Evaluate(expression, item, typeof(T));
        }

        /// <summary>
        /// The rows matching the criteria text; with no text, all rows when allWhenEmpty is set, else none.
        /// </summary>
        public static IQueryable<T> AddCriteriaTree<T>(this IQueryable<T> rows, string expression, bool allWhenEmpty)
        {
            if (string.IsNullOrEmpty(expression))
                return allWhenEmpty ? rows : Enumerable.Empty<T>().AsQueryable();
            return rows.AsEnumerable().Filter(expression).ToList().AsQueryable();
        }

        /// <summary>
        /// The rows in the given order (none: as they are).
        /// </summary>
        public static IQueryable<T> AddOrder<T>(this IQueryable<T> rows, List<OrderByStruct> orderBy)
        {
            if (orderBy == null || orderBy.Count == 0)
                return rows;
            return rows.AsEnumerable().Sort(orderBy).ToList().AsQueryable();
        }
    }
}
