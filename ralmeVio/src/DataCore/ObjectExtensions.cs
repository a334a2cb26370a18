using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// Reads a value of unknown type (a data source, a property's value) as a sequence.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// The items of a sequence (read late-bound, as the useful links read their categories' ids); a single
        /// value as a sequence of one, null as an empty one.
        /// </summary>
        public static IEnumerable<dynamic> AsIEnumerable(this object value)
        {
            if (value == null)
                return Enumerable.Empty<object>();
            var items = value as IEnumerable;
            if (items != null && !(value is string))
                return items.Cast<object>();
            return new[] { value };
        }
    }
}
