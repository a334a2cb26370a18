using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using system = System;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Collections;
using System.Collections.Specialized;

using ralmeVio.Files;
using ralmeVio.Data.Entities;
using ralmeVio.eResourceManager;
using System.Text;
using ralmeVio.DataCore;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.CMS.Data;
using CacheUtil = ralmeVio.DataCore.CacheUtil;

namespace ralmeVio.Web
{
    /// <summary>
    /// All members are static except GetCurrentPage; the nested Rule, RuleValue, StaticRule and
    /// StaticFile types are private and carry the loaded rule data.
    /// </summary>
    public class RewriterUrlUtil
    {
        private const string LISTING_NAME = "ListingName";

        /// <summary>
        /// FromSeoUrl upper-cases the request path and tests whether it contains this text
        /// anywhere, so the value must stay upper case and a match need not be the first folder.
        /// Such a path is routed to the admin running page and resolved through admin page aliases.
        /// </summary>
        public static string ADMINISTRATION_FOLDER = "ADMINISTRATION";

        /// <summary>
        /// Same substring test as the admin folder. A path containing it keeps its original address
        /// and only gains SiteId and CurrentSiteAliasId; no alias or rule decoding is done.
        /// </summary>
        public static string WEBSITESADMIN_FOLDER = "WEBSITESADMIN";

        #region RewriterCreate
        public static string SITE_DEFAULT_ADMINPAGE = "&PageId=26";

        /// <summary>
        /// Compared against the upper-cased request path, so it must stay upper case. Paths
        /// containing it are handled like the websites-admin folder: passed through with only the
        /// site pairs added.
        /// </summary>
        public static string SITE_LOGIN_PAGE = "LOGIN.ASPX";

        private static string EmptySesParamValueIdentifier
        {
            get
            {
                return HttpUtility.UrlEncode($"{((char)32)}");
            }
        }

        /// <summary>
        /// Suffix that ToSeoUrl adds after a readable path when query strings are not stored as QS
        /// references. The site setting is tried first; if reading it throws or yields an empty
        /// value, the DefaultPagesExtenssions app setting is used instead.
        /// </summary>
        private static string LastSeoParamValue
        {
            get
            {
                string retVal = LastSeoParamValueFromConfig;

                try
                {
                    // The site comes from RewriteUrlHelper.SiteID, not from the SiteId of the
                    // address being converted.
                    retVal = Setting.GetSiteSettings(RewriteUrlHelper.SiteID).Key("SiteDefaultPageExtenssion");
                }
                catch { }

                if (string.IsNullOrEmpty(retVal))
                    retVal = LastSeoParamValueFromConfig;

                return retVal;
            }
        }

