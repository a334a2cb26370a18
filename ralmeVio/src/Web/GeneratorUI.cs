/*
 * Captures one site's configuration as a portable snapshot, turns that snapshot into a reusable
 * template, and writes snapshots and fixed defaults back to a site. CreateCollection reads a
 * site's settings, aliases, templates, listing templates, pages, admin pages, page groups,
 * categories and POC list into one GeneratorData object. Prepare_Collection_For_Scaffold and
 * Prepare_PageCollection_For_Scaffold change that object in place, swapping site-specific values
 * such as the theme, site name, e-mail, agent, office, MLS and category ids for bracketed tokens
 * like "[ThemeName]". SaveCollection and SavePageCollection write data back. AddSiteMasterUsers,
 * ApplyDesignations, ApplyStringResources and SaveSiteSettingsRequired take a site id and add
 * fixed users, designations, string resources and settings to that site.
 */
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.eResourceManager.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ralmeVio.Files;
using System.Web.UI.WebControls.WebParts;
using System.Configuration;
using ralmeVio.Components;
using ralmeVio.Log;

namespace ralmeVio.Web
{
    public partial class GeneratorUI : WebsitesAdminBase
    {
        #region Private Fields

        /// <summary>
        /// File names of master pages; each constant holds only a file name, with no folder part.
        /// </summary>
        private const string BuyersMyAccountMaster = "BuyersMyAccount.master";
        private const string BuyersMyAccountHomeMaster = "BuyersMyAccountHome.master";
        private const string EmailMaster = "Email.master";
        private const string HomeMaster = "Home.master";
        private const string PopupMaster = "Popup.master";
        private const string SecondaryMaster = "Secondary.master";
        private const string SecondaryContactMaster = "SecondaryContact.master";
        private const string SecondaryContentMaster = "SecondaryContent.master";
        private const string SecondaryRightMenuMaster = "SecondaryRightMenu.master";
        private const string SecondarySimpleMaster = "SecondarySimple.master";

        #endregion Private Fields

        #region Protected Methods

