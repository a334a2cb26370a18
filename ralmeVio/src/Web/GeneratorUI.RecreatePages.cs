/*
 * Builds or rebuilds the pages of a generated website. Each page is found by page type (or by
 * alias), updated or created, has its sections cleared, and is then refilled by Add* helper calls
 * in a fixed order with fixed positions and placeholder ids. CreatePage copies a generator page
 * and its sections and settings from a PageCategory onto a site, matching the template by
 * theme-resolved base path. Search-expression settings are stored by first saving a
 * SearchExpression and then putting its Id into the setting value, so each run saves new
 * expressions. All template lookups go through CurrentThemeTemplates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using ralmeVio.CMS;
using ralmeVio.CMS.Data;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Components;
using ralmeVio.Data;
using FredCK.FCKeditorV2;
using RestSharp;

namespace ralmeVio.Web
{
    using System.Collections.Generic;
    using Google.Apis.Urlshortener.v1;
    using Google.Apis.Urlshortener.v1.Data;

    public partial class GeneratorUI : WebsitesAdminBase
    {
        #region Util Methods

        /// <summary>
        /// Adds one FeaturedListings-module section to the page, but only if the page's template
        /// has a placeholder with the given ContentPlaceHolderId. If there is no such placeholder,
        /// nothing happens: no section is added and no search expression is saved. Otherwise the
        /// section gets fixed settings and two saved search expressions, is added to page.Sections,
        /// and the page is saved.
        /// </summary>
        protected void AddHomeNewestListings(Page page, string areas = "", int position = 1, string contentPlaceHolderId = "NewListings")
        {
            // FirstOrDefault takes the first placeholder when several share the id, and gives null
            // when the template has none, which skips the whole method.
            var pph = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();
            if (pph != null)
            {
                //Newest Listings Featured
                Section spNewestListings = new Section
                {
                    Title = "Newest Listings",
                    ModuleTypeId = (int)ModuleTypeEnum.FeaturedListings,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PlaceHolderId = pph.Id
                };
                // The section has not been saved yet, so SectionId copies whatever Id the new
                // object holds at this point; each setting also goes into the section's Settings
                // collection.
                spNewestListings.Settings.Add(new Setting { Key = "FeaturedTypesSupported", Value = "1", SectionId = spNewestListings.Id });
                spNewestListings.Settings.Add(new Setting { Key = "FeaturedListingsType", Value = "1", SectionId = spNewestListings.Id });
                spNewestListings.Settings.Add(new Setting { Key = "FeaturedListingsSelection", Value = "true", SectionId = spNewestListings.Id });
                spNewestListings.Settings.Add(new Setting { Key = "MaxFeaturedListingsNumber", Value = "6", SectionId = spNewestListings.Id });
                // Fixed value passed through as stored text; it is not derived from the site or
                // the page.
                spNewestListings.Settings.Add(new Setting { Key = "DetailsPage", Value = "195", SectionId = spNewestListings.Id });
            
                // This expression is not filtered by area; only the WebsiteListings expression
                // below uses the areas argument.
                SearchExpression mlq = new SearchExpression
                {
                    Expression = "(Status@Equal@Active)"
                };
                // Save comes before the Id is read on the next line, so the setting stores the Id
                // of a saved expression.
                mlq.Save();
                spNewestListings.Settings.Add(new Setting { Key = "FeaturedListings", Value = mlq.Id.ToString(), SectionId = spNewestListings.Id });

                // String.Format with no arguments returns the text unchanged: active listings that
                // are new within 14 days.
                string strQuery = String.Format("((Status@Equal@Active)And(NewInLastDays@Equal@14))");

                // A non-empty areas value is inserted verbatim into an extra In clause. For
                // example, areas "A,B" gives
                // "(((Status@Equal@Active)And(NewInLastDays@Equal@14))And(AuxCity@In@A,B))". An
                // empty or null value keeps the plain query.
                if (!String.IsNullOrEmpty(areas))
                    strQuery = String.Format("(((Status@Equal@Active)And(NewInLastDays@Equal@14))And(AuxCity@In@{0}))", areas);

                SearchExpression mlq2 = new SearchExpression
                {
                    Expression = strQuery
                };
                // Saved for the same reason as mlq: its Id becomes the WebsiteListings setting
                // value.
                mlq2.Save();
                spNewestListings.Settings.Add(new Setting { Key = "WebsiteListings", Value = mlq2.Id.ToString(), SectionId = spNewestListings.Id });

                // The section and its settings are stored through the page save that follows, not
                // through a save of their own.
                page.Sections.Add(spNewestListings);
                page.Save();
            }
        }

        /// <summary>
        /// Automatic Page Generator (From a Generator Page)
        /// </summary>
        /// <param name="pCategory"></param>
        /// <param name="gPageId"></param>
        protected void CreatePage(PageCategory pCategory, int gPageId, Site newSite)
        {
            // Looks up the generator page by id inside the category, then hands off to the
            // PageType overload.
            var generatorPage = new Generator_Page();

            // Single requires exactly one generator page with gPageId in the category. Zero or
            // several matches throw InvalidOperationException.
            generatorPage = Generator_Page.GetByPageCategory(pCategory).Where(gp => gp.Id.Equals(gPageId)).Single();

            // The overload looks the generator page up again by its PageType. Because it uses
            // SingleOrDefault, two generator pages of that type in the category throw there.
            if (generatorPage != null)
                CreatePage(pCategory, generatorPage.PageType, newSite);
        }

        /// <summary>
        /// Automatic Page Generator (By PageCategory and PageType)
        /// </summary>
        /// <param name="pCategory"></param>
        /// <param name="pageType"></param>
        protected void CreatePage(PageCategory pCategory, PageType pageType, Site newSite)
        {
            var gPage = new Generator_Page();

            // SingleOrDefault gives null when the category has no generator page of this type, and
            // throws when it has more than one.
            gPage = Generator_Page.GetByPageCategory(pCategory).Where(gp => gp.PageType.Equals(pageType)).SingleOrDefault();

            // The generator template path has "[Theme Name]" replaced by GeneratorThemeName and is
            // then compared, ignoring case, to the current theme's templates. For example,
            // "Themes/[Theme Name]/Home.master" with theme "Blue" becomes
            // "Themes/Blue/Home.master". The result is null if there is no generator page or no
            // match, and it throws if two templates match.
            var template = gPage != null ? CurrentThemeTemplates.Where(t => t.BasePath.Equals(gPage.Template.BasePath.Replace("[Theme Name]", GeneratorThemeName), StringComparison.InvariantCultureIgnoreCase)).SingleOrDefault() : null;

            // The site must already have a nonzero Id. A missing generator page or an unsaved site
            // leaves everything unchanged.
            if (gPage != null && newSite.Id != 0)
            {
                // If no theme template matches, no page is created or updated, and no error is
                // raised.
                if (template != null)
                {
                    //It Gets Already Created Pages
                    var p = CMS.Data.Entities.Page.GetPageByType(newSite.Id, pageType) ?? new Page();

                    //Load Generated Values
                    p.PageAlias = gPage.Alias;
                    // Every field below overwrites an existing page of this type as well.
                    // InsertTimeStamp is reset too, so it no longer records the first creation.
                    p.Site = newSite;
                    p.PageType = pageType;
                    p.InsertTimeStamp = DateTime.Now;
                    p.UpdateTimeStamp = DateTime.Now;
                    p.Title = gPage.Title;
                    p.ShortDescription = gPage.Title;
                    // Uses the id of the template resolved above, so the page is tied to the
                    // current theme rather than the generator's own template.
                    p.TemplateId = template.Id;

                    //Save The Page
                    CMS.Data.Entities.Page.SavePageForGenerator(p);
                    
                    // A page taken from the lookup or newly constructed may have no Sections
                    // collection. The loop below relies on one existing.
                    if (p.Sections == null)
                        p.Sections = new EntitySet<Section>();

                    //Add Sections & Settings From Generator
                    foreach (var gSection in gPage.Generator_Sections)
                    {
                        // The page is saved above before this loop, which looks up the existing
                        // section by p.Id and module id. One section per module type is reused per
                        // page, so two generator sections with the same module update the same
                        // section. SingleOrDefault throws if the page already holds two sections
                        // of that module.
                        Section sp = Section.GetSectionByPageNoCache(p.Id).Where(b => b.ModuleTypeId.Equals(gSection.ModuleId)).SingleOrDefault() ?? new Section();

                        // Only a newly constructed section needs its page set; a reused one keeps
                        // its own.
                        if (sp.Page == null)
                            sp.Page = p;
                        sp.ModuleTypeId = gSection.ModuleId;
                        sp.ShowTitle = gSection.ShowTitle;
                        sp.Title = gSection.Title;
                        sp.UpdateTimeStamp = DateTime.Now;
                        // As with the page, a reused section gets a fresh InsertTimeStamp.
                        sp.InsertTimeStamp = DateTime.Now;


                        // The placeholder is matched by the generator placeholder's Name against
                        // the template's ContentPlaceHolderId. It is null when the template lacks
                        // that name, and SingleOrDefault throws on duplicates.
                        sp.PlaceHolder = PlaceHolder.GetPlaceHolders((int)p.TemplateId).Where(pph => pph.ContentPlaceHolderId.Equals(gSection.PlaceHolder.Name)).SingleOrDefault();


                        #region COMMENTS
                        /**
                         * Careful attention to these lines of codes have to be paid.
                         * 80% are data redundancies that needs to be addressed.
                         * A more complex structure will be created to accomodate for all the possible combinations
                         * on how more complex sections work.
                         * A lot of repeated and unnecessary information .
                         * On Errors check the database values are the correct ones, then database naming conventions.
                         **/
                        #endregion

                        //HTML Content
                        if (gSection.DefaultHTMLContentId != null)
                        {
                            // A new StaticHtml is built whenever a content id is set. If the
                            // content record is not found, the StaticHtml is still attached but
                            // without Content or Name.
                            var a = Generator_DefaultHTMLContent.GetById((int)gSection.DefaultHTMLContentId);
                            var s = new StaticHtml
                            {
                                AuthorId = 1,
                                InsertDate = DateTime.Now,
                                ModifierId = 1
                            };

                            // Name comes from the generator section title, so every section built
                            // from the same generator section gets the same name.
                            if (a != null)
                            {
                                s.Content = a.HTMLContent;
                                s.Name = gSection.Title;

                            }


                            // A reused section gets a fresh StaticHtml object each run instead of
                            // editing the old one.
                            sp.StaticHtml = s;
                            // Any section carrying static HTML switches the whole page to
                            // TextPage. The page save after the loop stores this change.
                            sp.Page.ContentPageType = ContentPageType.TextPage;

                        }


                        // Each generator setting is set on sp: a setting of that key already on a
                        // reused section is updated, else a new Setting is attached.
                        List<Generator_SectionSetting> settings = gSection.Generator_SectionSettings.ToList();

                        // Settings are processed in the generator's order. When two generator
                        // settings share a key, the later value wins, because the second lookup
                        // finds the setting created by the first.
                        foreach (var setting in settings)
                        {
                            // The setting is looked up by key only on sp.Settings. A new Setting
                            // has only its Key set until Value is filled below.
                            var s = sp.Settings.FirstOrDefault(b => b.Key == setting.SettingsKey) ?? new Setting
                            {
                                Key = setting.SettingsKey
                            };
                            // New settings are never added to sp.Settings directly, so this
                            // assignment is the only link from a new setting to its section.
                            s.Section = sp;

                            //if the value in the generator is actually an searchsetting I will create the search seting and add it's Id instead
                            if (setting.ValueInSearchExpression)
                            {
                                // A new SearchExpression is saved on every run, even when the
                                // setting is reused. The old expression the setting pointed to is
                                // no longer referenced by it.
                                var mlq = new SearchExpression
                                {
                                    Expression = setting.SettingsValue
                                };
                                mlq.Save();

                                // The setting stores the saved expression's Id as text, for
                                // example "42", instead of the expression itself.
                                s.Value = mlq.Id.ToString();
                            }
                            else
                            {
                                s.Value = setting.SettingsValue;
                            }

                        }
                        //Here it saved either newly created section or updated one, with its newly created settings
                        Section.SaveSectionForGenerator(sp);
                    }

                    // This second save stores the page after the loop, including any
                    // ContentPageType change made for HTML sections.
                    CMS.Data.Entities.Page.SavePageForGenerator(p);
                }
            }
        }

        /// <summary>
        /// Checks if a Page of This type already exists.
        /// It will retrieve that Page (Update overriding previous content) or create a new Page if Not exists.
        /// </summary>
        /// <param name="siteId">Websites Id</param>
        /// <param name="pageType">Page Type</param>
        /// <param name="title">Title of the Page</param>
        /// <param name="masterPage">Template's Master Page name</param>
        protected Page CheckAndCreatePage(int siteId, PageType pageType, string pageAlias, string title, string masterPage, ContentPageType contentPageType = ContentPageType.Content)
        {
            // Looks for the page first by type, then by alias, and only then creates one, so each
            // call leaves a saved page of this type or alias.
            var p = CMS.Data.Entities.Page.GetPageByTypeNoCache(siteId, pageType);

            if (p == null)
            {
                // The alias match ignores case and may find a page of another type. The update
                // branch does not change PageType, so such a page keeps its old type.
                p = CMS.Data.Entities.Page.GetPagesBySiteNoCache(siteId).Where(p1 => p1.PageAlias.Equals(pageAlias, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            }

            // Only when neither lookup found a page is a new one built, with ShowInSitemap false
            // and Position 0.
            if (p == null)
            {
                p = new Page
                {
                    Title = title,
                    ShortDescription = title,
                    SiteId = siteId,
                    PageType = pageType,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PageAlias = pageAlias,
                    Position = 0,
                    ShowInSitemap = false,
                    ContentPageType = contentPageType,
                    Template = CurrentThemeTemplates.Where(b => b.BasePath.EndsWith(masterPage, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault()
                };

                // Saved at once so callers can clear and add sections on a stored page.
                p.Save();
            }
            else
            {
                //UPDATE EXISTING PAGE
                p.Theme = ""; //Deprecated version not needed
                // Only the alias, template, title and theme are updated. ShortDescription,
                // ContentPageType and the timestamps of an existing page are left as they were.
                p.PageAlias = pageAlias;
                p.Template = CurrentThemeTemplates.Where(b => b.BasePath.EndsWith(masterPage, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                p.Title = title;
                p.Save();
            }


            // Callers clear this page's sections and then rebuild them.
            return p;
        }

        #region Specific Page Creators

        /// <summary>
        /// Rebuilds the home page's sections in a fixed order. Only the featured and newest
        /// listings receive the areas filter; sold and under-contract listings get "".
        /// </summary>
        protected void RecreateHomePage(int siteId, string areas = "")
        {
            // The result is used without a null check, so this method relies on GetPageByType
            // returning a page object.
            var homePage = CMS.Data.Entities.Page.GetPageByType(siteId, ralmeVio.CMS.PageType.HomePage);

            //Clear Previous Generated Sections
            if (homePage.Id != 0)
                ClearSections(homePage);

            homePage.PageType = ralmeVio.CMS.PageType.HomePage;
            homePage.UpdateTimeStamp = DateTime.Now;
            homePage.Title = homePage.Title;
            homePage.ContentPageType = ContentPageType.TextPage;
            // The page is saved before sections are added, which is the same order CreatePage
            // uses.
            CMS.Data.Entities.Page.SavePageForGenerator(homePage);

            // The Add* calls below need a Sections collection to add to.
            if (homePage.Sections == null)
                homePage.Sections = new EntitySet<Section>();

            //Banner Advertisement Generation
            AddBannerAdvertise(homePage, 1, "BannerAdvertise");
            // Each helper gets its own placeholder id, so several sections can share position 1
            // without clashing.
            AddQSMin25(homePage, "QuickSearch");
            AddStaticHTML_Empty(homePage, 1, "WelcomeText","Welcome",true);
            AddHomeFeaturedListings(homePage, areas, 1,"OurListings");
            AddHomeSoldListings(homePage, "", 1,"SoldListings");
            AddHomeUnderContracts(homePage, "", 1,"UnderContract");
            // Uses the default placeholder "NewListings" and is skipped inside the helper if the
            // template lacks it.
            AddHomeNewestListings(homePage, areas, 1);
        }

        /// <summary>
        /// Recreates About US Page
        /// </summary>
        /// <param name="siteId">Site Id</param>
        protected void RecreateAboutPage(int siteId)
        {
            // This method and the other Recreate*Page methods below share one pattern. They look
            // the page up by type, pick the first theme template whose BasePath contains a master
            // name, and then either update and clear the existing page or create a new one before
            // adding sections.
            var aboutPage = CMS.Data.Entities.Page.GetPageByType(siteId, ralmeVio.CMS.PageType.AboutPage);

            // The first template whose path contains SecondaryContentMaster is used. The match is
            // case-sensitive, unlike the EndsWith match in CheckAndCreatePage.
            var template = CurrentThemeTemplates.Where(b => b.BasePath.Contains(SecondaryContentMaster)).FirstOrDefault();

            if (aboutPage != null)
            {
                //Update About Page
                aboutPage.PageType = ralmeVio.CMS.PageType.AboutPage;
                // An existing page is switched to the chosen template and saved before its
                // sections are cleared.
                aboutPage.Template = template;
                aboutPage.Theme = "";
                aboutPage.Save();

                ClearSections(aboutPage);
            }
            else
            {
                // A new page reads template.Id, so a template containing SecondaryContentMaster
                // must exist for this branch.
                aboutPage = new Page
                {
                    PageAlias = "about-us",
                    PageType = ralmeVio.CMS.PageType.AboutPage,
                    TemplateId = template.Id,
                    SiteId = siteId,
                    Title = "About Us",
                    ShortDescription = "About Us",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap=true
                    ,ContentPageType=ContentPageType.TextPage
                };
                aboutPage.Save();
            }


            // The page gets a single static HTML section in the "Right" placeholder.
            AddStaticHTML_Empty(aboutPage, 1, "Right", "About Us");
        }

        /// <summary>
        /// Recreates Email Template Page
        /// </summary>
        /// <param name="siteId">Site Id</param>
        protected void RecreateEmailTemplate(int siteId)
        {
            // Same update-or-create pattern as the About page, using EmailMaster as the template.
            var EmailTemplatePage = CMS.Data.Entities.Page.GetPageByType(siteId, ralmeVio.CMS.PageType.EmailTemplate);

            var template = CurrentThemeTemplates.Where(b => b.BasePath.Contains(EmailMaster)).FirstOrDefault();

            if (EmailTemplatePage != null)
            {
                //Update EmailTemplate Page
                EmailTemplatePage.PageType = ralmeVio.CMS.PageType.EmailTemplate;
                EmailTemplatePage.Template = template;
                EmailTemplatePage.Theme = "";
                EmailTemplatePage.Save();

                // After clearing, no sections are added back, so an existing email template page
                // ends with no sections.
                ClearSections(EmailTemplatePage);
            }
            else
            {
                // A new page reads template.Id, so a template containing EmailMaster must exist.
                EmailTemplatePage = new Page
                {
                    PageAlias = "email-template",
                    PageType = ralmeVio.CMS.PageType.EmailTemplate,
                    TemplateId = template.Id,
                    SiteId = siteId,
                    Title = "Email Template",
                    ShortDescription = "Email Template",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = true,
                    ContentPageType= ContentPageType.SimpleTextPage
                };
                EmailTemplatePage.Save();
            }


        }

        /// <summary>
        /// Rebuilds the team page on the SecondaryMaster template with a title and an agent
        /// directory.
        /// </summary>
        protected void RecreateAssociates(int siteId)
        {
            var page = CMS.Data.Entities.Page.GetPageByType(siteId, ralmeVio.CMS.PageType.AssociatesPage);

            var template = CurrentThemeTemplates.Where(b => b.BasePath.Contains(SecondaryMaster)).FirstOrDefault();

            if (page != null)
            {
                //Update Associates Page
                page.PageType = ralmeVio.CMS.PageType.AssociatesPage;
                page.Template = template;
                page.Theme = "";
                page.Save();

                ClearSections(page);
            }
            else
            {
                // A new page needs a template containing SecondaryMaster, because its Id is read
                // here.
                page = new Page
                {
                    PageAlias = "our-team",
                    PageType = ralmeVio.CMS.PageType.AssociatesPage,
                    TemplateId = template.Id,
                    SiteId = siteId,
                    Title = "Our Team",
                    ShortDescription = "Our Team",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = true,
                    ContentPageType = ContentPageType.SimpleTextPage
                };
                page.Save();
            }


            // The title goes at position 1 and the directory at position 2, so the title renders
            // first.
            AddPageTitle(page, 1, "Our Team");
            AddAgentDirectory(page, 2);
        }

        /// <summary>
        /// Recreates Agent Page
        /// </summary>
        /// <param name="siteId">Site Id</param>
        protected void RecreateAgentPage(int siteId)
        {
            // Rebuilds the agent page and then its listing details page at "agent/property".
            var agentsPage = CMS.Data.Entities.Page.GetPageByType(siteId, ralmeVio.CMS.PageType.AgentPage);

            var template = CurrentThemeTemplates.Where(b => b.BasePath.Contains(SecondaryContentMaster)).FirstOrDefault();

            if (agentsPage != null)
            {
                //Update Agent Page
                agentsPage.PageType = ralmeVio.CMS.PageType.AgentPage;
                agentsPage.Template = template;
                agentsPage.Theme = "";
                agentsPage.Save();

                ClearSections(agentsPage);
            }
            else
            {
                // A new agent page is kept out of the sitemap.
                agentsPage = new Page
                {
                    PageAlias = "agent",
                    PageType = ralmeVio.CMS.PageType.AgentPage,
                    TemplateId = template.Id,
                    SiteId = siteId,
                    Title = "Agent Page",
                    ShortDescription = "Agent Page",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.SimpleTextPage
                };
                agentsPage.Save();
            }


            AddAgentDetails(agentsPage);
            // The empty areas argument means no area filter on these search results.
            AddSearchResults(agentsPage, 2, "Right", "");
            // The details page is rebuilt on every agent page rebuild, through CheckAndCreatePage.
            RecreateAgentListingDetails(siteId);

        }
        
        protected void RecreateAgentListingDetails(int siteId)
        {
            // Finds or creates the details page by type or alias, then clears it so the two
            // sections below are not duplicated.
            var p = CheckAndCreatePage(siteId, PageType.AgentListingDetails, "agent/property", "Listing Details", SecondarySimpleMaster, ContentPageType.SimpleTextPage);
            ClearSections(p);

            // The map comes first at position 1, then the listing details at position 2.
            AddGoogleMap(p, 1);
            AddListingDetails(p, 2);
        }

        /// <summary>
        /// Rebuilds the DMCA page. Two DMCA-module sections are interleaved with the title and HTML
        /// sections.
        /// </summary>
        protected void RecreateDMCAPage(int siteId)
        {
            var DMCAPage = CMS.Data.Entities.Page.GetPageByType(siteId, PageType.DMCAPage);

            var template = CurrentThemeTemplates.Where(b => b.BasePath.Contains(SecondaryContentMaster)).FirstOrDefault();

            // An existing page is updated and cleared; otherwise a new page is built from the
            // template's Id.
            if (DMCAPage != null)
            {
                //Update DMCA Page
                DMCAPage.PageType = PageType.DMCAPage;
                DMCAPage.Template = template;
                DMCAPage.Theme = "";
                DMCAPage.Save();

                ClearSections(DMCAPage);
            }
            else
            {
                DMCAPage = new Page
                {
                    PageAlias = "DMCA",
                    PageType = PageType.DMCAPage,
                    TemplateId = template.Id,
                    SiteId = siteId,
                    Title = "DMCA Notice",
                    ShortDescription = "DMCA Notice",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.TextPage
                };
                DMCAPage.Save();
            }


            // Positions give the order in "Right": title 1, DMCA top 2, static HTML 3, DMCA bottom
            // 4.
            AddPageTitle(DMCAPage, 1, "DMCA Notice");
            AddStaticHTML_Empty(DMCAPage, 3, "Right", "DMCA");

            //Add Static DMCA Content

            var pph = DMCAPage.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == "Right").FirstOrDefault();
            // Without a "Right" placeholder, only the title and static HTML are added, but the
            // page is still saved below.
            if (pph != null)
            {
                // The module type is the first one whose name contains "DMCA". Its Id is read
                // below, so such a module must exist.
                ModuleType mt = ModuleType.AllModuleType().Where(_ => _.Name.Contains("DMCA"))
                            .FirstOrDefault();

                Section spDMCA_Top = new Section
                {
                    Title = "DMCA Content Top",
                    ModuleTypeId = mt.Id,
                    ShowTitle = false,
                    Position = 2,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PlaceHolderId = pph.Id
                };

                // This setting names which DMCA content block the section shows. Unlike in
                // AddHomeNewestListings, SectionId is not set here.
                spDMCA_Top.Settings.Add(new Setting { Key = "DMCA_Content_Setting", Value = "DMCA_Content_Top" });




                Section spDMCA_Bottom = new Section
                {
                    Title = "DMCA Content Bottom",
                    ModuleTypeId = mt.Id,
                    ShowTitle = false,
                    Position = 4,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PlaceHolderId = pph.Id
                };

                // Same key as the top section; only the value tells the two sections apart.
                spDMCA_Bottom.Settings.Add(new Setting { Key = "DMCA_Content_Setting", Value = "DMCA_Content_Bottom" });


                // Both sections are added through the page's collection and stored by the page
                // save at the end of the method.
                DMCAPage.Sections.Add(spDMCA_Top);
                DMCAPage.Sections.Add(spDMCA_Bottom);
            }



            // Saves the page in every case, including when no placeholder was found and no DMCA
            // sections were added.
            DMCAPage.Save();
        }

        /// <summary>
        /// Builds an open-house index page and its details page, clearing each before adding
        /// sections.
        /// </summary>
        protected void RecreateOpenHouseListings(int siteId)
        {
            //Index
            var p = CheckAndCreatePage(siteId, PageType.OpenHouses, "open-houses", "Open Houses", SecondaryRightMenuMaster, ContentPageType.ListingsIndex);
            ClearSections(p);

            // The question form goes in "RightMenuForm" and the static HTML in "Right", so both
            // can use position 1.
            AddQuestionForm(p, 1, "Question Form", "RightMenuForm");
            AddStaticHTML_Empty(p, 1, "Right", "Open Houses");
            // The search sections fill positions 2 to 6 in "Right", in page order.
            AddQSHorizontalNoTowns(p, 2, "Right");
            AddGoogleMapSearchResults(p, 3);
            AddSearchCriteriaWithSort(p, 4, "Right", "");
            AddSearchResults(p, 5, "Right","");
            AddStratusDisclaimer(p, 6, "Right");
            // Position 99 places the meta section after every other section in "Right".
            AddPageMeta(p, "Open Houses", "", "", 99, "Right");

            //Listing Details
            var p2 = CheckAndCreatePage(siteId, PageType.OpenHouseListingDetails, "open-houses/property", "Open House Details", SecondarySimpleMaster, ContentPageType.SimpleTextPage);
            // Cleared before the map and details sections are added, so rebuilding does not
            // duplicate them.
            ClearSections(p2);

            AddGoogleMap(p2, 1);
            AddListingDetails(p2, 2);
        }

        /// <summary>
        /// Same layout as the open-house pages, with rental types and aliases.
        /// </summary>
        protected void RecreateRentalListings(int siteId)
        {
            //Index
            var p = CheckAndCreatePage(siteId, PageType.RentalIndex, "rental-listings", "Rental Listings", SecondaryRightMenuMaster, ContentPageType.ListingsIndex);
            ClearSections(p);

            AddQuestionForm(p, 1, "Question Form", "RightMenuForm");
            AddStaticHTML_Empty(p, 1, "Right", "Rental Listings");
            AddQSHorizontalNoTowns(p, 2, "Right");
            AddGoogleMapSearchResults(p, 3);
            AddSearchCriteriaWithSort(p, 4, "Right", "");
            AddSearchResults(p, 5, "Right","");
            AddStratusDisclaimer(p, 6, "Right");
            // Position 99 again places the meta section last in "Right".
            AddPageMeta(p, "Rental Listings", "", "", 99, "Right");

            //Listing Details
            var p2 = CheckAndCreatePage(siteId, PageType.RentalListingDetails, "rental-listings/property", "Rental Listing Details", SecondarySimpleMaster, ContentPageType.SimpleTextPage);
            ClearSections(p2);

            AddGoogleMap(p2, 1);
            AddListingDetails(p2, 2);
        }

        /// <summary>
        /// Same layout as the other listing indexes. The areas filter reaches the search criteria,
        /// the search results and the details page.
        /// </summary>
        protected void RecreateNewestListings(int siteId, string areas = "")
        {
            //Index
            var p = CheckAndCreatePage(siteId, PageType.NewListings, "newest-listings", "Newest Listings", SecondaryRightMenuMaster, ContentPageType.ListingsIndex);
            ClearSections(p);

            AddQuestionForm(p, 1, "Question Form", "RightMenuForm");
            AddStaticHTML_Empty(p, 1, "Right", "Newest Listings");
            AddQSHorizontalNoTowns(p, 2, "Right");
            AddGoogleMapSearchResults(p, 3);
            // The same areas value goes to both criteria and results, so the two sections share
            // one filter.
            AddSearchCriteriaWithSort(p, 4, "Right", areas);
            AddSearchResults(p, 5, "Right", areas);
            AddStratusDisclaimer(p, 6, "Right");
            AddPageMeta(p, "Newest Listings", "", "", 99, "Right");

            //Listing Details
            var p2 = CheckAndCreatePage(siteId, PageType.NewListingsDetails, "newest-listings/property", "Newest Listing Details", SecondarySimpleMaster, ContentPageType.SimpleTextPage);
            ClearSections(p2);

            AddGoogleMap(p2, 1);
            // Only this details page receives areas; the other listing detail pages get no areas
            // argument.
            AddListingDetails(p2, 2, areas);
        }

        /// <summary>
        /// Same layout as the other listing indexes, with sold types and aliases and no area
        /// filter.
        /// </summary>
        protected void RecreateSoldListings(int siteId)
        {
            //Index
            var p = CheckAndCreatePage(siteId, PageType.SoldListings, "sold-listings", "Sold Listings", SecondaryRightMenuMaster, ContentPageType.ListingsIndex);
            ClearSections(p);

            AddQuestionForm(p, 1, "Question Form", "RightMenuForm");
            AddStaticHTML_Empty(p, 1, "Right", "Sold Listings");
            AddQSHorizontalNoTowns(p, 2, "Right");
            AddGoogleMapSearchResults(p, 3);
            AddSearchCriteriaWithSort(p, 4, "Right", "");
            AddSearchResults(p, 5, "Right", "");
            AddStratusDisclaimer(p, 6, "Right");
            AddPageMeta(p, "Sold Listings", "", "", 99, "Right");

            //Listing Details
            var p2 = CheckAndCreatePage(siteId, PageType.SoldListingsDetails, "sold-listings/property", "Sold Listing Details", SecondarySimpleMaster, ContentPageType.SimpleTextPage);
            ClearSections(p2);

            AddGoogleMap(p2, 1);
            // The listing details go at position 2, after the map.
            AddListingDetails(p2, 2);
        }

        #endregion

        #endregion
    }
}
