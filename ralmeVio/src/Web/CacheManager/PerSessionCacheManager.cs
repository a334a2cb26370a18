using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace ralmeVio.Web.CacheManager
{
    /// <summary>
    /// Keeps items in the ASP.NET session, so they last as long as the session; cacheTime is
    /// ignored. With no context or no session every call does nothing and Get returns default.
    /// </summary>
    public class PerSessionCacheManager : ICacheManager
    {
        private readonly HttpContextBase _context;
        public PerSessionCacheManager(HttpContextBase context)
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
            // A missing key gives null, which throws NullReferenceException when T is a value
            // type. A stored value of another type throws InvalidCastException.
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

            // A null value is ignored and leaves any existing entry in place.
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
            // An entry holding null counts as not set.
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
            // The pattern is a regex matched case-insensitively anywhere in each key, so "listing"
            // removes "Listing_1". An invalid pattern throws ArgumentException.
            var regex = new Regex(pattern, RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Keys are collected first because removing during enumeration of the key collection
            // would break the enumerator.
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
            // Removes every item key by key; the session itself stays.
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