        /// <summary>
        /// Links a fixed set of user accounts to the site. For users 1, 4 and 5 it reuses the
        /// existing UserSite link or starts a new one, marks it active, stamps LastLogin with the
        /// current time, appends one UserGroup (14 for user 1, 1 for the others) and saves it. Two
        /// more accounts are found by user name and get the same treatment only when they exist.
        /// Running it again for the same site updates the existing links rather than creating new
        /// ones, though each run adds another UserGroup object to each link before Save.
        /// </summary>
        protected void AddSiteMasterUsers(int siteId)
        {
            // A null result means this user has no link to the site yet, so a fresh UserSite is
            // filled in below.
            UserSite AdminIQUserSite = UserSite.GetUserSiteByUserId(1, siteId);
            if (AdminIQUserSite == null)
            {
                AdminIQUserSite = new UserSite();
            }

            // SiteId and UserId are set even on a reloaded link, so new and existing links leave
            // this block in the same state.
            AdminIQUserSite.SiteId = siteId;
            AdminIQUserSite.UserId = 1; // UserID for AdminIQ user

            AdminIQUserSite.LastLogin = DateTime.Now;
            AdminIQUserSite.IsActiveUser = true;
            // The group is added to the link's collection and is written by the Save call that
            // follows.
            AdminIQUserSite.UserGroups.Add(new UserGroup()
            {
                GroupId = 14,
                InsertDate = DateTime.Now,
                LastUpdated = DateTime.Now
            });
            AdminIQUserSite.Save();

            // Hardcoded staff users so employees get access without anyone having to intervene
            UserSite StaffUserSite1 = UserSite.GetUserSiteByUserId(4, siteId);
            if (StaffUserSite1 == null)
            {
                StaffUserSite1 = new UserSite();
            }

            StaffUserSite1.SiteId = siteId;
            StaffUserSite1.UserId = 4; // UserID for staff user

            StaffUserSite1.LastLogin = DateTime.Now;
            StaffUserSite1.IsActiveUser = true;
            StaffUserSite1.UserGroups.Add(new UserGroup()
            {
                GroupId = 1,
                InsertDate = DateTime.Now,
                LastUpdated = DateTime.Now
            });
            StaffUserSite1.Save();

            UserSite StaffUserSite2 = UserSite.GetUserSiteByUserId(5, siteId);
            if (StaffUserSite2 == null)
            {
                StaffUserSite2 = new UserSite();
            }

            StaffUserSite2.SiteId = siteId;
            StaffUserSite2.UserId = 5; // UserID for staff user

            StaffUserSite2.LastLogin = DateTime.Now;
            StaffUserSite2.IsActiveUser = true;
            StaffUserSite2.UserGroups.Add(new UserGroup()
            {
                GroupId = 1,
                InsertDate = DateTime.Now,
                LastUpdated = DateTime.Now
            });
            StaffUserSite2.Save();

            // When no account has this user name the whole block is skipped, so a missing account
            // does not stop the method.
            User StaffUser1 = ralmeVio.CMS.Data.Entities.User.GetUserByUserName("Staff.UserOne", "");

            if (StaffUser1 != null)
            {
                UserSite StaffUserSite3 = UserSite.GetUserSiteByUserId(StaffUser1.Id, siteId);
                if (StaffUserSite3 == null)
                {
                    StaffUserSite3 = new UserSite();
                }

                StaffUserSite3.SiteId = siteId;
                StaffUserSite3.UserId = StaffUser1.Id;

                StaffUserSite3.LastLogin = DateTime.Now;
                StaffUserSite3.IsActiveUser = true;
                StaffUserSite3.UserGroups.Add(new UserGroup()
                {
                    GroupId = 1,
                    InsertDate = DateTime.Now,
                    LastUpdated = DateTime.Now
                });
                StaffUserSite3.Save();
            }


            User StaffUser2 = ralmeVio.CMS.Data.Entities.User.GetUserByUserName("Staff.UserTwo", "");

            if (StaffUser2 != null)
            {
                UserSite StaffUserSite4 = UserSite.GetUserSiteByUserId(StaffUser2.Id, siteId);
                if (StaffUserSite4 == null)
                {
                    StaffUserSite4 = new UserSite();
                }

                StaffUserSite4.SiteId = siteId;
                StaffUserSite4.UserId = StaffUser2.Id;

                StaffUserSite4.LastLogin = DateTime.Now;
                StaffUserSite4.IsActiveUser = true;
                StaffUserSite4.UserGroups.Add(new UserGroup()
                {
                    GroupId = 1,
                    InsertDate = DateTime.Now,
                    LastUpdated = DateTime.Now
                });
                StaffUserSite4.Save();
            }           
        }

        /// <summary>
        /// Links every available designation to the site, skipping any already linked. The check
        /// before each save means a second run adds nothing, and an empty list leaves the site
        /// unchanged.
        /// </summary>
        protected void ApplyDesignations(int siteId)
        {
            List<Designation> designations = Designation.GetAvailableDesignations();
            foreach (Designation d in designations)
            {
                if (!Designation.IsDefinedOnSiteId(d.Id, siteId))
                {
                    DesignationsSite dsSite = new DesignationsSite()
                    {
                        DesignationId = d.Id,
                        SiteId = siteId
                    };
                    dsSite.Save();
                }
            }
        }

        /// <summary>
        /// Copies the string resources of site 320 onto the given site. A resource counts as the
        /// same when key, type and culture code all match; a match gets its value overwritten, a
        /// miss is created with Save(true), and an update uses Save(false). The site's own
        /// resources that site 320 lacks are left untouched.
        /// </summary>
        protected void ApplyStringResources(int siteId)
        {
            List<StringResource> defaultBBAMRes = StringResource.ListBySiteId(320);
            // The target site's resources are loaded once, before any are created, and every
            // lookup in the loop runs against this list.
            List<StringResource> currentSiteSR = StringResource.ListBySiteId(siteId);

            foreach (var sr in defaultBBAMRes)
            {
                // The skip tests ResourceValue, not the key, so a row is passed over whenever its
                // text equals one of these four values, whatever its key.
                if (sr.ResourceValue == "Signature Dashboard" || sr.ResourceValue == "Signature New Listings"
                    || sr.ResourceValue == "Signature Sold Properties" || sr.ResourceValue == "Signature Under Contract")
                {
                    // we do not want to replace the settings for this properties, this are already created previously
                    continue;
                }

                // All three fields must be equal; the same key under a different culture code
                // counts as a different resource and leads to a new row.
                StringResource srCurrentSite = currentSiteSR.Find(b => b.ResourceKey == sr.ResourceKey && b.ResourceType == sr.ResourceType && b.CultureCode == sr.CultureCode);

                if (srCurrentSite == null || srCurrentSite == null)
                {
                    srCurrentSite = new StringResource()
                    {
                        CultureCode = sr.CultureCode,
                        ResourceKey = sr.ResourceKey,
                        ResourceType = sr.ResourceType,
                        ResourceValue = sr.ResourceValue,
                        SiteId = siteId
                    };
                    srCurrentSite.Save(true);
                }
                else
                {
                    srCurrentSite.ResourceValue = sr.ResourceValue;
                    srCurrentSite.Save(false);
                }
            }
        }
        
