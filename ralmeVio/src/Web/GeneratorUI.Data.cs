/*
 * Creates a CMS page for the selected site and declares the serializable data shapes used around
 * that process. CreatePage looks up the site's page of the requested type, the chosen template and
 * its placeholders, and the module list. Only when no such page exists does it build a new Page,
 * attach header, form or useful-links sections according to the "HTML" or "ADMIN" mode, and save
 * it. It then returns the page Id. The G_ classes, GeneratorData, PageData and
 * GeneratorAdminPageDetails are plain property bags whose constructors pre-create their child
 * lists; FloorModel and FloorPlanModel are two small string pairs.
 */
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using Google.Apis.Urlshortener.v1.Data;
using Microsoft.SqlServer.Server;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.DataCore;
using Unit = ralmeVio.CMS.Data.Entities.Unit;

namespace ralmeVio.Web
{
    public partial class GeneratorUI : WebsitesAdminBase
    {
        /// <summary>
        /// Parameter roles: pg selects the build mode ("HTML" or "ADMIN"), pageType must be a
        /// PageType member name, and pageTemplate is a template Id. The remaining values fill the
        /// new page and its sections. Returns the Id of the existing or newly saved page, or 0 when
        /// no site is selected.
        /// </summary>
        protected int CreatePage(string pg, string pageType, int pageTemplate, string pageAlias, string pageTitle, string pageDescription, bool includeStaticHTML, string staticHTMLTitle, int formId, string formTitle, string category, string categoryText, int? pageGroupId, bool? showOnGroup)
        {
            try
            {
                // Guard for no current site: it registers a client alert asking the user to pick a
                // site and returns 0 before any lookup runs. The "InvalidSite" key lets the page
                // register that script block only once per request.
                if (CurrentSiteId == 0)
                {
                    Page.ClientScript.RegisterClientScriptBlock(GetType(), "InvalidSite", String.Format("alert('Selecteaza un site!!!');"), true);
                    return 0;
                }

                // Enum.Parse is case-sensitive here, so "home" does not match a member named
                // "Home". An unknown name throws ArgumentException, which goes through the catch
                // and is rethrown to the caller.
                PageType pType = (PageType)Enum.Parse(typeof(PageType), pageType);
                // The page found here for this site and type decides everything below. If it
                // exists with a non-zero Id, neither branch creates anything and its Id is
                // returned, so repeated calls for the same type do not add a second page.
                ralmeVio.CMS.Data.Entities.Page pageSettings = ralmeVio.CMS.Data.Entities.Page.GetPageByTypeNoCache(CurrentSiteId, pType);
                Template templateSettings = Template.GetTemplateByIdNoCache(pageTemplate);
                // Placeholders are matched by exact, case-sensitive ContentPlaceHolderId, and the
                // placeholder list is fetched again for each query. FirstOrDefault yields null
                // when the template has no placeholder with that name.
                ralmeVio.CMS.Data.Entities.PlaceHolder left = ralmeVio.CMS.Data.Entities.PlaceHolder.GetPlaceHoldersNoCache(templateSettings.Id).Where(t => t.ContentPlaceHolderId == "Left").FirstOrDefault();
                ralmeVio.CMS.Data.Entities.PlaceHolder right = ralmeVio.CMS.Data.Entities.PlaceHolder.GetPlaceHoldersNoCache(templateSettings.Id).Where(t => t.ContentPlaceHolderId == "Right").FirstOrDefault();
                List<ModuleType> Modules = ModuleType.GetModulesNoCache();

                // Fallback only when both "Left" and "Right" are missing. Both variables then
                // point at the template's "content" placeholder, matched case-insensitively. If
                // just one of the two exists, no fallback happens and the missing one stays null.
                if (left == null && right == null)
                {
                    right = ralmeVio.CMS.Data.Entities.PlaceHolder.GetPlaceHoldersNoCache(templateSettings.Id).Where(t => t.ContentPlaceHolderId.ToLower() == "content").FirstOrDefault();
                    left = ralmeVio.CMS.Data.Entities.PlaceHolder.GetPlaceHoldersNoCache(templateSettings.Id).Where(t => t.ContentPlaceHolderId.ToLower() == "content").FirstOrDefault();
                }

                // HTML mode: a header section at position 1 and an optional form section at
                // position 2, all placed in the right placeholder.
                if (pg == "HTML")
                {
                    // Both header modules come from the list loaded once above; List.Find returns
                    // null when nothing matches, and that null is then assigned as the section's
                    // module. The page title module path is compared ignoring case.
                    ModuleType htmlContentModule = Modules.Find(b => b.Id == 252);
                    ModuleType pageTitleModule = Modules.Find(b => b.Path.Equals(@"ModulesCustomTools\PageTitle_V25.ascx", StringComparison.InvariantCultureIgnoreCase));

                    // A page counts as missing when the lookup returned null or an entity with Id
                    // 0; only then are a page and its sections built.
                    if (pageSettings == null || pageSettings.Id == 0)
                    {
                        // New pages go to the end of the site's order. For example, a site that
                        // already has 4 pages gives the new page Position 5. Insert and update
                        // timestamps both take the current local time.
                        pageSettings = new ralmeVio.CMS.Data.Entities.Page()
                        {
                            ContentPageType = ContentPageType.Local,
                            InsertTimeStamp = DateTime.Now,
                            PageAlias = pageAlias,
                            Template = templateSettings,
                            PageType = pType,
                            Position = CurrentSite.Pages.Count + 1,
                            ShortDescription = pageDescription,
                            ShowInSitemap = true,
                            SiteId = CurrentSiteId,
                            Title = pageTitle,
                            UpdateTimeStamp = DateTime.Now                            
                        };

                        // Group values are copied only when the caller supplies them; otherwise
                        // the new entity keeps its own defaults.
                        if (pageGroupId.HasValue) pageSettings.PageGroupId = pageGroupId.Value;
                        if (showOnGroup.HasValue) pageSettings.ShowOnGroup = showOnGroup.Value;

                        // The static HTML header needs both the flag and a non-empty title. If
                        // either is missing, the page title module is used instead, titled with
                        // the page title.
                        if (includeStaticHTML && !String.IsNullOrEmpty(staticHTMLTitle))
                        {
                            // Static HTML header: the block is named after its section title,
                            // starts with empty content, and records author and modifier Id 1.
                            Section pageHeaderSection = new Section()
                            {
                                Title = staticHTMLTitle,
                                ShowTitle = true,
                                ModuleType = htmlContentModule,
                                InsertTimeStamp = DateTime.Now,
                                PlaceHolder = right,
                                Position = 1,
                                UpdateTimeStamp = DateTime.Now,
                                StaticHtml = new StaticHtml()
                                {
                                    InsertDate = DateTime.Now,
                                    Content = String.Empty,
                                    Name = staticHTMLTitle,
                                    AuthorId = 1,
                                    ModifierId = 1,
                                    LastUpdated = DateTime.Now
                                }
                            };

                            pageSettings.Sections.Add(pageHeaderSection);
                        }
                        else
                        {
                            Section pageHeaderSection = new Section()
                            {
                                Title = pageTitle,
                                ShowTitle = true,
                                ModuleType = pageTitleModule,
                                InsertTimeStamp = DateTime.Now,
                                PlaceHolder = right,
                                Position = 1,
                                UpdateTimeStamp = DateTime.Now
                            };

                            pageSettings.Sections.Add(pageHeaderSection);
                        }

                        // A formId of 0 means no form. Any other value is loaded as a module, and
                        // that module's name becomes the section title at position 2, directly
                        // below the header.
                        if (formId != 0)
                        {
                            ModuleType formModule = ModuleType.GetModuleById(formId);

                            Section pageFormSection = new Section()
                            {
                                Title = formModule.Name,
                                ShowTitle = true,
                                ModuleType = formModule,
                                InsertTimeStamp = DateTime.Now,
                                PlaceHolder = right,
                                Position = 2,
                                UpdateTimeStamp = DateTime.Now
                            };

                            // The FormTitle setting is added only for a non-empty formTitle, so
                            // the form module otherwise sees no such key on its section.
                            if (!String.IsNullOrEmpty(formTitle))
                                pageFormSection.Settings.Add(new Setting()
                                {
                                    Key = @"FormTitle",
                                    Value = formTitle
                                });

                            pageSettings.Sections.Add(pageFormSection);
                        }

                        // Save is called once, after every section has been attached to the page's
                        // Sections collection.
                        pageSettings.Save();
                    }
                }

                // ADMIN mode uses the same structure as HTML mode. It differs in three ways: the
                // static HTML block starts with a container div holding a non-breaking space, the
                // fallback header is the page menu module, and a useful-links section tied to a
                // category replaces the form section.
                if (pg == "ADMIN")
                {
                    ModuleType htmlContentModule = Modules.Find(b => b.Id == 252);
                    ModuleType pageTitleModule = Modules.Find(b => b.Path.Equals(@"ModulesCustomTools\PageTitle_V25.ascx", StringComparison.InvariantCultureIgnoreCase));
                    ModuleType pageMenuModule = Modules.Find(b => b.Path.Equals(@"ModulesCustomTools\PageMenu_V25.ascx", StringComparison.InvariantCultureIgnoreCase));

                    // As in HTML mode, nothing is built when a page of this type already exists
                    // for the site.
                    if (pageSettings == null || pageSettings.Id == 0)
                    {
                        pageSettings = new ralmeVio.CMS.Data.Entities.Page()
                        {
                            ContentPageType = ContentPageType.Local,
                            InsertTimeStamp = DateTime.Now,
                            PageAlias = pageAlias,
                            Template = templateSettings,
                            PageType = pType,
                            Position = CurrentSite.Pages.Count + 1,
                            ShortDescription = pageDescription,
                            ShowInSitemap = true,
                            SiteId = CurrentSiteId,
                            Title = pageTitle,
                            UpdateTimeStamp = DateTime.Now
                        };

                        if (pageGroupId.HasValue) pageSettings.PageGroupId = pageGroupId.Value;
                        if (showOnGroup.HasValue) pageSettings.ShowOnGroup = showOnGroup.Value;

                        // The header choice works as in HTML mode: the static HTML block only when
                        // the flag is set and the title is non-empty.
                        if (includeStaticHTML && !String.IsNullOrEmpty(staticHTMLTitle))
                        {
                            // The static HTML here starts with placeholder markup instead of an
                            // empty string; author and modifier Ids are again 1.
                            Section pageHeaderSection = new Section()
                            {
                                Title = staticHTMLTitle,
                                ShowTitle = true,
                                ModuleType = htmlContentModule,
                                InsertTimeStamp = DateTime.Now,
                                PlaceHolder = right,
                                Position = 1,
                                UpdateTimeStamp = DateTime.Now,
                                StaticHtml = new StaticHtml()
                                {
                                    InsertDate = DateTime.Now,
                                    Content = "<div class='container'><p>&nbsp;</p></div>",
                                    Name = staticHTMLTitle,
                                    AuthorId = 1,
                                    ModifierId = 1,
                                    LastUpdated = DateTime.Now
                                }
                            };

                            pageSettings.Sections.Add(pageHeaderSection);
                        }
                        else
                        {
                            // Without static HTML, the header section hosts the page menu module,
                            // titled with the page title.
                            Section pageHeaderSection = new Section()
                            {
                                Title = pageTitle,
                                ShowTitle = true,
                                ModuleType = pageMenuModule,
                                InsertTimeStamp = DateTime.Now,
                                PlaceHolder = right,
                                Position = 1,
                                UpdateTimeStamp = DateTime.Now
                            };

                            pageSettings.Sections.Add(pageHeaderSection);
                        }

                        // A non-empty category adds a "Useful Links" section at position 2. The
                        // module path here is compared with ==, so unlike the lookups above it is
                        // case-sensitive.
                        if (!String.IsNullOrEmpty(category))
                        {
                            ModuleType usefulLinkModule = Modules.Find(b => b.Path == @"ModulesCustomTools\UsefulLinksModule_V25.ascx");

                            Section pageFormSection = new Section()
                            {
                                Title = "Useful Links",
                                ShowTitle = true,
                                ModuleType = usefulLinkModule,
                                InsertTimeStamp = DateTime.Now,
                                PlaceHolder = right,
                                Position = 2,
                                UpdateTimeStamp = DateTime.Now
                            };

                            // category must parse as an int, or int.Parse throws FormatException.
                            // The saved category's name is the alias joined to categoryText with
                            // spaces removed: alias "About" and text "Useful Links" give
                            // "AboutUsefulLinks". A null categoryText throws at Replace. The
                            // returned value is what the section setting stores.
                            int CategoryTypeID = ralmeVio.Data.Entities.Category.SaveChanges(int.Parse(category), String.Format("{0}{1}", pageAlias, categoryText.Replace(" ", "")), 1, 0, CurrentSiteId, int.Parse(category));

                            // This setting links the useful-links section to the category created
                            // just above, storing its Id as text. Unlike the form setting in HTML
                            // mode, it gets a fresh Guid as Id.
                            pageFormSection.Settings.Add(new Setting()
                            {
                                Id = Guid.NewGuid(),
                                Key = "UsefulLinksCategoriesDefaultCriteria",
                                Value = CategoryTypeID.ToString()
                            });

                            pageSettings.Sections.Add(pageFormSection);
                        }

                        pageSettings.Save();
                    }
                }

                // Reached both after creation and when the page already existed. pageSettings.Id
                // is the saved or found page's Id.
                return pageSettings.Id;
            }
            catch (Exception ex)
            {
                // Any failure above, including parse errors and null lookups, is rethrown to the
                // caller; no partial result is returned.
                throw ex;
            }
        }
    }

