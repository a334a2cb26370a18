/*
 * Builds plain G_ transfer objects describing a site's page groups, categories, contact items,
 * pages and templates from stored entities, and writes such a description back as a site. Each
 * Create method loads rows for one site id, projects them into G_ types and materializes the
 * result with ToList. MainSiteSave runs the import: it finds the site by name, saves templates,
 * the site, aliases, settings, users, pages, admin pages and page groups in that order. The
 * admin-page import looks up existing rows by alias, title and key before creating new ones, so a
 * repeated import updates those rows instead of adding copies.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.IO;
using ralmeVio;
using System.Web.UI.WebControls;
using System.Web.Configuration;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.Data;
using System.Security.AccessControl;
using ralmeVio.eResourceManager;
using System.Drawing;
using System.Drawing.Imaging;
using ralmeVio.DataCore;
using System.Data.SqlClient;
using ralmeVio.CMS;

namespace ralmeVio.Web
{
    public partial class GeneratorUI : WebsitesAdminBase
    {
        /// <summary>
        /// Menu items carry the linked page's PageType and ShowOnGroup instead of a page id, so
        /// each item refers to a page by its type; every menu item must have a Page, since it is
        /// dereferenced here.
        /// </summary>
        private List<G_PageGroup> CreatePageGroupCollection(Site site)
        {
            var pageGroups = ralmeVio.CMS.Data.Entities.PageGroup.GetBySiteIdNoCache(site.Id)
                .Select(pg => new G_PageGroup()
                {
                    DisplayedOnPages = pg.DisplayedOnPages,
                    Name = pg.Name,
                    Menus = pg.Menus
                          .Select(m => new G_PageMenu()
                          {
                              Name = m.Name,
                              Items = m.MenuItems.Select(mi => new G_MenuItem()
                              {
                                  PageType = mi.Page.PageType,
                                  ShowOnGroup = mi.Page.ShowOnGroup,
                                  Title = mi.Title,
                                  Weight = mi.Weight,
                                  ExternalLink = mi.ExternalLink
                              }).ToList()
                          }).ToList()
                }).ToList();
            return pageGroups;
        }
        private List<G_Category> CreateCategoriesCollection(Site site)
        {
            // Categories are filtered to the site and ordered by parent id before projection.
            var categories = ralmeVio.Data.Entities.Category.List().Where(b => b.SiteID == site.Id).OrderBy(b => b.ParentCategoryID).ToList();
            // Only one level of parent is copied (Id, Name, Weight); the copied parent has no
            // parent or items of its own.
            List<G_Category> cat = categories
                       .Select(c => new G_Category()
                       {
                           CategoryId = c.Id,
                           Name = c.Name,
                           Weight = c.Weight,
                           ParentCategory = c.Parent == null ? null : new G_Category()
                           {
                               CategoryId = c.Parent.Id,
                               Name = c.Parent.Name,
                               Weight = c.Parent.Weight
                           },
                           Items = c.Items.Select(item => new G_Items()
                           {
                               Cell = item.Cell,
                               Date = item.Date,
                               Description = item.Description,
                               Picture = item.Picture,
                               Email = item.Email,
                               Fax = item.Fax,
                               Feature = item.Feature,
                               Link = item.Link,
                               Name = item.Name,
                               OpenIn = item.OpenIn,
                               Phone = item.Phone,
                               ShowLink = item.ShowLink,
                               State = item.State,
                               Street = item.Street,
                               Town = item.Town,
                               Weight = item.Weight,
                               Zip = item.Zip
                           }).ToList()
                       }).ToList();
            return cat;
        }
        private List<G_POC> CreatePOCListCollection(Site site)
        {
            // The DataSource must really be a List<PocItem>, or the cast throws.
            var lstPoc = ((List<PocItem>)PocItem.List(site.Id).DataSource)
                .Select(p => new G_POC()
                {
                    Name = p.Name,
                    Expression = p.Expression,
                    OverwriteExpression = p.OverwriteExpression,
                    Weight = (int)p.Weight,
                    IsExclusive = p.IsExclusive == null ? false : (bool)p.IsExclusive,
                    IsMember = p.IsMember,
                    Website = p.Website,
                    Title = p.Title,
                    UseAgents = p.POC.UseAgents,
                    UseOffices = p.POC.UseOffices,
                    OfficesCriteria = p.POC.OfficesCriteria,
                    FirstName = p.ContactablePerson == null ? "" : p.ContactablePerson.Person.FirstName,
                    MiddleName = p.ContactablePerson == null ? "" : p.ContactablePerson.Person.MiddleName,
                    LastName = p.ContactablePerson == null ? "" : p.ContactablePerson.Person.LastName,
                    MediaId = p.ContactablePerson == null ? null : p.ContactablePerson.MediaId,
                    Email1 = p.ContactablePerson != null && p.ContactablePerson.PersonEmails.Count() > 0 ? p.ContactablePerson.PersonEmails.First().Email.EmailAddres : "",
                    EmailType1 = EmailType.Primary,
                    Phone1 = p.ContactablePerson != null && p.ContactablePerson.PersonPhones.Count() > 0 ? p.ContactablePerson.PersonPhones.First().Phone.LocalNumber : "",
                    PhoneType1 = PhoneType.Other,
                }).ToList();
            return lstPoc;
        }
        protected List<G_Page> CreatePageCollection(Repeater rptGeneratorPages, Site site)
        {
            // The page list is trimmed in place, so it must be a list that supports Remove.
            var pages = ralmeVio.CMS.Data.Entities.Page.GetPagesBySiteNoCache(site.Id);
            // Each unchecked repeater row drops one page whose PageType matches the row's hidden
            // value; rows missing either control are skipped and their pages kept.
            foreach (RepeaterItem rptItem in rptGeneratorPages.Items)
            {
                CheckBox chk = rptItem.FindControl("chkTitle") as CheckBox;
                if (chk != null)
                {
                    HiddenField hidPageType = rptItem.FindControl("hidPageType") as HiddenField;
                    if (hidPageType != null)
                    {
                        if (!chk.Checked)
                        {
                            // First() throws if no page of that type remains, and int.Parse throws
                            // if the hidden value is not a number; two unchecked rows with the
                            // same type need two pages of that type.
                            ralmeVio.CMS.Data.Entities.Page currPage = pages.Where(p => (int)p.PageType == int.Parse(hidPageType.Value)).First();
                            pages.Remove(currPage);
                        }
                    }
                }
            }

            // The configured value is one string, and Contains tests each setting key as a
            // substring of it; if the app setting is absent this is null and the first Contains
            // call throws.
            var expressionSettings = ConfigurationManager.AppSettings["SettingsKeysWithSearchExpressions"];
            var orderBy = new System.Collections.Generic.List<OrderByStruct>() { new OrderByStruct("Category.Weight", OrderDirection.Asc), new OrderByStruct("Weight", OrderDirection.Asc) };
            var grPages = pages.Select((p, i) => new G_Page()
            {
                Content = p.Content,
                IsIncludedInMenu = p.IsIncludedInMenu,
                PageType = p.PageType,
                HideInAllPropertyInformation = p.HideInAllPropertyInformation,
                PostOrder = p.PostOrder,
                EnableSocialSharing = p.EnableSocialSharing,

                Url = p.Url,
                OnlyDisplayPopup = p.OnlyDisplayPopup,
                PopupTimeout = p.PopupTimeout,
                CreditsCreateCollection = p.CreditsCreateCollection,
                ShowOnGroup = p.ShowOnGroup,
                ShortTitle = p.ShortTitle,

                Title = p.Title,
                KeyWords = p.KeyWords,
                MetaDescription = p.MetaDescription,

                TemplateId = p.TemplateId,
                HideInPrintAndMail = p.HideInPrintAndMail,
                HideInFavoriteList = p.HideInFavoriteList,
                OpenInNewWindow = p.OpenInNewWindow,

                InsertedOn = p.InsertTimeStamp.HasValue ? p.InsertTimeStamp.Value : DateTime.Now,
                UpdatedOn = p.UpdateTimeStamp,
                HideInLeftMenu = p.HideInLeftMenu,
                HideInRightMenu = p.HideInRightMenu,
                HideInFooterMenu = p.HideInFooterMenu,
                RobotsNoFollow = p.RobotsNoFollow,
                RobotsNoIndex = p.RobotsNoIndex,
                HideInAggregateSites = p.HideInAggregateSites,
                Alias = p.PageAlias,
                Type = p.PageType,
                Position = p.Position,
                ContentType = p.ContentPageType,
                TemplatePath = p.Template != null ? p.Template.BasePath : null,
                ShowInSitemap = p.ShowInSitemap,
                // A section without a place (a page added on a template with no Left, Right or Content) shows
                // nowhere and is left out.
                Sections = p.Sections.Where(s => s.PlaceHolder != null).Select(s => new G_Section
                {
                    ModuleName = s.ModuleType.Name,
                    Title = s.Title,
                    ShowTitle = s.ShowTitle,
                    PlaceHolderId = s.PlaceHolderId,
                    PlaceHolderName = s.PlaceHolder.ContentPlaceHolderId,
                    Position = s.Position,
                    HTMLId = s.StaticHtmlId,
                    HTMLTitle = s.StaticHtml != null ? s.StaticHtml.Name : null,
                    HTMLContent = s.StaticHtml != null ? s.StaticHtml.Content : null,
                    UseSection = true,
                    Settings = s.Settings.Select(st => new G_Setting
                    {
                        Key = st.Key,
                        Value = st.Value,
                        IsExpression = expressionSettings.Contains(st.Key),
                        Expression = expressionSettings.Contains(st.Key) ? SearchExpression.GetSearchExpressionById(st.Value).Expression : null,
                        UseSetting = true
                    }).ToList()
                }).ToList()
            }).ToList();
            return grPages;
        }
        private List<G_Template> CreateTemplateCollection(Site site, string currentTheme)
        {
            // Keeps templates whose BasePath contains the theme name, ignoring case; for example
            // theme "Blue" keeps "/Themes/blue/Home.master".
            List<G_Template> grTemplates = Template.GetSiteTemplates(site.Id).Where(t => t.BasePath.ToLower().Contains(currentTheme.ToLower()))
                .Select(t => new G_Template()
                {
                    BasePath = t.BasePath,
                    Name = t.Name,
                    InsertedOn = t.InsertTimeStamp,
                    UpdatedOn = t.UpdateTimeStamp,
                    PlaceHolders = t.TemplatePlaceHolders.Select(plh => new G_PlaceHolder()
                    {
                        ContentPlaceHolderId = plh.ContentPlaceHolderId
                    }).ToList()
                }).ToList();
            return grTemplates;
        }

        /// <summary>
        /// Adds a "Slide N" item with weight N to the category for slide number order; for order 3
        /// the item is named "Slide 3" with weight 3.
        /// </summary>
        private void AddItemToCategory(ralmeVio.Data.Entities.Category cat, string slideId, int siteId, int order)
        {
            try
            {
                // With a null or empty slideId nothing is added at all.
                if(slideId != "" && slideId != null)
                {
                    ralmeVio.CMS.Data.Entities.Resource res = ralmeVio.DataCore.Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.GetEntity<ralmeVio.CMS.Data.Entities.Resource, int>(Convert.ToInt32(slideId));

                    if (res != null)
                    {
                        // The source resource is copied into a new resource under the site's
                        // Generic resource category, so the slide points at a copy owned by the
                        // target site.
                        ralmeVio.CMS.Data.Entities.Resource slideItem = new ralmeVio.CMS.Data.Entities.Resource()
                        {
                            FileContent = res.FileContent,
                            MimeType = res.MimeType,
                            ContentType = res.ContentType,
                            FileName = res.FileName,
                            Uploaded = DateTime.Now,
                            UploadedById = res.UploadedById,
                            ResourceCategory = ralmeVio.CMS.Data.Entities.ResourceCategory.SelResourceCategoryByType(ResourceCategoryTypes.Generic, siteId),
                            Size = res.Size
                        };

                        // The copy is saved even when a matching slide item already exists, in
                        // which case that item keeps its old picture.
                        slideItem.Save();
                        string slideName = "Slide " + order.ToString();
                        // An existing item is matched only when both name and weight agree.
                        ralmeVio.Data.Entities.Item itm = cat.Items.Where(b => b.Name == slideName && b.Weight == order).FirstOrDefault();
                        if (itm == null)
                        {
                            itm = new ralmeVio.Data.Entities.Item() { SiteID = siteId, Category = cat, Name = slideName, Weight = order, ShowLink = false, Picture = slideItem.Id };
                            itm.SaveOrUpdate();
                        }
                    }
                }
            }
            catch
            {
                string slideName = "Slide " + order.ToString();
                ralmeVio.Data.Entities.Item itm = cat.Items.Where(b => b.Name == slideName && b.Weight == order).FirstOrDefault();
                if (itm == null)
                {
                    itm = new ralmeVio.Data.Entities.Item() { SiteID = siteId, Category = cat, Name = slideName, Weight = order, ShowLink = false, Picture = null };
                    itm.SaveOrUpdate();
                }
            }
        }
        private Site MainSiteSave(GeneratorData mainData, int? currentSiteId = null, string slide1 = "", string slide2 = "", string slide3 = "", string slide4 = "", string slide5 = "", string slide6 = "")
        {
            // The site is matched by name; for a new site this is null and SaveTemplates receives
            // null.
            var site = ralmeVio.CMS.Data.Entities.Site.GetQueryableSites().Where(s => s.Name == mainData.Site.Name).FirstOrDefault();
            // Templates are saved before the site exists, then the ones that got an id are linked
            // to the saved site and saved again.
            List<Template> templates = SaveTemplates(mainData.Templates, site);

            site = SaveSite(site, mainData.Site);

            foreach (Template t in templates)
            {
                if (t.Id != 0)
                {
                    t.Site = site;
                    Template.Save(t);
                }
            }


            SaveSiteAlias(site, mainData.SiteAliases);

            SaveSiteSettings(site, mainData.SiteSettings);

            AddSiteMasterUsers(site.Id);

            SaveUsersAndPOC(site, mainData.PocList);

            // Online pages are saved before page groups, which also receive the page list; the six
            // slide ids go with the categories.
            SaveOnlinePages(site, mainData.Pages, mainData.Categories, slide1, slide2, slide3, slide4, slide5, slide6);

            SaveAdminPages(site, mainData.AdminPages);

            SavePageGroups(site, mainData.PageGroups, mainData.Pages);

            ApplyDesignations(site.Id);

            ApplyStringResources(site.Id);

            AdminPageSite.Create_AdminSitePages_ForSiteId(site.Id);

            // Users of the site given by currentSiteId are added only when the saved site has an
            // id.
            if (site.Id != 0)
                AddSiteUsers(site, currentSiteId);

            return site;
        }

        private void SaveAdminPages(Site site, List<G_AdminPage> adminPages)
        {
            // Module types are loaded once and matched by path for every section below.
            var modules = AdminModuleType.List();
            foreach (G_AdminPage gPage in adminPages)
            {
                // An admin page is matched by site and alias; a missing one is created, and either
                // way all fields are overwritten from the import.
                AdminPage currPage = AdminPage.GetAdminPages().Where(_ => _.SiteId == site.Id && _.PageAlias == gPage.Alias).FirstOrDefault();
                if (currPage == null) currPage = new AdminPage();
                currPage.PageAlias = gPage.Alias;
                currPage.SiteId = site.Id;
                currPage.Position = gPage.Position;
                currPage.ShortDescription = gPage.ShortDescription;
                currPage.ParentPageId = gPage.ParentPageId;
                currPage.TemplateId = gPage.TemplateId;
                currPage.Title = gPage.Title;
                currPage.Save();

                foreach (G_AdminSections gSection in gPage.Sections)
                {
                    // The module path match ignores case; if no module matches, mod is null and
                    // reading mod.Id below throws.
                    AdminModuleType mod = modules.Where(b => b.Path.Equals(gSection.ModulePath, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

                    // Placeholders are looked up by the imported template id, which is the same id
                    // just assigned to currPage, so a missing placeholder is created on that
                    // template.
                    var ph = AdminPlaceHolder.ListByAdminTemplateId(gPage.TemplateId).ToList();
                    AdminPlaceHolder adminPlaceHolder = ph.Find(b => b.ContentPlaceHolderId == gSection.PlaceHolder);
                    if (adminPlaceHolder == null)
                        adminPlaceHolder = AdminPlaceHolder.SaveChanges(0, gSection.PlaceHolder, currPage.TemplateId);


                    // A section is matched by title within the saved page, ignoring case, so two
                    // imported sections with the same title write to one row.
                    AdminSection section = AdminSection.ListByPageNoCache(currPage.Id).Where(b => b.Title.Equals(gSection.Title, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (section == null) section = new AdminSection();
                    section.ModuleTypeId = mod.Id;
                    section.Title = gSection.Title;
                    section.PageId = currPage.Id;
                    section.PlaceHolder = adminPlaceHolder.Id;
                    section.Position = gSection.Position;
                    section.ShowTitle = gSection.ShowTitle;
                    section.Save();

                    foreach (G_AdminSettings gSetting in gSection.Settings)
                    {
                        // Settings are matched by key within the section, ignoring case, and then
                        // overwritten.
                        AdminSetting admSetting = AdminSetting.SectionSettings(section.Id).Where(b => b.Key.Equals(gSetting.Key, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                        if (admSetting == null) admSetting = new AdminSetting();
                        admSetting.Key = gSetting.Key;
                        admSetting.Value = gSetting.Value;
                        admSetting.LoadFromSettings = gSetting.LoadFromSettings;
                        admSetting.SectionId = section.Id;
                        // A CategoryTypeId setting with a parent id is remapped to a category of
                        // this site: found by parent id and name, or created with the imported
                        // weight (0 when none). For parent 12 and name "News", the stored value
                        // becomes the id of that site's "News" category under 12.
                        if (gSetting.CategoryTypeParentId != null && admSetting.Key == "CategoryTypeId")
                        {
                            var cat = ralmeVio.Data.Entities.Category.List().Where(b => b.SiteID == site.Id && b.ParentCategoryID == gSetting.CategoryTypeParentId && b.Name == gSetting.CategoryTypeName).FirstOrDefault();
                            if (cat == null)
                            {
                                cat = new ralmeVio.Data.Entities.Category() { Name = gSetting.CategoryTypeName, ParentCategoryID = gSetting.CategoryTypeParentId, Weight = gSetting.CategoryTypeWeight != null ? (int)gSetting.CategoryTypeWeight : 0 };
                                cat.SiteID = site.Id;
                                cat.SaveOrUpdate();
                            }
                            admSetting.Value = cat.Id.ToString();
                        }
                        admSetting.Save();
                    }
                }
            }
        }
    }
}