        /// <summary>
        /// Uses the page's current site and false for toPremium.
        /// </summary>
        protected GeneratorData CreateCollection(System.Web.UI.WebControls.Repeater rptGeneratorPages)
        {
            return CreateCollection(rptGeneratorPages, false, this.CurrentSite);
        }

        /// <summary>
        /// Returns null when the site is null or has id 0, so callers must check the result.
        /// Settings are read without the cache so values saved moments earlier are seen.
        /// </summary>
        protected GeneratorData CreateCollection(System.Web.UI.WebControls.Repeater rptGeneratorPages, bool toPremium, Site site)
        {
            if (site == null || site.Id == 0)
                return null;

            List<Setting> settings = Setting.SiteSettingsNoCache(site.Id);

            // The starting V25 is always replaced: an empty or missing "SiteVersion" setting gives
            // V2, otherwise the text is parsed, e.g. "V25" becomes SiteVersion.V25. Enum.Parse
            // throws on text that names no member.
            SiteVersion siteVersion = SiteVersion.V25;
            if (string.IsNullOrEmpty(settings.Key("SiteVersion")))
            {
                siteVersion = SiteVersion.V2;
            }
            else
            {
                siteVersion = (SiteVersion)Enum.Parse(typeof(SiteVersion), settings.Key("SiteVersion"));
            }

            // Every part is built from the same site; the "ApplicationTheme" setting picks the
            // templates and the version found above picks the listing templates.
            var Collection = new GeneratorData
            {
                Site = CreateSiteCollection(site),
                SiteAliases = CreateSiteAliasCollection(site),
                SiteSettings = CreateSiteSettingsCollection(site),
                Templates = CreateTemplateCollection(site, settings.Key("ApplicationTheme")),
                ListingTemplates = CreateListingTemplateCollection(site, siteVersion),
                Pages = CreatePageCollection(rptGeneratorPages, site),
                AdminPages = CreateAdminPageCollection(site),
                PageGroups = CreatePageGroupCollection(site),
                Categories = CreateCategoriesCollection(site),
                PocList = CreatePOCListCollection(site)
            };

            return Collection;
        }

        /// <summary>
        /// Builds a PageData that holds only the page collection, without the site-level parts of
        /// GeneratorData.
        /// </summary>
        protected PageData CreatePageData(System.Web.UI.WebControls.Repeater rptGeneratorPages, Site site)
        {
            var collection = new PageData
            {
                Pages = CreatePageCollection(rptGeneratorPages, site)
            };
            return collection;
        }

        /// <summary>
        /// Same as the three-argument overload with keepContent set to false.
        /// </summary>
        protected PageData Prepare_PageCollection_For_Scaffold(PageData collection, Site site)
        {
            return Prepare_PageCollection_For_Scaffold(collection, site, false);
        }
        
