using System;
using System.Web;
using System.Web.Caching;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// Keeps computed values in the application cache, per site (SiteId, shared by all requests, is set before
    /// use). An entry is dropped when the store writes, and, made with a file, when that file changes.
    /// </summary>
    public class CacheUtil
    {
        readonly string dependencyFile;

        /// <summary>
        /// The cache key that every entry depends on; the store removes it when it writes.
        /// </summary>
        internal const string StoreWritten = "ralmeVio.DataCore.StoreWritten";

        public CacheUtil()
        {
        }

        public CacheUtil(string dependencyFile)
        {
            this.dependencyFile = dependencyFile;
        }

        public static int SiteId { get; set; }

        /// <summary>
        /// The cached value of the key, or what the function gives, which is cached when it is not null.
        /// </summary>
        public T GetFromCache<T>(string key, Func<T> getValue)
        {
            string siteKey = SiteKey(key);
            object cached = HttpRuntime.Cache[siteKey];
            if (cached is T)
                return (T)cached;
            T value = getValue();
            if (value != null)
            {
                HttpRuntime.Cache.Add(StoreWritten, DateTime.Now, null, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, null);
                HttpRuntime.Cache.Insert(siteKey, value, new CacheDependency(string.IsNullOrEmpty(dependencyFile) ? null : new[] { dependencyFile }, new[] { StoreWritten }));
            }
            return value;
        }

        public void RemoveFromCache(string key)
        {
            HttpRuntime.Cache.Remove(SiteKey(key));
        }

        static string SiteKey(string key)
        {
            return string.Format("SiteId:{0}_{1}", SiteId, key);
        }
    }
}
