/*
 * Cache contract: typed get by key, presence check, timed set, and removal by key, by pattern or
 * of everything.
 */
using System.Web;

namespace ralmeVio.Web.CacheManager
{
    public interface ICacheManager
    {
      void Clear();
      T Get<T>(string key);
      bool IsSet(string key);
      void Remove(string key);
      void RemoveByPattern(string pattern);
      void Set(string key, object data, int cacheTime);
    }
}