        /// <summary>
        /// Turns page data into a template by putting tokens in place of page-specific values,
        /// changing the passed pages in place and returning the same object. Results and Content
        /// pages get token alias, title and template path; PropertyDetails pages get alias
        /// "[PageAlias]/property" and a fixed title; other page types keep theirs. Section titles
        /// and HTML titles become "[PageTitle]" under the rules below, and HTML content is blanked.
        /// </summary>
        protected PageData Prepare_PageCollection_For_Scaffold(PageData collection, Site site, bool keepContent)
        {
            List<Setting> settings = Setting.SiteSettingsNoCache(site.Id);

            string theme = settings.Key("ApplicationTheme");
            foreach (G_Page p in collection.Pages)
            {
                // The title is kept before the switch may overwrite it, because the default branch
                // below compares section titles with the page's real title.
                string orgTitle = p.Title;
                switch (p.ContentType)
                {
                    case ContentPageType.Results:
                        p.Alias = "[PageAlias]";
                        p.Title = "[PageTitle]";
                        p.TemplatePath = "[ResultsPageTemplate]";
                        break;
                    case ContentPageType.Content:
                        p.Alias = "[PageAlias]";
                        p.Title = "[PageTitle]";
                        p.TemplatePath = "[ContentPageTemplate]";
                        break;
                    case ContentPageType.PropertyDetails:
                        p.Alias = "[PageAlias]/property";
                        p.Title = "Property Details";
                        p.TemplatePath = "[DetailsPageTemplate]";
                        break;
                    default:
                        break;
                }
                foreach (G_Section s in p.Sections)
                {

                    // For these module names the section title always becomes the token. For any
                    // other module only a title equal to the page title is replaced, ignoring
                    // case: a page titled "Homes For Sale" turns a section titled "homes for sale"
                    // into "[PageTitle]".
                    switch (s.ModuleName)
                    {
                        case "StaticHtmlWithTitle":
                        case "StaticHtmlWithTitle - V2.5":
                        case "StaticHtmlContainerWithoutTitle":
                        case "Page Title":
                        case "Page Title - V25":
                            s.Title = "[PageTitle]";
                            break;
                        default:
                            if (s.Title.Equals(orgTitle, StringComparison.InvariantCultureIgnoreCase))
                                s.Title = "[PageTitle]";
                            break;
                    }

                    // Only non-empty values are touched, so an empty HTML title or content stays
                    // as it was.
                    if (!String.IsNullOrEmpty(s.HTMLTitle))
                        s.HTMLTitle = "[PageTitle]";

                    if (!String.IsNullOrEmpty(s.HTMLContent))
                        s.HTMLContent = "";

                    // Keys are compared case-sensitively; the listing and criteria tokens go into
                    // Expression, the others into Value.
                    foreach (G_Setting st in s.Settings)
                    {
                        if (st.Key == "WebsiteListings")
                            st.Expression = "[WebsiteListings]";
                        if (st.Key == "DefaultCriteria")
                            st.Expression = "[DefaultCriteria]";
                        if (st.Key == "MetaKeywords")
                            st.Value = "[MetaKeywords]";
                        if (st.Key == "MetaDescription")
                            st.Value = "[MetaDescription]";
                        if (st.Key == "MetaTitle")
                            st.Value = "[MetaTitle]";
                        if (st.Key == "SearchResultsPage")
                            st.Value = "[SearchResultsPage]";
                        if (st.Key == "DetailsPage")
                            st.Value = "[DetailsPage]";
                    }
                }
            }
            return collection;
        }

