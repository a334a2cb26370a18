using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// One ordering of a list: a field (a property path such as "Person.FirstName") and a direction. A default
    /// value (no field) means no ordering chosen.
    /// </summary>
    public partial struct OrderByStruct
    {
        public OrderByStruct(string fieldName, OrderDirection direction)
            : this()
        {
            FieldName = fieldName;
            Direction = direction;
        }

        public string FieldName { get; set; }

        public OrderDirection Direction { get; set; }

        /// <summary>
        /// The orderings in a text: either a query string, whose "orderby" values count, or an order text itself.
        /// An ordering is "Field_Direction" (split at the last underscore; "ListingPricingListPrice_Desc",
        /// "FullName_DESC"); a missing or unknown direction is ascending; several are separated by commas.
        /// </summary>
        public static List<OrderByStruct> DecodeOrderBy(string orderBy)
        {
            return DecodeOrderByNullIfNone(orderBy) ?? new List<OrderByStruct>();
        }

        /// <summary>
        /// As DecodeOrderBy, but null when the text holds no ordering.
        /// </summary>
        public static List<OrderByStruct> DecodeOrderByNullIfNone(string orderBy)
        {
            if (string.IsNullOrEmpty(orderBy))
                return null;
            IEnumerable<string> values = new[] { orderBy };
            if (orderBy.Contains("="))
                values = orderBy.Substring(orderBy.IndexOf('?') + 1).Split('&')
                    .Where(p => p.Split('=')[0].Trim().Equals("orderby", StringComparison.OrdinalIgnoreCase))
                    .Select(p => p.Substring(p.IndexOf('=') + 1));
            var result = new List<OrderByStruct>();
            foreach (string text in values.SelectMany(v => v.Split(',')).Select(v => v.Trim()).Where(v => v.Length > 0))
            {
                int underscore = text.LastIndexOf('_');
                OrderDirection direction;
                if (underscore > 0 && Enum.TryParse(text.Substring(underscore + 1), true, out direction))
                    result.Add(new OrderByStruct(text.Substring(0, underscore), direction));
                else
                    result.Add(new OrderByStruct(text, OrderDirection.Ascending));
            }
            return result.Count > 0 ? result : null;
        }
    }
}
