/*
 * Builds and stores four linked admin pages for one site category: a category list page, a
 * category edit page, an items list page and an item edit page. It first finds the category record
 * for the current site, or creates it, and derives a shared key from pageAlias plus categoryText
 * with its spaces removed. Each page is then looked up by a fixed alias pattern built from that
 * key and is built only when no page with that alias exists yet. A new page gets a stack of
 * AdminSection objects placed into the template's placeholders, each with AdminSetting key/value
 * pairs tied to it through its AdminSection property. A short overload forwards to the full
 * CreatePage overload with two trailing nulls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;

/// <summary>
///     User Control - Generator
/// </summary>
namespace ralmeVio.Web
{
    public partial class GeneratorUI : WebsitesAdminBase
    {

        /// <summary>
        /// Builds the four admin pages for one category; calling it again for the same pageAlias
        /// and categoryText leaves existing pages untouched and builds only those still missing.
        /// For example, pageAlias "News" and categoryText "Press Releases" give the key
        /// "NewsPressReleases" and the aliases "NewsPressReleasesCategories.aspx",
        /// "NewsPressReleasesCategoryEdit.aspx", "ItemsNewsPressReleases.aspx" and
        /// "ItemNewsPressReleasesEdit.aspx". categoryText must not be null, because Replace is
        /// called on it, and category must parse as an integer.
        /// </summary>
        protected void CreateAdminPage(string pageAlias, string pageTitle, string categoryText, string category)
        {
            try
            {
                // Every page built here shares this one template, fetched by a fixed id; the
                // placeholders below are read from its AdminPlaceHolders collection.
                var adminTemplate = AdminTemplate.Get(5);
                // Each placeholder is matched by its ContentPlaceHolderId string. FirstOrDefault
                // yields null when the template has no such entry, and the sections below then
                // carry a null AdminPlaceHolder.
                var adminPlaceHoldersHeadPlaceHolder = adminTemplate.AdminPlaceHolders.Where(p => p.ContentPlaceHolderId == "head").FirstOrDefault();
                var adminPlaceHoldersContentPlaceHolder = adminTemplate.AdminPlaceHolders.Where(p => p.ContentPlaceHolderId == "contentPlaceHolder").FirstOrDefault();
                var adminPlaceHoldersLeftPlaceHolder = adminTemplate.AdminPlaceHolders.Where(p => p.ContentPlaceHolderId == "leftPlaceHolder").FirstOrDefault();
                var adminPlaceHoldersShowTabsPlaceHolder = adminTemplate.AdminPlaceHolders.Where(p => p.ContentPlaceHolderId == "showTabsPlaceHolder").FirstOrDefault();
                var adminPlaceHoldersTitlePlaceHolder = adminTemplate.AdminPlaceHolders.Where(p => p.ContentPlaceHolderId == "titlePlaceHolder").FirstOrDefault();

                // Module types are fetched once by fixed ids and reused across all four pages. The
                // tab, title and left-box modules appear on every page, while the remaining types
                // below each belong to the main area of one page.
                var templatePageFour = AdminModuleType.GetAdminModuleTypeById(102);
                var templateTab = AdminModuleType.GetAdminModuleTypeById(164);
                var templateTitle = AdminModuleType.GetAdminModuleTypeById(161);

                // Main-area module for the category list page, followed by the one for the
                // category edit page.
                var list = AdminModuleType.GetAdminModuleTypeById(34);
                var edit = AdminModuleType.GetAdminModuleTypeById(18);

                // Main-area modules for the items page and the item edit page; uploadController is
                // added only to the item edit page.
                var listItem = AdminModuleType.GetAdminModuleTypeById(35);
                var uploadController = AdminModuleType.GetAdminModuleTypeById(169);
                var editItem = AdminModuleType.GetAdminModuleTypeById(19);

                // The category name is the shared key: pageAlias followed by categoryText with
                // every space removed. The lookup is limited to the current site, so the same name
                // on another site does not count as a match.
                var cat = Category.List().Where(b => b.SiteID == CurrentSiteId && b.Name == string.Format("{0}{1}", pageAlias, categoryText.Replace(" ", ""))).FirstOrDefault();
                if (cat == null)
                {
                    // The category id is parsed from the category string and passed both as the
                    // first and as the last argument; a non-numeric value throws FormatException
                    // here, before any page is created.
                    Category.SaveChanges(Int32.Parse(category), string.Format("{0}{1}", pageAlias, categoryText.Replace(" ", "")), 1, 0, CurrentSiteId, Int32.Parse(category));
                    // Re-reads the category after saving, this time through GetMainList, so that
                    // cat holds the stored record and its Id. Every new page below reads cat.Id,
                    // so cat must be non-null by this point.
                    cat = Category.GetMainList().Where(b => b.SiteID == CurrentSiteId && b.Name == string.Format("{0}{1}", pageAlias, categoryText.Replace(" ", ""))).FirstOrDefault();
                }

                // The alias for the category list page is the shared key followed by
                // "Categories.aspx"; this string is both the lookup key and the alias stored on a
                // new page.
                string catListPageAlias = string.Format("{0}{1}Categories.aspx", pageAlias, categoryText.Replace(" ", ""));
                // Pages are matched by exact PageAlias among the current site's pages, so an alias
                // that differs in case or spacing counts as a different page and a new one is
                // built.
                AdminPage page = AdminPage.ListBySite(CurrentSiteId).Where(p => p.PageAlias == catListPageAlias).FirstOrDefault();
                //Create the Page
                if (page != null)
                {
                    // When the page already exists, the alias is rebuilt and the page is looked up
                    // again, and nothing on it is changed.
                    catListPageAlias = string.Format("{0}{1}Categories.aspx", pageAlias, categoryText.Replace(" ", ""));
                    page = AdminPage.ListBySite(CurrentSiteId).Where(p => p.PageAlias == catListPageAlias).FirstOrDefault();
                }
                else
                {
                    // The list page title and short description are pageTitle with " Categories"
                    // appended, for example "News Categories".
                    page = new AdminPage
                    {
                        PageAlias = catListPageAlias,
                        SiteId = CurrentSiteId,
                        Title = pageTitle + " Categories",
                        ShortDescription = pageTitle + " Categories",
                        AdminTemplate = adminTemplate
                    };
                    // This page is saved before any of its sections, whereas the other three new
                    // pages are saved only once all their sections have been built.
                    page.Save();

                    //Creates administration section for the list page
                    AdminSection adminSectionTabs = new AdminSection
                    {
                        Title = "ShowTabs",
                        AdminModuleType = templateTab,
                        AdminPage = page,
                        AdminPlaceHolder = adminPlaceHoldersShowTabsPlaceHolder,
                        Position = 0
                    };

                    // Every ShowTabs section on the four pages gets the same TabNumber value of
                    // "6".
                    AdminSetting adminSettingTabs = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionTabs,
                        Key = "TabNumber",
                        Value = "6"
                    };

                    // The tabs section is saved right after its setting is built, and each later
                    // section on this page is saved the same way.
                    adminSectionTabs.Save();

                    //Header section
                    AdminSection adminSectionTitle = new AdminSection
                    {
                        Title = "TitleModule",
                        AdminModuleType = templateTitle,
                        AdminPage = page,
                        AdminPlaceHolder = adminPlaceHoldersTitlePlaceHolder,
                        Position = 1
                    };

                    // The title module gets two settings: StringResourceKey holds the raw
                    // pageTitle, and StringResourceType, set next, is "Admin_Menu" on every page.
                    AdminSetting adminSettingTitle = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionTitle,
                        Key = "StringResourceKey",
                        Value = pageTitle
                    };

                    // The adminSetting variable is reused for each later setting, so every object
                    // is tied to its section through its AdminSection property.
                    AdminSetting adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionTitle,
                        Key = "StringResourceType",
                        Value = "Admin_Menu"
                    };

                    adminSectionTitle.Save();


                    // The left box shares Position 1 with the title section, but the two sit in
                    // different placeholders, left and title.
                    AdminSection adminSectionGenerator = new AdminSection
                    {
                        Title = "box1",
                        AdminModuleType = templatePageFour,
                        AdminPage = page,
                        AdminPlaceHolder = adminPlaceHoldersLeftPlaceHolder,
                        Position = 1
                    };

                    // The left box holds the shared category key under CategoryType, the same
                    // value the main-area sections receive.
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionGenerator,
                        Key = "CategoryType",
                        Value = string.Format("{0}{1}", pageAlias, categoryText.Replace(" ", ""))
                    };

                    // The left box section is saved before the main list section is built.
                    adminSectionGenerator.Save();


                    /********************************** List PAGE ********************************/
                    AdminSection adminSectionList = new AdminSection
                    {
                        Title = "list1",
                        AdminModuleType = list,
                        AdminPage = page,
                        AdminPlaceHolder = adminPlaceHoldersContentPlaceHolder,
                        Position = 2
                    };

                    //Set the "CategoryType" setting
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionList,
                        Key = "CategoryType",
                        Value = string.Format("{0}{1}", pageAlias, categoryText.Replace(" ", ""))
                    };

                    //Set the "AccessLevel" setting
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionList,
                        Key = "AccessLevel",
                        Value = "EventsTools"
                    };

                    // CategoryTypeId holds the numeric id of the category found or created above,
                    // stored as a string. Together with CategoryType, the main section has both
                    // the key name and the id of the category.
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionList,
                        Key = "CategoryTypeId",
                        Value = cat.Id.ToString()
                    };

                    // Last save for the list page; the main section sits at Position 2 in
                    // contentPlaceHolder, after the tabs (0) and the title and box sections (1).
                    adminSectionList.Save();
                }

                /********************************** EDIT PAGE ********************************/
                string catListPageAliasEdit = string.Format("{0}{1}CategoryEdit.aspx", pageAlias, categoryText.Replace(" ", ""));
                // The category edit page alias is the shared key followed by "CategoryEdit.aspx",
                // and it is looked up the same way as the list page.
                var pageEdit = AdminPage.ListBySite(CurrentSiteId).Where(p => p.PageAlias == catListPageAliasEdit).FirstOrDefault();
                // When the page already exists, it is looked up again and left unchanged, as on
                // the list page.
                if (pageEdit != null)
                {
                    catListPageAliasEdit = string.Format("{0}{1}CategoryEdit.aspx", pageAlias, categoryText.Replace(" ", ""));
                    pageEdit = AdminPage.ListBySite(CurrentSiteId).Where(p => p.PageAlias == catListPageAliasEdit).FirstOrDefault();
                }
                else
                {
                    //Create the Page
                    pageEdit = new AdminPage
                    {
                        PageAlias = catListPageAliasEdit,
                        SiteId = CurrentSiteId,
                        Title = pageTitle + " Category Edit",
                        ShortDescription = pageTitle + " Category Edit",
                        AdminTemplate = adminTemplate
                    };

                    // From this page on, the sections are not saved one by one; the page's Save
                    // call at the end of this branch is the only persisting call made here.
                    AdminSection adminSectionTabs = new AdminSection
                    {
                        Title = "ShowTabs",
                        AdminModuleType = templateTab,
                        AdminPage = pageEdit,
                        AdminPlaceHolder = adminPlaceHoldersShowTabsPlaceHolder,
                        Position = 0
                    };

                    AdminSetting adminSettingTabs = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionTabs,
                        Key = "TabNumber",
                        Value = "6"
                    };

                    //Header section
                    AdminSection adminSectionTitle = new AdminSection
                    {
                        Title = "TitleModule",
                        AdminModuleType = templateTitle,
                        AdminPage = pageEdit,
                        AdminPlaceHolder = adminPlaceHoldersTitlePlaceHolder,
                        Position = 1
                    };

                    AdminSetting adminSettingTitle = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionTitle,
                        Key = "StringResourceKey",
                        Value = pageTitle
                    };

                    // The title settings match those of the list page: the raw pageTitle as the
                    // resource key and "Admin_Menu" as the resource type.
                    AdminSetting adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionTitle,
                        Key = "StringResourceType",
                        Value = "Admin_Menu"
                    };

                    AdminSection adminSectionGenerator = new AdminSection
                    {
                        Title = "box1",
                        AdminModuleType = templatePageFour,
                        AdminPage = pageEdit,
                        AdminPlaceHolder = adminPlaceHoldersLeftPlaceHolder,
                        Position = 1
                    };

                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionGenerator,
                        Key = "CategoryType",
                        Value = string.Format("{0}{1}", pageAlias, categoryText.Replace(" ", ""))
                    };

                    /********************************** Edit Categories PAGE ********************************/
                    //Creates administration section for the edit page
                    AdminSection adminSectionEdit = new AdminSection
                    {
                        Title = "edit1",
                        AdminModuleType = edit,
                        AdminPage = pageEdit,
                        AdminPlaceHolder = adminPlaceHoldersContentPlaceHolder,
                        Position = 2
                    };

                    //Set the "CategoryType" setting
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionEdit,
                        Key = "CategoryType",
                        Value = string.Format("{0}{1}", pageAlias, categoryText.Replace(" ", ""))
                    };

                    //Set the "AccessLevel" setting
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionEdit,
                        Key = "AccessLevel",
                        Value = "EventsTools"
                    };

                    // The edit section carries the same three settings as the list section:
                    // CategoryType, AccessLevel "EventsTools" and CategoryTypeId.
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionEdit,
                        Key = "CategoryTypeId",
                        Value = cat.Id.ToString()
                    };
                    // The page is saved after all of its sections and settings have been built and
                    // linked to it through their AdminPage and AdminSection properties.
                    pageEdit.Save();
                }

                /********************************** Item PAGE ********************************/
                string catListPageAliasItem = string.Format("Items{0}{1}.aspx", pageAlias, categoryText.Replace(" ", ""));
                // The items page alias puts "Items" before the shared key, for example
                // "ItemsNewsPressReleases.aspx", rather than adding a suffix after it.
                var pageItem = AdminPage.ListBySite(CurrentSiteId).Where(p => p.PageAlias == catListPageAliasItem).FirstOrDefault();
                // Unlike the other three pages, a new items page gets ParentPageId 24, and its
                // title is pageTitle itself, with null turned into an empty string instead of a
                // suffix being appended.
                if (pageItem != null)
                {
                    // An existing items page is looked up again and left unchanged.
                    catListPageAliasItem = string.Format("Items{0}{1}.aspx", pageAlias, categoryText.Replace(" ", ""));
                    pageItem = AdminPage.ListBySite(CurrentSiteId).Where(p => p.PageAlias == catListPageAliasItem).FirstOrDefault();
                }
                else
                {
                    //Create the Page for Items
                    pageItem = new AdminPage
                    {
                        PageAlias = catListPageAliasItem,
                        SiteId = CurrentSiteId,
                        Title = pageTitle ?? "",
                        ShortDescription = pageTitle ?? "",
                        AdminTemplate = adminTemplate,
                        ParentPageId = 24
                    };

                    // The tabs, title and left box sections here repeat the layout of the two
                    // category pages; only the main-area module in contentPlaceHolder differs.
                    AdminSection adminSectionTabs = new AdminSection
                    {
                        Title = "ShowTabs",
                        AdminModuleType = templateTab,
                        AdminPage = pageItem,
                        AdminPlaceHolder = adminPlaceHoldersShowTabsPlaceHolder,
                        Position = 0
                    };

                    AdminSetting adminSettingTabs = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionTabs,
                        Key = "TabNumber",
                        Value = "6"
                    };

                    //Header section
                    AdminSection adminSectionTitle = new AdminSection
                    {
                        Title = "TitleModule",
                        AdminModuleType = templateTitle,
                        AdminPage = pageItem,
                        AdminPlaceHolder = adminPlaceHoldersTitlePlaceHolder,
                        Position = 1
                    };

                    AdminSetting adminSettingTitle = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionTitle,
                        Key = "StringResourceKey",
                        Value = pageTitle
                    };

                    AdminSetting adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionTitle,
                        Key = "StringResourceType",
                        Value = "Admin_Menu"
                    };

                    AdminSection adminSectionGenerator = new AdminSection
                    {
                        Title = "box1",
                        AdminModuleType = templatePageFour,
                        AdminPage = pageItem,
                        AdminPlaceHolder = adminPlaceHoldersLeftPlaceHolder,
                        Position = 1
                    };

                    //Set the "CategoryType" setting
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionGenerator,
                        Key = "CategoryType",
                        Value = string.Format("{0}{1}", pageAlias, categoryText.Replace(" ", ""))
                    };


                    //Creates administration section for the list page
                    AdminSection adminSectionListItem = new AdminSection
                    {
                        Title = "loi1",
                        AdminModuleType = listItem,
                        AdminPage = pageItem,
                        AdminPlaceHolder = adminPlaceHoldersContentPlaceHolder,
                        Position = 2
                    };

                    //Set the "CategoryType" setting
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionListItem,
                        Key = "CategoryType",
                        Value = string.Format("{0}{1}", pageAlias, categoryText.Replace(" ", ""))
                    };

                    //Set the "AccessLevel" setting
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionListItem,
                        Key = "AccessLevel",
                        Value = "EventsTools"
                    };

                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionListItem,
                        Key = "CategoryTypeId",
                        Value = cat.Id.ToString()
                    };
                    // This save is the only persisting call for the items page and its sections.
                    pageItem.Save();
                }

                /********************************** Edit Items PAGE ********************************/
                string catListPageAliasEditPage = string.Format("Item{0}{1}Edit.aspx", pageAlias, categoryText.Replace(" ", ""));
                // The item edit alias puts "Item" before the shared key and "Edit.aspx" after it,
                // for example "ItemNewsPressReleasesEdit.aspx".
                var pageEditPage = AdminPage.ListBySite(CurrentSiteId).Where(p => p.PageAlias == catListPageAliasEditPage).FirstOrDefault();
                // An existing item edit page is looked up again and left unchanged.
                if (pageEditPage != null)
                {
                    catListPageAliasEditPage = string.Format("Item{0}{1}Edit.aspx", pageAlias, categoryText.Replace(" ", ""));
                    pageEditPage = AdminPage.ListBySite(CurrentSiteId).Where(p => p.PageAlias == catListPageAliasEditPage).FirstOrDefault();
                }
                else
                {
                    // The title reads "Item ", then pageTitle, then " Edit"; a null pageTitle
                    // gives "Item  Edit", because string concatenation treats null as empty.
                    pageEditPage = new AdminPage
                    {
                        PageAlias = catListPageAliasEditPage,
                        SiteId = CurrentSiteId,
                        Title = "Item " + pageTitle + " Edit",
                        ShortDescription = "Item " + pageTitle + " Edit",
                        AdminTemplate = adminTemplate
                    };

                    AdminSection adminSectionTabs = new AdminSection
                    {
                        Title = "ShowTabs",
                        AdminModuleType = templateTab,
                        AdminPage = pageEditPage,
                        AdminPlaceHolder = adminPlaceHoldersShowTabsPlaceHolder,
                        Position = 0
                    };

                    AdminSetting adminSettingTabs = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionTabs,
                        Key = "TabNumber",
                        Value = "6"
                    };

                    // This page alone gets an upload section. It sits in contentPlaceHolder at
                    // Position 1, ahead of the item edit section at Position 2 in the same
                    // placeholder, and no settings are built for it.
                    AdminSection adminSectionUploadController = new AdminSection
                    {
                        Title = "Upload Controller",
                        AdminModuleType = uploadController,
                        AdminPage = pageEditPage,
                        AdminPlaceHolder = adminPlaceHoldersContentPlaceHolder,
                        Position = 1
                    };

                    //Header section
                    AdminSection adminSectionTitle = new AdminSection
                    {
                        Title = "TitleModule",
                        AdminModuleType = templateTitle,
                        AdminPage = pageEditPage,
                        AdminPlaceHolder = adminPlaceHoldersTitlePlaceHolder,
                        Position = 1
                    };

                    AdminSetting adminSettingTitle = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionTitle,
                        Key = "StringResourceKey",
                        Value = pageTitle
                    };

                    AdminSetting adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionTitle,
                        Key = "StringResourceType",
                        Value = "Admin_Menu"
                    };

                    AdminSection adminSectionGenerator = new AdminSection
                    {
                        Title = "box1",
                        AdminModuleType = templatePageFour,
                        AdminPage = pageEditPage,
                        AdminPlaceHolder = adminPlaceHoldersLeftPlaceHolder,
                        Position = 1
                    };

                    //Set the "CategoryType" setting
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionGenerator,
                        Key = "CategoryType",
                        Value = string.Format("{0}{1}", pageAlias, categoryText.Replace(" ", ""))
                    };

                    //Creates administration section for the edit page
                    AdminSection adminSectionEditItem = new AdminSection
                    {
                        Title = "editItem1",
                        AdminModuleType = editItem,
                        AdminPage = pageEditPage,
                        AdminPlaceHolder = adminPlaceHoldersContentPlaceHolder,
                        Position = 2
                    };

                    //Set the "CategoryType" setting
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionEditItem,
                        Key = "CategoryType",
                        Value = string.Format("{0}{1}", pageAlias, categoryText.Replace(" ", ""))
                    };

                    //Set the "AccessLevel" setting
                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionEditItem,
                        Key = "AccessLevel",
                        Value = "EventsTools"
                    };

                    adminSetting = new AdminSetting
                    {
                        Id = Guid.NewGuid(),
                        AdminSection = adminSectionEditItem,
                        Key = "CategoryTypeId",
                        Value = cat.Id.ToString()
                    };
                    // Saves the item edit page, the last of the four; any exception from the
                    // lookups or saves above reaches the catch block below.
                    pageEditPage.Save();
                }
            }
            catch (Exception exc)
            {
                // The caught exception is thrown again unchanged, so callers see the same
                // exception type; pages saved before the failure stay saved.
                throw exc;
            }
        }

        /// <summary>
        /// Convenience overload that takes the twelve common arguments and returns whatever int the
        /// full overload returns.
        /// </summary>
        protected int CreatePage(string pg, string pageType, int pageTemplate, string pageAlias, string pageTitle, string pageDescription, bool includeStaticHTML, string staticHTMLTitle,
            int formId, string formTitle, string category, string categoryText)
        {
            // Forwards every argument unchanged and passes null for the two trailing parameters of
            // the fourteen-parameter overload.
            return CreatePage(pg, pageType, pageTemplate, pageAlias, pageTitle, pageDescription, includeStaticHTML, staticHTMLTitle,
            formId, formTitle, category, categoryText, null, null);
        }
    }
}