        /// <summary>
        /// Turns a whole GeneratorData snapshot into a template, changing it in place and returning
        /// it. Theme, e-mail and site name are read first, before anything is overwritten, because
        /// every later replacement searches for these original values. String.Replace throws on a
        /// null or empty search value, so the "ApplicationTheme" and "SendEmailTo" settings and the
        /// site name must be present and non-empty.
        /// </summary>
        protected GeneratorData Prepare_Collection_For_Scaffold(GeneratorData collection)
        {
            string theme = collection.SiteSettings.Where(b => b.Key == "ApplicationTheme").Select(b => b.Value).FirstOrDefault();
            string email = collection.SiteSettings.Where(b => b.Key == "SendEmailTo").Select(b => b.Value).FirstOrDefault();
            string siteName = collection.Site.Name;
            // The null-conditional operators give null when no alias contains "localhost".
            string localhostAlias = collection.SiteAliases.Where(b => b.Url.Contains("localhost")).FirstOrDefault()?.Url?.Replace("http://localhost/", "");

            // Finds the first setting, in page then section order, with non-empty Categories and
            // replaces only that one with "[CategoryID]". The checks at the top of each loop stop
            // the outer loops once it is found; every other setting keeps its Categories text.
            var categoryId = "";
            foreach (var p in collection.Pages)
            {
                if (categoryId != "")
                {
                    break;
                }
                foreach (var s in p.Sections)
                {
                    if (categoryId != "")
                    {
                        break;
                    }
                    foreach (var t in s.Settings)
                    {
                        if (!string.IsNullOrEmpty(t.Categories))
                        {
                            categoryId = t.Categories;
                            t.Categories = "[CategoryID]";
                            break;
                        }
                    }
                }
            }

            // Replace changes every occurrence, e.g. template path "Themes/Blue/main" with theme
            // "Blue" becomes "Themes/[ThemeName]/main".
            collection.Site.TemplatePath = collection.Site.TemplatePath.Replace(theme, "[ThemeName]");
            // The whole name is its own search text, so the result is exactly "[SiteName]".
            collection.Site.Name = collection.Site.Name.Replace(siteName, "[SiteName]");
            collection.Site.HomeUrl = "http://beta.sitehost.example/[SiteAliasPart]";
            collection.Site.Description = "[SiteName]";

            foreach (var t in collection.Templates)
            {
                t.Name = t.Name.Replace(theme, "[ThemeName]");
                t.BasePath = t.BasePath.Replace(theme, "[ThemeName]");
            }

            // The site's real aliases are dropped and three token aliases are put in their place.
            collection.SiteAliases.Clear();
            collection.SiteAliases.Add(new G_SiteAlias()
            {
                InsertTimeStamp = DateTime.Now,
                UpdateTimeStamp = DateTime.Now,
                Url = "http://beta.sitehost.example/[SiteAliasPart]"
            });
            collection.SiteAliases.Add(new G_SiteAlias()
            {
                InsertTimeStamp = DateTime.Now,
                UpdateTimeStamp = DateTime.Now,
                Url = "http://golive.sitehost.example/[SiteAliasPart]"
            });
            collection.SiteAliases.Add(new G_SiteAlias()
            {
                InsertTimeStamp = DateTime.Now,
                UpdateTimeStamp = DateTime.Now,
                Url = "http://localhost/[SiteAliasPart]"
            });

            // The POC list is replaced by one token entry whose e-mail uses the same
            // "[SendEmailTo]" token as the settings.
            collection.PocList.Clear();
            collection.PocList.Add(new G_POC()
            {
                Name = "BRS",
                Expression = "(PropertyTypeName@NotEqual@1)",
                Weight = Int32.MaxValue,
                UseAgents = true,
                IsExclusive = true,
                Title = "Associate_Broker",
                FirstName = "[POC_FirstName]",
                LastName = "[POC_LastName]",
                Email1 = "[SendEmailTo]",
                EmailType1 = EmailType.HOME
            });

            // Settings with these keys are set to a token outright; every non-empty value then
            // also passes through the regex and text replacements below.
            foreach (G_SiteSetting s in collection.SiteSettings)
            {
                switch (s.Key)
                {
                    case "DefaultMLSId":
                    case "MlsId":
                        s.Value = "[MlsId]";
                        break;
                    case "CustomAgentPOC":
                        s.Value = "[AgentId]";
                        break;
                    default:
                        break;
                }

                if (!String.IsNullOrEmpty(s.Value))
                {
                    // Only the "DefaultOffices" setting has its plain Id clause turned into the
                    // office token.
                    if (s.Key == "DefaultOffices")
                        s.Value = MatchByRegEx(s.Value, @"\(Id@(In|Equal)@[0-9-]*\)", "[OfficeId]");

                    // Each call handles the first clause its pattern finds; see MatchByRegEx for
                    // how the id list is replaced.
                    s.Value = MatchByRegEx(s.Value, @"\(AgentId@(In|Equal)@[0-9-]*\)", "[AgentId]");
                    s.Value = MatchByRegEx(s.Value, @"\((OfficeId|ListingOfficeId)@(In|Equal)@[0-9-]*\)", "[OfficeId]");
                    s.Value = MatchByRegEx(s.Value, @"\(OfficeId@(In|Equal)@[0-9-]*\)", "[OfficeId]");
                    s.Value = MatchByRegEx(s.Value, @"\(MlsId@(In|Equal)@[0-9-]*\)", "[MlsId]");
                    s.Value = s.Value.Replace(email, "[SendEmailTo]").Replace(theme, "[ThemeName]");
                }
            }

            // Page titles and template paths lose the site name and theme; Standard pages then get
            // the bare "[SiteName]" title.
            foreach (G_Page p in collection.Pages)
            {
                p.Title = p.Title.Replace(siteName, "[SiteName]");
                p.TemplatePath = p.TemplatePath.Replace(theme, "[ThemeName]");

                if (p.Type == PageType.Standard)
                    p.Title = "[SiteName]";

                foreach (G_Section s in p.Sections)
                {
                    foreach (G_Setting st in s.Settings)
                    {
                        st.Value = MatchByRegEx(st.Value, @"\(AgentId@(In|Equal)@[0-9-]*\)", "[AgentId]");
                        st.Value = MatchByRegEx(st.Value, @"\((OfficeId|ListingOfficeId)@(In|Equal)@[0-9-]*\)", "[OfficeId]");
                        st.Value = MatchByRegEx(st.Value, @"\(MlsId@(In|Equal)@[0-9-]*\)", "[MlsId]");
                        st.Value = st.Value.Replace(email, "[SendEmailTo]").Replace(theme, "[ThemeName]");

                        // Expressions get the same treatment as values, plus the CategoryID
                        // clause, and only when present.
                        if (!string.IsNullOrEmpty(st.Expression))
                        {
                            st.Expression = MatchByRegEx(st.Expression, @"\(CategoryID@(In|Equal)@[0-9-]*\)", "[CategoryID]");
                            st.Expression = MatchByRegEx(st.Expression, @"\(AgentId@(In|Equal)@[0-9-]*\)", "[AgentId]");
                            st.Expression = MatchByRegEx(st.Expression, @"\((OfficeId|ListingOfficeId)@(In|Equal)@[0-9-]*\)", "[OfficeId]");
                            st.Expression = MatchByRegEx(st.Expression, @"\(MlsId@(In|Equal)@[0-9-]*\)", "[MlsId]");
                        }
                        
                        // Meta values are blanked only on Standard pages; featured listings are
                        // reset to an active-status filter on every page.
                        switch (st.Key)
                        {
                            case "MetaTitle":
                                if (p.Type == PageType.Standard)
                                    st.Value = "";
                                break;
                            case "MetaKeywords":
                                if (p.Type == PageType.Standard)
                                    st.Value = "";
                                break;
                            case "MetaDescription":
                                if (p.Type == PageType.Standard)
                                    st.Value = "";
                                break;
                            case "FeaturedListings":
                                st.Expression = "(Status@Equal@Active)";
                                break;
                            case "ZillowScreenName":
                                st.Value = "[ZillowScreenName]";
                                break;
                            default:
                                break;
                        }
                    }
                }
            }


            return collection;
        }
        