    /// <summary>
    /// Root container for a generator data set: one site plus lists of contacts, templates,
    /// aliases, settings, listing templates, pages, admin pages, categories and page groups.
    /// </summary>
    [Serializable]
    public class GeneratorData
    {
        /// <summary>
        /// Every collection and the Site object are created here, so a freshly constructed instance
        /// never exposes a null list or site until a caller assigns one.
        /// </summary>
        public GeneratorData()
        {
            Site = new G_Site();
            PocList = new List<G_POC>();
            SiteAliases = new List<G_SiteAlias>();
            SiteSettings = new List<G_SiteSetting>();
            ListingTemplates = new List<G_ListingTemplate>();
            Pages = new List<G_Page>();
            AdminPages = new List<G_AdminPage>();
            Categories = new List<G_Category>();
            PageGroups = new List<G_PageGroup>();
            Templates = new List<G_Template>();
        }

        public G_Site Site { get; set; }
        public List<G_POC> PocList { get; set; }
        public List<G_Template> Templates { get; set; }
        public List<G_SiteAlias> SiteAliases { get; set; }
        public List<G_SiteSetting> SiteSettings { get; set; }
        public List<G_ListingTemplate> ListingTemplates { get; set; }
        public List<G_Page> Pages { get; set; }
        public List<G_AdminPage> AdminPages { get; set; }
        public List<G_Category> Categories { get; set; }
        public List<G_PageGroup> PageGroups { get; set; }
    }

