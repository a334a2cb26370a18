/*
 * Writes a list of generated page definitions into a site's CMS pages, creating or updating one
 * page per page type and then its sections, section settings and any link categories and items
 * those settings point at. SaveOnlinePages loads the site's templates, pages and module types once
 * and keeps the local page list in step with every delete it makes. For each definition it saves
 * the page first, because the saved page id is needed for its sections, and each section is saved
 * before its settings for the same reason. Expression settings are stored as a SearchExpression
 * whose id becomes the setting value, after category ids inside the expression are rewritten to
 * the ids of the categories just saved. Any exception is rethrown out of the page loop, so one
 * failing definition stops all the later ones while earlier saves stay in place.
 */
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.eResourceManager.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using System.Web;
using ralmeVio.Files;
using System.Web.UI;
using System.Linq.Expressions;
using System.Data;
using System.Xml.Serialization;
using Google.Apis.Urlshortener.v1;
using Google.Apis.Services;
using Google.Apis.Urlshortener.v1.Data;
using ralmeVio.Log;
using RestSharp;
using Newtonsoft.Json;
using CmsPage = ralmeVio.CMS.Data.Entities.Page;
using CmsSite = ralmeVio.CMS.Data.Entities.Site;
using CmsPlaceHolder = ralmeVio.CMS.Data.Entities.PlaceHolder;
using Eritem = ralmeVio.Data.Entities.Item;

namespace ralmeVio.Web
{
public partial class GeneratorUI : WebsitesAdminBase
{
    