        /// <summary>
        /// Saves the snapshot through MainSiteSave with the optional site id and slide values,
        /// then, when asked, links counties 64, 65 and 66 to the saved site. Returns the site name
        /// only when the "RunningOnline" app setting is "1", otherwise an empty string.
        /// </summary>
        protected string SaveCollection(GeneratorData mainData, bool addCounties = false, int? currentSiteId = null, string slide1 = "", string slide2 = "", string slide3 = "", string slide4 = "", string slide5 = "", string slide6 = "")
        {
            Site site = MainSiteSave(mainData, currentSiteId, slide1, slide2, slide3, slide4, slide5, slide6);

            if (addCounties)
            {
                AddCountyToSite(64, site.Id);
                AddCountyToSite(65, site.Id);
                AddCountyToSite(66, site.Id);
            }

            string autologinSite = string.Empty;
            if (ConfigurationManager.AppSettings["RunningOnline"] != null && ConfigurationManager.AppSettings["RunningOnline"] == "1")
                autologinSite = site.Name;

            return autologinSite;
        }

        /// <summary>
        /// Writes only the pages, passing an empty category list.
        /// </summary>
        protected void SavePageCollection(PageData pageData, Site site)
        {
            SaveOnlinePages(site, pageData.Pages, new List<G_Category>());
        }
        