    /// <summary>
    /// Wrapper holding only a list of G_Page, with the list pre-created.
    /// </summary>
    [Serializable]
    public class PageData
    {
        public PageData()
        {
            Pages = new List<G_Page>();
        }
        public List<G_Page> Pages { get; set; }
    }

    /// <summary>
    /// Describes one page and its sections. Template can be given as TemplatePath or as a nullable
    /// TemplateId, and the class holds both a Type and a PageType property of the same enum.
    /// </summary>
    [Serializable]
    public class G_Page
    {
        /// <summary>
        /// Sections starts empty so callers can add to it without a null check.
        /// </summary>
        public G_Page()
        {
            Sections = new List<G_Section>();

        }
        public string Alias { get; set; }
        public string Title { get; set; }
        public ContentPageType ContentType { get; set; }
        public int? Position { get; set; }
        public PageType Type { get; set; }
        public string TemplatePath { get; set; }
        public int PageIndex { get; set; }
        public bool? ShowInSitemap { get; set; }
        public string PageGroup { get; set; }
        public bool? ShowOnGroup { get; set; }

        public List<G_Section> Sections { get; set; }

        public string Content { get; set; }
        public bool IsIncludedInMenu { get; set; }
        public PageType PageType { get; set; }
        public bool HideInAllPropertyInformation { get; set; }
        public int? PostOrder { get; set; }
        public bool EnableSocialSharing { get; set; }
        public string Url { get; set; }
        public bool OnlyDisplayPopup { get; set; }
        public int? PopupTimeout { get; set; }
        public bool CreditsCreateCollection { get; set; }
        public string ShortTitle { get; set; }
        public string KeyWords { get; set; }
        public string MetaDescription { get; set; }
        public int? TemplateId { get; set; }
        public bool HideInPrintAndMail { get; set; }
        public bool HideInFavoriteList { get; set; }
        public bool OpenInNewWindow { get; set; }
        public DateTime InsertedOn { get; set; }
        public DateTime UpdatedOn { get; set; }
        public bool HideInLeftMenu { get; set; }
        public bool HideInRightMenu { get; set; }
        public bool HideInFooterMenu { get; set; }
        public bool RobotsNoFollow { get; set; }
        public bool RobotsNoIndex { get; set; }
        public bool HideInAggregateSites { get; set; }
    }

