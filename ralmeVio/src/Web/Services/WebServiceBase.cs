/*
 * Base for web services that works out which site a request belongs to and sets the thread
 * culture. InitializeRequest matches the upper-cased base path against the site alias collection
 * and falls back to a SiteId query parameter. It then copies the id into the cache utility and the
 * resource provider before setting culture from the query string or site settings. SiteId stays 0
 * until InitializeRequest runs and finds an id.
 */
using ralmeVio.CMS;
using ralmeVio.CMS.Data;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ralmeVio.Web.Services
{
    public class WebServiceBase : WebService
    {
        protected int SiteId { set; get; }

        protected void InitializeRequest(HttpRequest request)
        {

            var siteAliases = CMS.Data.Entities.SiteAlias.SitesAliasCollection();
            var currentSite = RewriterUrlUtil.GetFullBasePath().ToUpper();

            // A default pair serves as the not-found marker: SingleOrDefault returns it when no
            // alias key equals the current path, and it throws if more than one key does.
            var baseAlias = new KeyValuePair<string, KeyValuePair<int, int>>();
            var site = siteAliases.SingleOrDefault(kvp => kvp.Key.Equals(currentSite));

            if (!site.Equals(baseAlias))
            {
                // The site id is the inner value of the alias entry; the inner key is not used
                // here.
                SiteId = site.Value.Value;
            }
            else if (!String.IsNullOrEmpty(request.QueryString["SiteId"]))
            {
                // int.Parse throws on a non-numeric SiteId. If neither the alias nor the query
                // string gives an id, SiteId keeps its earlier value, which is 0 by default.
                SiteId = int.Parse(request.QueryString["SiteId"]);
            }

            // These are set through the type name, so the resolved id is stored beyond this
            // service instance.
            CMS.Data.CacheUtil.SiteId = SiteId;
            eResourceManager.ResourceProvider.SiteId = SiteId;

            SetCulture(request);
        }

        /// <summary>
        /// Sets the current culture from the query string or, when it is missing, from the site settings.
        /// </summary>
        private void SetCulture(HttpRequest request)
        {
            string culture = string.Empty;
            string uiCulture = string.Empty;

            if (request.QueryString["Culture"] != null)
            {
                culture = request.QueryString["Culture"];

                if (request.QueryString["UICulture"] != null)
                {
                    uiCulture = request.QueryString["UICulture"];
                }
            }
            else
            {
                // Site settings are used only when no Culture parameter is present, so a UICulture
                // parameter given on its own is ignored.
                culture = Setting.SiteSettings(SiteId).Key("Culture");
                uiCulture = Setting.SiteSettings(SiteId).Key("UICulture");
            }

            if (string.IsNullOrEmpty(culture))
                culture = "en-US";

            //if the UICulture is not set, use Culture
            if (string.IsNullOrEmpty(uiCulture))
                uiCulture = culture;

            // CreateSpecificCulture turns a neutral name such as "en" into a specific culture and
            // throws on an unknown name.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture(uiCulture);
        }
    }
}
