/*
 * Builds the relative links that send every request through one running page with a SiteId and
 * PageId in the query string, and reads the current site, alias, page and listing back out of the
 * incoming query string. The site, alias and page entities are loaded on first access and cached
 * in the call context under keys that include the id read from the request, so SiteID, SiteAliasId
 * and PageID are resolved before any entity lookup. Most named page methods funnel into GetPage,
 * which maps a PageType to a page id of the current site. GetPage then either starts a fresh
 * "SiteId=..&PageId=.." query or rewrites PageId inside the current request's query. Query-string
 * editing helpers and per-site setting accessors support link building, and GetDetailsHref chains
 * them to build listing links, while a small nested parser turns a delimited sharing setting into
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text.RegularExpressions;
using System.Web;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.DataCore;

namespace ralmeVio.Web
{
    /// <summary>
    /// Every member declared directly on this class is static and holds no instance state; almost
    /// all of them read HttpContext.Current, so outside a live request they return their fallback
    /// values (0, -1, false or empty) instead.
    /// </summary>
    public class RewriteUrlHelper
    {
        /// <summary>
        /// These keys are used both to read the incoming query string (PageID, SiteID, ListingId)
        /// and to write the links built below, so renaming one changes what incoming URLs must
        /// carry.
        /// </summary>
        public static string PAGE_ID = "PageId";
        public static string SITE_ID = "SiteId";
        public static string LISTING_ID = "ListingId";
        /// <summary>
        /// Every link built by GetPage is relative to this page name; FullRunningPage is the only
        /// member that prefixes the site base path.
        /// </summary>
        private static string RUNNING_PAGE = "Default.aspx";
        private static string RUNNING_ADMINPAGE = "Administration/Main.aspx";

        public static bool RewriteURL
        {
            get
            {
                bool rewrite = true;
                // Rewriting stays on unless the site setting is exactly "0"; a missing or empty
                // setting, or values such as "false" or "off", all leave it true.
                string value = Setting.SiteSettings(CurrentSite.Id).Key("RewriteUrl");
                if (!string.IsNullOrEmpty(value) && "0".Equals(value))
                    rewrite = false;
                return rewrite;
            }
        }

        public static Site CurrentSite
        {
            get
            {
                // The slot name includes SiteID, so each site id gets its own entry; the database
                // lookup runs only while the slot is empty. A lookup that returns null leaves the
                // slot empty, so an unknown site is looked up again on every access. Data held in
                // CallContext belongs to the current call rather than a static field, so it is not
                // shared between threads.
                if (CallContext.GetData(string.Format("THREAD_CONTEXT_{0}", SiteID)) == null)
                {
                    CallContext.SetData(string.Format("THREAD_CONTEXT_{0}", SiteID), Site.GetSiteById(SiteID));
                }
                return CallContext.GetData(string.Format("THREAD_CONTEXT_{0}", SiteID)) as Site;
            }
        }

        public static SiteAlias CurrentSiteAlias
        {
            get
            {
                // Same lazy caching as CurrentSite, keyed by SiteAliasId; when the request carries
                // no alias id, the key ends in 0 and the lookup is made for id 0.
                if (CallContext.GetData(string.Format("THREAD_CONTEXT_SITEALIAS_{0}", SiteAliasId)) == null)
                {
                    CallContext.SetData(string.Format("THREAD_CONTEXT_SITEALIAS_{0}", SiteAliasId), SiteAlias.GetSitesAliasByID(SiteAliasId));
                }
                return CallContext.GetData(string.Format("THREAD_CONTEXT_SITEALIAS_{0}", SiteAliasId)) as SiteAlias;
            }
        }

        public static string GetHomeUrl()
        {
            string homeUrl = string.Empty;
            // An alias that resolves supplies its own Url; otherwise the home link falls back to
            // IndexPage(false), which is the site base path and not Default.aspx.
            if (CurrentSiteAlias != null)
            {
                homeUrl = CurrentSiteAlias.Url;
            }
            else
            {
                homeUrl = IndexPage();
            }
            return homeUrl;
        }

        public static Page CurrentPage
        {
            get
            {
                // Keyed by PageID, so a request without a PageId in its query looks up page 0 and
                // caches whatever that returns.
                if (CallContext.GetData(string.Format("THREAD_CONTEXT_PAGE_{0}", PageID)) == null)
                {
                    CallContext.SetData(string.Format("THREAD_CONTEXT_PAGE_{0}", PageID), Page.GetPageById(PageID));
                }
                return CallContext.GetData(string.Format("THREAD_CONTEXT_PAGE_{0}", PageID)) as Page;
            }
        }

        public static int ListingId
        {
            get
            {
                // int.Parse throws for a missing key (null), a non-numeric or out-of-range value,
                // and the dereference throws when there is no HttpContext; the catch turns all of
                // these into 0, so 0 means "absent or invalid".
                try
                {
                    return int.Parse(HttpContext.Current.Request.QueryString[LISTING_ID]);
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Passes keepUrl false, so a Home request takes the base-path shortcut in
        /// GetPage(PageType, bool).
        /// </summary>
        public static string GetPage(PageType whatPage)
        {
            return GetPage(whatPage, false);
        }

        /// <summary>
        /// Resolves the page against the site given by siteId rather than the request's site, so
        /// links can be built for another site. The first page whose type matches wins; when no
        /// page matches, FirstOrDefault yields 0. When the site is not found, the query is skipped
        /// and pageId also stays 0, giving a "PageId=0" link.
        /// </summary>
        public static string GetPage(PageType whatPage, bool keepUrl, int siteId)
        {
            int pageId = 0;
            Site site = Site.GetSiteById(siteId);
            try
            {
                if (site != null)
                    pageId = site.SitePages.Where(p => p.PageType.Equals(whatPage)).Select(p => p.Id).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Logs the page type and the exception, then falls back to the default page id of
                // CurrentSite, the site named in the request, not the one passed in.
                ObjectDumper.Debug(whatPage);
                ObjectDumper.Error(ex);
                if (site != null)
                    pageId = CurrentSite.DefaultPageId.Value;
            }

            string url;
            // With keepUrl the request's own query, including its SiteId, is kept and only PageId
            // is set. Without it a fresh query uses the given siteId: siteId 5 and page 12 give
            // "Default.aspx?SiteId=5&PageId=12".
            if (keepUrl)
                url = string.Format("{0}?{1}", RUNNING_PAGE, UpdateQueryStringItem(HttpContext.Current.Request, PAGE_ID, pageId.ToString()));
            else
                url = string.Format("{0}?{1}&{2}={3}", RUNNING_PAGE, GetSiteIdUrl(siteId), PAGE_ID, pageId);
            return url;
        }

        /// <summary>
        /// Same lookup as GetPage(PageType, bool) but without the Home shortcut, so PageType.Home
        /// resolves to an explicit Default.aspx link with the home page's id even when keepUrl is
        /// false.
        /// </summary>
        public static string GetPageIgnoreHomepage(PageType whatPage, bool keepUrl)
        {
            int pageId = 0;
            try
            {
                if (CurrentSite != null)
                    pageId = CurrentSite.SitePages.Where(p => p.PageType.Equals(whatPage)).Select(p => p.Id).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ObjectDumper.Debug(whatPage);
                ObjectDumper.Error(ex);
                if (CurrentSite != null)
                    pageId = CurrentSite.DefaultPageId.Value;
            }
            return GetPage(pageId, keepUrl);
        }

        public static string GetPage(PageType whatPage, bool keepUrl)
        {
            string url;
            // Home without keepUrl returns the site base path instead of a Default.aspx link. With
            // keepUrl set, Home is resolved like any other type so that the current query
            // survives.
            if (whatPage == PageType.Home && !keepUrl)
            {
                url = RewriterUrlUtil.GetFullBasePath();
            }
            else
            {
                int pageId = 0;
                try
                {
                    if (CurrentSite != null)
                        pageId = CurrentSite.SitePages.Where(p => p.PageType.Equals(whatPage)).Select(p => p.Id).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    ObjectDumper.Debug(whatPage);
                    ObjectDumper.Error(ex);
                    if (CurrentSite != null)
                        pageId = CurrentSite.DefaultPageId.Value;
                }
                url = GetPage(pageId, keepUrl);
            }
            return url;
        }

        public static string GetPageByAlias(string alias, bool keepUrl)
        {
            int pageId = 0;
            try
            {
                if (CurrentSite != null)
                    pageId = CurrentSite.SitePages.Where(p => p.PageAlias.Equals(alias)).Select(p => p.Id).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ObjectDumper.Debug(alias);
                ObjectDumper.Error(ex);
                if (CurrentSite != null)
                    pageId = CurrentSite.DefaultPageId.Value;
            }
            return GetPage(pageId, keepUrl);
        }

        public static bool HasPage(PageType whatPage)
        {
            bool hasPage = false;
            try
            {
                // Any exception, including the one raised when there is no current site, is logged
                // and leaves the result false.
                hasPage = CurrentSite.SitePages.Where(p => p.PageType.Equals(whatPage)).Any();
            }
            catch (Exception ex)
            {
                ObjectDumper.Debug(whatPage);
                ObjectDumper.Error(ex);
            }
            return hasPage;
        }

        /// <summary>
        /// The core formatter used by the lookup methods. With keepUrl, request query
        /// "SiteId=5&amp;PageId=3" and pageId 12 give "Default.aspx?SiteId=5&amp;PageId=12", and a
        /// request with no query gives "Default.aspx?PageId=12". Without keepUrl the current SiteID
        /// is used: "Default.aspx?SiteId=5&amp;PageId=12".
        /// </summary>
        public static string GetPage(int pageId, bool keepUrl)
        {
            if (keepUrl)
                return string.Format("{0}?{1}", RUNNING_PAGE, UpdateQueryStringItem(HttpContext.Current.Request, PAGE_ID, pageId.ToString()));
            else
                return string.Format("{0}?{1}&{2}={3}", RUNNING_PAGE, GetSiteIdUrl(), PAGE_ID, pageId);
        }

        public static string GetPageId(PageType whatPage)
        {
            int pageId = 0;
            try
            {
                // Returns the id as text; a site with no page of that type gives "0", and a lookup
                // exception falls back to the site's default page id.
                pageId = CurrentSite.SitePages.Where(p => p.PageType.Equals(whatPage)).Select(p => p.Id).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ObjectDumper.Error(ex);
                pageId = CurrentSite.DefaultPageId.Value;
            }
            return pageId.ToString();
        }

        public static string GetSiteIdUrl()
        {
            // Uses the request's SiteID, which is 0 when the query carries none, giving
            // "SiteId=0".
            return GetSiteIdUrl(SiteID);
        }

        public static string GetSiteIdUrl(int siteId)
        {
            // Builds only the "SiteId=n" pair with no separator; callers add the "?" or "&" around
            // it.
            return string.Format("{0}={1}", SITE_ID, siteId);
        }

        /// <summary>
        /// Most named page methods below come in pairs: the no-argument form passes keepUrl false,
        /// and the keepUrl form hands a fixed PageType to GetPage, so within those pairs only the
        /// PageType differs.
        /// </summary>
        public static string AgentPage()
        {
            return AgentPage(false);
        }

        public static string AgentPage(bool keepUrl)
        {
            return GetPage(PageType.Agent, keepUrl);
        }

        public static string AgentPrintBioPage()
        {
            return AgentPrintBioPage(false);
        }

        public static string AgentPrintBioPage(bool keepUrl)
        {
            return GetPage(PageType.AgentPrintBio, keepUrl);
        }

        public static string PhotosPrintFlyerPage()
        {
            return PhotosPrintFlyerPage(false);
        }

        public static string PhotosPrintFlyerPage(bool keepUrl)
        {
            return GetPage(PageType.PhotosPrintFlyer, keepUrl);
        }

        public static string AboutPage()
        {
            return AboutPage(false);
        }

        public static string AboutPage(bool keepUrl)
        {
            return GetPage(PageType.About, keepUrl);
        }

        public static string EmailTemplate()
        {
            return EmailTemplate(false);
        }

        /// <summary>
        /// Routes through the three-argument GetPage, so with keepUrl false the link carries the
        /// given siteId instead of the request's SiteId.
        /// </summary>
        public static string EmailTemplate(int siteId)
        {
            return EmailTemplate(false, siteId);
        }

        public static string EmailTemplate(bool keepUrl)
        {
            return GetPage(PageType.EmailTemplate, keepUrl);
        }

        public static string EmailTemplate(bool keepUrl, int siteId)
        {
            return GetPage(PageType.EmailTemplate, keepUrl, siteId);
        }

        public static string DetailsPage()
        {
            return DetailsPage(false);
        }

        public static string DetailsPage(bool keepUrl)
        {
            return GetPage(PageType.Details, keepUrl);
        }

        public static string SoldDetailsPage()
        {
            return SoldDetailsPage(false);
        }

        public static string SoldDetailsPage(bool keepUrl)
        {
            return GetPage(PageType.SoldDetails, keepUrl);
        }

        public static string UnderContractDetailsPage()
        {
            return UnderContractDetailsPage(false);
        }

        public static string UnderContractDetailsPage(bool keepUrl)
        {
            return GetPage(PageType.UnderContractDetails, keepUrl);
        }

        /// <summary>
        /// Sold maps to SoldDetails and UnderContract to UnderContractDetails; Active and any other
        /// status map to Details. All of them use keepUrl false, and the initial assignment is
        /// overwritten in every branch.
        /// </summary>
        public static string ProperDetailsPage(ListingStatus status)
        {
            string page = DetailsPage();
            switch (status)
            {
                case ListingStatus.Active:
                    page = DetailsPage();
                    break;
                case ListingStatus.Sold:
                    page = SoldDetailsPage();
                    break;
                case ListingStatus.UnderContract:
                    page = UnderContractDetailsPage();
                    break;
                default:
                    page = DetailsPage();
                    break;
            }
            return page;
        }

        public static string UsefulLinksPage()
        {
            return UsefulLinksPage(false);
        }

        public static string UsefulLinksPage(bool keepUrl)
        {
            return GetPage(PageType.UsefulLinks, keepUrl);
        }

        public static string AttorneysPage()
        {
            return AttorneysPage(false);
        }

        public static string AttorneysPage(bool keepUrl)
        {
            return GetPage(PageType.Attorneys, keepUrl);
        }

        public static string SearchPage()
        {
            return SearchPage(false);
        }

        public static string SearchPage(bool keepUrl)
        {
            return GetPage(PageType.Search, keepUrl);
        }

        public static string MortgageContactUsPage()
        {
            return MortgageContactUsPage(false);
        }

        public static string MortgageContactUsPage(bool keepUrl)
        {
            return GetPage(PageType.MortgageContactUs, keepUrl);
        }

        public static string InventoryStatisticsPage()
        {
            return InventoryStatisticsPage(false);
        }

        public static string InventoryStatisticsPage(bool keepUrl)
        {
            return GetPage(PageType.InventoryStatistics, keepUrl);
        }

        public static string NewsPage()
        {
            return NewsPage(false);
        }

        public static string NewsPage(bool keepUrl)
        {
            return GetPage(PageType.News, keepUrl);
        }

        public static string PrintFlyerPage()
        {
            return PrintFlyerPage(false);
        }

        public static string PrintFlyerPage(bool keepUrl)
        {
            return GetPage(PageType.PrintFlyer, keepUrl);
        }

        public static string CopyHtmlPage()
        {
            return CopyHtmlPage(false);
        }

        public static string CopyHtmlPage(bool keepUrl)
        {
            return GetPage(PageType.CopyHtml, keepUrl);
        }

        public static string ResultsPage()
        {
            return ResultsPage(false);
        }

        public static string ResultsPage(bool keepUrl)
        {
            return GetPage(PageType.Results, keepUrl);
        }

        public static string CareerContactUsPage()
        {
            return CareerContactUsPage(false);
        }

        public static string CareerContactUsPage(bool keepUrl)
        {
            return GetPage(PageType.CareerContactUs, keepUrl);
        }

        public static string CmaContactUsPage()
        {
            return CmaContactUsPage(false);
        }

        public static string CmaContactUsPage(bool keepUrl)
        {
            return GetPage(PageType.CmaContactUs, keepUrl);
        }

        public static string MyAccountHomePage()
        {
            return MyAccountHomePage(false);
        }

        public static string MyAccountHomePage(bool keepUrl)
        {
            return GetPage(PageType.MyAccountHome, keepUrl);
        }

        public static string MyListings()
        {
            return MyListings(false);
        }

        public static string MyListings(bool keepUrl)
        {
            return GetPage(PageType.MyListings, keepUrl);
        }

        public static string MyNotifications()
        {
            return MyNotifications(false);
        }

        public static string MyNotifications(bool keepUrl)
        {
            return GetPage(PageType.MyNotifications, keepUrl);
        }

        public static string MySearches()
        {
            return MySearches(false);
        }

        public static string MySearches(bool keepUrl)
        {
            return GetPage(PageType.MySearches, keepUrl);
        }

        public static string MyAccountSignup()
        {
            return MyAccountSignup(false);
        }

        public static string MyAccountSignup(bool keepUrl)
        {
            return GetPage(PageType.MyAccountSignup, keepUrl);
        }

        public static string MyAccountRegister()
        {
            return MyAccountRegister(false);
        }

        public static string MyAccountRegister(bool keepUrl)
        {
            return GetPage(PageType.MyAccountRegister, keepUrl);
        }

        public static string MyPreferences()
        {
            return MyPreferences(false);
        }

        public static string MyPreferences(bool keepUrl)
        {
            return GetPage(PageType.MyPreferences, keepUrl);
        }

        public static string MyDreamHome()
        {
            return MyDreamHome(false);
        }

        public static string MyDreamHome(bool keepUrl)
        {
            return GetPage(PageType.MyDreamHome, keepUrl);
        }

        /// <summary>
        /// The Buyers methods take an optional pageType that only sets the default; passing another
        /// PageType routes the link to that page whatever the method is called.
        /// </summary>
        public static string BuyersMyAccountHomePage(PageType pageType = PageType.BuyersMyAccountHome)
        {
            return BuyersMyAccountHomePage(false, pageType);
        }

        public static string BuyersMyAccountHomePage(bool keepUrl, PageType pageType = PageType.BuyersMyAccountHome)
        {
            return GetPage(pageType, keepUrl);
        }

        public static string BuyersMyListings(PageType pageType = PageType.BuyersMyListings)
        {
            return BuyersMyListings(false, pageType);
        }

        public static string BuyersMyListings(bool keepUrl, PageType pageType = PageType.BuyersMyListings)
        {
            return GetPage(pageType, keepUrl);
        }

        public static string BuyersMyNotifications(PageType pageType = PageType.BuyersMyNotifications)
        {
            return BuyersMyNotifications(false, pageType);
        }

        public static string BuyersMyNotifications(bool keepUrl, PageType pageType = PageType.BuyersMyNotifications)
        {
            return GetPage(pageType, keepUrl);
        }

        public static string BuyersMySearches(PageType pageType = PageType.BuyersMySearches)
        {
            return BuyersMySearches(false, pageType);
        }

        public static string BuyersMySearches(bool keepUrl, PageType pageType = PageType.BuyersMySearches)
        {
            return GetPage(pageType, keepUrl);
        }

        public static string BuyersMyAccountSignup(PageType pageType = PageType.BuyersMyAccountSignup)
        {
            return BuyersMyAccountSignup(false, pageType);
        }

        public static string BuyersMyAccountSignup(bool keepUrl, PageType pageType = PageType.BuyersMyAccountSignup)
        {
            return GetPage(pageType, keepUrl);
        }

        public static string BuyersMyAccountRegister(PageType pageType = PageType.BuyersMyAccountRegister)
        {
            return BuyersMyAccountRegister(false, pageType);
        }

        public static string BuyersMyAccountRegister(bool keepUrl, PageType pageType = PageType.BuyersMyAccountRegister)
        {
            return GetPage(pageType, keepUrl);
        }

        public static string BuyersMyPreferences(PageType pageType = PageType.BuyersMyPreferences)
        {
            return BuyersMyPreferences(false, pageType);
        }

        public static string BuyersMyPreferences(bool keepUrl, PageType pageType = PageType.BuyersMyPreferences)
        {
            return GetPage(pageType, keepUrl);
        }

        public static string BuyersMyDreamHome(PageType pageType = PageType.BuyersMyDreamHome)
        {
            return BuyersMyDreamHome(false, pageType);
        }

        public static string BuyersMyDreamHome(bool keepUrl, PageType pageType = PageType.BuyersMyDreamHome)
        {
            return GetPage(pageType, keepUrl);
        }

        public static string IndexPage()
        {
            return IndexPage(false);
        }

        public static string IndexPage(bool keepUrl)
        {
            // With keepUrl false this is the same base-path result as GetPage(PageType.Home,
            // false); with keepUrl true, GetPage looks up the home page id and keeps the current
            // query.
            return keepUrl ? GetPage(PageType.Home, keepUrl) : RewriterUrlUtil.GetFullBasePath();
        }

        public static string IndexPageIgnoreHome()
        {
            return IndexPageIgnoreHome(false);
        }

        public static string IndexPageIgnoreHome(bool keepUrl)
        {
            // Always produces a Default.aspx link with the home page's id, even when keepUrl is
            // false, because GetPageIgnoreHomepage has no base-path shortcut.
            return GetPageIgnoreHomepage(PageType.Home, keepUrl);
        }

        public static string CareerPage()
        {
            return CareerPage(false);
        }

        public static string CareerPage(bool keepUrl)
        {
            return GetPage(PageType.Career, keepUrl);
        }

        public static string UsefulInfoPage()
        {
            return UsefulInfoPage(false);
        }

        public static string UsefulInfoPage(bool keepUrl)
        {
            return GetPage(PageType.UsefulInfo, keepUrl);
        }

        public static string ContactUsPage()
        {
            return ContactUsPage(false);
        }

        public static string ContactUsPage(bool keepUrl)
        {
            return GetPage(PageType.ContactUs, keepUrl);
        }

        public static string BuyersGuidePage()
        {
            return BuyersGuidePage(false);
        }

        public static string BuyersGuidePage(bool keepUrl)
        {
            return GetPage(PageType.BuyersGuide, keepUrl);
        }

        public static string RentersGuidePage()
        {
            return RentersGuidePage(false);
        }

        public static string RentersGuidePage(bool keepUrl)
        {
            return GetPage(PageType.RentersGuide, keepUrl);
        }

        public static string SellersGuidePage()
        {
            return SellersGuidePage(false);
        }

        public static string SellersGuidePage(bool keepUrl)
        {
            return GetPage(PageType.SellersGuide, keepUrl);
        }

        public static string RecentlySold()
        {
            return RecentlySold(false);
        }

        public static string RecentlySold(bool keepUrl)
        {
            return GetPage(PageType.RecentlySold, keepUrl);
        }

        public static string OpenHouses()
        {
            return OpenHouses(false);
        }

        public static string OpenHouses(bool keepUrl)
        {
            return GetPage(PageType.OpenHouses, keepUrl);
        }

        public static string InvestmentOportunitiesPage()
        {
            return InvestmentOportunitiesPage(false);
        }

        public static string InvestmentOportunitiesPage(bool keepUrl)
        {
            return GetPage(PageType.InvestmentOportunities, keepUrl);
        }

        public static string AssociatesPage()
        {
            return AssociatesPage(false);
        }

        public static string AssociatesPage(bool keepUrl)
        {
            return GetPage(PageType.Associates, keepUrl);
        }

        public static string ResourcesPage()
        {
            return ResourcesPage(false);
        }

        public static string ResourcesPage(bool keepUrl)
        {
            return GetPage(PageType.Resources, keepUrl);
        }

        public static string WebsiteListingsPage()
        {
            return WebsiteListingsPage(false);
        }

        public static string WebsiteListingsPage(bool keepUrl)
        {
            return GetPage(PageType.WebsiteListings, keepUrl);
        }

        public static string InternationalRealEstatePage()
        {
            return InternationalRealEstatePage(false);
        }

        public static string InternationalRealEstatePage(bool keepUrl)
        {
            return GetPage(PageType.InternationalRealEstate, keepUrl);
        }

        public static string CondoAndCoopGuidePage()
        {
            return CondoAndCoopGuidePage(false);
        }

        public static string CondoAndCoopGuidePage(bool keepUrl)
        {
            return GetPage(PageType.CondoAndCoopGuide, keepUrl);
        }

        public static string CommercialRealEstateGuidePage()
        {
            return CommercialRealEstateGuidePage(false);
        }

        public static string CommercialRealEstateGuidePage(bool keepUrl)
        {
            return GetPage(PageType.CommercialRealEstateGuide, keepUrl);
        }

        public static string MarketEvaluationPage()
        {
            return MarketEvaluationPage(false);
        }

        public static string MarketEvaluationPage(bool keepUrl)
        {
            return GetPage(PageType.MarketEvaluation, keepUrl);
        }

        public static string CommunityGuidePage()
        {
            return CommunityGuidePage(false);
        }

        public static string CommunityGuidePage(bool keepUrl)
        {
            return GetPage(PageType.CommunityGuide, keepUrl);
        }

        public static string PropertySearchGuidePage()
        {
            return PropertySearchGuidePage(false);
        }

        public static string PropertySearchGuidePage(bool keepUrl)
        {
            return GetPage(PageType.PropertySearchGuide, keepUrl);
        }

        public static string RelocationGuidePage()
        {
            return RelocationGuidePage(false);
        }

        public static string RelocationGuidePage(bool keepUrl)
        {
            return GetPage(PageType.RelocationGuide, keepUrl);
        }

        public static string SchoolGuidePage()
        {
            return SchoolGuidePage(false);
        }

        public static string SchoolGuidePage(bool keepUrl)
        {
            return GetPage(PageType.SchoolGuide, keepUrl);
        }

        public static string TestimonialsPage()
        {
            return "";
        }

        public static int SiteAliasId
        {
            get
            {
                int siteAliasId = 0;
                // Reads the "CurrentSiteAliasId" key, which is not one of the public key
                // constants. A non-numeric value makes TryParse leave 0, so 0 means "no alias".
                if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["CurrentSiteAliasId"]))
                {
                    int.TryParse(HttpContext.Current.Request.QueryString["CurrentSiteAliasId"], out siteAliasId);
                }
                return siteAliasId;
            }
        }

        public static int SiteID
        {
            get
            {
                try
                {
                    // Most of the class depends on this value. A missing or non-numeric SiteId,
                    // such as "SiteId=abc", or a missing HttpContext, lands in the catch and
                    // yields 0.
                    return int.Parse(HttpContext.Current.Request.QueryString[SITE_ID]);
                }
                catch
                {
                    return 0;
                }
            }
        }

        public static int PageID
        {
            get
            {
                int pageId = 0;
                try
                {
                    // TryParse sets pageId to 0 on failure, so an unparsable PageId returns 0
                    // through the final return; the catch only covers a missing HttpContext or
                    // request.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString[PAGE_ID]))
                        if (int.TryParse(HttpContext.Current.Request.QueryString[PAGE_ID], out pageId))
                            return pageId;
                }
                catch
                {
                    return pageId;
                }
                return pageId;
            }
        }

        public static int DefaultMLS_ID(int siteId)
        {
            int mlsId;
            // Returns -1 when the site has no "MlsId" setting or its value is not an integer;
            // exceptions from the setting lookup are not caught here.
            Setting setting = Setting.SelSettingBySiteIdSettingsKey(siteId, "MlsId");
            if (setting != null && int.TryParse(setting.Value, out mlsId))
                return mlsId;
            else
                return -1;
        }

        public static int DefaultMLSID
        {
            get
            {
                try
                {
                    int mlsId;
                    // Same rule as DefaultMLS_ID for the request's site, but a lookup exception
                    // returns 0 rather than -1, so the two failures can be told apart.
                    Setting setting = Setting.SelSettingBySiteIdSettingsKey(SiteID, "MlsId");
                    if (setting != null && int.TryParse(setting.Value, out mlsId))
                        return mlsId;
                    return -1;
                }
                catch
                {
                    return 0;
                }
            }
        }

        public static bool UseShareThis
        {
            get
            {
                try
                {
                    Setting setting = Setting.SelSettingBySiteIdSettingsKey(SiteID, "UseShareThis");
                    // string.Equals is ordinal and case-sensitive here: only "On" enables it,
                    // while "on" or "true" give false, as does a missing setting.
                    if (setting != null && "On".Equals(setting.Value))
                        return true;
                    return false;
                }
                catch
                {
                    return false;
                }
            }
        }

        public static ShareThis ShareThisElements
        {
            get
            {
                try
                {
                    // A missing setting makes setting.Value throw, and a malformed value makes the
                    // ShareThis parser throw; both are caught and replaced by an empty ShareThis,
                    // so callers get an object with an empty Elements list.
                    Setting setting = Setting.SelSettingBySiteIdSettingsKey(SiteID, "ShareThisElements");
                    ShareThis shareThis = new ShareThis(setting.Value);
                    return shareThis;
                }
                catch
                {
                    return new ShareThis();
                }
            }
        }

        public static bool UseCrowdPricePlugin
        {
            get
            {
                try
                {
                    Setting setting = Setting.SelSettingBySiteIdSettingsKey(SiteID, "UseCrowdPricePlugin");
                    // Same exact-match "On" rule as UseShareThis.
                    if (setting != null && "On".Equals(setting.Value))
                        return true;
                    return false;
                }
                catch
                {
                    return false;
                }
            }
        }

        public static int CrowdPricePluginId
        {
            get
            {
                try
                {
                    int pluginId;
                    Setting setting = Setting.SelSettingBySiteIdSettingsKey(SiteID, "CrowdPricePluginId");
                    // -1 means the setting is missing or not an integer, and 0 means the lookup
                    // itself threw, the same split as DefaultMLSID.
                    if (setting != null && int.TryParse(setting.Value, out pluginId))
                        return pluginId;
                    return -1;
                }
                catch
                {
                    return 0;
                }
            }
        }

        public static string RunningPage
        {
            get { return RUNNING_PAGE; }
        }

        public static string RunningAdminPage
        {
            get { return RUNNING_ADMINPAGE; }
        }

        public static string FullRunningPage
        {
            // Ends with "?" so callers can append "key=value" pairs directly; the result is base
            // path + "/" + "Default.aspx?".
            get { return string.Format("{0}/{1}?", RewriterUrlUtil.GetFullBasePath(), RunningPage); }
        }

        /// <summary>
        /// Rebuilds the query part of a URL with one key set, appended or removed. For example,
        /// "Default.aspx?SiteId=5&amp;page=2" with key "Page" and value "3" gives
        /// "Default.aspx?SiteId=5&amp;page=3": the pair's original key spelling is kept because
        /// parts[0] is reused.
        /// </summary>
        public static string UpdateQueryString(string urlAddress, string queryStringKey, string newQueryStringValue)
        {
            // Everything after the first "?" is treated as the query; a URL without "?" has an
            // empty query.
            string query = urlAddress.IndexOf('?') < 0 ? "" : urlAddress.Substring(urlAddress.IndexOf('?') + 1);
            string newQuery = string.Empty;
            bool replaced = false;
            // Segments with no "=" or an empty value are dropped before matching, so in "a=&b=2"
            // only "b=2" reaches the output, even when "a" is unrelated to the key being set.
            foreach (string item in query.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries)
                .Where(s => s.Split('=').Length > 1 && s.Split('=')[1] != ""))
            {
                string[] parts = item.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                // The whole key name is compared ignoring case: "pageid" matches "PageId", but
                // "Page" does not match "PageId". Every matching pair is rewritten, so a key
                // repeated in the query gets the new value in each place.
                if (parts[0].Equals(queryStringKey, StringComparison.OrdinalIgnoreCase))
                {
                    // An empty new value leaves the matching pair out of newQuery, which is how a
                    // key gets removed.
                    if (!string.IsNullOrEmpty(newQueryStringValue))
                    {
                        parts[1] = newQueryStringValue;
                        replaced = true;
                        if (!string.IsNullOrEmpty(newQuery))
                            newQuery += "&";
                        newQuery += string.Join("=", parts);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(newQuery))
                        newQuery += "&";
                    newQuery += string.Join("=", parts);
                }
            }
            // When no existing pair matched and a value was given, the pair is appended at the
            // end.
            if (!replaced && !string.IsNullOrEmpty(newQueryStringValue))
            {
                if (!string.IsNullOrEmpty(newQuery))
                    newQuery += "&";
                newQuery += string.Format("{0}={1}", queryStringKey, newQueryStringValue);
            }
            // The part before "?" is kept as is and "?" is always added, so removing the only pair
            // from "Default.aspx?x=1" gives "Default.aspx?".
            return (urlAddress.IndexOf('?') > -1 ? urlAddress.Substring(0, urlAddress.IndexOf('?')) : urlAddress) + "?" + newQuery;
        }

        /// <summary>
        /// Applies the same segment filter and case-insensitive key match as UpdateQueryString and
        /// returns the first match. A missing or empty-valued key gives "", and the value is
        /// returned as it appears in the URL text, without decoding.
        /// </summary>
        public static string GetQueryString(string urlAddress, string queryStringKey)
        {
            string query = urlAddress.IndexOf('?') < 0 ? "" : urlAddress.Substring(urlAddress.IndexOf('?') + 1);
            string value = string.Empty;
            foreach (string item in query.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries)
                .Where(s => s.Split('=').Length > 1 && s.Split('=')[1] != ""))
            {
                string[] parts = item.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                if (parts[0].Equals(queryStringKey, StringComparison.OrdinalIgnoreCase))
                {
                    value = parts[1];
                    break;
                }
            }
            return value;
        }

        public static string UpdateQueryStringIfSetting(string urlAddress, string queryKey, string newQueryStringValue, string settingKey)
        {
            string url = urlAddress;
            string settingValue = Setting.SiteSettings(SiteID).Key(settingKey);
            // The URL changes only when the request site's setting is "true" in any letter case; a
            // missing setting or values like "1" or "On" return urlAddress unchanged.
            if (!string.IsNullOrEmpty(settingValue) && settingValue.Equals("true", StringComparison.InvariantCultureIgnoreCase))
            {
                url = UpdateQueryString(urlAddress, queryKey, newQueryStringValue);
            }
            return url;
        }

        /// <summary>
        /// Works on the raw text of the request's query, which has no leading "?", and returns text
        /// without a "?" prefix. Values are
        /// matched as regex patterns, so characters that have meaning in a regex inside the old key
        /// or value change what gets matched.
        /// </summary>
        private static string UpdateQueryStringItem(HttpRequest httpRequest, string queryStringKey, string newQueryStringValue)
        {
            // The request's query text, which already has no leading "?"; it is edited as a string
            // rather than rebuilt from the collection.
            string query = httpRequest.QueryString.ToString();
            // An existing key is rewritten in place by a regex replace of its "key=oldvalue" text;
            // a new value that is empty after trimming removes the pair instead.
            if (httpRequest.QueryString[queryStringKey] != null)
            {
                string oldItem = string.Format("{0}={1}", queryStringKey, httpRequest.QueryString[queryStringKey]);
                string newItem = string.Format("{0}={1}", queryStringKey, newQueryStringValue);
                if (newQueryStringValue.Trim() == "")
                {
                    query = Regex.Replace(query, "&" + oldItem, "", RegexOptions.IgnoreCase);
                    query = Regex.Replace(query, "?" + oldItem + "&", "?", RegexOptions.IgnoreCase);
                    query = Regex.Replace(query, "?" + oldItem, "", RegexOptions.IgnoreCase);
                }
                else
                {
                    // Every match of the old "key=value" text in the query is replaced with the
                    // new pair.
                    query = Regex.Replace(query, oldItem, newItem, RegexOptions.IgnoreCase);
                }
            }
            else if (newQueryStringValue.Trim() != "")
            {
                if (httpRequest.QueryString.Count == 0)
                {
                    // When the request has no query, the pair is added with no leading separator.
                    query += string.Format("{0}={1}", queryStringKey, newQueryStringValue);
                }
                else
                {
                    // A request that already has pairs gets the new one joined with "&".
                    query += string.Format("&{0}={1}", queryStringKey, newQueryStringValue);
                }
            }
            return query;
        }

        /// <summary>
        /// Builds the link behind one listing in a result list: either the listing's own property
        /// website, or a details page that carries the search context forward in its query string.
        /// </summary>
        public static string GetDetailsHref(object dataItem, PageType pageType, int currentPageIndex, int pageSize, int itemIndex, string featuredListings, string websiteListings, string defaultOrderBy)
        {
            string href = string.Empty;
            // A listing is sent to its property website only when the site setting asks for it and
            // a non-empty URL exists for its ListingId; GetURL is called once to test and once to
            // use the value.
            if (Setting.RedirectDetailsLinkToPropertyWebsite(SiteID)
                && !string.IsNullOrEmpty(PropertyWebsite.CurrentPropertyWebsitesCached(SiteID).GetURL((object)Utils.GetValue(dataItem, "ListingId"))))
            {
                href = PropertyWebsite.CurrentPropertyWebsitesCached(SiteID).GetURL((object)Utils.GetValue(dataItem, "ListingId"));
            }
            else
            {
                // Starts from GetPage(pageType, true), so the current query is kept with PageId
                // set. Page is set to the absolute position of the item: page index 2, size 10,
                // item 3 gives 2*10+3+1 = 24. SearchType takes featuredListings, or
                // websiteListings when that is null; if both are null, the key is removed.
                href = UpdateQueryStringIfSetting(
                    UpdateQueryString(
                        UpdateQueryString(GetPage(pageType, true), "Page", (currentPageIndex * pageSize + itemIndex + 1).ToString()),
                        "SearchType", featuredListings ?? websiteListings),
                    "SEOAddress",
                    string.Format("{0}--{1}", (object)Utils.GetValue(dataItem, "Listing.ListingName"), CleanAddress(((object)Utils.GetValue(dataItem, "ListingFullAddress")).ToString())),
                    "ShowAddressForSEO_URL") + "&" + defaultOrderBy;
            }
            return href;
        }

        public static string CleanAddress(string fullAddress)
        {
            // The replacements run left to right: "12 Main St., Apt #4" becomes "12 Main St., Apt
            // 4", then "12-Main-St.,-Apt-4", then "12-Main-St,-Apt-4", and finally
            // "12-Main-St-Apt-4".
            return fullAddress.Replace("#", "").Replace(" ", "-").Replace(".", "").Replace(",", "").Replace("--", "-").Replace("/", "-").Replace("&", "");
        }

        /// <summary>
        /// Holds the parsed sharing setting; the parameterless constructor sets an empty publisher
        /// and an empty list, so Elements can be iterated without a null check.
        /// </summary>
        public class ShareThis
        {
            public ShareThis()
            {
                ServicePublisher = "";
                Elements = new List<ShareThisElement>();
            }

            public ShareThis(string input) : this()
            {
                // Expects "publisher@service|text#service|text": "pub@a|A#b|B" gives publisher
                // "pub" and elements (a, A) and (b, B). A value with no "@", or an element with no
                // "|", throws IndexOutOfRangeException. Segments past the second "|" are ignored.
                string[] parts = input.Split('@');
                ServicePublisher = parts[0];
                string[] elements = parts[1].Split('#');
                foreach (string element in elements)
                {
                    string[] values = element.Split('|');
                    Elements.Add(new ShareThisElement { Service = values[0], ServiceText = values[1] });
                }
            }

            public string ServicePublisher { get; set; }

            public List<ShareThisElement> Elements { get; set; }
        }

        /// <summary>
        /// One service code paired with the text shown for it, filled in by the ShareThis parser
        /// from one "service|text" segment.
        /// </summary>
        public class ShareThisElement
        {
            public string Service { get; set; }

            public string ServiceText { get; set; }
        }
    }
}
