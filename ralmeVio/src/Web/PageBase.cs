/*
 * Builds every CMS page request for a site, driven by the SiteId, PageId, CurrentSiteAliasId and
 * PreviewTemplateId query values. During PreInit it may send phones to the mobile site, then picks
 * the theme and master page from a property-website preview, an override or the page itself, and
 * sets the culture. During Init it registers scripts, CSS, analytics and tracking snippets and
 * adds each section's user control to its placeholder. Render captures the finished HTML, moves
 * the view state field to the end of the form and rewrites links into SEO form. Async postback
 * answers are parsed block by block before rewriting. The page model, site, alias and contact are
 * loaded once per request and cached in fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Linq;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Components;
using ralmeVio.Data;
using ralmeVio.DataCore;
using ralmeVio.Files;
using ralmeVio.Web.Contacts.elreRelServices;
using log4net;
using WURFL;

namespace ralmeVio.Web
{
    public partial class PageBase : System.Web.UI.Page, IDefaultWebPage
    {
        /// <summary>
        /// Current Site Id
        /// </summary>
        private int SiteId
        {
            // Parses the SiteId query value; missing or non-numeric input gives 0, which makes
            // Page_PreInit and Page_Init do nothing. Each read also copies the value into
            // CurrentSiteId, so code that reads CurrentSiteId (LoadTemplates) relies on SiteId
            // having been read first in the request.
            get
            {
                int siteId = 0;
                int.TryParse(Request.QueryString["SiteId"], out siteId);
                
                CurrentSiteId = siteId;

                return siteId;
            }
        }

        private int SiteAliasId
        {
            // Reads the CurrentSiteAliasId query value, or 0 when it is absent or not a number.
            get
            {
                int siteAliasId = 0;
                int.TryParse(Request.QueryString["CurrentSiteAliasId"], out siteAliasId);
                return siteAliasId;
            }
        }

        /// <summary>
        /// Current Site
        /// </summary>
        private int CurrentSiteId { get; set; }

        /// <summary>
        /// Cache for CurrentSite. LoadCurrentPage can also fill it from a page's own site when the
        /// SiteId lookup found nothing.
        /// </summary>
        private Site currentSite;
        private SiteAlias currentSiteAlias;

        /// <summary>
        /// Parses the PageId query value; 0 means "no page asked for", which makes LoadCurrentPage
        /// fall back to the default or first site page.
        /// </summary>
        private int PageId
        {
            get
            {
                int pageId = 0;
                int.TryParse(Request.QueryString["PageId"], out pageId);
                
                return pageId;
            }
        }

        /// <summary>
        /// Template id used to preview a property-website design; 0 when absent, in which case the
        /// site's own property-website settings are used.
        /// </summary>
        private int PreviewTemplateId
        {
            get
            {
                int previewTemplateId = 0;
                int.TryParse(Request.QueryString["PreviewTemplateId"], out previewTemplateId);
                return previewTemplateId;
            }
        }

        private Site CurrentSite
        {
            // Loaded on first use and reused for the rest of the request; a null result is not
            // cached, so a failed lookup repeats on the next read.
            get { return currentSite ?? (currentSite = ralmeVio.CMS.Data.Entities.Site.GetSiteById(SiteId)); }
        }

        private SiteAlias CurrentSiteAlias
        {
            get { return currentSiteAlias ?? (currentSiteAlias = SiteAlias.GetSitesAliasByID(SiteAliasId)); }
        }

        /// <summary>
        /// Per-request cache filled by LoadCurrentPage; CurrentPage and every later call return
        /// this same instance.
        /// </summary>
        private PageModel currentPageModel;

        private PageModel CurrentPage
        {
            get { return LoadCurrentPage(); }
        }

        /// <summary>
        /// Detect mobile device and redirect to mobile site
        /// </summary>
        private void CheckMobileWebsite()
        {
            // Only the home page is redirected. Other pages, tablets and non-wireless devices
            // always stay on the desktop site.
            if (CurrentPage == null)
                return;

            if (!PageType.HomePage.Equals(CurrentPage.PageType))
                return;

            var device = WurflManager.GetDeviceForRequest(Request.UserAgent);

            if (device == null)
                return;

            // The device capabilities come back as strings, so "true" is compared as text; a
            // missing capability counts as false.
            bool istabletDevice = (device.GetCapability("is_tablet") ?? string.Empty).Equals("true", StringComparison.OrdinalIgnoreCase);
            if (istabletDevice)
                return;

            // A redirect needs three things: a wireless device, the site's mobile switch set to
            // true (null counts as off) and a non-empty mobile URL.
            if (!"true".Equals(device.GetCapability("is_wireless_device")) ||
                CurrentSite.MobileSiteEnabled != true ||
                string.IsNullOrEmpty(CurrentSite.MobileSiteURL))
                return;

            bool redirectToMobile = true;

            // ShowDesktopVersion=1 in the query pins the visitor to the desktop site for the
            // session, and 0 clears that. With neither value, the stored session choice decides.
            // With no session value either, the visitor is redirected.
            var showDesktopQueryValue = Request.QueryString["ShowDesktopVersion"];
            var showDesktopSession = Session["ShowDesktopVersion"];

            if ("1".Equals(showDesktopQueryValue))
            {
                redirectToMobile = false;
                Session["ShowDesktopVersion"] = true;
            }
            else if ("0".Equals(showDesktopQueryValue))
            {
                redirectToMobile = true;
                Session["ShowDesktopVersion"] = false;
            }
            else if (showDesktopSession != null)
            {
                redirectToMobile = !(bool)showDesktopSession;
            }

            if (redirectToMobile)
            {
                // currentSite was already filled by the CurrentSite reads above. Passing true ends
                // the response here.
                Response.Redirect(currentSite.MobileSiteURL, true);
            }
        }

        /// <summary>
        /// Shared WURFL manager from the builder's singleton, used to look up device capabilities
        /// from the user agent.
        /// </summary>
        public static IWURFLManager WurflManager
        {
            get { return WURFLManagerBuilder.Instance; }
        }

        /// <summary>
        /// Execute the mobile site verification
        /// </summary>
        protected void Page_PreInit(object sender, EventArgs e)
        {
            // Requests without a site id get the plain page with no theme, master page or culture
            // work.
            if (SiteId == 0) return;
            // Tags every log4net entry written on this thread with the site id.
            ThreadContext.Properties["siteId"] = SiteId;
            
            // Device detection failures are ignored so the desktop page still renders.
            try
            {
                CheckMobileWebsite();
            }
            catch
            {
            }

            var ret = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "syriVo_RETSConnectionString");
            // The connection string, when set, is rewritten on every request and written into the
            // process-wide AppSettings. All requests in the app domain see the last value written.
            if (ret != null)
            {
                // Every "Application Name=" in the string gets the Development_ prefix; for
                // example "Application Name=Web" becomes "Application Name=Development_Web".
                ret = ret.Replace("Application Name=", "Application Name=Development_");
                ConfigurationManager.AppSettings["syriVo_RETSConnectionString"] = ret;
            }

            var rewriteU = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "RewriteUrl");
            // Only the exact value "0" turns off URL rewriting in Render; an empty or any other
            // value keeps it on.
            if (!string.IsNullOrEmpty(rewriteU) && "0".Equals(rewriteU))
                rewriteUrl = false;

            // Theme and master page can only be assigned during PreInit, so both are cleared here
            // and then filled by the first source that gives a value: preview template,
            // property-website override, property website, and finally the page itself.
            Page.Theme = string.Empty;
            Page.MasterPageFile = string.Empty;

            // Property-website aliases take their design from the property website. An inactive
            // one is transferred to the page named by the DeactivatedPWRequest app setting.
            if (CurrentSiteAlias.PropertyWebsite != null)
            {
                if (CurrentSiteAlias.PropertyWebsite.Active)
                {
                    // A preview template id in the query overrides the saved property-website
                    // design, so a template can be tried before it is applied.
                    var previewModel = PropertyWebsiteTemplate.Get(PreviewTemplateId);


                    if (previewModel != null)
                    {
                        // Home pages and the two popup page types have their own theme and master
                        // page in the template. When these are empty or unset, the general theme
                        // and template are used.
                        if (CurrentPage.PageType == PageType.PropertyWebsiteHomePage && !string.IsNullOrEmpty(previewModel.HomeTheme))
                            Page.Theme = previewModel.HomeTheme;
                        else if ((CurrentPage.PageType == PageType.DetailsPopUp || CurrentPage.PageType == PageType.OpenHouseListingsPopUp) &&
                                !string.IsNullOrEmpty(previewModel.PopupTheme))
                            Page.Theme = previewModel.PopupTheme;
                        else
                            Page.Theme = previewModel.Theme;

                        if (CurrentPage.PageType == PageType.PropertyWebsiteHomePage && previewModel.HomeTemplateId.HasValue)
                            Page.MasterPageFile = previewModel.HomeTemplate.BasePath;
                        else if ((CurrentPage.PageType == PageType.DetailsPopUp || CurrentPage.PageType == PageType.OpenHouseListingsPopUp) &&
                                 previewModel.PopupTemplateId.HasValue)
                            Page.MasterPageFile = previewModel.PopupTemplate.BasePath;
                        else
                            Page.MasterPageFile = previewModel.Template.BasePath;

                    }
                    else
                    {
                        // A per-page override on the property website wins over its site-wide
                        // theme and template. A missing override or empty value falls back to the
                        // property website's own value, or to an empty master page.
                        var pageWebsiteOverride = CurrentSiteAlias.PropertyWebsite
                            .PropertyWebsiteOverrides
                            .FirstOrDefault(po => po.PageId == PageId);

                        if (pageWebsiteOverride != null && !string.IsNullOrEmpty(pageWebsiteOverride.Theme))
                            Page.Theme = pageWebsiteOverride.Theme;
                        else
                            Page.Theme = CurrentSiteAlias.PropertyWebsite.Theme;

                        if (pageWebsiteOverride != null && pageWebsiteOverride.TemplateId.HasValue)
                            Page.MasterPageFile = pageWebsiteOverride.Template.BasePath;
                        else
                            Page.MasterPageFile = CurrentSiteAlias.PropertyWebsite.TemplateId.HasValue
                                ? CurrentSiteAlias.PropertyWebsite.Template.BasePath
                                : string.Empty;
                    }
                }
                else
                {
                    Server.TransferRequest(ConfigurationManager.AppSettings["DeactivatedPWRequest"]);
                }
            }

            // Returns the cached page model built by the CurrentPage reads above.
            var page = LoadCurrentPage();

            // The page's theme comes first, then the site's ApplicationTheme setting. The page's
            // master file is used only when nothing earlier chose one.
            if (string.IsNullOrEmpty(Page.Theme))
                Page.Theme = string.IsNullOrEmpty(page.Theme)
                    ? ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "ApplicationTheme")
                    : page.Theme;

            if (string.IsNullOrEmpty(Page.MasterPageFile))
                Page.MasterPageFile = page.MasterPageFile;

            // Runs last so the culture is in place before any control or form label reads
            // CultureInfo.CurrentCulture.
            SetCulture();
        }

        private void SetCulture()
        {
            // A Culture query value overrides the site settings. The UICulture query value is then
            // taken as given, even when it is absent.
            if (Request.QueryString["Culture"] != null)
            {
                Page.Culture = Request.QueryString["Culture"];
                Page.UICulture = Request.QueryString["UICulture"];
            }
            else
            {
                var culture = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "Culture");
                var uiCulture = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "UICulture");
                var currencySymbolSetting = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "CurrencySymbol");
                // Only a null symbol becomes "$"; an empty setting is kept, which shows prices
                // with no currency symbol.
                currencySymbolSetting = currencySymbolSetting ?? "$";

                // Defaults: culture "en-US", and UI culture equal to the culture. For example,
                // Culture "fr-CA" with no UICulture setting gives both as "fr-CA".
                if (string.IsNullOrEmpty(culture))
                    culture = "en-US";

                if (string.IsNullOrEmpty(uiCulture))
                    uiCulture = culture;

                var cultureInfo = new CultureInfo(culture);
                // The culture gets the site's currency symbol so currency formatting on this
                // thread shows it.
                cultureInfo.NumberFormat.CurrencySymbol = currencySymbolSetting;

                Page.Culture = culture;
                Page.UICulture = uiCulture;
                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(uiCulture);
            }
        }

        protected ScriptManager ToolkitScriptManager
        {
            get
            {
                // The ScriptManager on the page or its master page, or null when none is present,
                // in which case script registration is skipped.
                return ScriptManager.GetCurrent(Page);
            }
        }

        public void AddCompositeScript(string name)
        {
            // Adds a named script to the combined script set only once. Repeated names, such as
            // several sections asking for the same file, are ignored by an ordinal name match.
            var script = new ScriptReference { Name = name} ;

            if (ToolkitScriptManager == null) return;

            if (!ToolkitScriptManager.CompositeScript.Scripts.Any(sref => sref.Name.Equals(name)))
                ToolkitScriptManager.CompositeScript.Scripts.Add(script);
        }

        /// <summary>
        /// Load the site css and javascripts
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            // Requests without a site id load no assets or sections.
            if (SiteId == 0) return;

            //This configuration is to combine script files and minify them
            if (ToolkitScriptManager != null)
            {
                // Mono's ScriptManager has no EnableCdn (a direct call fails there when Page_Init is compiled).
                ToolkitScriptManager.GetType().GetProperty("EnableCdn")?.SetValue(ToolkitScriptManager, false, null);
                ToolkitScriptManager.ScriptMode = ScriptMode.Debug; //important to work with combined scripts

                var uri = new Uri(string.Format("{0}/CombineScriptsHandler.ashx", RewriterUrlUtil.GetFullBasePath()));
            }

            // Suspended sites get a static notice page instead of any sections.
            if (!CurrentSite.IsSuspended)
            {
                // Header assets come first, then the current page's sections are added to their
                // placeholders.
                LoadCore();
                LoadPage(LoadCurrentPage());
            }
            else
            {
                Server.Transfer("~/WebsiteSuspended.html");
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Signed-in visitors with a contact record get each page view sent to the follow-up
            // service when it is enabled for the site.
            if (Authenticated)
            {
                elreRelFollowUpBossService localFub = new elreRelFollowUpBossService(SiteId);
                if (localFub.Enabled)
                {
                    // The event's link is the site home URL plus the SEO form of the raw URL; a
                    // null home URL becomes an empty string.
                    string url = ralmeVio.CMS.Data.Entities.Site.GetSiteById(SiteId).HomeUrl ?? "";
                    LocalEvent eventPackageFub = LocalEvent.CreatePageViewEvent(CurrentContact, ContactActivityType.VISITED_WEBSITE,
                        url, "Page View", url + "/" + Request.RawUrl.ToSeoUrl(),
                        PageTitle);
                    localFub.ProcessActivity(eventPackageFub);
                }
            }

        }

        /// <summary>
        /// Get the current page
        /// </summary>
        /// <returns>Page</returns>
        private PageModel LoadCurrentPage()
        {
            // The first call builds the model and later calls return it, so PreInit, Init,
            // LoadCore and Render all see one page.
            if (currentPageModel != null)
                return currentPageModel;

            currentPageModel = new PageModel();

            /*used by eResourceSetting highlight sheets*/
            if (PageId == 0 && Request.RawUrl.IndexOf("HighlightSheets", StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                // Highlight sheet URLs have no CMS page, so a fixed page model is built. It uses
                // the site theme, the first site template whose name contains " Popup", and a
                // single section in the Content placeholder. That section uses module 288 with
                // listing addresses shown.
                currentPageModel = new PageModel()
                {
                    Id = 0,
                    PageType = PageType.HighlightSheets,
                    PageAlias = "HighlightSheets",
                    Title = "Highlight Sheets",
                    Theme = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "ApplicationTheme"),
                    MasterPageFile = ralmeVio.CMS.Data.Entities.Template.GetSiteTemplates(RewriteUrlHelper.SiteID)?.FirstOrDefault(t => t.Name.Contains(" Popup"))?.BasePath,
                    Sections = new List<SectionModel>()
                    {
                        new SectionModel()
                        {
                            ContentPlaceHolderId = "Content",
                            ModulePath = ralmeVio.CMS.Data.Entities.ModuleType.GetModuleById(288)?.Path,
                            Position = 0,
                            SectionSettings = new List<SettingModel>()
                            {
                                new SettingModel(){ Key = "ShowAddressForBRSListings", Value = "On" },
                                new SettingModel(){ Key = "ShowAddressForListings", Value = "On" }
                            }
                        }
                    }
                };
            }
            else
            {
                ralmeVio.CMS.Data.Entities.Page page = null;

                // Without a site, a non-zero PageId loads the page directly and takes its site.
                // With a site, the requested page is used when it belongs to the site. Otherwise
                // the site's default page is used, or failing that its first page.
                if (CurrentSite == null)
                {
                    if (PageId != 0)
                    {
                        page = ralmeVio.CMS.Data.Entities.Page.GetPageById(PageId);
                        currentSite = page.Site;
                    }
                }
                else
                {
                    if (CurrentSite.SitePages.Any(p => p.Id.Equals(PageId)))
                    {
                        page = CurrentSite.SitePages.FirstOrDefault(p => p.Id.Equals(PageId));
                    }
                    else
                    {
                        page = CurrentSite.DefaultSitePage ??
                          CurrentSite.SitePages.FirstOrDefault();
                    }
                }

                // Copies the page entity into a view model, including the master file from its
                // page template and its sections.
                currentPageModel = new PageModel()
                {
                    Id = page.Id,
                    PageAlias = page.PageAlias,
                    PageType = page.PageType,
                    Title = page.Title,
                    Theme = page.Theme,
                    MasterPageFile = page.PageTemplate.BasePath,
                    Sections = Section.GetSections(page.Id)
                };
            }
            return currentPageModel;
        }

        /// <summary>
        /// Include a javascript in the header
        /// </summary>
        private void IncludeScriptInHeader(int atIndex, string src, string content, bool async = false, bool defer = false)
        {
            // Inserting at a given index controls order in the head: an item inserted at 0 ends up
            // before everything added earlier.
            Page.Header.Controls.AddAt(atIndex, RewriterUrlUtil.ScriptToInclude(src, content, async, defer));
        }

        /// <summary>
        /// Include a css file in the header
        /// </summary>
        private void IncludeCSSInHeader(int atIndex, string src)
        {
            // The path is placed under the CSS application path; for example "42.style?v=7"
            // becomes that path followed by "/42.style?v=7".
            Page.Header.Controls.AddAt(atIndex, RewriterUrlUtil.CssToInclude(RewriterUrlUtil.CssApplicationPath + "/" + src));
        }

        /// <summary>
        /// Writes each byte as a decimal number, joins them and drops the last character, giving a
        /// cache-busting version string. For example bytes {0,0,0,0,0,1,2,3} give "00000123",
        /// returned as "0000012".
        /// </summary>
        public static string TimestampToString(Binary binary)
        {
            byte[] thedate = binary.ToArray();
            string ret = "";
            foreach (byte b in thedate) {
                ret += b;
            }
            ret = ret.Substring(0, ret.Length - 1);
            return ret;
        }

        /// <summary>
        /// Agent subsite page types are the numbers 6001 to 6160; both bounds are exclusive.
        /// </summary>
        private static bool IsAgentSubsitePage(PageType pageType)
        {
            return (int)pageType > 6000 &&
                (int)pageType < 6161;
        }

        /// <summary>
        /// Builds the analytics.js loader with up to three trackers: the site's id, a client id and
        /// an all-sites id, each with its own pageview. The base URL can be redirected through the
        /// PageSnippetsUrl app setting.
        /// </summary>
        private void LoadGoogleAnalytics(bool runningOnline)
        {
            var googleTracker = @"
                        <!--begin elreRel Analytics SNIPPET//-->
                        <script>
                            (function (i, s, o, g, r, a, m) {
                                i['GoogleAnalyticsObject'] = r; i[r] = i[r] || function () {
                                    (i[r].q = i[r].q || []).push(arguments)
                                }, i[r].l = 1 * new Date(); a = s.createElement(o),
                                m = s.getElementsByTagName(o)[0]; a.async = 1; a.src = g; m.parentNode.insertBefore(a, m)
                            })(window, document, 'script', '" + (ConfigurationManager.AppSettings["PageSnippetsUrl"] ?? "https://www.google-analytics.com") + "/analytics.js', 'ga');";

            var allSitesAnalytics = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "AllSitesAnalytics");
            var uaId = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "GoogleAnalyticsUAid");
            var clientUaId = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "ClientGoogleAnalyticsUAid");

            // Trackers are only created when RunningOnline is "1", so offline the loader is
            // written with no tracker or pageview.
            if (!string.IsNullOrEmpty(uaId) & runningOnline)
            {
                googleTracker += "ga('create', '" + uaId + "', 'auto');";
            }

            if (!string.IsNullOrEmpty(clientUaId) & runningOnline)
            {
                googleTracker += "ga('create', '" + clientUaId + "', 'auto', 'clientTracker');";
            }

            if (!string.IsNullOrEmpty(allSitesAnalytics) & runningOnline)
            {
                googleTracker += "ga('create', '" + allSitesAnalytics + "', 'auto', 'allSitesTracker');";
            }

            // Pageviews are sent only after every tracker has been created, each by its own name.
            if (!string.IsNullOrEmpty(uaId) & runningOnline)
            {
                googleTracker += "ga('send', 'pageview');";
            }

            if (!string.IsNullOrEmpty(clientUaId) & runningOnline)
            {
                googleTracker += "ga('clientTracker.send', 'pageview');";
            }

            if (!string.IsNullOrEmpty(allSitesAnalytics) & runningOnline)
            {
                googleTracker += "ga('allSitesTracker.send', 'pageview');";
            }

            googleTracker += @"
                        </script>
                        <!--End elreRel Analytics SNIPPET//-->";


            // Registered as a startup script under a fixed key, so only one analytics block is
            // written per page.
            Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page),
                        "analyticsScript", googleTracker, false);
        }

        /// <summary>
        /// gtag.js variant of the analytics snippet. It is used instead of LoadGoogleAnalytics when
        /// the GoogleTagsEnabled setting is "On".
        /// </summary>
        private void LoadGoogleTags(bool runningOnline)
        {
            var allSitesAnalytics = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "AllSitesAnalytics");
            var uaId = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "GoogleAnalyticsUAid");
            var clientUaId = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "ClientGoogleAnalyticsUAid");

            // The script URL takes one id, chosen in this order: client id, then the site id, then
            // the all-sites id. For example, with only the all-sites id set, that id is used.
            var googleTag = clientUaId;
            if (string.IsNullOrEmpty(googleTag)) googleTag = uaId;
            if (string.IsNullOrEmpty(googleTag)) googleTag = allSitesAnalytics;

            var googleTracker = @"
                        <!--begin elreRel Google Tags SNIPPET//-->
                        <!-- Global site tag (gtag.js) - Google Analytics -->
                        <script async src='" + (ConfigurationManager.AppSettings["PageSnippetsUrl"] ?? "https://www.googletagmanager.com") + "/gtag/js?id=" + googleTag + @"'></script>
                        <script>
                          window.dataLayer = window.dataLayer || [];
                            function gtag() { dataLayer.push(arguments); }
                            gtag('js', new Date());
                ";

            // Each configured id gets its own config call, but only when running online.
            if (!string.IsNullOrEmpty(uaId) & runningOnline)
            {
                googleTracker += "gtag('config', '" + uaId + "');";
            }

            if (!string.IsNullOrEmpty(clientUaId) & runningOnline)
            {
                googleTracker += "gtag('config', '" + clientUaId + "');";
            }

            if (!string.IsNullOrEmpty(allSitesAnalytics) & runningOnline)
            {
                googleTracker += "gtag('config', '" + allSitesAnalytics + "');";
            }

            googleTracker += @"
                        </script>
                        <!--End elreRel Google Tags SNIPPET//-->";


            Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page),
                        "googleTagsScript", googleTracker, false);
        }

        private void LoadCore()
        {
            // Agent subsites get an extra stylesheet built from their AgentSubsiteCssFiles
            // setting. It is named by the setting id and versioned by its LastUpdated timestamp.
            var isAgentSubsite = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(SiteId),
                "IsAgentSubsite") == "1";

            if (isAgentSubsite)
            {
                var agentSubsiteCssSettingKey = "AgentSubsiteCssFiles";
                var agentSubsiteCssSetting =
                    ralmeVio.CMS.Data.Entities.Setting.SiteSettings(SiteId).FirstOrDefault(
                        ss => ss.Key == agentSubsiteCssSettingKey);

                var cssFilesPath =
                    string.Format("{0}.style?v={1}", agentSubsiteCssSetting?.Id,
                        TimestampToString(agentSubsiteCssSetting?.LastUpdated));
                IncludeCSSInHeader(0, cssFilesPath);
            }

            // The alias's popup CSS list overrides the site's PopupsCssFiles setting when it is
            // not empty.
            var popupCss =
                string.IsNullOrEmpty(CurrentSiteAlias.PopupCssFiles)
                    ? ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(SiteId), "PopupsCssFiles")
                    : CurrentSiteAlias.PopupCssFiles;

            var jScript =
                ralmeVio.CMS.Data.Entities.Setting.SiteSettings(SiteId).FirstOrDefault(
                    ss => ss.Key == "JsFiles");

            var siteVersion = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(SiteId), "SiteVersion");


            var pageCssSettingKey = "PagesCssFiles";
            // The page CSS setting is picked by site version; for example version "V25" reads the
            // "PagesCssFilesV25" setting instead of "PagesCssFiles".
            if (!string.IsNullOrEmpty(siteVersion))
                pageCssSettingKey = "PagesCssFiles" + siteVersion;

            var pageCssSetting =
                ralmeVio.CMS.Data.Entities.Setting.SiteSettings(SiteId).FirstOrDefault(
                    ss => ss.Key == pageCssSettingKey);

            // The alias's JS list wins over the site's JsFiles setting when it is not empty.
            var jScriptPaths = !string.IsNullOrEmpty(CurrentSiteAlias.JsFiles) ? CurrentSiteAlias.JsFiles : jScript?.Value;
            // The page stylesheet is "{id}.style?v={stamp}". It uses the alias id and alias
            // timestamp when the alias has its own page CSS, and the setting id and timestamp
            // otherwise. A setting with no timestamp gives an empty version.
            var pageCssPath =
                string.Format("{0}.style?v={1}", string.IsNullOrEmpty(CurrentSiteAlias.PageCssFiles) ? pageCssSetting?.Id : CurrentSiteAlias.Id,
                    string.IsNullOrEmpty(CurrentSiteAlias.PageCssFiles)
                        ? (pageCssSetting?.LastUpdated != null ? TimestampToString(pageCssSetting.LastUpdated) : string.Empty)
                        : TimestampToString(CurrentSiteAlias.LastUpdated));

            // Lists may use commas or semicolons and empty entries are dropped; for example
            // "a.js;;b.js" adds two scripts.
            var js = jScriptPaths?.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (js != null)
            {
                foreach (var script in js)
                {
                    AddCompositeScript(script);
                }
            }

            // V25 sites, on pages outside the agent subsite range, get the V25 core script and an
            // async, deferred share widget script.
            if (siteVersion == SiteVersion.V25.ToString() && !IsAgentSubsitePage(CurrentPage.PageType))
            {
                AddCompositeScript("syriVo-syriVoCore-v25");

                IncludeScriptInHeader(0, (ConfigurationManager.AppSettings["PageSnippetsUrl"] ?? "//s7.addthis.com") + "/js/300/addthis_widget.js#pubid=ADDTHIS_PUB_ID",
                    null, true, true);
            }

            // The saved-search and favorites popups load every popup stylesheet in listed order.
            // The counted index keeps that order. Highlight sheets get no page stylesheet, and all
            // other pages get the page stylesheet.
            if (CurrentPage.PageType == PageType.SavedSearchPopUp || CurrentPage.PageType == PageType.FavoritesPopUp)
            {
                var cssIndex = 0;

                string[] cssFiles = popupCss.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var path in cssFiles)
                {
                    IncludeCSSInHeader(cssIndex++, path);
                }
            }
            else if (CurrentPage.PageType != PageType.HighlightSheets)
                IncludeCSSInHeader(0, pageCssPath);


            // The site verification meta tag is added only on the home page.
            if (CurrentPage.PageType == PageType.HomePage)
            {
                var googleMetaTag = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id),
                    "GoogleSiteVerification");
                if (!string.IsNullOrEmpty(googleMetaTag))
                {
                    var meta = new HtmlMeta()
                    {
                        Name = "google-site-verification",
                        Content = googleMetaTag
                    };
                    Page.Header.Controls.Add(meta);
                }
            }

            // Sub popups and highlight sheets stop here, without tracking, analytics, pixel or
            // outdated-browser scripts.
            if (CurrentPage.PageType == PageType.SubPopUp || CurrentPage.PageType == PageType.HighlightSheets)
                return;

            var visitstatScript = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "VisistatDID");

            // Property-website aliases use their own visit-stats id, or none, instead of the site
            // setting.
            if (CurrentSiteAlias.PropertyWebsiteId.HasValue)
            {
                var visistat = PropertyWebsiteVisistat.Get(CurrentSiteAlias.PropertyWebsiteId.Value);
                visitstatScript = visistat != null ? visistat.VisistatDID : string.Empty;
            }
            
            var runningOnline = ConfigurationManager.AppSettings["RunningOnline"] == "1";

            // Exposes the page alias to client script as the global MyPageName.
            Page.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "MyPageName", string.Format("var MyPageName='{0}';", CurrentPage.PageAlias), true);

            // The visit-stats snippet is only written when running online and an id is set.
            if (!string.IsNullOrEmpty(visitstatScript) & runningOnline)
            {
                var visitstat = "<!--syriVo Solution SNIPPET//-->\r\n<SCRIPT TYPE=\"text/javascript\">var DID=" + visitstatScript + ";</SCRIPT>\r\n";
                visitstat += "<SCRIPT SRC=\"" + (ConfigurationManager.AppSettings["PageSnippetsUrl"] ?? "//stats.sa-as.com") + "/sniff.js\" TYPE=\"text/javascript\"></SCRIPT>\r\n<!--syriVo Solution SNIPPET//-->\r\n";

                Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page),
                        "visistatDid", visitstat, false);
            }

            // Only one of the two analytics snippets is written, depending on GoogleTagsEnabled.
            var googleTagsEnabled = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "GoogleTagsEnabled") == "On";

            if (googleTagsEnabled)
                LoadGoogleTags(runningOnline);
            else
                LoadGoogleAnalytics(runningOnline);

            // Retargeting code is looked up per page by a key ending in the lower-cased page
            // alias, and written as given between two marker comments.
            var alticeMediaSalesRetargetPageRetargetCode = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "AlticeMediaSalesRetargeting_Page_" + CurrentPage.PageAlias.ToLower());
            if (!string.IsNullOrEmpty(alticeMediaSalesRetargetPageRetargetCode))
            {
                var alticeMediaSalesRetargetScript = "<!--Altice Media Sales Retargeting Code -->" + Environment.NewLine;
                alticeMediaSalesRetargetScript += alticeMediaSalesRetargetPageRetargetCode;
                alticeMediaSalesRetargetScript += Environment.NewLine + "<!--Altice Media Sales Retargeting Code -->" + Environment.NewLine;

                Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "alticeMediaSalesRetargetingCode", alticeMediaSalesRetargetScript, false);
            }


            // The pixel snippet is built only when FacebookPixelEnabled is "On". Init and PageView
            // calls, and the noscript image, are added only with a pixel id while running online.
            var enabledFacebookPixel = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "FacebookPixelEnabled") == "On";

            if (enabledFacebookPixel)
            {
                var fbPixelScript = @"
                        <!-- Facebook Pixel Code -->
                        <script>
                            !function(f,b,e,v,n,t,s){
                            if(f.fbq)return;n=f.fbq=function(){n.callMethod?
                            n.callMethod.apply(n,arguments):n.queue.push(arguments)};
                            if(!f._fbq)f._fbq=n;n.push=n;n.loaded=!0;n.version='2.0';
                            n.queue=[];t=b.createElement(e);t.async=!0;
                            t.src = v;s=b.getElementsByTagName(e)[0];
                            s.parentNode.insertBefore(t,s)}(window,document,'script',
                            '" + (ConfigurationManager.AppSettings["PageSnippetsUrl"] ?? "https://connect.facebook.net") + @"/en_US/fbevents.js');
                        ";
                var fbPixelId = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "FacebookPixelId");

                if (!string.IsNullOrEmpty(fbPixelId) & runningOnline)
                {
                    fbPixelScript += @"
                        fbq('init', '" + fbPixelId + @"'); 
                        fbq('track', 'PageView');
                    ";
                }

                // Aliases in FacebookPixelPageAliases are separated by '|' and matched without
                // regard to case. On a match, a ViewContent event is added to the pixel script.
                var pixelPageAlias = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "FacebookPixelPageAliases");
                if (!string.IsNullOrEmpty(pixelPageAlias))
                {
                    var pageAliases = pixelPageAlias.Split(new char[] { '|' },
                        StringSplitOptions.RemoveEmptyEntries);
                    if (pageAliases != null && pageAliases.Any(pa => pa.ToLower() == CurrentPage.PageAlias.ToLower()))
                    {
                        fbPixelScript += @"
                        fbq('track', 'ViewContent');
                    ";
                    }
                }

                fbPixelScript += @"
                        </script>
                        <!-- End Facebook Pixel Code --> ";

                if (!string.IsNullOrEmpty(fbPixelId) & runningOnline)
                {
                    fbPixelScript += @"<noscript>
                            <img height='1' width='1' src='" + (ConfigurationManager.AppSettings["PageSnippetsUrl"] ?? "https://www.facebook.com") + "/tr?id=" + fbPixelId + @"&ev=PageView&noscript=1'/>
                        </noscript>";
                }

                fbPixelScript += @"
                        <!-- End Facebook Pixel Code --> ";

                // With FacebookPixelEnablePageAliases empty, the pixel is written on every page.
                // Otherwise it is written when the current alias is in the '|' list, or when the
                // list has no entries once split (for example "||").
                var pixelPageAliasEnable = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSite.Id), "FacebookPixelEnablePageAliases");
                if (!string.IsNullOrEmpty(pixelPageAliasEnable))
                {
                    var pageAliases = pixelPageAliasEnable.Split(new char[] { '|' },
                        StringSplitOptions.RemoveEmptyEntries);
                    if (!(pageAliases == null || pageAliases.Any()) ||
                        pageAliases.Any(pa => pa.ToLower() == CurrentPage.PageAlias.ToLower()))
                    {
                        Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "fbPixelScript", fbPixelScript, false);
                    }
                }
                else
                {
                    Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "fbPixelScript", fbPixelScript, false);
                }
            }

            var outdatedBrowserScript = @"
                <!--begin Outdated Browser Script SNIPPET//-->
                <script>
                    //call function after DOM ready
                    var elemDiv = document.createElement('div');
                    elemDiv.id = 'outdated';
                    document.body.appendChild(elemDiv);
                    addLoadEvent(function(){
                        outdatedBrowser({
                            bgColor: '#f25648',
                            color: '#ffffff',
                            lowerThan: 'transform',
                            languagePath: 'js/outdatedbrowser/lang/en.html'
                        })
                    });

                </script>
                <!--end Outdated Browser Script SNIPPET//-->";
            // The script and its stylesheet are added on every page that gets this far. Inserting
            // the CSS at 0 puts it ahead of the stylesheets added earlier.
            AddCompositeScript("outdatedbrowser");
            IncludeCSSInHeader(0, "/js/outdatedbrowser/outdatedbrowser.min.css");

            Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "outdatedBrowserScript", outdatedBrowserScript, false);
        }

        /// <summary>
        /// Load a section 
        /// </summary>
        /// <param name="sectionToLoad"></param>
        private void LoadSection(SectionModel sectionToLoad)
        {
            // Sections whose placeholder is not in the control tree are skipped without error.
            var placeholder = Helper.FindControlRecursive(this, sectionToLoad.ContentPlaceHolderId);
            if (placeholder == null)
                return;

            // The module control is filled from the section before it joins the page: id, list
            // templates, settings, content, title, properties and form labels.
            var pageSection = Page.LoadControl(sectionToLoad.ModulePath);
            SetSectionId(pageSection, sectionToLoad.Id);
            LoadTemplates(pageSection, sectionToLoad);
            LoadSettings(pageSection, sectionToLoad);
            LoadContent(pageSection, sectionToLoad);
            LoadTitle(pageSection, sectionToLoad);
            LoadSectionProperties(pageSection, sectionToLoad);
            LoadFormLabels(pageSection, sectionToLoad);
            // Adding the control runs its lifecycle up to the page's current stage. The sub-page
            // id is set only after this.
            placeholder.Controls.Add(pageSection);
            LoadPageSubPages(pageSection, sectionToLoad);

            bool pageViewCheck;
            // Any setting other than "true" (any case) turns the check off. When on, modules whose
            // path appears in the PageView_Authentication_Module text get an authentication
            // control. It is inserted at index 0, so it renders before the section.
            bool.TryParse(ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(SiteId), "PageView_Authentication_Enable"), out pageViewCheck);
            string listOfModules = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(SiteId), "PageView_Authentication_Module");
            if (pageViewCheck == true && !(listOfModules.IndexOf(sectionToLoad.ModulePath) == -1))
            {
                Control pagePopUpAuthentication = Page.LoadControl("ModulesMyAccount\\V25\\PageViewAuthentication_V25.ascx");
                LoadSettings(pagePopUpAuthentication, sectionToLoad);
                placeholder.Controls.AddAt(0, pagePopUpAuthentication);
            }
        }

        private List<ContentPlaceHolder> FindPlaceHolders(Control root)
        {
            // Every content placeholder below root, except those whose ID contains "head" in any
            // case.
            return Helper.FindControlsRecursive<ContentPlaceHolder>(root).
                Where(
                ph =>
                    !Regex.IsMatch(ph.ID, "(.*)head(.*)", RegexOptions.IgnoreCase)
                ).ToList();
        }

        /// <summary>
        /// Depth-first search for a placeholder with ID "Right" (any case). Each level is checked
        /// before its nested placeholders. Returns null when none exists.
        /// </summary>
        private Control FindValidPlaceHolder(Control root)
        {
            var placeHolders = FindPlaceHolders(root);

            Control placeHolder = null;

            placeHolder = placeHolders.FirstOrDefault(
                ph => "Right".Equals(ph.ID, StringComparison.CurrentCultureIgnoreCase)
                );

            if (placeHolder == null)
            {
                foreach (var ph in placeHolders)
                {
                    placeHolder = FindValidPlaceHolder(ph);

                    if (placeHolder != null)
                    {
                        break;
                    }
                }
            }
            return placeHolder;
        }

        /// <summary>
        /// Follows the first non-head placeholder at each level down to one that has none nested,
        /// and returns it. Root itself is returned when it has no placeholders.
        /// </summary>
        private Control FindLowLevelPlaceHolder(Control root)
        {
            var placeHolders = FindPlaceHolders(root);

            if (placeHolders == null || !placeHolders.Any())
                return root;

            Control placeHolder = null;

            foreach (var ph in placeHolders)
            {
                placeHolder = FindLowLevelPlaceHolder(ph);
                if (placeHolder != null)
                {
                    break;
                }
            }

            return placeHolder;
        }

        /// <summary>
        /// Adds the buyer box control from the BuyerBoxPath setting when BuyerBoxEnabled is "On".
        /// It goes into the "Right" placeholder, or else the deepest first placeholder, wrapped in
        /// an UpdatePanel so it can post back on its own.
        /// </summary>
        private void LoadBuyersBox()
        {
            var siteSettings = ralmeVio.CMS.Data.Entities.Setting.GetSiteSettings(SiteId);
            var buyersBoxEnabled = ralmeVio.CMS.SiteExtensions.Key(siteSettings, "BuyerBoxEnabled") == "On";
            var buyersBoxPath = ralmeVio.CMS.SiteExtensions.Key(siteSettings, "BuyerBoxPath");

            if (!buyersBoxEnabled)
                return;

            var placeHolder = FindValidPlaceHolder(this) ?? FindLowLevelPlaceHolder(this);

            if (placeHolder == null)
                return;

            var visitorBoxControl = Page.LoadControl(buyersBoxPath);
            LoadSettings(visitorBoxControl, siteSettings);

            var updatePanel = new UpdatePanel();
            updatePanel.ContentTemplateContainer.Controls.Add(visitorBoxControl);

            placeHolder.Controls.Add(updatePanel);
        }

        /// <summary>
        /// The a control implements a SectionId property, assign the id back
        /// </summary>
        /// <param name="target">Control</param>
        /// <param name="sectionId">The section's Id</param>
        private void SetSectionId(Control target, int sectionId)
        {
            // Sets a SectionId property found by reflection on any control type. Controls without
            // one, or with a type that cannot take an int, are left unchanged.
            try
            {
                PropertyInfo propertyInfo = target.GetType().GetProperty("SectionId");

                if (propertyInfo != null)
                {
                    propertyInfo.SetValue(target, sectionId, null);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Load a page CSS according its Id
        /// </summary>
        /// <param name="pageId">Page Id</param>
        private void LoadCss(int pageId)
        {
            // Adds a stylesheet link for one CMS page. The link is versioned by the page's update
            // time in ticks, so a changed page gets a new URL. Unknown page ids add nothing.
            HtmlLink headerLink = new HtmlLink();

            ralmeVio.CMS.Data.Entities.Page page = ralmeVio.CMS.Data.Entities.Page.GetPageById(pageId);

            if (page == null)
                return;

            headerLink.Href = string.Format("{0}/{1}.pagestyle?v={2}", 
                RewriterUrlUtil.CssApplicationPath, 
                pageId, 
                page.UpdateTimeStamp.Ticks);

            headerLink.Attributes["type"] = "text/css";
            headerLink.Attributes["rel"] = "stylesheet";

            Header.Controls.Add(headerLink);
        }

        /// <summary>
        /// If a control implement IPageTitle assign the heading.
        /// </summary>
        /// <param name="target">The current control</param>
        /// <param name="forSection">The Section that it belogs to</param>
        private void LoadTitle(Control target, SectionModel forSection)
        {
            // Only sections with ShowTitle set to true give their title. The HTML block's name
            // wins over the section title when the section has HTML.
            var controlCheck = target as ITitlePage;

            if (forSection.ShowTitle != true || controlCheck == null) return;
            controlCheck.PageTitle = forSection.SectionHtml != null
                ? forSection.SectionHtml.Name
                : forSection.Title;
        }

        /// <summary>
        /// This checks if the control can access in its SectionId
        /// </summary>
        /// <param name="target">The current control</param>
        /// <param name="forSection">The Section that it belogs to</param>
        private void LoadSectionProperties(Control target, SectionModel forSection)
        {
            // Typed counterpart of SetSectionId for controls that implement ISection.
            var iSection = target as ISection;

            if (iSection != null)
            {
                iSection.SectionId = forSection.Id;
            }
        }

        /// <summary>
        /// This is a Section's content so we need to check if it can assign itself with IHTMLContent
        /// </summary>
        /// <param name="target">The current control</param>
        /// <param name="forSection">The Section that it belongs to</param>
        private void LoadContent(Control target, SectionModel forSection)
        {
            // HTML content is assigned only when the section has an HTML block; otherwise the
            // control keeps its own content.
            var hTMLContentCheck = target as IHTMLContent;

            if (hTMLContentCheck != null && forSection.SectionHtml != null)
            {
                hTMLContentCheck.Content = forSection.SectionHtml.Content;
            }
        }

        private void LoadPageSubPages(Control target, SectionModel forSection)
        {
            // The section's page id is passed as text; a null PageId gives an empty string.
            var pageSubPage = target as IPageIdForSubPage;
            if (pageSubPage != null)
                pageSubPage.PageIdForSubPage = string.Format("{0}", forSection.PageId);
        }

        /// <summary>
        /// A section (control) can implement a TemplateType.
        /// We need to check if the current control asign 
        /// </summary>
        /// <param name="target"></param>
        /// <param name="forSection"></param>
        private void LoadTemplates(Control target, SectionModel forSection)
        {
            // List templates are added only to controls that implement both interfaces. They are
            // filtered by the control's template type, the site and the site version, with V1 when
            // the version setting is empty.
            IListTemplate templateTypeInstance = target as IListTemplate;
            IListPage listPageInstance = target as IListPage;

            var siteVersion = ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(CurrentSiteId), "SiteVersion");
            if (string.IsNullOrEmpty(siteVersion))
                siteVersion = SiteVersion.V1.ToString();

            if (templateTypeInstance == null || listPageInstance == null) return;

            foreach (var listTemplate in forSection.ListTemplates(templateTypeInstance.TemplateType, CurrentSite.Id, (SiteVersion)Enum.Parse(typeof(SiteVersion), siteVersion)))
            {
                listPageInstance.Templates.Add(new PageListTemplate(listTemplate));
            }
        }

        /// <summary>
        /// Load the Settings that are assigned to a Section
        /// </summary>
        /// <param name="target"></param>
        /// <param name="forSection"></param>
        private void LoadSettings(Control target, SectionModel forSection)
        {
            LoadSettings(target, forSection.SectionSettings);
        }

        /// <summary>
        /// Each setting key, trimmed, names a public property on the control. For example Key
        /// "PageSize", Value "20" sets an int property to 20. Bool and int properties are converted
        /// and all others get the raw string.
        /// </summary>
        private void LoadSettings(Control target, List<SettingModel> sectionSettings)
        {
            foreach (var section in sectionSettings)
            {
                try
                {
                    PropertyInfo propertyInfo = target.GetType().GetProperty(section.Key.Trim());
                    if (propertyInfo == null)
                    {
                        // Settings without a matching property are skipped, so one setting list
                        // can serve controls with different properties.
                        continue;
                    }

                    if (propertyInfo.PropertyType == typeof(bool))
                        propertyInfo.SetValue(target, section.Value.Convert<bool>(), null);
                    else if (propertyInfo.PropertyType == typeof(int))
                        propertyInfo.SetValue(target, section.Value.Convert<int>(), null);
                    else
                        propertyInfo.SetValue(target, section.Value, null);
                }
                catch (Exception)
                {
                }
            }
        }

        private void LoadFormLabels(Control target, SectionModel forSection)
        {
            var formLabels = target as IFormTitles;

            if (formLabels == null) return;

            // Looks up the form title for this section in the current culture name set by
            // SetCulture, for example "en-US".
            var titleLabel = FormLabel.GetFormLabelBySectionCultureName(forSection.Id,
                System.Globalization.CultureInfo.CurrentCulture.Name, "FormTitle");

            if (titleLabel != null)
                formLabels.FormTitle = titleLabel.Value;
        }

        /// <summary>
        /// Set when the page object is created, so the logged duration covers the whole request
        /// lifecycle.
        /// </summary>
        private readonly DateTime startPage = DateTime.Now;

        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);
            // Logs the request duration in milliseconds when the SaveLoadingTime app setting has
            // any non-empty value.
            if (SaveLoadingTime)
                ObjectDumper.Debug("Page Request Duration: " + TimeDifference(startPage, DateTime.Now));
        }

        public static bool SaveLoadingTime
        {
            get { return !string.IsNullOrEmpty(ConfigurationManager.AppSettings["SaveLoadingTime"]); }
        }

        private static double TimeDifference(DateTime start, DateTime end)
        {
            return (end - start).TotalMilliseconds;
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            try
            {
                // Exceptions raised while finishing pre-render are discarded so rendering still
                // runs.
                base.OnPreRenderComplete(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rewrite the Html when all the controls are load
        /// </summary>
        /// <param name="writer">The writter use to rewrite the Html</param>
        protected override void Render(HtmlTextWriter writer)
        {
            DateTime renderStart = DateTime.Now;
            if (SaveLoadingTime)
                ObjectDumper.Debug("Start Render: " + DateTime.Now.ToString("o"));


            // The page is first rendered into a string so the markup can be changed before it
            // reaches the response.
            StringBuilder sb = new StringBuilder(1024);
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            base.Render(htmlWrite);

            string html = stringWrite.ToString();
            htmlWrite.Close();
            stringWrite.Close();

            // Cuts out the whole hidden __VIEWSTATE input, up to its closing "/>". Except on the
            // popup and highlight sheet types, it is put back just before the first "</form>". On
            // those types it is left out of the output.
            int __viewstateIndex = html.IndexOf("<input type=\"hidden\" name=\"__VIEWSTATE\"", StringComparison.Ordinal);

            if (__viewstateIndex > -1)
            {
                int getVIEWSTATEendIndex = html.IndexOf("/>", __viewstateIndex, StringComparison.Ordinal) + 2;
                string __viewstateText = html.Substring(__viewstateIndex, getVIEWSTATEendIndex - __viewstateIndex);

                html = html.Remove(__viewstateIndex, getVIEWSTATEendIndex - __viewstateIndex);

                if (CurrentPage.PageType != PageType.SubPopUp && CurrentPage.PageType != PageType.HighlightSheets && CurrentPage.PageType != PageType.FavoritesPopUp && CurrentPage.PageType != PageType.SavedSearchPopUp)
                {
                    int srvFormend = html.IndexOf("</form>", StringComparison.Ordinal);

                    if (srvFormend >= 0)
                        html = html.Insert(srvFormend, __viewstateText);
                }
            }


            // Rewriting can be turned off per site by the RewriteUrl setting read in Page_PreInit.
            if (!rewriteUrl)
                writer.Write(html);
            else
                writer.Write(FilterAllResponse(html));

            if (SaveLoadingTime)
            {
                ObjectDumper.Debug("End Render: " + DateTime.Now.ToString("o"));
                ObjectDumper.Debug("Render Duration: " + TimeDifference(renderStart, DateTime.Now));
            }
        }

        /// <summary>
        /// Splits an async postback answer into groups of four: length, type, id and content. Each
        /// content is read by its length header, so '|' inside content is kept. For example
        /// "5|updatePanel|up1|hello|" gives "5", "updatePanel", "up1" and "hello", then moves to
        /// index 24, the end. A missing or bad length header splits the rest on every '|'.
        /// </summary>
        private static string[] SplitDelta(string delta)
        {
            var parts = new List<string>();
            int pos = 0;
            while (pos < delta.Length)
            {
                int p1 = delta.IndexOf('|', pos);
                int p2 = p1 < 0 ? -1 : delta.IndexOf('|', p1 + 1);
                int p3 = p2 < 0 ? -1 : delta.IndexOf('|', p2 + 1);
                int len;
                if (p3 < 0 || !int.TryParse(delta.Substring(pos, p1 - pos), out len) || len < 0 || p3 + 1 + len > delta.Length)
                {
                    parts.AddRange(delta.Substring(pos).Split('|'));
                    break;
                }
                parts.Add(delta.Substring(pos, p1 - pos));
                parts.Add(delta.Substring(p1 + 1, p2 - p1 - 1));
                parts.Add(delta.Substring(p2 + 1, p3 - p2 - 1));
                parts.Add(delta.Substring(p3 + 1, len));
                pos = p3 + 1 + len + 1;
            }
            return parts.ToArray();
        }

        //LOGIC TO CHECK AND REWRITE THE ASYN CALLBACK
        private string FilterAllResponse(string htmlToRewrite)
        {
            string rtnHtml = htmlToRewrite;
            // Full page responses are rewritten as one HTML string. Async postbacks are split into
            // blocks, and each block is rewritten and written back with its length recounted.
            if (!IsAsyncPostBackRequest(Context.Request.Headers))
            {
                rtnHtml = RewriteHtml(rtnHtml);
            }
            else
            {
                HtmlTextWriter writer =
                    new HtmlTextWriter(new StringWriter(CultureInfo.CurrentCulture));

                // An async postback answer is a run of "length|type|id|content|" blocks read by
                // their length headers. This expression contains a '|' of its own, so its "||" is
                // swapped for "&&" before the split and swapped back after.
                string[] lsArrPara = SplitDelta(rtnHtml.Replace("window.__ExtendedControlCssLoaded == null || typeof window.__ExtendedControlCssLoaded", "window.__ExtendedControlCssLoaded == null && typeof window.__ExtendedControlCssLoaded"));
                for (int l = 0; l < lsArrPara.Length; l = l + 4)
                {
                    // A leftover group of fewer than four parts is not written to the output.
                    if ((l + 3 >= lsArrPara.Length))
                    { }
                    else
                    {
                        int len = lsArrPara[l + 3].Length;
                        // pageTitle blocks are left out of the rewritten answer. formAction blocks
                        // get only the SEO form, and every other block goes through RewriteHtml.
                        if (lsArrPara[l + 1].Equals("pageTitle")) continue;
                        if (lsArrPara[l + 1].Equals("formAction"))
                            lsArrPara[l + 3] = lsArrPara[l + 3].ToSeoUrl();
                        else
                            lsArrPara[l + 3] = RewriteHtml(lsArrPara[l + 3]);
                        // The original length text is kept when the rewrite did not change the
                        // content length. Otherwise the new character count is written.
                        if (len.Equals(lsArrPara[l + 3].Length))
                            writer.Write(lsArrPara[l]);
                        else
                            writer.Write(lsArrPara[l + 3].Length);
                        writer.Write("|");
                        writer.Write(lsArrPara[l + 1]);
                        writer.Write("|");
                        writer.Write(lsArrPara[l + 2]);
                        writer.Write("|");
                        writer.Write(lsArrPara[l + 3]);
                        writer.Write("|");
                    }
                }

                // Puts the original "||" back into the stylesheet check after the blocks are
                // written.
                rtnHtml = writer.InnerWriter.ToString().Replace("window.__ExtendedControlCssLoaded == null && typeof window.__ExtendedControlCssLoaded", "window.__ExtendedControlCssLoaded == null || typeof window.__ExtendedControlCssLoaded");
            }
            return rtnHtml;
        }

        /// <summary>
        /// Rewrite all the action that point to *.aspx with *.html 
        /// </summary>
        /// <param name="match">Regular expression capture</param>
        /// <returns>New rewrite Html</returns>
        public string RewriteAction(Match match)
        {
            // The value to rewrite is the second-to-last capture group. '+' becomes a space, and
            // "Default.aspx" is replaced with the current request path so the form posts back to
            // the rewritten URL.
            string href = match.Groups[match.Groups.Count - 2].Value.Replace('+', ' ');
            return match.Value.Replace(match.Groups[match.Groups.Count - 2].Value, href.Replace("Default.aspx", Context.Request.Path));
        }

        /// <summary>
        /// Rewrite all the urls that point to *.aspx with *.html 
        /// </summary>
        /// <param name="match">Regular expression capture</param>
        /// <returns>New rewrited Html</returns>
        public string Rewrite(Match match)
        {
            // Get the Current Relative Path of the Portal (Relative to the Web Root)

            string href = match.Groups[match.Groups.Count - 2].Value.Replace('+', ' ');

            //.aspx pages must have a SEO freindly url.
            if (Regex.IsMatch(href, RewriterRegexPattern.AspxPattern) &&
                !Regex.IsMatch(match.Value, RewriterRegexPattern.ImgPattern) &&
                !Regex.IsMatch(match.Value, RewriterRegexPattern.CssPattern) &&
                !Regex.IsMatch(match.Value, RewriterRegexPattern.ScriptPattern))
            {
                // Only .aspx links outside img, css and script tags are turned into their SEO
                // form.
                href = href.Replace(href, href.ToSeoUrl());
            }

            // The URL must not contain HTTP(S) or be a 'mailto:', 'tel:', 'ftp:' hyperlink or '+q+' OR anchor OR javascriptHTML(ex <a href='javascript:alert(window.document.body.innerHTML);'>View Source</a>), and they must match the normal expected pattern
            if (Regex.IsMatch(href, RewriterRegexPattern.HttpProtocolPattern) ||
                Regex.IsMatch(href, RewriterRegexPattern.MailToPattern) ||
                Regex.IsMatch(href, RewriterRegexPattern.TelPattern) ||
                Regex.IsMatch(href, RewriterRegexPattern.FTPPattern) ||
                Regex.IsMatch(href, RewriterRegexPattern.AnchorPattern) ||
                href.Equals("+q+") ||
                Regex.IsMatch(href, RewriterRegexPattern.JavascriptHtmlStatementPattern))
                return match.Value;


            // Relative links get the directory part of the current request path added in front, so
            // they still resolve after the URL is rewritten.
            if (!Regex.IsMatch(href, RewriterRegexPattern.AbsolutePathPattern))
            {
                // ...the href value is app relative so we must add the current absolute path to it BEFORE we 
                // call ResolveUrl and rewrite 
                href = Regex.Match(Context.Request.Path, RewriterRegexPattern.CurrentPathPattern).Groups[1].Value + href;
            }
            
            // Highlight sheets and sub popups need full links, so the site base path is added in
            // front.
            if (CurrentPage.PageType == PageType.HighlightSheets || CurrentPage.PageType == PageType.SubPopUp)
                href = RewriterUrlUtil.GetBasePath() + href;

            return match.Value.Replace(match.Groups[match.Groups.Count - 2].Value, href);
        }

        private string RewriteHtml(string htmlToRewrite)
        {
            // Links are rewritten first, then form actions, then fixed image host prefixes are
            // replaced with the FilesUrlBase app setting. One host maps to a "ygl-photos/" folder
            // under that base.
            htmlToRewrite = Regex.Replace(htmlToRewrite, RewriterRegexPattern.HrefPattern, Rewrite);
            htmlToRewrite = Regex.Replace(htmlToRewrite, RewriterRegexPattern.FormPattern, RewriteAction);
            htmlToRewrite = htmlToRewrite.Replace("http://photos.mlsli.com/", System.Configuration.ConfigurationManager.AppSettings["FilesUrlBase"]);
            htmlToRewrite = htmlToRewrite.Replace("http://mls.sibor.com/", System.Configuration.ConfigurationManager.AppSettings["FilesUrlBase"]);
            htmlToRewrite = htmlToRewrite.Replace("http://ygl-photos.s3.amazonaws.com/", System.Configuration.ConfigurationManager.AppSettings["FilesUrlBase"] + "ygl-photos/");

            return htmlToRewrite;
        }

        /// <summary>
        /// For information about ASP.NET AJAX request headers, see 
        /// http://www.asp.net/ajax/documentation/live/ConceptsGuide/Framework/AjaxClientServerCommunication.aspx.
        /// </summary>
        internal static bool IsAsyncPostBackRequest(NameValueCollection headers)
        {
            // An async postback is recognised by a "Delta=true" directive in any X-MicrosoftAjax
            // header value. Directives are comma-separated and spaces around them are ignored.
            string[] values = headers.GetValues("X-MicrosoftAjax");
            if (values == null)
            {
                return false;
            }
            foreach (string value in values)
            {
                string[] directives = value.Split(',');
                foreach (string directive in directives)
                {
                    if (directive.Trim() == "Delta=true")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public string PageTitle
        {
            get
            {
                return Page.Title;
            }
            // While ChangeTitle is true, the first assignment replaces the title and later ones
            // append with a space; for example "Homes" then "For Sale" gives "Homes For Sale".
            // After SetTitle, assignments are ignored.
            set
            {
                if (ChangeTitle)
                {
                    if (TitleChanged)
                        Page.Title += " " + value;
                    else
                        Page.Title = value;

                    TitleChanged = true;
                }
            }
        }

        /// <summary>
        /// Fixes the title and stops section controls from changing it through PageTitle.
        /// </summary>
        public void SetTitle(string title)
        {
            ChangeTitle = false;
            Page.Title = title;
        }

        /// <summary>
        /// Takes "href|rel", for example "/feed.xml|alternate", and adds a link tag to the head.
        /// Null input adds nothing, and input without a '|' fails silently.
        /// </summary>
        public void SetPreferredPageCommunicator(string rel)
        {
            try
            {
                if (rel == null) return;
                var ary = rel.Split('|');
                var link = new System.Web.UI.HtmlControls.HtmlLink()
                {
                    Href = ary[0]
                };
                link.Attributes.Add("rel", ary[1]);

                Page.Header.Controls.Add(link);
            }
            catch
            {
            }
        }

        public string MetaDescription
        {
            set
            {
                // Empty values leave the head unchanged. Otherwise an existing description meta
                // tag is updated, or a new one is added.
                if (string.IsNullOrEmpty(value)) return;
                var meta = Get("description");
                meta.Content = value;
            }
        }

        public string MetaKeywords
        {
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                var meta = Get("keywords");
                meta.Content = value;
            }
        }

        /// <summary>
        /// Returns the head meta tag with this name, matched without regard to case, or adds a new
        /// empty one. Either way, the caller can set Content directly.
        /// </summary>
        private HtmlMeta Get(string name)
        {
            foreach (var ctrl in Page.Header.Controls)
            {
                if (ctrl.GetType() == typeof(HtmlMeta) &&
                    ((HtmlMeta)ctrl).Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                    return (HtmlMeta)ctrl;
            }
            HtmlMeta meta = new HtmlMeta()
            {
                Name = name
            };
            Page.Header.Controls.Add(meta);
            return meta;
        }

        private bool IsValidRequest
        {
            get
            {
                // Only identities whose name contains "myaccount" count as site account logins.
                return HttpContext.Current?.User?.Identity?.Name?.Contains("myaccount") == true;
            }
        }

        private bool Authenticated
        {
            get
            {
                // True only for an authenticated account login whose contact can be loaded.
                if (HttpContext.Current.User == null ||
                HttpContext.Current?.User?.Identity?.IsAuthenticated != true || !IsValidRequest)
                    return false;

                return CurrentContact != null;
            }
        }

        private ralmeVio.Data.Entities.Contact currentContact = null;
       
        private ralmeVio.Data.Entities.Contact CurrentContact
        {
            get
            {
                // The contact id is the identity name without "myaccount"; for example
                // "myaccount123" loads contact 123. A null result is not cached, so the lookup
                // runs again on the next read.
                if (currentContact == null)
                {
                    string login = HttpContext.Current?.User?.Identity?.Name?.Replace("myaccount", "");
                    int contactId;

                    if (IsValidRequest && int.TryParse(login, out contactId))
                        currentContact = ralmeVio.Data.Entities.Contact.GetContactById(contactId);
                }

                return currentContact;
            }
        }
        /// <summary>
        /// Cleared in Page_PreInit when the site's RewriteUrl setting is "0"; Render then writes
        /// the HTML unchanged.
        /// </summary>
        private bool rewriteUrl = true;

        /// <summary>
        /// Set after the first PageTitle assignment so later ones append instead of replace.
        /// </summary>
        public bool TitleChanged { get; set; } = false;

        /// <summary>
        /// Turned off by SetTitle so section controls cannot change the title.
        /// </summary>
        public bool ChangeTitle { get; set; } = true;
    }
}