        private static string LastSeoParamValueFromConfig
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["DefaultPagesExtenssions"];
            }
        }

        /// <summary>
        /// Any non-empty value for this app setting, even "false", turns on the debug dumps of the
        /// incoming path and of the final result in FromSeoUrl.
        /// </summary>
        private static bool SaveLoadingTime
        {
            get
            {
                return !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["SaveLoadingTimeRewriterUrlUtil"]);
            }
        }

        /// <summary>
        /// Builds the internal address for a request. For a public page the result has the form
        /// ApplicationPath/RunningPage?SiteId=s&amp;CurrentSiteAliasId=a&amp;PageId=p, followed by
        /// decoded pairs, route values and the request's own query pairs; admin pages use
        /// RunningAdminPage and only an alias lookup. When the host matches no site alias, no page
        /// or rule work is done and only the request's query pairs are appended.
        /// </summary>
        public static string FromSeoUrl(HttpRequest request)
        {
            // A private copy of the cached rule list: a rule is removed from it once it has
            // decoded a folder, so each rule decodes at most one folder per request while the
            // cached list stays whole.
            var rewriteRules = RewriteRules.ToList();

            string rawUrl = request.RawUrl;
            NameValueCollection realParams = new NameValueCollection();

            // A '?' at index 0 is ignored. Pairs without '=' or starting with '=' are dropped, and
            // values stay URL-encoded. Repeated keys accumulate in the NameValueCollection, so
            // ?PageId=5&PageId=7 reads back as "5,7"; the PageId fallback below takes the part
            // before the comma.
            if (request.RawUrl.IndexOf('?') > 0)
            {
                rawUrl = request.RawUrl.Substring(0, request.RawUrl.IndexOf('?'));
                string[] rq = request.RawUrl.Substring(request.RawUrl.IndexOf('?') + 1).Split('&');
                foreach (string s in rq)
                    if (s.IndexOf('=') > 0)
                        realParams.Add(s.Substring(0, s.IndexOf('=')), s.Substring(s.IndexOf('=') + 1));
            }

            // The application path is used as a case-insensitive regex pattern and every match is
            // removed. For an application path of /cms, /cms/homes becomes /homes; a root
            // application gives an empty path here and nothing is removed.
            if (!String.IsNullOrEmpty(GetApplicationPath()))
                rawUrl = Regex.Replace(rawUrl, GetApplicationPath(), "", RegexOptions.IgnoreCase);

            if (SaveLoadingTime) ObjectDumper.Debug($"request.RawUrl: {rawUrl}");

            string result = "";
            bool isAdmin = false;
            bool isWSAdmin = false;
            bool isSeoUrl = false;

            // Each test is a substring check on the upper-cased path. Several flags can be true at
            // once, and websites-admin or login takes precedence over admin below.
            if (rawUrl.ToUpper().Contains(ADMINISTRATION_FOLDER)) isAdmin = true;
            if (rawUrl.ToUpper().Contains(WEBSITESADMIN_FOLDER)) isWSAdmin = true;
            if (rawUrl.ToUpper().Contains(SITE_LOGIN_PAGE)) isSeoUrl = true;

            // The original RawUrl, query included, is kept; a trailing '?' is dropped and a '?' or
            // '&' is added so the site pairs can follow directly.
            if (isWSAdmin || isSeoUrl)
            {
                result = request.RawUrl;

                if (result.EndsWith("?"))
                    result = result.Substring(0, result.Length - 1);

                result += (realParams.Count == 0 ? "?" : "&");
            }
            else
            {
                // Admin requests keep their extensions, because admin aliases are matched on whole
                // upper-cased folders, and the admin default is looked up as DEFAULT.ASPX.
                if (isAdmin)
                    result = System.Web.HttpContext.Current.Request.ApplicationPath + "/" + RewriteUrlHelper.RunningAdminPage + "?";
                else
                {
                    result = System.Web.HttpContext.Current.Request.ApplicationPath + "/" + RewriteUrlHelper.RunningPage + "?";
                    // Extensions are stripped from the readable path so page aliases and rule
                    // segments match without them.
                    rawUrl = rawUrl.Replace("/.", ".");
                    // Order matters: .html is removed before .htm, otherwise products.html would
                    // become productsl. Replace is case-sensitive and removes the text anywhere,
                    // so HOMES.ASPX keeps its extension.
                    rawUrl = rawUrl.Replace(".aspx", "");
                    rawUrl = rawUrl.Replace(".html", "");
                    rawUrl = rawUrl.Replace(".htm", "");
                }
            }

            string defaultPageName = string.Empty;
            // True once a PageId pair has been written into result; PageFounded only means the
            // host was matched to a site.
            bool defaultPageNameFounded = false;
            bool PageFounded = false;
            Hashtable pagesAlias = new Hashtable();
            Hashtable pagesType = new Hashtable();
            int siteId = 0;
            int siteAliasId = 0;
            Site currentSiteObj = null;
            string suffix = string.Empty;
            string defaultPageId = string.Empty;
            string routeValuesString = string.Empty;
            string pageName = string.Empty;

            var currentSite = GetFullBasePath().ToUpper();
            // Verify if current site exists into sites collection
            KeyValuePair<string, KeyValuePair<int, int>> kvpZ = new KeyValuePair<string, KeyValuePair<int, int>>();
            // Each entry maps that key to a pair of alias id (Key) and site id (Value).
            // SingleOrDefault throws if two entries share the key; when none matches, the default
            // pair with a null key and zeros is returned, which the comparison with kvpZ detects.
            KeyValuePair<string, KeyValuePair<int, int>> kvp = SiteAlias.SitesAliasCollection().SingleOrDefault(siteKvp => siteKvp.Key.Equals(currentSite));
            if (!kvp.Equals(kvpZ))
            {
                siteId = kvp.Value.Value;
                siteAliasId = kvp.Value.Key;
                // The site id is assigned to ResourceProvider and to the CMS data CacheUtil before
                // any page or setting lookup in this method.
                ResourceProvider.SiteId = siteId;
                ralmeVio.CMS.Data.CacheUtil.SiteId = siteId;
                currentSiteObj = Site.GetSiteByIdNoCache(siteId);

                if (currentSiteObj != null)
                    defaultPageName = Setting.GetSiteSettings(currentSiteObj.Id).Key("SiteDefaultPageExtenssion");
                if (string.IsNullOrEmpty(defaultPageName))
                    defaultPageName = LastSeoParamValueFromConfig;

                // Checks whether result already carries a SiteId pair, which only happens when the
                // original query of a websites-admin or login path had one; the public and admin
                // results end in '?', so their query part is empty here.
                var fileAndQueryParts = result.Split(new[] { '?' }, StringSplitOptions.RemoveEmptyEntries);
                string queryString = string.Empty;
                if (fileAndQueryParts.Length > 1)
                {
                    queryString = fileAndQueryParts[1];
                }
                bool existssiteParameter = false;
                foreach (var qsPair in queryString.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (qsPair.ToUpper().StartsWith("SITEID="))
                    {
                        existssiteParameter = true;
                        break;
                    }
                }
                if (!existssiteParameter)
                    result += string.Format("SiteId={0}&CurrentSiteAliasId={1}", siteId, siteAliasId);

                if (isWSAdmin || isSeoUrl)
                {
                    // A trailing '&' remains when SiteId was already present, and is trimmed
                    // before returning.
                    if (result.EndsWith("&"))
                        result = result.Substring(0, result.Length - 1);

                    return result;
                }

                // Alias tables are Hashtables looked up by upper-cased alias text, and a found
                // value is written out as the PageId. A missing key yields null rather than
                // throwing.
                if (isAdmin)
                    pagesAlias = AdminPage.AdminPagesAlias(siteId);
                else
                    pagesAlias = Page.PagesAlias(siteId);
                // Set as soon as the site is known, before any alias has matched; it enables the
                // folder loop and the PageId fallbacks below.
                PageFounded = true;

                // When the admin table has no DEFAULT.ASPX entry the formatted text is "&PageId="
                // with no number.
                if (isAdmin)
                    defaultPageId = string.Format("&PageId={0}", pagesAlias["DEFAULT.ASPX"]);
                else
                {
                    // Route values and the default page of the matched alias are appended to
                    // result as they are, with no separator added, so any separator has to be part
                    // of the stored text. Both are null when the site object or the alias is
                    // missing.
                    routeValuesString = currentSiteObj?.SiteAlias?.FirstOrDefault(sa => sa.Id == siteAliasId)?.RouteValues;

                    defaultPageId = currentSiteObj?.SiteAlias?.FirstOrDefault(sa => sa.Id == siteAliasId)?.DefaultPage;
                }
            }

            // The leading slash is removed so the first folder, and aliases that span several
            // folders, line up with the alias keys.
            if (rawUrl.StartsWith("/"))
                rawUrl = rawUrl.Substring(1);

            // For a public page, the first folder other than Default triggers one full pass over
            // the whole path and then the loop breaks; for an admin page each folder is tried as
            // an alias until one matches. Without a recognised site the loop does nothing.
            string[] segments = rawUrl.Split('/');
            foreach (string spg in segments)
            {
                // The comparison is case-sensitive, so only a folder spelled exactly Default is
                // skipped.
                if ("Default".Equals(spg))
                {
                    continue;
                }

                string auxPg = spg.ToUpper();
                if (PageFounded)
                {
                    // pair is shortened step by step during the search; cPair keeps the full path
                    // so it can be restored when no alias matches.
                    string pair = rawUrl;
                    string cPair = rawUrl;
                    if (!defaultPageNameFounded)
                    {
                        if (isAdmin)
                        {
                            // Admin aliases are matched one folder at a time; a miss moves on to
                            // the next folder, and the rule decoding below is never reached for
                            // admin requests.
                            pageName = spg.ToUpper();
                            if (pagesAlias[pageName] != null && !string.IsNullOrEmpty(pagesAlias[pageName].ToString()))
                            {
                                result += "&PageId=" + pagesAlias[pageName];
                                defaultPageNameFounded = true;
                                break;
                            }
                            else
                                continue;
                        }

                        // Longest-prefix search: the whole remaining path is tried as an alias
                        // first, then cut back at its last '/' or '.' and retried. For
                        // homes/for-sale/miami and an alias HOMES/FOR-SALE, the second try
                        // matches, PageId is appended and rawUrl becomes /miami. The loop ends
                        // through one of its breaks.
                        while (!string.IsNullOrEmpty(pair) || !defaultPageNameFounded)
                        {
                            if (pagesAlias[pair.ToUpper()] != null && !string.IsNullOrEmpty(pagesAlias[pair.ToUpper()].ToString()))
                            {
                                result += "&PageId=" + pagesAlias[pair.ToUpper()];
                                defaultPageNameFounded = true;
                                // Every occurrence of the matched prefix is removed, and the rest
                                // keeps its leading '/', which gives an empty first folder when
                                // split below.
                                rawUrl = rawUrl.Replace(pair, "");
                                break;
                            }

                            // This fixed path gets PageId=0 when no alias took it first.
                            if ("HIGHLIGHTSHEETS".Equals(pair.ToUpper()))
                            {
                                result += "&PageId=0";
                                defaultPageNameFounded = true;
                                rawUrl = rawUrl.Replace(pair, "");
                                break;
                            }

                            // Stops when there is no '/' and no '.' past the first character,
                            // leaving nothing to cut.
                            if (pair.LastIndexOf("/") <= 0 && !(pair.LastIndexOf(".") > 0))
                            {
                                break;
                            }
                            else
                            {
                                // Cuts at whichever separator comes last: in a/b.c the '.' at
                                // index 3 follows the '/' at index 1, so the next try is a/b.
                                if (pair.LastIndexOf("/") > pair.LastIndexOf("."))
                                    pair = pair.Substring(0, pair.LastIndexOf("/"));
                                else
                                    pair = pair.Substring(0, pair.LastIndexOf("."));
                            }
                        }
                    }

                    // rawUrl only changes on a match, so this keeps the full path for decoding
                    // when no alias was found.
                    if (!defaultPageNameFounded)
                        rawUrl = cPair;

                    // Each remaining folder adds zero or one query fragment; the checks run in
                    // order and the first that applies wins.
                    string[] ps = rawUrl.Split('/');
                    foreach (string pg in ps)
                    {
                        if ("Default".Equals(pg))
                        {
                            continue;
                        }

                        try
                        {
                            // A folder equal to the site's DefaultState setting, compared
                            // case-sensitively, becomes AuxState; this reverses the state folder
                            // ToSeoUrl inserts before county and city folders. A missing setting
                            // or site object throws, and the catch below drops just this folder.
                            if (pg == Setting.SiteSettings(currentSiteObj.Id).FirstOrDefault(s => s.Key == "DefaultState").Value)
                            {
                                result += "&AuxState=" + pg;
                                continue;
                            }

                            // A folder of the form key_value, split at the first underscore,
                            // becomes key=value unless that text is already in result: beds_3
                            // gives &beds=3. Such folders never reach the rule lookup.
                            if (pg.IndexOf("_") != -1 &&
                                result.IndexOf(pg.Substring(0, pg.IndexOf('_')) + "=" + pg.Substring(pg.IndexOf('_') + 1)) == -1)
                            {
                                string key = pg.Substring(0, pg.IndexOf('_'));
                                string value = pg.Substring(pg.IndexOf('_') + 1);
                                result += "&" + key + "=" + value;
                                continue;
                            }

                            string auxString = pg;

                            // The default page name is removed from the folder first; when that
                            // name is set, a folder that then contains it or lies within it,
                            // including an empty folder, is skipped.
                            if (!string.IsNullOrEmpty(defaultPageName) && !(pg.IndexOf(defaultPageName) == -1))
                                auxString = pg.Replace(defaultPageName, "");

                            if (!string.IsNullOrEmpty(defaultPageName) &&
                                (defaultPageName.IndexOf(auxString) != -1 || auxString.IndexOf(defaultPageName) != -1))
                            {
                                continue;
                            }

                            // The first rule left in the per-request list whose Values pattern
                            // matches is accepted; Regex.IsMatch finds the pattern anywhere in the
                            // folder unless it is anchored. A folder no rule matches adds nothing.
                            if (!MatchRules(auxString, siteId, rewriteRules, out var ruleMatched))
                            {
                                continue;
                            }

                            // DecodeRule searches static rules first and then the rules in list
                            // order, so the text it returns may come from a static folder rule or
                            // from an earlier rule's decode dictionary rather than from
                            // ruleMatched.
                            string value1 = DecodeRule(auxString, siteId, rewriteRules);

                            // When an alias already chose the page, a PageId brought in by a
                            // static rule is dropped, so PageId=12&AgentId=5 becomes AgentId=5.
                            // The prefix test is case-sensitive.
                            if (defaultPageNameFounded && value1.IndexOf("PageId") != -1)
                            {
                                value1 = string.Join("&", value1
                                    .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                                    .Where(d => !d.StartsWith("PageId"))
                                    .Select(d => d));
                            }

                            // After removal, a second folder of the same kind, such as a second
                            // city, must match some other rule or is ignored.
                            rewriteRules.Remove(ruleMatched);

                            // ToSeoUrl writes the Page pair as a /Page-n folder; here Page=Page-3
                            // is turned back into Page=3.
                            if (value1.StartsWith("Page="))
                                value1 = value1.Replace("Page-", "");

                            // A QS-n folder stands for leftover query text that ToSeoUrl stored.
                            // QueryString=QS-14 yields id 14 and the stored text, such as
                            // sort=price&, replaces it; a failed parse gives id 0, and an unknown
                            // id leaves the text unchanged.
                            if (value1.IndexOf("QueryString") != -1)
                            {
                                int.TryParse(value1.Replace("QueryString=QS-", ""), out var queryStrId);
                                var qs = QueryString.GetQueryStringBySiteIdAndId(siteId, queryStrId);
                                if (qs != null)
                                    value1 = qs.Value ?? "";
                            }

                            result += "&" + value1;
                        }
                        catch (Exception x)
                        {
                            // The error is logged and only the current folder is lost; the other
                            // folders are still decoded.
                            ObjectDumper.Error(x);
                        }
                    }

                    // Recomputed from result, so a PageId that came from a static rule when no
                    // alias matched also counts as finding the page.
                    defaultPageNameFounded = result.IndexOf("PageId=") >= 0;

                    // The whole path was decoded above, so the outer loop must not process the
                    // remaining folders again.
                    break;
                }
            }

            // Fallback order for the page: an alias or decoded PageId, then a positive PageId from
            // the request's own query, then the alias's default page.
            if (PageFounded && !defaultPageNameFounded && !string.IsNullOrEmpty(realParams["PageId"]))
            {
                int pageId;
                // Only the first of several comma-joined values is used; a non-numeric or
                // non-positive value is ignored.
                int indx = realParams["PageId"].IndexOf(',');
                if (indx != -1)
                    int.TryParse(realParams["PageId"].Substring(0, indx), out pageId);
                else
                    int.TryParse(realParams["PageId"], out pageId);

                if (pageId > 0)
                {
                    result += "&PageId=" + pageId;
                    defaultPageNameFounded = true;
                }
            }

            // For admin this is the DEFAULT.ASPX alias pair; for a public page, the default page
            // text stored on the site alias.
            if (PageFounded && !defaultPageNameFounded)
                result += defaultPageId;

            if (!string.IsNullOrEmpty(routeValuesString))
                result += routeValuesString;

            // The request's own query pairs are added last, only when result does not already
            // contain the exact pair or the key followed by '='. This is a substring test, so a
            // key Id is skipped once PageId= is present.
            foreach (string pKey in realParams)
            {
                string pPair = pKey + "=" + realParams[pKey];

                // Check AuxCity
                if (pKey.Equals("AuxCity", StringComparison.CurrentCultureIgnoreCase))
                {
                    // AuxCity may list several cities separated by commas; each is unescaped,
                    // URL-decoded again and passed through rule decoding, and the AuxCity= prefix
                    // is removed so only the decoded values are rejoined.
                    string[] cities = Uri.UnescapeDataString(realParams[pKey]).Split(',');

                    var newCities = new List<string>();
                    foreach (var city in cities)
                        newCities.Add(DecodeRule(CurrentContext.Server.UrlDecode(city), siteId).Replace("AuxCity=", ""));

                    pPair = pKey + "=" + string.Join(",", newCities);
                }

                // The separator depends on whether result already has a '?', which every result
                // built above does.
                if (!result.Contains(pPair) && !result.Contains(pKey + "="))
                    result += (result.Contains("?") ? "&" : "?") + pPair;
            }

            // Removes the '?' left when nothing followed it.
            if (result.EndsWith("?"))
                result = result.Substring(0, result.Length - 1);

            if (SaveLoadingTime) ObjectDumper.Debug(result);

            return result;
        }

        /// <summary>
        ///  http://xxx/Default.aspx To http://xxx
        /// </summary>
        public static string EmailPageToSeoUrl(string path)
        {
            // ToSeoUrl already returns a path beginning with the application path, so only scheme,
            // host and port are prefixed. An address without SiteId comes back unchanged and gets
            // the same prefix.
            string seoUrl = ToSeoUrl(path);
            return GetBasePath() + seoUrl;
        }

        /// <summary>
        /// The Seo Friendly Url we must return
        /// </summary>

        public static string ToSeoUrl(string path)
        {
            // Builds page paths from the application path rather than from the site's HomeUrl.
            return ToSeoUrl(path, true);
        }

        #endregion

        /// <summary>
        /// Converts an internal address such as
        /// /Default.aspx?SiteId=3&amp;PageId=12&amp;AuxCity=5&amp;sort=price into a readable one:
        /// the page id becomes its alias, each pair a rule accepts becomes a folder, and the rest
        /// stays as a query string or a QS-n folder. With useApplicationPath false the page path
        /// starts from the site's HomeUrl.
        /// </summary>
        public static string ToSeoUrl(string path, bool useApplicationPath)
        {
            string SeoFriendlyUrl = path;

            int siteId = 0;
            bool isThereSite = false;
            bool isThereAgent = false;
            bool isThereEmbededPage = false;
            bool isPageUnaware = false;
            Dictionary<string, int> pagesAlias = new Dictionary<string, int>();
            // Group 1 of the pattern is taken as the path and group 2 as the query; pairs are
            // processed only when both groups exist.
            Match m = Regex.Match(path, RewriterRegexPattern.QueryStringPattern, RegexOptions.IgnoreCase);
            string cPath = "";
            bool isCounty = false;
            if (m != Match.Empty && m.Groups.Count > 2)
            {
                SeoFriendlyUrl = m.Groups[1].Value;
                // HTML-encoded separators are undone so addresses taken from markup split
                // correctly.
                string qS = m.Groups[2].Value.Replace("&amp;", "&");
                string[] pairs = qS.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < pairs.Length; i++)
                {
                    // The pair is split on every '=', so the value ends at a second '=': a=b=c
                    // gives value b.
                    string[] pair = pairs[i].Split('=');
                    string pKey = pair.Length > 0 ? pair[0] : "";
                    string pValue = pair.Length > 1 ? pair[1] : "";

                    // SiteId must come before PageId, because PageId is handled only once a site
                    // is known, and pairs before it are matched with site id 0. int.Parse throws
                    // on a non-numeric SiteId.
                    if (pKey.ToUpper() == "SITEID")
                    {
                        siteId = int.Parse(pValue);
                        pagesAlias = Page.DictionaryPagesAlias(siteId);
                        isThereSite = true;
                        continue;
                    }

                    if (pKey.ToUpper() == "PAGEID" & isThereSite)
                    {
                        int pageId;
                        // A non-numeric PageId is dropped entirely, not kept in the query part.
                        if (int.TryParse(pValue, out pageId))
                        {
                            var appPath = string.Empty;
                            if (useApplicationPath)
                                appPath = GetApplicationPath();
                            else
                            {
                                Site siteTmp = Site.GetSiteById(siteId);
                                // Every trailing slash of HomeUrl is trimmed so the "/" added
                                // below is not doubled.
                                appPath = siteTmp.HomeUrl.TrimEnd('/');
                            }

                            var pagesTypes = Page.DictionaryPagesTypes(siteId);

                            var tmpPage = pagesAlias.Where(kvp => kvp.Value.Equals(pageId));

                            // For a member page, when the site has both RewriteAgents and
                            // RewriteAgentsIgnorePage set to true, the page alias is left out and
                            // the path is the application root; the agent's folder then identifies
                            // the page, since DecodeRule adds that static rule's Page pair back.
                            if (pagesTypes.Any(pt => pt.Key == PageType.MemberPage && pt.Value == pageId))
                            {
                                var rewriteAgents = Setting.SiteSettings(siteId)
                                    .FirstOrDefault(s => s.Key.Equals("RewriteAgents") && s.Value.Equals("true"));
                                var rewriteAgentsIgnorePage = Setting.SiteSettings(siteId)
                                    .FirstOrDefault(s => s.Key.Equals("RewriteAgentsIgnorePage") && s.Value.Equals("true"));
                                if (rewriteAgents != null && rewriteAgentsIgnorePage != null)
                                {
                                    SeoFriendlyUrl = appPath.EndsWith("/") ? appPath : appPath + "/";
                                    isPageUnaware = true;

                                    continue;
                                }
                            }

                            // The first alias with this page id is used. The concatenation is
                            // never empty, so the flag below is always set here, and a page
                            // without an alias gives appPath + "/".
                            SeoFriendlyUrl = appPath + "/" + tmpPage.Select(kvp => kvp.Key).FirstOrDefault();

                            if (!string.IsNullOrEmpty(SeoFriendlyUrl))
                                isPageUnaware = true;
                        }

                        continue;
                    }
                    // Only the first Page pair becomes a /Page-n folder, which FromSeoUrl turns
                    // back into Page=n; later Page pairs go through rule matching.
                    if (pKey.ToUpper() == "PAGE" && !isThereAgent)
                    {
                        SeoFriendlyUrl = SeoFriendlyUrl + "/Page-" + pValue;
                        isThereAgent = true;
                        continue;
                    }

                    // Pairs with no '=' or with an empty value are dropped.
                    if (pair.Length <= 1 || pValue.Length <= 0) continue;

                    // A pair no rule accepts is kept for the query part with a trailing '&';
                    // CurrentSiteAliasId is dropped because FromSeoUrl adds it again from the
                    // host.
                    if (!MatchRules(pKey, pValue, siteId))
                    {
                        if (!pKey.Equals("CurrentSiteAliasId", StringComparison.CurrentCultureIgnoreCase))
                            cPath = cPath + pKey + "=" + pValue + "&";

                        continue;
                    }

                    // Before the first county or city folder, the site's DefaultState folder is
                    // inserted once, unless the path already contains it case-insensitively. With
                    // state fl, /cms/homes plus AuxCity=5 becomes /cms/homes/fl/ followed by the
                    // city folder.
                    var defaultState = Setting.SiteSettings(siteId).Key("DefaultState");

                    if (pKey == "AuxCounty" || pKey == "AuxCity")
                    {
                        if (!isCounty &&
                            SeoFriendlyUrl.ToLower().IndexOf(defaultState.ToLower()) == -1)
                        {
                            SeoFriendlyUrl = SeoFriendlyUrl + "/" + defaultState;
                            isCounty = true;
                        }
                    }

                    // RewriteRule supplies the folder text: a static rule's folder, a rule key, or
                    // the value mapped through the rewrite dictionary.
                    SeoFriendlyUrl = SeoFriendlyUrl + "/" + RewriteRule(pKey, pValue, siteId);
                }
            }

            // Without a SiteId pair the input is returned untouched, so ordinary links pass
            // through.
            if (!isThereSite)
                return path;

            // With no usable PageId, the path is replaced by the site's default page alias, so any
            // folders added above are discarded and only the leftover query part is kept.
            if (!isPageUnaware)
            {
                Site tmpSite = Site.GetSiteById(siteId);
                SeoFriendlyUrl = GetApplicationPath() + "/" + pagesAlias.Where(kvp => kvp.Value.Equals(tmpSite.DefaultPageId)).Select(kvp => kvp.Key).FirstOrDefault();
            }

            // With the SEORewriteQS setting true, the leftover pairs become a /QS-n folder and no
            // extension suffix is added; otherwise the suffix and a query string follow, as in
            // /cms/homes/miami + .aspx + ?sort=price&.
            var sPath = "";

            // Check if settings is true
            if (Setting.SiteSettings(siteId).Key("SEORewriteQS").Equals("true", StringComparison.InvariantCultureIgnoreCase))
            {
                // ADD QS as parameter
                if (!String.IsNullOrEmpty(cPath))
                {
                    // The record is obtained by site and text, so identical leftover text reuses
                    // one id: cPath sort=price& might give /QS-14. It is looked up under
                    // RewriteUrlHelper.SiteID, not the SiteId of this address.
                    var qs = ralmeVio.CMS.Data.Entities.QueryString.GetQueryStringOrAddNewBySiteIdAndValue(RewriteUrlHelper.SiteID, cPath);

                    SeoFriendlyUrl += "/QS-" + qs.Id.ToString();
                }

                sPath = SeoFriendlyUrl;
            }
            else
            {
                // ADD CPATH
                sPath = SeoFriendlyUrl + LastSeoParamValue + "?" + cPath;
            }

            // TrimEnd removes the bare '?' left by an empty cPath.
            var sPathTrimmed = sPath.TrimEnd('?');
            sPathTrimmed = sPathTrimmed.Replace("http://", "http:@@");
            sPathTrimmed = sPathTrimmed.Replace("https://", "https:@@");
            sPathTrimmed = sPathTrimmed.Replace("//", "/");
            sPathTrimmed = sPathTrimmed.Replace("http:@@", "http://");
            sPathTrimmed = sPathTrimmed.Replace("https:@@", "https://");
            return sPathTrimmed;
        }

        #region RewriteRules

        /// <summary>
        /// Used when building readable addresses. A pair matches when a static rule of this site or
        /// of every site has exactly "key=value", or a regex rule with that key accepts the value
        /// through its toSeoRule pattern.
        /// </summary>
        private static bool MatchRules(string qsKey, string qsValue, int siteId)
        {
            if (StaticRules.Any(sr => sr.Pair.Equals((qsKey + "=" + qsValue), StringComparison.CurrentCultureIgnoreCase) && sr.HoldsFor(siteId)))
                return true;

            // Uses the full cached list and each rule's toSeoRule pattern, or its values when none
            // is set; Regex.IsMatch accepts a match anywhere in the value unless the pattern is
            // anchored.
            foreach (Rule r in RewriteRules)
            {
                if (qsKey.Equals(r.Key, StringComparison.CurrentCultureIgnoreCase))
                    if (Regex.IsMatch(qsValue, r.ToSeoValues(siteId), RegexOptions.IgnoreCase))
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Decoding side: the folder is tested against each rule's Values pattern, whatever its
        /// key, in list order; the first hit is returned so FromSeoUrl can remove it from its
        /// per-request list.
        /// </summary>
        private static bool MatchRules(string qsValue, int siteId, List<Rule> rewriteRules, out Rule ruleMatched)
        {
            ruleMatched = null;
            foreach (Rule r in rewriteRules)
            {
                if (Regex.IsMatch(qsValue, r.Values(siteId), RegexOptions.IgnoreCase))
                {
                    ruleMatched = r;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the full cached rule list; FromSeoUrl calls this for each AuxCity value.
        /// </summary>
        private static string DecodeRule(string qsValue, int siteId)
        {
            return DecodeRule(qsValue, siteId, RewriteRules);
        }

        /// <summary>
        /// Turns a folder back into query text. A static folder rule wins first. Otherwise each
        /// rule in turn may map the text through its decode dictionary, and the first rule whose
        /// Values pattern accepts the result returns Key=True for UseKey rules or Key=value, with
        /// the value mapped again if the dictionary holds it. A mapping carries over to later
        /// rules, and with no match the text comes back without a key.
        /// </summary>
        private static string DecodeRule(string qsValue, int siteId, List<Rule> rewriteRules)
        {
            if (StaticRules.Any(sr => sr.Folder.Equals(qsValue, StringComparison.CurrentCultureIgnoreCase) && sr.HoldsFor(siteId)))
            {
                var retRule = StaticRules
                    .FirstOrDefault(sr => sr.Folder.Equals(qsValue, StringComparison.CurrentCultureIgnoreCase) && sr.HoldsFor(siteId));

                string toDecode = retRule.Pair;
                var isAgent = Setting.SiteSettings(siteId)
                    .FirstOrDefault(s => s.Key.Equals("RewriteAgentsIgnorePage") && s.Value.Equals("true"));

                // When the site's RewriteAgentsIgnorePage setting is true, the Page pair of an
                // agent or development rule is put in front, as in PageId=40&AgentId=9; rules from
                // the file have no Page.
                if (isAgent != null && !string.IsNullOrEmpty(retRule.Page))
                    toDecode = retRule.Page + "&" + toDecode;

                return toDecode;
            }

            foreach (Rule r in rewriteRules)
            {
                if (r.RuleValue.DecodeDictionary(siteId).ContainsKey(qsValue.ToLower()))
                    qsValue = r.RuleValue.DecodeDictionary(siteId)[qsValue.ToLower()];

                if (Regex.IsMatch(qsValue, r.Values(siteId), RegexOptions.IgnoreCase))
                {
                    if (r.UseKey)
                        return r.Key + "=True";

                    if (r.RuleValue.DecodeDictionary(siteId).ContainsKey(qsValue.ToLower()))
                    {
                        return r.Key + "=" + r.RuleValue.DecodeDictionary(siteId)[qsValue.ToLower()];
                    }

                    return r.Key + "=" + qsValue;
                }
            }

            return qsValue ?? "";
        }

        private static string RewriteRule(string qsKey, string qsValue, int siteId)
        {
            return RewriteRule(qsKey, qsValue, siteId, RewriteRules);
        }

        /// <summary>
        /// Inverse of DecodeRule for one pair: a static rule whose pair equals key=value gives its
        /// folder. Otherwise each rule with this key whose Values pattern accepts the value may
        /// replace it with readable text from its rewrite dictionary (lower-cased lookup), and a
        /// UseKey rule returns just its key, which DecodeRule turns into Key=True. The loop does
        /// not stop at a match, so a later matching rule can overwrite the mapping.
        /// </summary>
        private static string RewriteRule(string qsKey, string qsValue, int siteId, List<Rule> rewriteRules)
        {
            string retVal = qsValue;

            if (StaticRules.Any(sr => sr.Pair.Equals((qsKey + "=" + qsValue), StringComparison.CurrentCultureIgnoreCase) && sr.HoldsFor(siteId)))
                return StaticRules.FirstOrDefault(sr => sr.Pair.Equals((qsKey + "=" + qsValue), StringComparison.CurrentCultureIgnoreCase) && sr.HoldsFor(siteId))?.Folder;

            foreach (Rule r in RewriteRules)
            {
                if (qsKey.Equals(r.Key, StringComparison.CurrentCultureIgnoreCase))
                    if (Regex.IsMatch(qsValue, r.Values(siteId), RegexOptions.IgnoreCase))
                    {
                        if (r.RuleValue.RewriteDictionary.ContainsKey(qsValue.ToLower()))
                            retVal = r.RuleValue.RewriteDictionary[qsValue.ToLower()];

                        if (r.UseKey)
                            return r.Key;
                    }
            }

            return retVal;
        }

        /// <summary>
        /// Matching data for one rule, read from its Values element: the element text is a regex,
        /// UseFunction and AuxType are required attributes (casting a missing attribute to bool or
        /// int throws), and toSeoRule is an optional pattern for the building direction.
        /// </summary>
        private class RuleValue
        {
            public bool useFunction;

            public string values;

            public string toSeoRule;

            public int auxType;

            public RuleValue(XElement element)
                : this((bool)element.Attribute("UseFunction"),
                       (int)element.Attribute("AuxType"),
                       element.Value,
                       (string)element.Attribute("toSeoRule"))
            { }

            public RuleValue(bool useFunction, int auxType, string values, string toSeoRule)
            {
                this.useFunction = useFunction;
                this.auxType = auxType;
                this.values = values;
                this.toSeoRule = toSeoRule;
            }

            public bool UseFunction
            {
                get { return useFunction; }
            }

            /// <summary>
            /// With UseFunction the pattern comes from Aux for the given site and aux type instead
            /// of from the element text.
            /// </summary>
            public string Values(int siteId)
            {
                if (!UseFunction)
                    return values;
                else
                    return Aux.RewriteExpressionFromAux(siteId, auxType);
            }

            /// <summary>
            /// Falls back to the decoding pattern when no toSeoRule attribute is given; with
            /// UseFunction both directions share the Aux pattern.
            /// </summary>
            public string ToSeoRuleValues(int siteId)
            {
                if (!UseFunction)
                    return toSeoRule ?? values;
                else
                    return Aux.RewriteExpressionFromAux(siteId, auxType);
            }

            /// <summary>
            /// Maps lower-case stored values to readable text: Aux entries for
            /// RewriteUrlHelper.SiteID when UseFunction is set, plus custom rules for this aux type
            /// whose keys are not already present, so Aux entries take precedence.
            /// </summary>
            public Dictionary<string, string> RewriteDictionary
            {
                get
                {
                    Dictionary<string, string> retVal = new Dictionary<string, string>();
                    if (UseFunction)
                    {
                        retVal = Aux.RewriteDictionaryFromAux(auxType, RewriteUrlHelper.SiteID);
                    }

                    foreach (var csRwPair in CustomRulesRewrite(auxType))
                    {
                        if (!retVal.ContainsKey(csRwPair.Key))
                            retVal.Add(csRwPair.Key, csRwPair.Value);
                    }

                    return retVal;
                }
            }

            /// <summary>
            /// Reverse map, readable text to stored value, for the given site; as above, custom
            /// rules only fill keys Aux did not supply.
            /// </summary>
            public Dictionary<string, string> DecodeDictionary(int siteId)
            {
                Dictionary<string, string> retVal = new Dictionary<string, string>();

                if (UseFunction)
                {
                    retVal = Aux.DecodeDictionaryFromAux(auxType, siteId);
                }

                foreach (var csRwPair in RewriterUrlUtil.CustomRulesDecode(auxType))
                {
                    if (!retVal.ContainsKey(csRwPair.Key))
                        retVal.Add(csRwPair.Key, csRwPair.Value);
                }

                return retVal;
            }

            public int AuxType
            {
                get
                {
                    return auxType;
                }
            }
        }

        private class Rule
        {
            /// <summary>
            /// Default Constructor
            /// </summary>
            /// <param name="key">Adjetivo en QueryString</param>
            /// <param name="values">Lista de posibles valores que debe de tomar el query string si no se espeifica una función.
            /// Adicionalmente se usa esto parámetro con el único propósito de generar la function si useFunction es false.</param>
            public Rule(string key, RuleValue values, bool useKey)
            {
                this.Key = key;
                this.RuleValue = values;
                this.UseKey = useKey;
            }

            /// <summary>
            /// Nuevo adjetivo en QueryString (Ej: Tratar nuevomente como AuxRegion)
            /// </summary>
            public string Key { get; private set; }

            /// <summary>
            /// Supplies both regex patterns and both value dictionaries for the rule.
            /// </summary>
            public RuleValue RuleValue { get; private set; }

            public string Values(int siteId)
            {
                return RuleValue.Values(siteId);
            }

            /// <summary>
            /// Pattern used when building readable addresses; Values is used when decoding and by
            /// RewriteRule.
            /// </summary>
            public string ToSeoValues(int siteId)
            {
                return RuleValue.ToSeoRuleValues(siteId);
            }

            /// <summary>
            /// Indica si debe de tomar la llave o no.
            /// </summary>
            public bool UseKey { get; private set; }
        }

        /// <summary>
        /// A fixed folder mapped to one query pair. Page, when set, is a "PageId=n" pair added when
        /// decoding. Site id 0 is used for rules read from the file, which hold for every site.
        /// </summary>
        private class StaticRule
        {
            public StaticRule(string folder, string pair)
                : this(folder, pair, 0)
            { }

            public StaticRule(string folder, string pair, int siteId)
            {
                this.Folder = folder;
                this.Pair = pair;
                this.SiteId = siteId;
            }

            public string Folder { get; private set; }

            public string Page { get; set; }

            public string Pair { get; private set; }

            public int SiteId { get; private set; }

            /// <summary>
            /// A rule with site id 0 holds for every site; one with site id 4 only for site 4.
            /// </summary>
            public bool HoldsFor(int siteId)
            {
                return SiteId == siteId || SiteId == 0;
            }
        }

        /// <summary>
        /// One URL fragment from the StaticFiles element, used by IsStaticFile.
        /// </summary>
        private class StaticFile
        {
            public StaticFile(string url)
            {
                this.Url = url;
            }

            public string Url { get; private set; }
        }

        /// <summary>
        /// Application Rewrite Rules Repository.
        /// </summary>
        private static List<Rule> RewriteRules
        {
            get
            {
                // The loader reads every Rule element at any depth, in document order, which is
                // the order matching is tried. The cache helper is given the mapped path of the
                // dependency file, and UseKey text is converted with Extensions.Convert<bool>.
                List<Rule> retVal = new CacheUtil(RewriteRulesFileDependency).GetFromCache((typeof(List<Rule>).FullName ?? ""), () =>
                {
                    retVal = new List<Rule>();
                    XElement sseoRewriteRulesFile = XElement.Load(StorageFile);

                    foreach (var el in sseoRewriteRulesFile.Descendants("Rule"))
                    {
                        var key = (string)el.Element("Key");
                        var values = new RuleValue(el.Element("Values"));
                        var useKey = Extensions.Convert<bool>(((string)el.Element("UseKey")));
                        Rule r = new Rule(key, values, useKey);
                        retVal.Add(r);
                    }
                    return retVal;
                });

                return retVal;
            }
        }


        /// <summary>
        /// Custom decode map for one aux type, from the first top-level CustomRuleRewrite element
        /// with that AuxType: lower-cased QSValue to DBValue, cached per aux type. An unknown aux
        /// type gives an empty map; two custom rules whose QSValue differ only in case make Add
        /// throw.
        /// </summary>
        private static Dictionary<string, string> CustomRulesDecode(int auxType)
        {
            Dictionary<string, string> retVal = new CacheUtil(RewriteRulesFileDependency).GetFromCache(($"CustomRulesDecode_AuxType:{auxType}"), () =>
            {
                retVal = new Dictionary<string, string>();

                XElement sseoRewriteRulesFile = XElement.Load(StorageFile);
                // Elements reads only direct children of the root, while Rule and StaticRule
                // elements are found at any depth.
                var item = sseoRewriteRulesFile.Elements("CustomRuleRewrite")
                    .FirstOrDefault(e => (int)e.Attribute("AuxType") == auxType);

                if (item != null)
                {
                    foreach (var csElements in item.Descendants("CustomRule"))
                    {
                        retVal.Add(((string)csElements.Attribute("QSValue")).ToLower(), (string)csElements.Attribute("DBValue"));
                    }
                }

                return retVal;
            });

            return retVal;
        }

        /// <summary>
        /// Mirror of CustomRulesDecode: lower-cased DBValue to QSValue, cached under its own key.
        /// </summary>
        private static Dictionary<string, string> CustomRulesRewrite(int auxType)
        {
            Dictionary<string, string> retVal = new CacheUtil(RewriteRulesFileDependency).GetFromCache((($"CustomRulesRewrite_AuxType:{auxType}")), () =>
            {
                retVal = new Dictionary<string, string>();

                XElement sseoRewriteRulesFile = XElement.Load(StorageFile);
                var item = sseoRewriteRulesFile.Elements("CustomRuleRewrite")
                    .FirstOrDefault(e => (int)e.Attribute("AuxType") == auxType);

                if (item != null)
                {
                    foreach (var csElements in item.Descendants("CustomRule"))
                    {
                        retVal.Add(((string)csElements.Attribute("DBValue")).ToLower(), (string)csElements.Attribute("QSValue"));
                    }
                }

                return retVal;
            });

            return retVal;
        }

        /// <summary>
        /// Makes a member alias usable as a folder: spaces become '-', é becomes e, and any
        /// character outside ASCII letters, digits and '-' is removed, so Sol é Mar becomes
        /// Sol-e-Mar. Case is kept; folders are compared case-insensitively when decoding.
        /// </summary>
        private static string SanitizeAgentRewrite(string agentName)
        {
            agentName = agentName.Replace(" ", "-");
            agentName = agentName.Replace("é", "e");
            Regex reg = new Regex("[^a-zA-Z0-9-]");

            agentName = reg.Replace(agentName, "");

            return agentName;
        }

        /// <summary>
        /// Same as the agent version without the é step, so Bay View #2 becomes Bay-View-2 and an
        /// accented letter is dropped rather than replaced.
        /// </summary>
        private static string SanitizeDevelopmentsRewrite(string developmentName)
        {
            developmentName = developmentName.Replace(" ", "-");

            Regex reg = new Regex("[^a-zA-Z0-9-]");

            developmentName = reg.Replace(developmentName, "");

            return developmentName;
        }

        /// <summary>
        /// All folder rules: those in the file hold for every site, followed by generated ones per
        /// site. The whole list, generated rules included, is a single cache entry built with the
        /// rule file dependency.
        /// </summary>
        private static List<StaticRule> StaticRules
        {
            get
            {
                List<StaticRule> retVal = new CacheUtil(RewriteRulesFileDependency).GetFromCache((String.Format("StaticRules")), () =>
                {
                    retVal = new List<StaticRule>();
                    XElement sseoRewriteRulesFile = XElement.Load(StorageFile);

                    foreach (var el in sseoRewriteRulesFile.Descendants("StaticRule"))
                    {
                        retVal.Add(new StaticRule((string)el.Attribute("Folder"), (string)el.Attribute("Pair")));
                    }

                    // Every site with RewriteAgents set to true gets one rule per member alias,
                    // pairing the sanitized alias folder with AgentId and, through Page, the first
                    // member page of that site.
                    var agentsRewriteSitesId = Setting.AllSetting().Where(s => s.Key.Equals("RewriteAgents") && s.Value.Equals("true")).Select(s => s.SiteId);

                    var memberPages = Page.GetPagesByType(PageType.MemberPage);

                    List<RewriteMember> rewriteMembers = MemberSite.ListForRewrite();
                    Page tmpPage;
                    foreach (int siteId in agentsRewriteSitesId)
                    {
                        tmpPage =
                            memberPages.FirstOrDefault(
                                p => p.SiteId == siteId);

                        foreach (RewriteMember rw in rewriteMembers.Where(ar => ar.SiteId == siteId))
                        {
                            // An empty Page means the site has no member page, and DecodeRule then
                            // adds no PageId.
                            retVal.Add(new StaticRule(SanitizeAgentRewrite(rw.Alias), String.Format("AgentId={0}", rw.MemberId), siteId)
                            {
                                Page = tmpPage != null ? String.Format("PageId={0}", tmpPage.Id) : ""
                            });
                        }
                    }

                    // If Developments belongs to a Site that has a Development Page
                    var DevelopmentDefaultPages = Page.GetPagesByType(PageType.DevelopmentDefault);

                    // Development rules cover the sites from DevelopmentSite.ListSites, pairing
                    // each development alias with DevelopmentSiteId and the site's first
                    // development default page.
                    List<int> sitesId = DevelopmentSite.ListSites();
                    List<DevelopmentSiteModel> rewriteDevelopments = DevelopmentSite.ListForRewrite();

                    Page tmpDevPage;

                    foreach (int siteId in sitesId)
                    {
                        tmpDevPage =
                            DevelopmentDefaultPages.FirstOrDefault(
                                p => p.SiteId == siteId);

                        foreach (DevelopmentSiteModel dev in rewriteDevelopments.Where(ar => ar.SiteId == siteId))
                        {
                            retVal.Add(new StaticRule(SanitizeDevelopmentsRewrite(dev.Alias), String.Format("DevelopmentSiteId={0}", dev.Id), siteId)
                            {
                                Page = tmpDevPage != null ? String.Format("PageId={0}", tmpDevPage.Id) : ""
                            });
                        }
                    }

                    return retVal;
                });

                return retVal;
            }
        }

        /// <summary>
        /// Verifica la URL si es un archivo estático (imagenes, archivos, documentos, css, js)
        /// </summary>
        /// <param name="url">Valor de la URL sin el servidor</param>
        public static bool IsStaticFile(string url)
        {
            // Case-insensitive substring test against every listed fragment, so /css/ in the list
            // matches /theme/css/site.css.
            return StaticFiles.Any(sf => url.IndexOf(sf.Url, StringComparison.InvariantCultureIgnoreCase) != -1);
        }

        private static List<StaticFile> StaticFiles
        {
            get
            {
                List<StaticFile> retVal = new CacheUtil(RewriteRulesFileDependency).GetFromCache(typeof(List<StaticFile>).FullName ?? "", () =>
                {
                    retVal = new List<StaticFile>();
                    XElement sseoRewriteRulesFile = XElement.Load(StorageFile);

                    // A StaticFiles element directly under the root is required; each Url under it
                    // at any depth adds one fragment.
                    foreach (var url in sseoRewriteRulesFile.Element("StaticFiles").Descendants("Url"))
                    {
                        StaticFile sf = new StaticFile(url.Value);
                        retVal.Add(sf);
                    }
                    return retVal;
                });

                return retVal;
            }
        }

        #endregion

        #region variabless

        private static string StorageFile
        {
            get
            {
                // Mapped from the app-relative RewriteRulesLocation setting, so it needs a live
                // HttpContext; each loader loads the file afresh when it runs.
                return CurrentContext.Server.MapPath(ConfigurationManager.AppSettings["RewriteRulesLocation"]);
            }
        }

        private static string RewriteRulesFileDependency
        {
            get
            {
                // Mapped path handed to each CacheUtil instance built in this file.
                return CurrentContext.Server.MapPath(ConfigurationManager.AppSettings["RewriteRulesFileDependency"]);
            }
        }

        private static HttpRequest CurrentRequest
        {
            get { return CurrentContext.Request; }
        }

        private static HttpContext CurrentContext
        {
            get { return HttpContext.Current; }
        }

        /// <summary>
        /// Removes virtualDir wherever it appears, drops the first character and upper-cases:
        /// (/cms/Homes.aspx, /cms) gives HOMES.ASPX. An empty remainder makes Remove throw.
        /// </summary>
        public string GetCurrentPage(string absolutePath, string virtualDir)
        {
            return absolutePath.Replace(virtualDir, "").Remove(0, 1).ToUpper();
        }

        public static string GetApplicationPath()
        {
            // A root application path / becomes an empty string, so callers can always add "/"
            // plus a page.
            return RemoveLastSlash(HttpContext.Current.Request.ApplicationPath);
        }

        /// <summary>
        /// Recursive, so every trailing slash is removed: /cms// becomes /cms.
        /// </summary>
        private static string RemoveLastSlash(string url)
        {
            if (url.EndsWith("/"))
            {
                url = url.Substring(0, url.Length - 1);
                return RemoveLastSlash(url);
            }
            return url;
        }

        public static string GetFullBasePath()
        {
            string port = HttpContext.Current.Request.ServerVariables["SERVER_PORT"];
            if (port == null || port == "80" || port == "443")
                port = "";
            else
                port = ":" + port;

            string protocol = HttpContext.Current.Request.ServerVariables["SERVER_PORT_SECURE"];
            if (protocol == null || protocol == "0")
                protocol = "http://";
            else
                protocol = "https://";

            return protocol + HttpContext.Current.Request.ServerVariables["SERVER_NAME"] + port + GetApplicationPath();
        }

        /// <summary>
        /// Same as GetFullBasePath without the application path; EmailPageToSeoUrl adds it to a
        /// path that already starts with the application path.
        /// </summary>
        public static string GetBasePath()
        {
            string port = HttpContext.Current.Request.ServerVariables["SERVER_PORT"];
            if (port == null || port == "80" || port == "443")
                port = "";
            else
                port = ":" + port;

            string protocol = HttpContext.Current.Request.ServerVariables["SERVER_PORT_SECURE"];
            if (protocol == null || protocol == "0")
                protocol = "http://";
            else
                protocol = "https://";

            return protocol + HttpContext.Current.Request.ServerVariables["SERVER_NAME"] + port;
        }

        /// <summary>
        /// A non-empty app setting overrides the request's own base path; the Files and Css paths
        /// below follow the same rule.
        /// </summary>
        public static string ServicesApplicationPath
        {
            get
            {
                return !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ServicesApplicationPath"]) ? ConfigurationManager.AppSettings["ServicesApplicationPath"] : GetFullBasePath();
            }
        }

        public static string FilesApplicationPath
        {
            get
            {
                return !string.IsNullOrEmpty(ConfigurationManager.AppSettings["FilesApplicationPath"]) ? ConfigurationManager.AppSettings["FilesApplicationPath"] : GetFullBasePath();
            }
        }

        public static string CssApplicationPath
        {
            get
            {
                return !string.IsNullOrEmpty(ConfigurationManager.AppSettings["CssApplicationPath"]) ? ConfigurationManager.AppSettings["CssApplicationPath"] : GetFullBasePath();
            }
        }

        /// <summary>
        /// src and inline content are each added only when non-empty; async and defer are added
        /// with empty values only when requested.
        /// </summary>
        public static HtmlGenericControl ScriptToInclude(string src, string content, bool async = false, bool defer = false)
        {
            HtmlGenericControl result = new HtmlGenericControl("script");
            result.Attributes.Add("type", "text/javascript");
            if (!string.IsNullOrEmpty(src)) result.Attributes.Add("src", src);
            if (!string.IsNullOrEmpty(content)) result.InnerHtml = content;
            if (async) result.Attributes.Add("async", "");
            if (defer) result.Attributes.Add("defer", "");
            return result;
        }

        public static HtmlLink CssToInclude(string cssPath)
        {
            var Css = new HtmlLink();
            // A null path gives an empty href rather than none.
            Css.Href = cssPath ?? "";
            Css.Attributes["type"] = "text/css";
            Css.Attributes["rel"] = "stylesheet";
            return Css;
        }

        #endregion
    }

}
