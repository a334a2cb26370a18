/*
 * Writes a generator's description of a website into CMS records and fills the admin form controls
 * used to set one up. Most save methods look up an existing record by a natural key, such as a
 * name, base path, URL, settings key or weight plus name, and update it, or create a record when
 * none matches. SavePageGroups finds pages by site and page type, so those pages must already
 * exist for the site. UpdatePageToPremium changes a page description's sections in place before
 * that page is saved. The Bind methods load lists into drop-downs, repeaters and check-box lists,
 * and preselect values from the current site where one exists.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Linq;
using System.Linq;
using System.Web.UI.WebControls;
using CsvHelper;
using CsvHelper.TypeConversion;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Data.Entities;
using Entities = ralmeVio.CMS.Data.Entities;
using sl=ralmeVio.Log;

namespace ralmeVio.Web
{
    public partial class GeneratorUI : WebsitesAdminBase
    {
        /// <summary>
        /// Works in three levels: groups are matched by name within the site, menus by name within
        /// the group, and menu items by title within the menu. A menu item is skipped when the site
        /// has no page of its type. A second pass then attaches each described page that names a
        /// group to that group.
        /// </summary>
        private void SavePageGroups(Site site, List<G_PageGroup> pageGroups, List<G_Page> pages)
        {
            foreach (var group in pageGroups)
            {
                // The match ignores case, so "Main" and "main" update the same group. When several
                // groups match, the first one returned is used.
                var pageGroup =
                    PageGroup.GetBySiteIdNoCache(site.Id).Where(b => b.Name.Equals(group.Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (pageGroup == null)
                {
                    pageGroup = new PageGroup
                    {
                        Name = group.Name,
                        DisplayedOnPages = group.DisplayedOnPages,
                        SiteId = site.Id
                    };
                    pageGroup.Save();
                }
                else
                {
                    // The name was matched without regard to case, so this assignment can only
                    // change its letter case.
                    pageGroup.Name = group.Name;
                    pageGroup.DisplayedOnPages = group.DisplayedOnPages;
                    pageGroup.Save();
                }

                foreach (var pageMenu in group.Menus)
                {
                    // Menus are looked up only under this group's Id, so the same menu name in two
                    // groups produces two separate menus.
                    var menu = Entities.Menu.ListByPageGroup(pageGroup.Id).Where(b => b.Name.Equals(pageMenu.Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (menu == null)
                    {
                        menu = new Entities.Menu
                        {
                            Name = pageMenu.Name,
                            PageGroupId = pageGroup.Id
                        };
                        menu.Save();
                    }
                    else
                    {
                        menu.Name = pageMenu.Name;
                        menu.Save();
                    }

                    foreach (var mi in pageMenu.Items)
                    {
                        // Unlike groups and menus, titles are compared with plain Equals, so case
                        // matters here: "Home" and "home" become two items.
                        var menuItem = Entities.MenuItem.List(menu.Id).Where(b => b.Title.Equals(mi.Title)).FirstOrDefault();
                        if (menuItem == null)
                        {
                            var page = Entities.Page.GetPageByType(site.Id, mi.PageType);
                            // Skipping here saves nothing for this item, not even its menu item.
                            if (page == null)
                                continue;
                            menuItem = new Entities.MenuItem
                            {
                                Title = mi.Title,
                                Weight = mi.Weight,
                                MenuId = menu.Id,
                                ExternalLink = mi.ExternalLink,
                                PageId = page.Id
                            };
                            menuItem.Save();

                            // Only a newly created item moves its page into the group and sets
                            // ShowOnGroup. For an existing item, the page's group settings stay as
                            // they are, although the item's PageId may be pointed at the page
                            // found by type.
                            page.PageGroupId = pageGroup.Id;
                            page.ShowOnGroup = mi.ShowOnGroup;
                            page.Save();
                        }
                        else
                        {
                            var page = Entities.Page.GetPageByType(site.Id, mi.PageType);
                            if (page == null)
                                continue;
                            menuItem.Title = mi.Title;
                            menuItem.Weight = mi.Weight;
                            menuItem.ExternalLink = mi.ExternalLink;
                            menuItem.PageId = page.Id;
                            menuItem.Save();
                        }
                    }
                }
            }
            // Pages whose group name matches no group, or whose type has no page in the site, are
            // ignored without any error.
            foreach (var page in pages)
            {
                if (!string.IsNullOrEmpty(page.PageGroup))
                {
                    var pageGroup =
                        PageGroup.GetBySiteIdNoCache(site.Id).Where(b => b.Name.Equals(page.PageGroup, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (pageGroup != null)
                    {
                        var gPage = Entities.Page.GetPageByType(site.Id, page.Type);
                        if (gPage != null)
                        {
                            gPage.PageGroupId = pageGroup.Id;
                            gPage.Save();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates and saves a site only when none is passed in. An existing site is returned as it
        /// is, so importing again does not refresh its fields from siteData. The template chosen is
        /// the last one in list order whose BasePath exactly equals siteData.TemplatePath.
        /// </summary>
        private Site SaveSite(Site site, G_Site siteData)
        {
            var template = Template.AllTemplate().Where(t => t.BasePath == siteData.TemplatePath).ToList().LastOrDefault();
            if (site == null)
            {
                // A new site starts disabled and not suspended. Both of its timestamps are taken
                // from the local clock.
                site = new Site()
                {
                    Name = siteData.Name,
                    WebMasterEmail = siteData.WebmasterEmail,
                    HomeUrl = siteData.HomeUrl,
                    Description = siteData.Description,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    TemplateId = template.Id,
                    BlogUrl = siteData.BlogUrl,
                    EnableAdvertising = siteData.EnableAdvertising,
                    FacebookUrl = siteData.FacebookUrl,
                    HideFromLinksPage = siteData.HideFromLinksPage,
                    IsEnabled = false,
                    IsSuspended = false,
                    MobileSiteEnabled = siteData.MobileSiteEnabled,
                    MobileSiteTheme = siteData.MobileSiteTheme,
                    MobileSiteURL = siteData.MobileSiteURL,
                    TwitterUrl = siteData.TwitterUrl,
                    YouTubeUrl = siteData.YouTubeUrl
                };
                // Callers should use the returned instance, because the other save methods read
                // site.Id from it.
                Entities.Site.SaveSiteForGenerator(site);
                return site;
            }
            else
            {
                return site;
            }
        }

        /// <summary>
        /// Adds an alias for each described URL the site does not already have. Existing aliases
        /// are left untouched, and none are removed.
        /// </summary>
        private void SaveSiteAlias(Site site, List<G_SiteAlias> siteAliases)
        {
            foreach (var sa in siteAliases)
            {
                var alias = Entities.SiteAlias.GetSiteAliasBySiteIdAndUrl(site.Id, sa.Url);
                if (alias == null)
                {
                    alias = new Entities.SiteAlias
                    {
                        Url = sa.Url,
                        SiteId = site.Id,
                        InsertTimeStamp = DateTime.Now,
                        UpdateTimeStamp = DateTime.Now
                    };
                    Entities.SiteAlias.Save(alias);
                }
            }
        }

        /// <summary>
        /// Updates or inserts each described setting by site and key. A key listed in the
        /// SettingsKeysWithSearchExpressions app setting does not store its text. The text goes
        /// into a SearchExpression record, and the setting holds that record's Id. Contains here
        /// tests for a substring of the raw app-setting string, so a key that appears inside a
        /// longer listed key also counts as listed.
        /// </summary>
        private void SaveSiteSettings(Site site, List<G_SiteSetting> siteSettings)
        {
            string specialSettings = ConfigurationManager.AppSettings["SettingsKeysWithSearchExpressions"];
            foreach (var ss in siteSettings)
            {
                Setting settings = null;
                if (site.Id != 0)
                    settings = Setting.SelSettingBySiteIdSettingsKey(site.Id, ss.Key) ?? new Setting();
                // A Setting created by the ?? fallback has no Key yet, so it counts as new and is
                // inserted. A setting found in the store is updated instead.
                bool isNew = true;
                if (string.IsNullOrEmpty(settings.Key))
                    isNew = true;
                else
                    isNew = false;
                if (site.Settings == null)
                    site.Settings = new EntitySet<Setting>();
                settings.SiteId = site.Id;
                settings.Key = ss.Key;
                if (specialSettings.Contains(ss.Key))
                {
                    // An empty described value keeps any stored value, but the setting is still
                    // saved under its key.
                    if (!string.IsNullOrEmpty(ss.Value))
                    {
                        var searchExpression = new SearchExpression();
                        // When the setting already points to an expression, that expression's text
                        // is replaced instead of creating a second record.
                        if (!string.IsNullOrEmpty(settings.Value))
                            searchExpression = SearchExpression.GetSearchExpressionByIdNoCache(settings.Value);
                        searchExpression.Expression = ss.Value;
                        // The flag follows the Id: zero means the expression has not been saved
                        // before.
                        if (searchExpression.Id == 0)
                            searchExpression.Save(true);
                        else
                            searchExpression.Save(false);

                        // The setting stores the Id as text, for example Id 42 gives "42". A later
                        // import reads that text back through the lookup above.
                        settings.Value = searchExpression.Id.ToString();
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(ss.Value))
                    {
                        // For this key the app setting takes precedence over the described value.
                        // Without it, "sqlcs" in the described value becomes "sqlsyrivo", for
                        // example "Server=sqlcs01" becomes "Server=sqlsyrivo01".
                        if (ss.Key == "syriVo_RETSConnectionString")
                        {
                            string retsConnString = ConfigurationManager.AppSettings["syriVo_RETSConnectionString"];

                            if (!string.IsNullOrEmpty(retsConnString))
                            {
                                settings.Value = retsConnString;
                            }
                            else
                            {
                                settings.Value = ss.Value.Replace("sqlcs", "sqlsyrivo");
                            }
                        }
                        else
                        {
                            settings.Value = ss.Value;
                        }
                    }
                }
                settings.Save(isNew);
            }
            // Runs once after the loop, so it comes after every described setting has been saved.
            SaveSiteSettingsRequired(site.Id);
        }

        /// <summary>
        /// Makes sure each described template and its placeholders exist, matched by base path, and
        /// returns the templates in description order (site: the existing site imported again, or null).
        /// </summary>
        private List<Template> SaveTemplates(List<G_Template> templates, Site site)
        {
            List<Template> templateList = new List<Template>();
            foreach (var gt in templates)
            {
                // Takes the site's own template with the same base path, else the highest Id among those that
                // no site owns yet (the imported site gets them; another site keeps its own).
                var template = Template.AllTemplate().Where(t => (t.SiteId == null || (site != null && t.SiteId == site.Id)) && t.BasePath == gt.BasePath)
                    .OrderByDescending(t => t.SiteId != null).ThenByDescending(t => t.Id).FirstOrDefault();
                // No template matched, so a new one is created with only a base path and a name.
                if (template == null)
                {
                    template = new Template()
                    {
                        BasePath = gt.BasePath,
                        Name = gt.Name,
                        InsertTimeStamp = DateTime.Now,
                        UpdateTimeStamp = DateTime.Now
                    };
                    Template.Save(template);
                }
                // Placeholders are matched by ContentPlaceHolderId within this template. A
                // matching placeholder is saved again with the same values; otherwise a new one is
                // created.
                foreach (var gPLH in gt.PlaceHolders)
                {
                    var placeHolder = Entities.PlaceHolder.GetPlaceHoldersNoCache(template.Id).Where(plh => plh.ContentPlaceHolderId.Equals(gPLH.ContentPlaceHolderId)).FirstOrDefault() ?? new Entities.PlaceHolder();
                    placeHolder.Template = template;
                    placeHolder.ContentPlaceHolderId = gPLH.ContentPlaceHolderId;
                    Entities.PlaceHolder.Save(placeHolder);
                }
                // The result has one entry per described template, in the same order, including
                // repeats when the description gives a base path twice.
                templateList.Add(template);
            }
            return templateList;
        }

        /// <summary>
        /// Matches each point of contact by weight and name among the site's items and overwrites
        /// its fields. It creates the Poc and the contact person when they are missing. Only Email1
        /// and Phone1 are read, and each is added only when no entry with the same value and type
        /// exists. Emails and phones not in the description are kept.
        /// </summary>
        private void SaveUsersAndPOC(Site site, List<G_POC> pocList)
        {
            // This order decides which record FirstOrDefault returns when weight and name repeat.
            // Ascending IsExclusive puts false before true, so a non-exclusive item is matched
            // before an exclusive one.
            List<OrderByStruct> orderBy = new List<OrderByStruct> { 
                    new OrderByStruct("IsExclusive", DataCore.OrderDirection.Ascending), 
                    new OrderByStruct("Weight", DataCore.OrderDirection.Ascending) 
            };

            foreach (var pocData in pocList)
            {
                var newPOC = PocItem.QueryableForSiteId(site.Id, orderBy).Where(_ => _.Weight == pocData.Weight && _.Name == pocData.Name).FirstOrDefault()
                    ?? new PocItem();
                newPOC.Name = pocData.Name;
                newPOC.Weight = pocData.Weight;
                newPOC.Expression = pocData.Expression;
                newPOC.OverwriteExpression = pocData.OverwriteExpression;
                newPOC.IsExclusive = pocData.IsExclusive;
                newPOC.IsMember = pocData.IsMember;
                newPOC.Website = pocData.Website;
                newPOC.Title = pocData.Title;
                if (newPOC.POC == null) newPOC.POC = new Poc();
                newPOC.POC.OfficesCriteria = pocData.OfficesCriteria;
                newPOC.POC.UseAgents = pocData.UseAgents;
                newPOC.POC.UseOffices = pocData.UseOffices;

                newPOC.POC.SiteId = site.Id;
                // A new contact person gets the site Id and an empty Person. For an existing one,
                // the three name fields below are overwritten, including with null or empty
                // values.
                if (newPOC.ContactablePerson == null) newPOC.ContactablePerson = new ContactablePerson { SiteId = site.Id, Person = new Person() };
                newPOC.ContactablePerson.Person.FirstName = pocData.FirstName;
                newPOC.ContactablePerson.Person.MiddleName = pocData.MiddleName;
                newPOC.ContactablePerson.Person.LastName = pocData.LastName;
                if (!string.IsNullOrEmpty(pocData.Email1))
                {
                    var existingPersonEmail = newPOC.ContactablePerson.PersonEmails.Where(b => b.Email.EmailAddres == pocData.Email1 && b.Email.EmailType == pocData.EmailType1).FirstOrDefault();
                    if (existingPersonEmail == null)
                        newPOC.ContactablePerson.PersonEmails.Add(new PersonEmail { Email = new Email { SiteId = site.Id, EmailAddres = pocData.Email1, EmailType = pocData.EmailType1, ShowOnline = true } });
                }
                if (!string.IsNullOrEmpty(pocData.Phone1))
                {
                    var existingPersonPhone = newPOC.ContactablePerson.PersonPhones.Where(b => b.Phone.LocalNumber == pocData.Phone1 && b.Phone.PhoneType == pocData.PhoneType1).FirstOrDefault();
                    if (existingPersonPhone == null)
                        newPOC.ContactablePerson.PersonPhones.Add(new PersonPhone { Phone = new Phone { SiteId = site.Id, LocalNumber = pocData.Phone1, PhoneType = pocData.PhoneType1, ShowOnline = true } });
                }
                newPOC.Save();
            }
        }

        /// <summary>
        /// Changes gp in place and returns that same instance; result refers to the same object and
        /// is not a copy. Listed modules are switched to premium names or moved to other
        /// placeholders. On a page that is not custom, the title of the last static HTML section
        /// with a title becomes the banner title, and that section's own title is hidden.
        /// </summary>
        private G_Page UpdatePageToPremium(G_Page gp)
        {
            G_Page result = gp;
            string headTitle = "";
            foreach (var item in result.Sections)
            {
                switch (item.ModuleName)
                {
                    case "StaticHtmlWithTitle - V2.5":
                        if (result.Type != PageType.Custom)
                        {
                            headTitle = item.HTMLTitle;
                            item.ShowTitle = false;
                        }
                        break;
                    // The quick search moves to PageBanner at position 2. On offer details and
                    // request details pages it goes to Content instead, still at position 2.
                    case "QuickSearchHorizontal_V2_NoTowns":
                        item.ModuleName = "QuickSearchHorizontal_V2_NoTowns_Premium";
                        item.PlaceHolderName = "PageBanner";
                        if (result.Type == PageType.OfferDetails || result.Type == PageType.RequestDetails)
                            item.PlaceHolderName = "Content";
                        item.Position = 2;
                        break;
                    case "v2.5 Agent Details":
                        item.ModuleName = "v2.5 Agent Details - Premium";
                        break;
                    // The offices module keeps its name but moves into the banner at position 2,
                    // after the title section that is added below at position 1.
                    case "WebsiteOffices - V25":
                        item.PlaceHolderName = "PageBanner";
                        item.Position = 2;
                        break;
                    case "HomepageFeaturedProperties":
                        item.ModuleName = "HomepageFeaturedProperties_Premium";
                        break;
                    case "My Account Buyers Tabs - V2.5":
                        item.ModuleName = "My Account Buyers Tabs - V2.5 - Premium";
                        break;
                    case "My Account Buyers Welcome - V2.5":
                        item.ModuleName = "My Account Buyers Welcome - V2.5 - Premium";
                        break;
                    case "My Account Buyers Recent Activity - V2.5":
                        item.ModuleName = "My Account Buyers Recent Activity - V2.5 - Premium";
                        break;
                    case "Quick Search Min V2.5":
                        item.ModuleName = "Quick Search Min V2.5 Premium";
                        break;
                    case "My Account Buyers Sign Up - V2.5":
                        item.ModuleName = "My Account Buyers Sign Up - V2.5 - Premium";
                        break;
                }
            }
            //check if there is a page banner
            if (!result.Sections.Where(b => b.PlaceHolderName == "PageBanner" && b.ModuleName == "Page Title - V25").Any())
            {
                // headTitle stays empty when no static HTML section with a title was found. In
                // that case the banner title is added with an empty title.
                if (result.Type != PageType.Custom)
                {
                    // The added section goes into the page banner placeholder.
                    result.Sections.Add(new G_Section
                    {
                        PlaceHolderName = "PageBanner",
                        ModuleName = "Page Title - V25",
                        Title = headTitle,
                        ShowTitle = true,
                        Position = 1
                    });
                }
            }

            return result;
        }

        protected void BindAllData(TextBox txtHomeUrl, DropDownList ddlMlsIdVar, Repeater rptSettings, Repeater rptHtmlWithoutForms, Repeater rptHtmlWithForms)
        {
            // The home URL box starts with a local default, and then each list control is filled
            // by its own bind method.
            txtHomeUrl.Text = "http://localhost/";
            BindMLSSystems(ddlMlsIdVar);
            BindAvailableSettings(rptSettings);
            BindHtmlPagesWithoutForms(rptHtmlWithoutForms);
            BindHtmlPagesWithForms(rptHtmlWithForms);
        }

        protected List<Category> BindCategoryTypes(DropDownList ddlCategoryType)
        {
            // Categories are sorted by Weight before binding, and the same sorted list is returned
            // to the caller.
            var categories = Category.GetMainList().OrderBy(c => c.Weight).ToList();
            ddlCategoryType.DataSource = categories;
            ddlCategoryType.DataValueField = "Id";
            ddlCategoryType.DataTextField = "Name";
            ddlCategoryType.DataBind();
            // The prompt item is inserted after DataBind so that binding does not remove it. Its
            // empty value stands for "nothing chosen".
            ddlCategoryType.Items.Insert(0, new ListItem("Alege categoria...", ""));
            return categories;
        }

        protected void BindCheckBoxListFromAux<T>(CheckBoxList ddlToBindTo)
            where T : Aux
        {
            // Items of type T with an empty Name are left out. Each item's text comes from the
            // resource manager using its Name, and the raw Name becomes the item's value.
            var auxItems = Aux.List<T>().Where(c => !String.IsNullOrEmpty(c.Name));
            // Clearing first stops items from piling up when this is called again, for example on
            // a postback.
            ddlToBindTo.Items.Clear();
            ddlToBindTo.Items.AddRange(auxItems.Select(l => new ListItem(syriVoResourceManager.GetTitleString(l.Name), l.Name)).ToArray());
        }

        protected void BindCollection<T>(Repeater rptGeneratorPages, T dataSource)
        {
            rptGeneratorPages.DataSource = dataSource;
            rptGeneratorPages.DataBind();
        }

        /// <summary>
        /// Binds every template, then preselects the first match by case-insensitive path suffix,
        /// in this order: secondarycontent.master, then secondaryrightmenu.master, then
        /// secondary.master. For example, a path ending "SecondaryContent.master" wins over one
        /// ending "Secondary.master". If nothing matches, the list's default selection stays.
        /// </summary>
        protected void BindContentPageTemplate(DropDownList ddlResultsPageTemplate, List<Template> CurrentSiteTemplates)
        {
            ddlResultsPageTemplate.DataSource = CurrentSiteTemplates;
            ddlResultsPageTemplate.DataTextField = "Name";
            ddlResultsPageTemplate.DataValueField = "Id";
            ddlResultsPageTemplate.DataBind();

            var cont = CurrentSiteTemplates.Where(b => b.BasePath.ToLower().EndsWith("secondarycontent.master")).FirstOrDefault();
            var rightMenu = CurrentSiteTemplates.Where(b => b.BasePath.ToLower().EndsWith("secondaryrightmenu.master")).FirstOrDefault();
            var simple = CurrentSiteTemplates.Where(b => b.BasePath.ToLower().EndsWith("secondary.master")).FirstOrDefault();
            if (cont != null) ddlResultsPageTemplate.SelectedValue = cont.Id.ToString();
            else if (rightMenu != null) ddlResultsPageTemplate.SelectedValue = rightMenu.Id.ToString();
            else if (simple != null) ddlResultsPageTemplate.SelectedValue = simple.Id.ToString();
        }

        protected void BindDetailsPageTemplate(DropDownList ddlDetailsPageTemplate, List<Template> CurrentSiteTemplates)
        {
            ddlDetailsPageTemplate.DataSource = CurrentSiteTemplates;
            ddlDetailsPageTemplate.DataTextField = "Name";
            ddlDetailsPageTemplate.DataValueField = "Id";
            ddlDetailsPageTemplate.DataBind();

            // The template of the site's existing details page takes priority. The
            // secondarysimple.master suffix is used only when the site has no details page at all.
            // A page without a template leaves the default selection.
            var page = Entities.Page.GetPageByTypeNoCache(CurrentSiteId, PageType.DetailsPage);
            if (page != null)
            {
                var template = page.Template;
                if (template != null)
                    ddlDetailsPageTemplate.SelectedValue = template.Id.ToString();
            }
            else
            {
                var cont = CurrentSiteTemplates.Where(b => b.BasePath.ToLower().EndsWith("secondarysimple.master")).FirstOrDefault();
                if (cont != null)
                    ddlDetailsPageTemplate.SelectedValue = cont.Id.ToString();
            }
        }

        /// <summary>
        /// Lists only the PageType names the current site does not have a page for yet. For
        /// example, a site that already has Home and DetailsPage pages will not offer those two.
        /// When CurrentSiteId is 0, every enum name is offered.
        /// </summary>
        protected void BindDetailsPageTypes(DropDownList ddlDetailsPage, DropDownList ddlResultsPageType)
        {
            var fullPageList = Enum.GetNames(typeof(PageType));
            List<string> creationDistPageList = new List<string>();

            if (CurrentSiteId > 0)
                creationDistPageList = Entities.Page.GetPagesBySiteNoCache(CurrentSiteId).Select(b => b.PageType.ToString()).Distinct().ToList();
            Dictionary<string, string> pageTypesForSelect = new Dictionary<string, string>();
            foreach (var tip in fullPageList)
            {
                // Find returns null when the site has no page of this type, and only such types
                // are added to the offer.
                var itemWithSameName = creationDistPageList.Find(tmp => tmp == tip);
                if (itemWithSameName == null)
                    pageTypesForSelect.Add(tip, tip);
            }			
            var sss = "";
			   if (pageTypesForSelect.Select(i => i.Value == CurrentPage.PageType.ToString()) == null)
                {
                    sss = CurrentPage.PageType.ToString();
                }
			
            // Each dictionary entry uses the type name as both key and value, and the list binds
            // Value as both its text and its value.
            ddlDetailsPage.DataSource = pageTypesForSelect;
            ddlDetailsPage.DataValueField = "Value";
            ddlDetailsPage.DataTextField = "Value";
            ddlDetailsPage.DataBind();
            ddlDetailsPage.Items.Insert(0, new ListItem("Alege tipul paginii...", ""));

            if (string.IsNullOrEmpty(sss))
            {
                UpdateDetailsPageType(ddlDetailsPage, ddlResultsPageType);
            }
            else
                ddlDetailsPage.SelectedValue = sss;
        }
    }
}
