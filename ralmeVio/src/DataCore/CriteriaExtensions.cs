using System.Collections.Generic;
using System.Linq;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// A list of criteria as a query string or as criteria text.
    /// </summary>
    public static class CriteriaExtensions
    {
        public static string ToQueryString(this List<Criteria> criteriaList)
        {
            return string.Join("&", criteriaList.Select(c => c.ToQueryString()));
        }

        /// <summary>
        /// The criteria as a part of a cache key: equal criteria give equal keys.
        /// </summary>
        public static string CacheKey(this List<Criteria> criteriaList)
        {
            return criteriaList.ToQueryString();
        }

        /// <summary>
        /// The criteria joined with And: "" for none, "(A)" for one, "((A)And(B))" for more.
        /// </summary>
        public static string ToExpression(this IEnumerable<Criteria> criteriaList)
        {
            var parts = (criteriaList ?? new Criteria[0]).Where(c => c != null && !string.IsNullOrEmpty(c.Key)).Select(c => c.ToExpression()).ToList();
            return parts.Count > 1 ? "(" + string.Join("And", parts) + ")" : parts.FirstOrDefault() ?? "";
        }
    }
}
