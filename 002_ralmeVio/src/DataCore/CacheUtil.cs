using System;
using System.Web;
using System.Web.Caching;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// Keeps computed values in the application cache, per site (SiteId, shared by all requests, is set before
    /// use). Made with a file, an entry is dropped when that file changes.
    /// </summary>
    public class CacheUtil
    {
        readonly string dependencyFile;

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
                HttpRuntime.Cache.Insert(siteKey, value, string.IsNullOrEmpty(dependencyFile) ? null : new CacheDependency(dependencyFile));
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