        /// <summary>
        /// Writes a fixed set of settings to the site. Each call saves or updates by site and key,
        /// so running this again overwrites rather than duplicates. The connection string is copied
        /// from the application's config, and the "V25" written here is what CreateCollection later
        /// parses as SiteVersion.V25.
        /// </summary>
        protected void SaveSiteSettingsRequired(int siteId)
        {
            Setting.SaveOrUpdateBySiteIdAndKey(siteId, "syriVo_RETSConnectionString", ConfigurationManager.AppSettings["syriVo_RETSConnectionString"]);
            Setting.SaveOrUpdateBySiteIdAndKey(siteId, "AgentDirectoryPhotoHeight", "250");
            Setting.SaveOrUpdateBySiteIdAndKey(siteId, "AgentDirectoryPhotoWidth", "188");
            Setting.SaveOrUpdateBySiteIdAndKey(siteId, "ShowQuickSearchExpanded", "false");
            Setting.SaveOrUpdateBySiteIdAndKey(siteId, "UseAgentTestimonials", "true");
            Setting.SaveOrUpdateBySiteIdAndKey(siteId, "ShowAgentPicks", "true");
            Setting.SaveOrUpdateBySiteIdAndKey(siteId, "SiteVersion", "V25");
            Setting.SaveOrUpdateBySiteIdAndKey(siteId, "ShowAddressForBRSListings", "On");
            Setting.SaveOrUpdateBySiteIdAndKey(siteId, "ShowAddressForListings", "On");

            Setting.SaveOrUpdateBySiteIdAndKey(siteId, "RewriteAgents", "true");
            Setting.SaveOrUpdateBySiteIdAndKey(siteId, "RewriteAgentsIgnorePage", "true");
        }

        #region Helper Methods

        /// <summary>
        /// Replaces the id list of the first match of regEx with newValue. The text after the last
        /// "@" in the match, which includes the closing parenthesis, is what gets replaced, so ")"
        /// is added back after newValue. For "(AgentId@In@12-34)" the captured text is "12-34)" and
        /// the result is "(AgentId@In@[AgentId])". Replace acts on the whole value, so the same
        /// text elsewhere changes too. A null or empty value or pattern, or no match, returns the
        /// input unchanged.
        /// </summary>
        private string MatchByRegEx(string value, string regEx, string newValue)
        {
            string retVal = string.Empty;
            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(regEx))
            {
                Match match = Regex.Match(value, regEx);
                if (match.Success && match.Value.Length > 0)
                {
                    retVal = match.Value.Substring(match.Value.LastIndexOf("@") + 1);
                    if (!string.IsNullOrEmpty(retVal))
                        value = value.Replace(retVal, newValue + ")");
                }
            }
            return value;
        }

        #endregion Helper Methods

        #endregion Protected Methods

        #region Protected Collections


        /// <summary>
        /// Copies the site's fields into a G_Site. TemplatePath comes from the base path of the
        /// site's main template, Description is filled from HomeUrl, a null MobileSiteEnabled
        /// becomes false, and DefaultPage is always Standard.
        /// </summary>
        private G_Site CreateSiteCollection(Site site)
        {
            Template mainTemplate = Template.GetTemplateByIdNoCache(site.TemplateId);

            var G_Site = new G_Site
            {
                TemplatePath = mainTemplate.BasePath,
                DefaultPage = PageType.Standard,
                Name = site.Name,
                WebmasterEmail = site.WebMasterEmail,
                HomeUrl = site.HomeUrl,
                InsertTimeStamp = site.InsertTimeStamp,
                UpdateTimeStamp = site.UpdateTimeStamp,
                Description = site.HomeUrl,
                EnableAdvertising = site.EnableAdvertising,
                BlogUrl = site.BlogUrl,
                FacebookUrl = site.FacebookUrl,
                TwitterUrl = site.TwitterUrl,
                YouTubeUrl = site.YouTubeUrl,
                MobileSiteEnabled = site.MobileSiteEnabled ?? false,
                MobileSiteTheme = site.MobileSiteTheme,
                MobileSiteURL = site.MobileSiteURL,
                IsEnabled = site.IsEnabled,
                IsSuspended = site.IsSuspended,
                HideFromLinksPage = site.HideFromLinksPage
            };

            return G_Site;
        }

