using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace ralmeVio.Web.CacheManager
{
    /// <summary>
    /// Items live in the ASP.NET session for its lifetime, and cacheTime is ignored. Without a
    /// context or a session, calls do nothing and Get returns default.
    /// </summary>
    public class MvcRazorSessionCacheManager : ICacheManager
    {
        private readonly HttpContextBase _context;
        public MvcRazorSessionCacheManager(HttpContextBase context)
        {
            this._context = context;
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        protected System.Web.HttpSessionStateBase GetItems()
        {          
            if (_context != null)
                return _context.Session;
            return null;
        }

        /// <summary>
        /// Gets the specified key.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        public T Get<T>(string key)
        {
            var values = GetItems();
            if (values == null)
                return default(T);
            // A missing key gives null, which throws NullReferenceException for a value-type T. A
            // stored value of another type throws InvalidCastException.
            return (T)values[key];
        }


        /// <summary>
        /// Sets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="data">The data.</param>
        /// <param name="cacheTime">The cache time.</param>
        public void Set(string key, object data, int cacheTime)
        {

            var values = GetItems();
            if (values == null)
                return;

            // Null data is skipped, so an existing entry is not cleared.
            if (data != null)
            {
                values[key] = data;
            }
        }

        /// <summary>
        /// Determines whether the specified key is set.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>
        /// 	<c>true</c> if the specified key is set; otherwise, <c>false</c>.
        /// </returns>
        public bool IsSet(string key)
        {
            var values = GetItems();
            if (values == null)
                return false;
            // A key whose value is null reads as not set.
            return (values[key] != null);
        }

        /// <summary>
        /// Removes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        public void Remove(string key)
        {
            var values = GetItems();
            if (values == null)
                return;
            values.Remove(key);
        }

        /// <summary>
        /// Removes items by pattern.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        public void RemoveByPattern(string pattern)
        {
            var values = GetItems();
            if (values == null)
                return;

            var enumerator = values.Keys;
            // The regex is matched case-insensitively anywhere in the key, so "listing" removes
            // "Listing_1". An invalid pattern throws ArgumentException.
            var regex = new Regex(pattern, RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Matches are gathered before removal, since removing during enumeration of the key
            // collection would break the enumerator.
            List<string> keysToRemove = new List<string>();

            foreach (var key in enumerator)
            {
                if (regex.IsMatch(key.ToString()))
                {
                    keysToRemove.Add(key.ToString());
                }
            }
            foreach (var key in keysToRemove)
            { 
                values.Remove(key);
            
            }

           
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            var values = GetItems();
            if (values == null)
                return;
            // Every item is removed one by one; the session itself is kept.
            var enumerator = values.Keys;

            List<string> keysToRemove = new List<string>();
            foreach (var key in enumerator)
            {
                keysToRemove.Add(key.ToString());
            }
            foreach (var key in keysToRemove)
            {
                values.Remove(key);
            }
        }
    }
}
