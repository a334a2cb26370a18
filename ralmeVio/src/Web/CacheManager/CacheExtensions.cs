using System;

namespace ralmeVio.Web.CacheManager
{
    public static class CacheExtensions
    {
        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="cacheManager">Cache manager</param>
        /// <param name="key">The key of the value to get.</param>
        /// <param name="acquire">Function to load item if it's not in the cache yet</param>
        /// <returns>The value associated with the specified key.</returns>
        public static T Get<T>(this ICacheManager cacheManager, string key, Func<T> acquire)
        {
            // Uses a cache time of 60; the unit is up to the ICacheManager implementation.
            return Get(cacheManager, key, 60, acquire);
        }

        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="cacheManager">Cache manager</param>
        /// <param name="key">The key of the value to get.</param>
        /// <param name="cacheTime">Cache time</param>
        /// <param name="acquire">Function to load item if it's not in the cache yet</param>
        /// <returns>The value associated with the specified key.</returns>
        public static T Get<T>(this ICacheManager cacheManager, string key, int cacheTime, Func<T> acquire)
        {
            // Check and store are separate steps, so concurrent callers may both run acquire. The
            // managers in this code never store a null result, so acquire runs again on each call
            // that yields null.
            if (cacheManager.IsSet(key))
            {
                return cacheManager.Get<T>(key);
            }
            else
            {
                var result = acquire();
                cacheManager.Set(key, result, cacheTime);
                return result;
            }
        }
    }
}