        /// <summary>
        /// Maps each stored alias of the site one to one, keeping its URL, default page, time
        /// stamps and script and stylesheet lists.
        /// </summary>
        private List<G_SiteAlias> CreateSiteAliasCollection(Site site)
        {
            List<G_SiteAlias> aliases = SiteAlias.List(site.Id).Select(b => new G_SiteAlias
            {
                Url = b.Url,
                DefaultPage = b.DefaultPage,
                InsertTimeStamp = b.InsertTimeStamp,
                UpdateTimeStamp = b.UpdateTimeStamp,
                JsFiles = b.JsFiles,
                PageCssFiles = b.PageCssFiles
            }).ToList();

            return aliases;
        }

        /// <summary>
        /// Settings whose key appears in the "SettingsKeysWithSearchExpressions" app setting hold a
        /// search-expression id in Value; that id is swapped for the expression text so the
        /// snapshot carries the expression itself. The test is a substring search of the raw config
        /// string, not a split list.
        /// </summary>
        private List<G_SiteSetting> CreateSiteSettingsCollection(Site site)
        {
            var expressionSettings = ConfigurationManager.AppSettings["SettingsKeysWithSearchExpressions"];
            List<G_SiteSetting> settings = Setting.GetSettingsBySiteId(site.Id).Select(st => new G_SiteSetting
            {
                Key = st.Key,
                Value = expressionSettings.Contains(st.Key) ? SearchExpression.GetSearchExpressionById(st.Value).Expression : st.Value
            }).ToList();

            return settings;
        }

        /// <summary>
        /// Lists the site's listing templates for the given version; a null Weight becomes 0.
        /// </summary>
        private List<G_ListingTemplate> CreateListingTemplateCollection(Site site, SiteVersion siteVersion)
        {
            var templates = ApplicationListTemplate.ListNoCache(site.Id, siteVersion).Select(alt => new G_ListingTemplate
            {
                Description = alt.ListingTemplate.Description,
                ItemPath = alt.ListingTemplate.ItemTemplatePath,
                AlternatingItemPath = alt.ListingTemplate.AlternateItemTemplatePath,
                TemplateType = alt.ListTemplateType,
                Weight = alt.Weight ?? 0
            }).ToList();
            return templates;
        }

        /// <summary>
        /// Copies each admin page with its sections and settings, resolving each section's module
        /// type to its path and its placeholder to its id. A "CategoryTypeId" setting, matched
        /// ignoring case, also gets the parent id, name and weight of the category whose id is in
        /// Value; int.Parse throws if that value is not a whole number, and a category that is not
        /// found gives nulls.
        /// </summary>
        private List<G_AdminPage> CreateAdminPageCollection(Site site)
        {
            List<AdminPage> pages = AdminPage.ListBySiteNoCache(site.Id);


            var G_AdminPages = pages.Select(ap => new G_AdminPage
            {
                Alias = ap.PageAlias,
                ParentPageId = ap.ParentPageId,
                Position = ap.Position,
                ShortDescription = ap.ShortDescription,
                SiteId = site.Id,
                TemplateId = ap.TemplateId,
                Title = ap.Title,
                Sections = ap.AdminSections.Select(sect => new G_AdminSections
                {
                    ModulePath = ralmeVio.CMS.Data.Entities.AdminModuleType.GetByIdNoCache(sect.ModuleTypeId).Path,
                    PlaceHolder = sect.AdminPlaceHolder.ContentPlaceHolderId,
                    Position = sect.Position,
                    ShowTitle = sect.ShowTitle,
                    Title = sect.Title,
                    Settings = sect.AdminSettings.Select(st => new G_AdminSettings
                    {
                        Key = st.Key,
                        LoadFromSettings = st.LoadFromSettings,
                        Value = st.Value,
                        CategoryTypeParentId = st.Key.Equals("CategoryTypeId", StringComparison.InvariantCultureIgnoreCase)
                            ? Category.GetCategoriesByID(int.Parse(st.Value))?.ParentCategoryID
                            : null,
                        CategoryTypeName = st.Key.Equals("CategoryTypeId", StringComparison.InvariantCultureIgnoreCase)
                            ? Category.GetCategoriesByID(int.Parse(st.Value))?.Name
                            : null,
                        CategoryTypeWeight = st.Key.Equals("CategoryTypeId", StringComparison.InvariantCultureIgnoreCase)
                            ? Category.GetCategoriesByID(int.Parse(st.Value))?.Weight
                            : null
                    }).ToList()
                }).ToList()
            }).ToList();
            return G_AdminPages;
        }


        #endregion Protected Collections


    }
}