    /// <summary>
    /// One section of a G_Page. The placeholder appears both as a numeric Id and as a name, and the
    /// optional HTML fields carry static HTML by Id, title and content.
    /// </summary>
    [Serializable]
    public class G_Section
    {
        public G_Section()
        {
            Settings = new List<G_Setting>();
        }

        public string ModuleName { get; set; }
        public string Title { get; set; }
        public bool ShowTitle { get; set; }
        public int PlaceHolderId { get; set; }
        public string PlaceHolderName { get; set; }
        public int Position { get; set; }
        public int? HTMLId { get; set; }
        public string HTMLTitle { get; set; }
        public string HTMLContent { get; set; }

        /// <summary>
        /// SectionIndex and UseSection are plain values with no logic attached in this class.
        /// </summary>
        public int SectionIndex { get; set; }
        public bool UseSection { get; set; }

        public List<G_Setting> Settings { get; set; }
    }

    /// <summary>
    /// Key/value setting for a G_Section. A value can also be described through IsExpression,
    /// Expression, Categories or CategorySetting; SettingIndex and UseSetting mirror the index and
    /// use flags on G_Section.
    /// </summary>
    [Serializable]
    public class G_Setting
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public bool IsExpression { get; set; }
        public int SettingIndex { get; set; }
        public bool UseSetting { get; set; }