    private void SaveOnlinePages(Site site, List<G_Page> gPages, List<G_Category> categories, string slide1 = "", string slide2 = "", string slide3 = "", string slide4 = "", string slide5 = "", string slide6 ="")
    {
        // Candidate templates are the site's own plus two shared kinds: the empty master at that
        // exact path and any template whose path contains "PropertyWebsites". Only these can be
        // matched by a definition's TemplatePath below.
        var templates = Template.AllTemplate().Where(_ => _.SiteId == site.Id || _.BasePath == "MasterPage\\Empty\\Empty.master" || _.BasePath.Contains("PropertyWebsites")).ToList();
        // Both lists are read without cache and reused for every definition; currentPages is
        // edited in place as pages are deleted so later lookups never see a removed page.
        var currentPages = CmsPage.GetPagesBySiteNoCache(site.Id);
        var modules = ModuleType.GetModulesNoCache();

        // Definitions are handled in list order, and a later definition can delete a page an
        // earlier one saved if it shares that page's alias under another type.
        foreach (var gp in gPages)
        {
            try
            {
                var CurrentPageType = currentPages.Where(b => b.PageType == gp.Type).ToList();

                // Only one page per type is kept: the first in list order survives and each
                // further one is removed from the local list and deleted. For example, three pages
                // of type 2 leave only the first, so the lookup after this block finds at most one
                // page.
                if (CurrentPageType.Count > 1)
                {
                    var i = 0;
                    foreach (var page in CurrentPageType)
                    {
                        i++;

                        if (i > 1)
                        {
                            currentPages.Remove(page);
                            CmsPage.DelPageById(page.Id);
                        }
                    }
                }

                var pageToSolve = currentPages.Where(b => b.PageType == gp.Type).FirstOrDefault();

                // No page of this type exists yet, so a fresh entity with only SiteId set is used;
                // its Id stays 0 until it is saved.
                if (pageToSolve == null)
                {
                    pageToSolve = new CmsPage();
                    pageToSolve.SiteId = site.Id;
                }

                var pageEntity = pageToSolve;

                // Only a page already in the database (nonzero Id) goes through ClearSections
                // before it is reused.
                if (pageEntity.Id != 0)
                    ClearSections(pageEntity);

                // Another page that has this alias under a different type is deleted, so the alias
                // can pass to this page. For example, if a type 3 page uses alias "contact" and
                // this definition is type 5 with that alias, the type 3 page is removed.
                var usingAlias = currentPages.Where(b => b.PageAlias == gp.Alias && b.PageType != gp.Type).FirstOrDefault();
                if (usingAlias != null)
                {
                    currentPages.Remove(usingAlias);
                    CmsPage.DeletePage(usingAlias.Id.ToString());
                }

                try
                {
                    // A non-empty TemplatePath must match a loaded template, compared without
                    // regard to case; when several share the path the highest Id wins. If none
                    // matches, reading Id throws and the catch below rethrows it with context.
                    if (!String.IsNullOrEmpty(gp.TemplatePath))
                        pageEntity.TemplateId = templates.Where(t => t.BasePath.Equals(gp.TemplatePath, StringComparison.InvariantCultureIgnoreCase)).OrderByDescending(t => t.Id).FirstOrDefault().Id;
                    else
                        pageEntity.TemplateId = null;

                    pageEntity.PageAlias = gp.Alias;
                    pageEntity.PageType = gp.Type;
                    // Position must be set on the definition; reading Value on an empty nullable
                    // throws here.
                    pageEntity.Position = gp.Position.Value;
                    pageEntity.ContentPageType = gp.ContentType;
                    pageEntity.Title = gp.Title;
                    // The short description copies the title, and the theme is cleared on every
                    // save.
                    pageEntity.ShortDescription = gp.Title;
                    // Formatting and parsing again drops the time below milliseconds, so a clock
                    // reading of 10:15:30.1234567 is stored as 10:15:30.123. The insert stamp is
                    // set anew on each run too, even for a page that already existed.
                    pageEntity.UpdateTimeStamp = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff"));
                    pageEntity.InsertTimeStamp = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff"));
                    pageEntity.ShowInSitemap = gp.ShowInSitemap;
                    pageEntity.ShowOnGroup = gp.ShowOnGroup;
                    pageEntity.Theme = "";
                    CmsPage.SavePageForGenerator(pageEntity);
                }
                catch (Exception ex)
                {
                    // The new exception carries the original only as text in its message, together
                    // with the inner exception's text.
                    throw new Exception(String.Format("Put data in Page and Save it -> {0} \r\n {1}", ex.InnerException, ex));
                }



                // A page of type 0 becomes the site's default page when the site has none or
                // points at another page. The site is read again without cache before it is saved,
                // and the check uses the passed-in site object, not that fresh copy.
                if (pageEntity.PageType == 0 && (site.DefaultPageId == null || pageEntity.Id != site.DefaultPageId))
                {
                    var DBsite = CmsSite.GetSiteByIdNoCache(site.Id);
                    DBsite.DefaultPage = pageEntity;
                    CmsSite.SaveSiteForGenerator(DBsite);
                }

                try
                {
                    // A page without sections skips the section block; only sections flagged
                    // UseSection are processed, from a list taken before the loop.
                    if (gp.Sections != null)
                    {

                        foreach (var gSection in gp.Sections.Where(b => b.UseSection).ToList())
                        {
                            try
                            {
                                // An existing section is matched on this page by title and module
                                // name, read without cache each time. SingleOrDefault throws if
                                // two sections on the page share both, and the failure is wrapped
                                // by the catch at the end of this section.
                                var sectionToSolve = Section.GetSectionByPageNoCache(pageEntity.Id).Where(sct => sct.Title == gSection.Title && sct.ModuleType.Name == gSection.ModuleName).SingleOrDefault();
                                if (sectionToSolve == null)
                                {
                                    sectionToSolve = new Section();
                                    sectionToSolve.PageId = pageEntity.Id;
                                }

                                var sectionEntity = sectionToSolve;

                                CmsPlaceHolder placeHolderEntity = null;
                                // A placeholder is looked up on the page's template by name only
                                // when the page has a template.
                                if (pageEntity.Template != null)
                                {
                                    placeHolderEntity = pageEntity.Template.TemplatePlaceHolders.Where(b => b.ContentPlaceHolderId == gSection.PlaceHolderName).FirstOrDefault();
                                    if (placeHolderEntity == null)
                                    {
                                        // A placeholder that the template lacks is created on the
                                        // fly, with id 0 (a new row) before saving. The
                                        // section below takes this placeholder's id and falls back
                                        // to the definition's PlaceHolderId only when the page has
                                        // no template.
                                        placeHolderEntity = new CmsPlaceHolder { ContentPlaceHolderId = gSection.PlaceHolderName, TemplateId = pageEntity.TemplateId.Value, Id = 0 };
                                        CmsPlaceHolder.Save(placeHolderEntity);
                                    }
                                }

                                // The module type is matched by name without regard to case and is
                                // null when no module has that name.
                                sectionEntity.ModuleType = modules.Where(m => m.Name.Equals(gSection.ModuleName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                                sectionEntity.PageId = pageEntity.Id;
                                sectionEntity.PlaceHolderId = placeHolderEntity != null ? placeHolderEntity.Id : gSection.PlaceHolderId;
                                sectionEntity.Position = gSection.Position;
                                sectionEntity.ShowTitle = gSection.ShowTitle;
                                sectionEntity.Title = gSection.Title;
                                sectionEntity.UpdateTimeStamp = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff"));
                                sectionEntity.InsertTimeStamp = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff"));

                                // A static HTML block is created only when the definition has an
                                // HTMLId and the section has none yet. An existing block just gets
                                // its name and content replaced. An empty HTMLContent gives "" on
                                // a new block but null on an existing one, and a missing HTMLTitle
                                // falls back to the section title in both cases. Author and
                                // modifier ids are fixed at 1.
                                if (gSection.HTMLId != null && sectionEntity.StaticHtml == null)
                                {
                                    sectionEntity.StaticHtml = new StaticHtml
                                    {
                                        AuthorId = 1,
                                        InsertDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff")),
                                        LastUpdated = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff")),
                                        ModifierId = 1,
                                        Content = !String.IsNullOrEmpty(gSection.HTMLContent) ? gSection.HTMLContent : "",
                                        Name = !String.IsNullOrEmpty(gSection.HTMLTitle) ? gSection.HTMLTitle : gSection.Title
                                    };
                                }
                                else
                                {
                                    if (sectionEntity.StaticHtml != null)
                                    {
                                        sectionEntity.StaticHtml.Name = !String.IsNullOrEmpty(gSection.HTMLTitle) ? gSection.HTMLTitle : gSection.Title;
                                        sectionEntity.StaticHtml.Content = !String.IsNullOrEmpty(gSection.HTMLContent) ? gSection.HTMLContent : null;
                                    }
                                }

                                // The section must be saved before its settings, since each
                                // setting is keyed by the section's Id.
                                Section.SaveSectionForGenerator(sectionEntity);

                                try
                                {
                                    try
                                    {
                                        // Settings are optional; each one flagged UseSetting is
                                        // matched to the saved section's settings by key without
                                        // regard to case, and created when missing.
                                        if (gSection.Settings!= null)
                                        {
                                            foreach (var gSett in gSection.Settings)
                                            {
                                                if (gSett.UseSetting)
                                                {

                                                    var settingEntity = Setting.SectionSettingsNoCache(sectionEntity.Id).Where(b => b.Key.Equals(gSett.Key, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

                                                    var isNew = false;

                                                    if (settingEntity == null)
                                                    {
                                                        settingEntity = new Setting { SectionId = sectionEntity.Id };
                                                        isNew = true;
                                                    }

                                                    // The key is written with the definition's casing,
                                                    // so a stored key that differed only in case takes
                                                    // the definition's form.
                                                    settingEntity.Key = gSett.Key;
                                                    settingEntity.SectionId = sectionEntity.Id;
                                                    settingEntity.Value = gSett.Value;

                                                    // Plain settings store the definition's Value
                                                    // directly. Expression settings instead store the id
                                                    // of a saved SearchExpression, set further down.
                                                    if (!gSett.IsExpression)
                                                    {
                                                        // Only the "UsefulLinksCategoriesDefaultCriteria"
                                                        // setting with a Categories value imports categories
                                                        // here; other plain settings keep their value as is.
                                                        if (gSett.CategorySetting == "UsefulLinksCategoriesDefaultCriteria" && !String.IsNullOrEmpty(gSett.Categories))
                                                        {
                                                            foreach (var c in categories)
                                                            {
                                                                var eCategories = Category.GetCategories().Where(_ => _.SiteID == site.Id).ToList();
                                                                // Categories holds one id compared as text, so a
                                                                // generator category matches when either its own id
                                                                // or its parent's id equals it. For example "14"
                                                                // matches category 14 and every category whose
                                                                // parent is 14. ParentCategory must be set, or
                                                                // reading it throws.
                                                                if (gSett.Categories == c.CategoryId.ToString() || gSett.Categories == c.ParentCategory.CategoryId.ToString())
                                                                {
                                                                    // The parent is looked up by the generator's parent
                                                                    // id. If that finds nothing, it falls back to a site
                                                                    // category with the same name, used only when
                                                                    // exactly one exists; with none or several the
                                                                    // parent stays null.
                                                                    var parent = Category.GetCategoriesByID(c.ParentCategory.CategoryId);

                                                                    if (parent == null)
                                                                    {
                                                                        var queryParents = Category.GetCategories().Where(_ => _.SiteID == site.Id && _.Name == c.ParentCategory.Name).ToList();

                                                                        if (queryParents.Count == 1)
                                                                            parent = queryParents.First();
                                                                    }

                                                                    // An existing site category is reused when both name
                                                                    // and weight match, and in that case its Parent is
                                                                    // left unchanged; otherwise a new one is made under
                                                                    // the parent found above.
                                                                    var categoryEntity = eCategories.Find(b => b.Name == c.Name && b.Weight == c.Weight) ?? new Category { Name = c.Name, Weight = c.Weight, SiteID = site.Id, Parent = parent };

                                                                    categoryEntity.SaveOrUpdate();

                                                                    if (c.Items.Count > 0)
                                                                    {
                                                                        foreach (var i in c.Items)
                                                                        {
                                                                            // Items are matched inside the category by name and
                                                                            // weight; a match is updated, otherwise a new item
                                                                            // is saved with every field copied from the
                                                                            // definition.
                                                                            var itemEntity = categoryEntity.Items.Where(b => b.Name == i.Name && b.Weight == i.Weight).FirstOrDefault() ?? new Eritem();
                                                                            itemEntity.SiteID = site.Id;
                                                                            itemEntity.Category = categoryEntity;
                                                                            itemEntity.Name = i.Name;
                                                                            itemEntity.Link = i.Link;
                                                                            itemEntity.ShowLink = i.ShowLink;
                                                                            itemEntity.Cell = i.Cell;
                                                                            itemEntity.Date = i.Date;
                                                                            itemEntity.Description = i.Description;
                                                                            itemEntity.Email = i.Email;
                                                                            itemEntity.Fax = i.Fax;
                                                                            itemEntity.Feature = i.Feature;
                                                                            itemEntity.OpenIn = i.OpenIn;
                                                                            itemEntity.Phone = i.Phone;
                                                                            itemEntity.Picture = i.Picture;
                                                                            itemEntity.State = i.State;
                                                                            itemEntity.Street = i.Street;
                                                                            itemEntity.Town = i.Town;
                                                                            itemEntity.Weight = i.Weight;
                                                                            itemEntity.Zip = i.Zip;
                                                                            itemEntity.SaveOrUpdate();
                                                                        }
                                                                    }

                                                                    // When the saved category's parent is a top-level
                                                                    // category, the setting value becomes that parent's
                                                                    // id. For example, a parent with Id 40 and no parent
                                                                    // of its own gives "40". With several matching
                                                                    // categories, the last one that passes this check
                                                                    // decides the value.
                                                                    if (categoryEntity.Parent != null && categoryEntity.Parent.Parent == null)
                                                                        settingEntity.Value = categoryEntity.Parent.Id.ToString();
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Of the expression settings, only "FeaturedLinks"
                                                        // with a Categories value touches categories; the
                                                        // others go straight to the SearchExpression step.
                                                        if (gSett.CategorySetting == "FeaturedLinks" && !String.IsNullOrEmpty(gSett.Categories))
                                                        {
                                                            // The homepage slideshow in the BannerAdvertise
                                                            // placeholder gets one banner category per site
                                                            // instead of the listed categories. That category is
                                                            // found by name "Homepage Banner" or created with
                                                            // weight 1 under the category whose id is 72.
                                                            if (pageEntity.PageType == 0 && gSection.ModuleName == "Javascript Links Slideshow" && gSection.PlaceHolderName== "BannerAdvertise")
                                                            {
                                                                var eCategories = Category.GetCategories().Where(_ => _.SiteID == site.Id).ToList();
                                                                var eParent = Category.GetCategoriesByID(72);

                                                                var categoryEntity = eCategories.Find(b => b.Name == "Homepage Banner") ?? new Category { Name = "Homepage Banner", Weight = 1, SiteID = site.Id, Parent = eParent };
                                                                categoryEntity.SaveOrUpdate();

                                                                // The definition's expression is changed in place,
                                                                // so once the placeholder is replaced it no longer
                                                                // holds "[CategoryID]".
                                                                gSett.Expression = gSett.Expression.Replace("[CategoryID]", categoryEntity.Id.ToString());

                                                                // When all six slide arguments are empty, a single
                                                                // item named "Slide 1" with no picture is saved.
                                                                // Otherwise each slide is passed with its weight, 1
                                                                // to 6.
                                                                if (string.IsNullOrEmpty(slide1) && string.IsNullOrEmpty(slide2) && string.IsNullOrEmpty(slide3) && string.IsNullOrEmpty(slide4) && string.IsNullOrEmpty(slide5) && string.IsNullOrEmpty(slide6))
                                                                {
                                                                    var itemEntity = new Eritem() { SiteID = site.Id, Category = categoryEntity, Name = "Slide 1", Weight = 1, ShowLink = false, Picture = null };
                                                                    itemEntity.SaveOrUpdate();
                                                                }
                                                                else
                                                                {
                                                                    AddItemToCategory(categoryEntity, slide1, site.Id, 1);
                                                                    AddItemToCategory(categoryEntity, slide2, site.Id, 2);
                                                                    AddItemToCategory(categoryEntity, slide3, site.Id, 3);
                                                                    AddItemToCategory(categoryEntity, slide4, site.Id, 4);
                                                                    AddItemToCategory(categoryEntity, slide5, site.Id, 5);
                                                                    AddItemToCategory(categoryEntity, slide6, site.Id, 6);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Categories is split on commas with empty entries
                                                                // dropped, so "5,12,,7" yields 5, 12 and 7. Each
                                                                // generator category whose id is in that list is
                                                                // saved, or reused by name and weight, and its items
                                                                // are copied as above.
                                                                var eCategories = Category.GetCategories().Where(_ => _.SiteID == site.Id).ToList();
                                                                var newIds = new Dictionary<string, string>();

                                                                foreach (var c in categories)
                                                                {
                                                                    if (gSett.Categories.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Where(str => str == c.CategoryId.ToString()).Any())
                                                                    {
                                                                        // A new category here takes its parent as a plain id
                                                                        // from the generator's parent id, not as an entity.
                                                                        var categoryEntity = eCategories.Find(b => b.Name == c.Name && b.Weight == c.Weight) ?? new Category { Name = c.Name, Weight = c.Weight, SiteID = site.Id, ParentCategoryID = c.ParentCategory.CategoryId };
                                                                        categoryEntity.SaveOrUpdate();
                                                                        // The generator category id is swapped for the new
                                                                        // id of the saved category after the loop.
                                                                        newIds[c.CategoryId.ToString()] = categoryEntity.Id.ToString();
                                                                        // Items is read without a null or count check, so a
                                                                        // matched category must have a list, even an empty
                                                                        // one.
                                                                        foreach (var i in c.Items)
                                                                        {
                                                                            var itemEntity = categoryEntity.Items.Where(b => b.Name == i.Name && b.Weight == i.Weight).FirstOrDefault() ?? new Eritem();
                                                                            itemEntity.SiteID = site.Id;
                                                                            itemEntity.Category = categoryEntity;
                                                                            itemEntity.Name = i.Name;
                                                                            itemEntity.Link = i.Link;
                                                                            itemEntity.ShowLink = i.ShowLink;
                                                                            itemEntity.Cell = i.Cell;
                                                                            itemEntity.Date = i.Date;
                                                                            itemEntity.Description = i.Description;
                                                                            itemEntity.Email = i.Email;
                                                                            itemEntity.Fax = i.Fax;
                                                                            itemEntity.Feature = i.Feature;
                                                                            itemEntity.OpenIn = i.OpenIn;
                                                                            itemEntity.Phone = i.Phone;
                                                                            itemEntity.Picture = i.Picture;
                                                                            itemEntity.State = i.State;
                                                                            itemEntity.Street = i.Street;
                                                                            itemEntity.Town = i.Town;
                                                                            itemEntity.Weight = i.Weight;
                                                                            itemEntity.Zip = i.Zip;
                                                                            itemEntity.SaveOrUpdate();
                                                                        }
                                                                    }
                                                                }
                                                                // One pass over whole numbers: digits inside a longer
                                                                // number and ids already swapped are left alone.
                                                                gSett.Expression = System.Text.RegularExpressions.Regex.Replace(gSett.Expression, @"\b\d+\b", m => newIds.ContainsKey(m.Value) ? newIds[m.Value] : m.Value);
                                                            }
                                                        }

                                                        // The stored value of an expression setting is a
                                                        // SearchExpression id. It is parsed as an integer,
                                                        // and a value that is not a number throws here.
                                                        // Zero, or no setting yet, means a new expression is
                                                        // created; otherwise the existing one is loaded and
                                                        // overwritten.
                                                        var currentSetting = sectionEntity.Settings.Where(b => b.Key == gSett.Key).FirstOrDefault();
                                                        var currentValue = 0;
                                                        if (currentSetting != null)
                                                            currentValue = Int32.Parse(currentSetting.Value);

                                                        var entity = new SearchExpression();
                                                        if(currentValue != 0)
                                                            entity = SearchExpression.GetSearchExpressionByIdNoCache(currentValue);
                                                        entity.Expression = gSett.Expression;
                                                        entity.Save();

                                                        // The setting value is the expression's id read
                                                        // after Save, so each run reuses the same expression
                                                        // row.
                                                        settingEntity.Value = entity.Id.ToString();
                                                    }

                                                    // isNew records whether the entity was created in
                                                    // this run or found among the section's settings.
                                                    settingEntity.SaveSettingForGenerator(isNew);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Setting failures get this prefix, and the section-level
                                        // catch then wraps the result again with its own, so the
                                        // final message nests both texts.
                                        throw new Exception(String.Format("Section Settings -> {0} \r\n {1}", ex.InnerException, ex));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Rethrown as it is; the section-level catch below still wraps
                                    // it.
                                    throw ex;
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure in any section stops the remaining sections of this
                                // page and, through the outer catches, all remaining definitions.
                                throw new Exception(String.Format("Get Section and prepare for SubmitChanges() -> {0} \r\n {1}", ex.InnerException, ex));
                            }

                        }
                    }


                }
                catch (Exception ex)
                {
                    // Rethrown unchanged, so the section-level wrapping reaches the caller as it
                    // stands.
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                // Rethrown unchanged out of the page loop; pages, sections and categories saved
                // before the failure are kept.
                throw ex;
            }
        }
    }
}
}
