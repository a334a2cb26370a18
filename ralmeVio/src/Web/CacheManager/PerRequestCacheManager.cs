using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace ralmeVio.Web.CacheManager
{
    /// <summary>
    /// Bound to HttpContext rather than HttpContextBase. Items last for the current request only,
    /// and cacheTime is ignored. A null context makes every call do nothing, and Get returns
    /// default.
    /// </summary>
    public class PerRequestCacheManager : ICacheManager
    {
        private readonly HttpContext _context;
        public PerRequestCacheManager(System.Web.HttpContext context)
        {
            this._context = context;
        }
        /// <summary>
        /// Gets the items.
        /// </summary>
        protected System.Collections.IDictionary GetItems()
        { 
            if (_context != null)
                return _context.Items;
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

            // Null data is skipped and does not clear an existing entry.
            if (data != null)
            {
                // Add throws ArgumentException on a duplicate key, so existing keys are
                // overwritten through the indexer.
                if (values.Contains(key))
                    values[key] = data;
                else
                    values.Add(key, data);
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
            // A key holding null reads as not set.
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

            IDictionaryEnumerator enumerator = values.GetEnumerator();
            // Keys are matched case-insensitively anywhere, so "listing" removes "Listing_1". An
            // invalid pattern throws ArgumentException.
            var regex = new Regex(pattern, RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Matches are collected before removal, because removing during enumeration makes
            // MoveNext throw InvalidOperationException.
            List<string> keysToRemove = new List<string>();

            while (enumerator.MoveNext())
            {
                if (regex.IsMatch(enumerator.Key.ToString()))
                {
                    keysToRemove.Add(enumerator.Key.ToString());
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
            // Removes every entry in the request dictionary, including ones other code placed
            // there.
            IDictionaryEnumerator enumerator = values.GetEnumerator();

            List<string> keysToRemove = new List<string>();
            while (enumerator.MoveNext())
            {
                keysToRemove.Add(enumerator.Key.ToString());
            }
            foreach (var key in keysToRemove)
            {
                values.Remove(key);
            }
        }
    }
}
