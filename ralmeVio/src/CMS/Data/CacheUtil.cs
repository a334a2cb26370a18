namespace ralmeVio.CMS.Data
{
    /// <summary>
    /// The application cache, kept apart per site, under the name the CMS code uses: it is the DataCore cache
    /// (ralmeVio.DataCore.CacheUtil), so both names share one SiteId, one set of keys and RemoveFromCache.
    /// </summary>
    public class CacheUtil : ralmeVio.DataCore.CacheUtil
    {
        public CacheUtil()
        {
        }

        public CacheUtil(string dependencyFile)
            : base(dependencyFile)
        {
        }
    }
}