        public string Expression { get; set; }
        public string Categories { get; set; }
        public string CategorySetting { get; set; }
    }

    /// <summary>
    /// Admin page description with a template Id, optional parent page and site Ids, and its own
    /// section list, pre-created in the constructor.
    /// </summary>
    [Serializable]
    public class G_AdminPage
    {
        public G_AdminPage()
        {
            Sections = new List<G_AdminSections>();
        }

        public int? ParentPageId { get; set; }
        public string Alias { get; set; }
        public int TemplateId { get; set; }
        public int? SiteId { get; set; }
        public string Title { get; set; }
        public string ShortDescription { get; set; }
        public int Position { get; set; }
        public List<G_AdminSections> Sections { get; set; }
    }

    /// <summary>
    /// Section of an admin page. Its module is named by path and its placeholder by name, and
    /// ShowTitle is nullable, unlike in G_Section.
    /// </summary>
    [Serializable]
    public class G_AdminSections
    {
        public G_AdminSections()
        {
            Settings = new List<G_AdminSettings>();

        }
        public int PageId { get; set; }
        public string ModulePath { get; set; }
        public bool? ShowTitle { get; set; }
        public string Title { get; set; }
        public string PlaceHolder { get; set; }
        public int Position { get; set; }
        public List<G_AdminSettings> Settings { get; set; }
    }

    /// <summary>
    /// Setting for an admin section. The CategoryType fields give a parent Id, name and weight that
    /// describe a category alongside the key and value.
    /// </summary>
    [Serializable]
    public class G_AdminSettings
    {
        public int? SiteId { get; set; }
        public int? SectionId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public bool LoadFromSettings { get; set; }
        public int? CategoryTypeParentId { get; set; }
        public string CategoryTypeName { get; set; }
        public int? CategoryTypeWeight { get; set; }
    }

    /// <summary>
    /// Its properties match CreatePage's inputs by name and type, with PageType as the string that
    /// CreatePage parses with Enum.Parse and Template as the template Id.
    /// </summary>
    [Serializable]
    public class GeneratorAdminPageDetails
    {
        public string Alias { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string PageType { get; set; }
        public int Template { get; set; }
        public string Category { get; set; }
        public string CategoryText { get; set; }
        public bool IncludeStaticHTML { get; set; }
        public string StaticHTMLTitle { get; set; }
        public int FormId { get; set; }
        public string FormTitle { get; set; }
    }

    /// <summary>
    /// Named group of menus with a flag for display on pages; Menus starts empty.
    /// </summary>
    [Serializable]
    public class G_PageGroup
    {
        public G_PageGroup()
        {
            Menus = new List<G_PageMenu>();
        }

        public string Name { get; set; }
        public bool DisplayedOnPages { get; set; }
        public List<G_PageMenu> Menus { get; set; }
    }

    /// <summary>
    /// Named menu holding an ordered-by-nothing list of items; ordering data lives in each item's
    /// nullable Weight.
    /// </summary>
    [Serializable]
    public class G_PageMenu
    {
        public G_PageMenu()
        {
            Items = new List<G_MenuItem>();
        }

        public string Name { get; set; }
        public List<G_MenuItem> Items { get; set; }
    }

    /// <summary>
    /// Menu entry that names its target either by PageType or by ExternalLink; Weight and
    /// ShowOnGroup are optional.
    /// </summary>
    [Serializable]
    public class G_MenuItem
    {
        public int? Weight { get; set; }
        public string Title { get; set; }
        public PageType PageType { get; set; }
        public bool? ShowOnGroup { get; set; }
        public string ExternalLink { get; set; }
    }

    /// <summary>
    /// Category node forming a tree: ParentCategory points up and Childs holds sub-categories, both
    /// lists pre-created so an empty node has zero children and zero items.
    /// </summary>
    [Serializable]
    public class G_Category
    {
        public G_Category()
        {
            Items = new List<G_Items>();
            Childs = new List<G_Category>();
        }

        public int CategoryId { get; set; }
        public G_Category ParentCategory { get; set; }
        public string Name { get; set; }
        public int Weight { get; set; }
        public int SiteId { get; set; }

        public List<G_Category> Childs { get; set; }
        public List<G_Items> Items { get; set; }

    }

    /// <summary>
    /// Item listed under a G_Category, with contact and address fields, an optional picture Id and
    /// date, and an OpenIn choice.
    /// </summary>
    [Serializable]
    public class G_Items
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
        public int? Picture { get; set; }
        public bool ShowLink { get; set; }
        public int Weight { get; set; }
        public int SiteId { get; set; }
        public string Street { get; set; }
        public string Town { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Cell { get; set; }
        public bool Feature { get; set; }
        public OpenIn OpenIn { get; set; }
        public DateTime? Date { get; set; }
    }

    /// <summary>
    /// Template description with base path, timestamps and a list of placeholder names, pre-created
    /// empty.
    /// </summary>
    [Serializable]
    public class G_Template
    {
        public G_Template()
        {
            PlaceHolders = new List<G_PlaceHolder>();
        }

        public string Name { get; set; }
        public string BasePath { get; set; }
        public DateTime InsertedOn { get; set; }
        public DateTime UpdatedOn { get; set; }
        public List<G_PlaceHolder> PlaceHolders { get; set; }
    }

    /// <summary>
    /// Holds only the placeholder Id string, the same kind of value CreatePage matches against
    /// "Left", "Right" and "content".
    /// </summary>
    [Serializable]
    public class G_PlaceHolder
    {

        public string ContentPlaceHolderId { get; set; }
    }

    /// <summary>
    /// Site-level properties: name, URLs, webmaster email, default page type, mobile and social
    /// links, and status flags.
    /// </summary>
    [Serializable]
    public class G_Site
    {
        public string TemplatePath { get; set; }
        public string Name { get; set; }
        public string HomeUrl { get; set; }
        public string Description { get; set; }
        public string WebmasterEmail { get; set; }
        public PageType DefaultPage { get; set; }
        public DateTime InsertTimeStamp { get; set; }
        public DateTime UpdateTimeStamp { get; set; }
        public bool EnableAdvertising { get; set; }
        public bool IsEnabled { get; set; }
        public bool HideFromLinksPage { get; set; }
        public bool MobileSiteEnabled { get; set; }
        public string MobileSiteTheme { get; set; }
        public string MobileSiteURL { get; set; }
        public string FacebookUrl { get; set; }
        public string TwitterUrl { get; set; }
        public string YouTubeUrl { get; set; }
        public string BlogUrl { get; set; }
        public bool IsSuspended { get; set; }
    }

    /// <summary>
    /// Host alias for a site, with its default page given as a string and CSS and script file lists
    /// as strings.
    /// </summary>
    [Serializable]
    public class G_SiteAlias
    {
        public string Url { get; set; }
        public DateTime InsertTimeStamp { get; set; }
        public DateTime UpdateTimeStamp { get; set; }
        public string DefaultPage { get; set; }
        public string PageCssFiles { get; set; }
        public string JsFiles { get; set; }
    }

    /// <summary>
    /// Plain key/value pair for site settings.
    /// </summary>
    [Serializable]
    public class G_SiteSetting
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Listing template with item and alternating item paths, a template type and a weight.
    /// </summary>
    [Serializable]
    public class G_ListingTemplate
    {
        public string Description { get; set; }
        public string ItemPath { get; set; }
        public string AlternatingItemPath { get; set; }
        public ListTemplateType TemplateType { get; set; }
        public int Weight { get; set; }
    }

    /// <summary>
    /// Contact entry with name parts, up to two typed emails and two typed phones, an optional
    /// media Id, expression strings and flags.
    /// </summary>
    [Serializable]
    public class G_POC
    {
        public bool UseAgents { get; set; }
        public bool? UseOffices { get; set; }
        public string OfficesCriteria { get; set; }
        public string Name { get; set; }
        public string Expression { get; set; }
        public string OverwriteExpression { get; set; }
        public int Weight { get; set; }
        public bool IsExclusive { get; set; }
        public bool IsMember { get; set; }
        public string Website { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public int? MediaId { get; set; }
        public string Email1 { get; set; }
        public EmailType EmailType1 { get; set; }
        public string Email2 { get; set; }
        public EmailType EmailType2 { get; set; }
        public string Phone1 { get; set; }
        public PhoneType PhoneType1 { get; set; }
        public string Phone2 { get; set; }
        public PhoneType PhoneType2 { get; set; }
    }

    /// <summary>
    /// Pair of strings for a floor's number and description; unlike the classes above it carries no
    /// Serializable attribute.
    /// </summary>
    public class FloorModel
    {
        public string FloorDescription { get; set; }
        public string FloorNumber { get; set; }
    }

    /// <summary>
    /// Pair of strings for a floor plan and its name; also not marked Serializable.
    /// </summary>
    public class FloorPlanModel
    {
        public string FloorPlan { get; set; }
        public string FloorName { get; set; }
    }
}
