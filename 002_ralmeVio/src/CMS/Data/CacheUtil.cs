using System;
using System.Web;
using System.Web.Caching;

namespace ralmeVio.CMS.Data
{
    /// <summary>
    /// The application cache, kept apart per site: keys are taken under the site SiteId names (set per request
    /// from the host's site alias). An entry made with a dependency file is dropped when that file changes.
    /// </summary>
    public class CacheUtil
    {
        private readonly string dependencyFile;

        public static int SiteId { get; set; }

        public CacheUtil()
        {
        }

        public CacheUtil(string dependencyFile)
        {
            this.dependencyFile = dependencyFile;
        }

        /// <summary>
        /// The cached value, or acquire's value, cached now.
        /// </summary>
        public T GetFromCache<T>(string key, Func<T> acquire)
        {
            string siteKey = string.Format("SiteId:{0}_{1}", SiteId, key);
            object cached = HttpRuntime.Cache[siteKey];
            if (cached is T)
                return (T)cached;
            T value = acquire();
            if (value != null)
                HttpRuntime.Cache.Insert(siteKey, value, string.IsNullOrEmpty(dependencyFile) ? null : new CacheDependency(dependencyFile));
            return value;
        }
    }
}
