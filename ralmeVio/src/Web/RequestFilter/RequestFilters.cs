/*
 * Loads filter rules from the JSON file named by the FilterRequests.Location appSetting, resolved
 * through the current request's server path.
 */
namespace ralmeVio.Web.RequestFilter
{
    using System.Data.Linq;
    using DataCore;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Web;

    public class RequestFilters : IRequestFilters
    {
        private readonly HttpContext httpContext;

        public RequestFilters(HttpContext httpContext) 
        {
            this.httpContext = httpContext;
        }

        private string StorageFile 
        {
            // MapPath resolves the configured path against the current application, so a virtual
            // path such as "~/App_Data/filters.json" works.
            get { return this.httpContext.Server.MapPath(ConfigurationManager.AppSettings["FilterRequests.Location"]); }
        }

        public List<RequestFilter> Load()
        {
            List<RequestFilter> requestFilterList;
            // The lambda that reads and parses the file is passed to GetFromCache under the list
            // type's full name. The file is read only when that call invokes the lambda.
            CacheUtil cacheUtil = new CacheUtil();
            // Caches the request filter list read from the JSON file.
            requestFilterList = cacheUtil.GetFromCache(typeof(List<RequestFilter>).FullName ?? "", () => JsonConvert.DeserializeObject<List<RequestFilter>>(File.ReadAllText(StorageFile)));
            return requestFilterList;
        }
    }
}
