/*
 * Builds page content by attaching preconfigured sections to a Page's template placeholders and
 * then persisting the page. Each helper looks up a placeholder by its ContentPlaceHolderId and
 * builds a Section with a fixed title and module type. Some helpers also attach Setting entries,
 * and some save Category or SearchExpression records whose Ids those settings store. Each helper
 * then adds the section to page.Sections and calls page.Save(). The helpers share no state beyond
 * the page passed in, so the caller decides which sections a page gets, in what order, and where
 * they go through the position and placeholder arguments.
 */
using System;
using System.Linq;
using System.Web;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.Web;

namespace ralmeVio.Web
{
    public partial class GeneratorUI : WebsitesAdminBase
    {
        /// <summary>
        /// Each Add helper finds the named placeholder in the page's template and appends one
        /// section there; calling a helper twice adds a duplicate section.
        /// </summary>
        protected void AddAgentPicks(Page page)
        {
            // The match is on the template's ContentPlaceHolderId text, not on the placeholder's
            // Id. If several placeholders share that text, FirstOrDefault takes the first; if none
            // does, it yields null. page.Template must be set, or reading PlaceHolders throws a
            // NullReferenceException before anything is added.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == "Content").FirstOrDefault();
            if (content != null)
            {
                // Position is always 1 here, whatever sections the placeholder already holds.
                // InsertTimeStamp and UpdateTimeStamp each read DateTime.Now separately, so the
                // two can differ by a few ticks.
                page.Sections.Add(new Section { Title = "Agent Picks", ModuleTypeId = 253, ShowTitle = false, Position = 1, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id });
            }
            // The page is saved even when the template has no matching placeholder, so the call
            // still succeeds and simply adds no section.
            page.Save();
        }

        /// <summary>
        /// Both the slot and the ordering can be redirected by the caller. With the defaults, the
        /// section lands in "Right" at position 1.
        /// </summary>
        protected void AddUnsubscribe(Page page, int position = 1, string contentPlaceHolderId = "Right")
        {
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();
            if (content != null)
            {
                // position is stored exactly as passed, with no range check, so zero or negative
                // values reach the section unchanged.
                page.Sections.Add(new Section { Title = "My Account Unsubscribe", ModuleTypeId = 281, ShowTitle = false, Position = position, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id });
            }
            page.Save();
        }

        protected void AddSavedListings(Page page)
        {
            // Same lookup-add-save pattern as AddAgentPicks, targeting the "Content" placeholder
            // with a different module type.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == "Content").FirstOrDefault();
            if (content != null)
            {
                page.Sections.Add(new Section { Title = "Saved Listings", ModuleTypeId = 261, ShowTitle = false, Position = 1, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id });
            }
            page.Save();
        }

        protected void AddNotifications(Page page)
        {
            // Also targets "Content" at position 1, so calling this together with AddAgentPicks or
            // AddSavedListings gives several sections sharing position 1 in one placeholder.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == "Content").FirstOrDefault();
            if (content != null)
            {
                page.Sections.Add(new Section { Title = "Notifications", ModuleTypeId = 260, ShowTitle = false, Position = 1, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id });
            }
            page.Save();
        }

        protected void AddSignup(Page page)
        {
            // The placeholder is fixed to "Right" here, whereas AddUnsubscribe lets the caller
            // pick both placeholder and position.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == "Right").FirstOrDefault();
            if (content != null)
            {
                page.Sections.Add(new Section { Title = "My Account Signup", ModuleTypeId = 257, ShowTitle = false, Position = 1, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id });
            }
            page.Save();
        }

        protected void AddBuyersEdit(Page page, string contentPlaceHolderId = "Content")
        {
            // The caller can choose the placeholder, but the position is still fixed at 1.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();
            if (content != null)
            {
                page.Sections.Add(new Section { Title = "Edit Preferences", ModuleTypeId = 254, ShowTitle = false, Position = 1, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id });
            }
            page.Save();
        }

        protected void AddWelcomeText(Page page)
        {
            // The StaticHtml is built only inside the null check, so a template without
            // "WelcomeText" gets neither the section nor the HTML record.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == "WelcomeText").FirstOrDefault();
            if (content != null)
            {
                // The welcome HTML is stored as a new StaticHtml owned by this section, so each
                // call creates a separate copy rather than sharing one.
                page.Sections.Add(new Section { Title = "Welcome Text", ModuleTypeId = 252, ShowTitle = false, Position = 1, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id, StaticHtml = new StaticHtml { Content = @"<h2>Welcome to Your Customized Homepage</h2>  
                                    <p>We have built this customized site to make it easier for you to find your dream home or investment property.</p>  
                                    <p><strong>This site has many useful tools:</strong></p>  
                                    <ul style='margin-top: 0px'>      
                                        <li>Save search criteria</li>      
                                        <li>Save properties that interest you</li>      
                                        <li>Set up automatic notifications</li>  
                                    </ul>  
                                    <p>Our site can easily update you via email with new listings that match your search criteria.</p>", Name = "Buyers My Account Welcome", InsertDate = DateTime.Now, LastUpdated = DateTime.Now, AuthorId = 1, ModifierId = 1 } });
            }
            // The StaticHtml travels with the section, so this single save is the only persistence
            // call for both.
            page.Save();
        }

        protected void AddQSMin25(Page page, string ContentPlaceHolderId = "QuickSearch")
        {
            // The lookup always uses "QuickSearch"; the ContentPlaceHolderId argument has no
            // effect on which placeholder is used.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == "QuickSearch").FirstOrDefault();
            if (content != null)
            {
                // No settings are attached, so this section carries only the fields set on the
                // Section itself.
                page.Sections.Add(new Section { Title = "Quick Search", ModuleTypeId = 241, ShowTitle = false, Position = 1, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id });
            }
            page.Save();
        }

        protected void AddQSHorizontalNoTowns(Page page, int position = 1, string contentPlaceHolderId = "Content")
        {
            // The default target is "Content" at position 1; both can be overridden by the caller.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();
            if (content != null)
            {
                // Every setting added below copies section.Id into SectionId and stores its value
                // as a string, e.g. "true", "false" or "1".
                Section section = new Section { Title = "Quick Search", ModuleTypeId = 240, ShowTitle = false, Position = position, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id };
                // Settings are keyed by section.Id before the section is added to the page and
                // saved, so the Id read here may not yet be final; the page save is relied on to
                // tie the settings to the section.
                if (page.PageType == PageType.ADVANCED_SEARCH || page.PageType == PageType.SAVED_SEARCH) //ShowQuickSearchExpanded
                    section.Settings.Add(new Setting {Key = "ShowQuickSearchExpanded", Value = "false", SectionId = section.Id});

                // Homepage and the search pages get opposite ShowQuickSearchExpanded values; any
                // other page type gets no setting at all and falls back to the module's default.
                if (page.PageType == PageType.HOMEPAGE) //ShowQuickSearchExpanded
                    section.Settings.Add(new Setting { Key = "ShowQuickSearchExpanded", Value = "true", SectionId = section.Id });
                
                //Enable HasMlsIdSearch
                if (page.PageType == PageType.ADVANCED_SEARCH || page.PageType == PageType.SAVED_SEARCH || page.PageType == PageType.MY_ACCOUNT_EDIT_PREFERENCES)
                {
                    // Trace by page type: HOMEPAGE gets ShowQuickSearchExpanded=true only.
                    // ADVANCED_SEARCH or SAVED_SEARCH gets ShowQuickSearchExpanded=false plus
                    // HasMlsIdSearch=true. MY_ACCOUNT_EDIT_PREFERENCES gets HasMlsIdSearch,
                    // IsMyAccountSearchEdit and SearchInSamePage, three settings in all.
                    section.Settings.Add(new Setting { Key = "HasMlsIdSearch", Value = "true", SectionId = section.Id });
                }

                // Only the edit-preferences page searches in place and marks the search as a My
                // Account edit; these two settings are added together.
                if (page.PageType == PageType.MY_ACCOUNT_EDIT_PREFERENCES) //IsMyAccountSearchEdit
                {
                    section.Settings.Add(new Setting { Key = "IsMyAccountSearchEdit", Value = "true", SectionId = section.Id });
                    // SearchInSamePage is stored as "1" while the neighbouring flags use "true";
                    // each key keeps its own value format, so copy it as written.
                    section.Settings.Add(new Setting { Key = "SearchInSamePage", Value = "1", SectionId = section.Id });
                }

                // The section is added only after all of its settings are attached. If the
                // placeholder is missing, none of those settings are created.
                page.Sections.Add(section);

            }
            // A single save persists the new section and its settings together with the page.
            page.Save();
        }

        protected void AddRecentActivity(Page page)
        {
            // The section titled "Recent Activity" goes into the placeholder named
            // "FeaturedProperties"; a template without that name gets no section.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == "FeaturedProperties").FirstOrDefault();
            if (content != null)
            {
                page.Sections.Add(new Section { Title = "Recent Activity", ModuleTypeId = 256, ShowTitle = false, Position = 1, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id });
            }
            page.Save();
        }

        protected void AddBuyerWelcome(Page page)
        {
            // Looks in "WelcomeBox", which is a different placeholder from the "WelcomeText" one
            // that AddWelcomeText uses.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == "WelcomeBox").FirstOrDefault();
            if (content != null)
            {
                page.Sections.Add(new Section { Title = "Buyers Welcome", ModuleTypeId = 259, ShowTitle = false, Position = 1, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id });
            }
            page.Save();
        }

        protected void AddBuyerTabs(Page page)
        {
            // Targets the "Tabs" placeholder with a fixed position of 1.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == "Tabs").FirstOrDefault();
            if (content != null)
            {
                page.Sections.Add(new Section { Title = "Buyers Tabs", ModuleTypeId = 258, ShowTitle = false, Position = 1, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id });
            }
            page.Save();
        }

        protected void AddBannerAdvertise(Page page, int position = 1, string contentPlaceHolderId = "BannerAdvertise")
        {
            // Defaults to the "BannerAdvertise" placeholder at position 1. The category and
            // expression below are created only when that placeholder exists.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();
            if(content != null)
            {
                // The Section object is built first but added to the page only after its Category,
                // SearchExpression and settings are in place.
                Section section = new Section { Title = "Homepage Banner", ModuleTypeId = 142, ShowTitle = false, Position = position, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id };
                // SiteID comes from page.SiteId, so the category belongs to the page's own site;
                // it is not shown on admin pages.
                var category = new Category
                               {
                                   Name = "Homepage Banner",
                                   ParentCategoryID = 72,
                                   Weight = 1,                                   
                                   IsAdminPageCategory = false,
                                   SiteID = page.SiteId
                               };
                // The banner category is created per site under parent category 72, and calling
                // this method again creates another category with the same name.
                category.SaveOrUpdate();
                // The expression embeds category.Id, so the category must already be saved; for Id
                // 500 it reads ((CategoryID@Equal@500)And(Picture@NotEqual@NULL)), showing only
                // pictured items of this category.
                SearchExpression searchExpression = new SearchExpression { Expression = string.Format(@"((CategoryID@Equal@{0})And(Picture@NotEqual@NULL))", category.Id) };
                // This expression is persisted by its own Save call here, before page.Save() runs
                // at the end of the method.
                searchExpression.Save();
                // The banner settings are plain string pairs, so numbers such as 671 and 1920 are
                // stored as text.
                section.Settings.Add(new Setting { Key = "FeaturedTypesSupported", Value = "1", SectionId = section.Id });
                // SlideShowHeight and SlideShowWidth describe a 1920 by 671 banner; the parameters
                // XML below repeats these sizes.
                section.Settings.Add(new Setting { Key = "SlideShowHeight", Value = "671", SectionId = section.Id });
                section.Settings.Add(new Setting { Key = "SlideShowWidth", Value = "1920", SectionId = section.Id });
                // SlideShowType "Fade" is stored as given, with no check against a list of allowed
                // types.
                section.Settings.Add(new Setting { Key = "SlideShowType", Value = "Fade", SectionId = section.Id });
                // The parameters keep stageHeight and thumbBackgroundHeight at 671 and width at
                // 1920, matching SlideShowHeight and SlideShowWidth above; change them together.
                section.Settings.Add(new Setting { Key = "SlideShowParams", Value = "<slideshow><parameters proxy='{1}/imageProxy.ashx' stageHeight='671' thumbBackgroundWidth='1920' thumbBackgroundHeight='671' thumbScale='0' thumbPadding='0' autoSlideShowSpeed='5' bgColor='transparent' bgOpacity='0' captionSize='14' captionColor='444444' captionAlign='center' thumbPaddingTop='0' thumbPaddingBottom='0' thumbBackgroundColor='transparent' thumbBackgroundOpacity='0' thumbRollOverOpacity='95' initFadeInSpeed='50' initFadeOutSpeed='40' /></slideshow>", SectionId = section.Id });
                // The setting stores the saved expression's Id, so this must follow
                // searchExpression.Save(); an unsaved expression would give no usable Id.
                section.Settings.Add(new Setting { Key = "FeaturedLinks", Value = searchExpression.Id.ToString(), SectionId = section.Id });
                // The section joins the page's sections only after FeaturedLinks has been set, so
                // its settings are complete when the page is saved.
                page.Sections.Add(section);
            }
            // The page is saved even without the placeholder, but then no category or expression
            // has been created.
            page.Save();
        }

        protected void AddHomeFeaturedListings(Page page, string areas = "", int position = 1, string contentPlaceHolderId = "OurListings")
        {
            // An empty or null areas (IsNullOrEmpty treats both alike) keeps the plain site
            // criteria, and "OurListings" is the default target.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();
            if (content != null)
            {
                // Featured, sold and under-contract showcases share module type 59 and differ in
                // their criteria expressions and DetailsPage targets.
                Section section = new Section { Title = "Featured Listings", ModuleTypeId = 59, ShowTitle = false, Position = position, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id };
                // These five settings are identical across the featured, sold and under-contract
                // helpers, except that DetailsPage differs in each.
                section.Settings.Add(new Setting { Key = "FeaturedTypesSupported", Value = "1", SectionId = section.Id });
                section.Settings.Add(new Setting { Key = "FeaturedListingsType", Value = "1", SectionId = section.Id });
                section.Settings.Add(new Setting { Key = "FeaturedListingsSelection", Value = "true", SectionId = section.Id });
                section.Settings.Add(new Setting { Key = "MaxFeaturedListingsNumber", Value = "6", SectionId = section.Id });
                section.Settings.Add(new Setting { Key = "DetailsPage", Value = "163", SectionId = section.Id });
                // ShowWebsiteListingsFirst is turned on only when areas are given, matching the
                // widened WebsiteListings expression below.
                if (!string.IsNullOrEmpty(areas))
                    section.Settings.Add(new Setting { Key = "ShowWebsiteListingsFirst", Value = "On", SectionId = section.Id });
                // This expression filters on active status only, with no photo requirement, unlike
                // the WebsiteListings expression built below.
                SearchExpression featuredListings = new SearchExpression { Expression = "(Status@Equal@Active)" };
                featuredListings.Save();
                // Must follow featuredListings.Save(), since the setting stores that record's Id.
                section.Settings.Add(new Setting { Key = "FeaturedListings", Value = featuredListings.Id.ToString(), SectionId = section.Id });
                // The site's AdminEditListings setting is spliced in as a ready-made
                // sub-expression, so it must itself be a well-formed parenthesised expression or
                // the saved criteria will not parse.
                string exp = string.Format(@"(((Status@Equal@Active)And(WithPhotos@Equal@True))And{0})", Setting.SiteSettings(page.SiteId).Key("AdminEditListings"));
                // With areas, say "Salem", the site's listings are widened to (AdminEditListings
                // Or (AuxCity@In@Salem)), still limited to active listings with photos; areas is
                // inserted as given, with no escaping.
                if (!string.IsNullOrEmpty(areas))
                    exp =
                        string.Format(
                            @"(((Status@Equal@Active)And(WithPhotos@Equal@True))And({0}Or(AuxCity@In@{1})))",
                            Setting.SiteSettings(page.SiteId).Key("AdminEditListings"), areas);
                // With AdminEditListings set to (MlsId@In@1) and no areas, exp becomes
                // (((Status@Equal@Active)And(WithPhotos@Equal@True))And(MlsId@In@1)).
                SearchExpression listingsExpression = new SearchExpression { Expression = exp };
                listingsExpression.Save();
                // Stores the Id saved on the line above, as with FeaturedListings.
                section.Settings.Add(new Setting { Key = "WebsiteListings", Value = listingsExpression.Id.ToString(), SectionId = section.Id });
                page.Sections.Add(section);
                // Unlike most helpers here, the featured, sold and under-contract helpers save the
                // page only when the placeholder exists; a missing placeholder leaves the page
                // untouched.
                page.Save();
            }
        }

        protected void AddHomeSoldListings(Page page, string areas = "", int position = 1, string contentPlaceHolderId = "SoldListings")
        {
            // Follows the featured helper's shape, with Sold in place of Active. It adds a
            // DefaultCriteria setting, and its website criteria carry no status or photo filter of
            // their own.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();
            if (content != null)
            {
                Section section = new Section { Title = "Sold Listings", ModuleTypeId = 59, ShowTitle = false, Position = position, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id };
                section.Settings.Add(new Setting { Key = "FeaturedTypesSupported", Value = "1", SectionId = section.Id });
                section.Settings.Add(new Setting { Key = "FeaturedListingsType", Value = "1", SectionId = section.Id });
                section.Settings.Add(new Setting { Key = "FeaturedListingsSelection", Value = "true", SectionId = section.Id });
                section.Settings.Add(new Setting { Key = "MaxFeaturedListingsNumber", Value = "6", SectionId = section.Id });
                // DetailsPage differs from the featured helper's 163; the three showcase helpers
                // each point to their own value.
                section.Settings.Add(new Setting { Key = "DetailsPage", Value = "160", SectionId = section.Id });
                // featured listings
                SearchExpression featuredListings = new SearchExpression { Expression = "(Status@Equal@Sold)" };
                // Saved first so its Id can be written into the FeaturedListings setting.
                featuredListings.Save();
                section.Settings.Add(new Setting { Key = "FeaturedListings", Value = featuredListings.Id.ToString(), SectionId = section.Id });
                // default listings
                SearchExpression defaultListings = new SearchExpression { Expression = "((MlsId@In@1)And(Status@Equal@Sold))" };
                // The default criteria pair Sold status with MlsId@In@1, and DefaultCriteria
                // stores the Id of this saved record.
                defaultListings.Save();
                section.Settings.Add(new Setting { Key = "DefaultCriteria", Value = defaultListings.Id.ToString(), SectionId = section.Id });
                // website listings
                SearchExpression listingsExpression = new SearchExpression { Expression = string.Format(@"{0}", Setting.SiteSettings(page.SiteId).Key("AdminEditListings")) };
                listingsExpression.Save();
                section.Settings.Add(new Setting { Key = "WebsiteListings", Value = listingsExpression.Id.ToString(), SectionId = section.Id });
                page.Sections.Add(section);
                // As in the featured helper, this save sits inside the null check, so a missing
                // placeholder saves nothing at all.
                page.Save();
            }
        }

        protected void AddHomeUnderContracts(Page page, string areas = "", int position = 1, string contentPlaceHolderId = "UnderContract")
        {
            // The default target is "UnderContract"; everything else mirrors AddHomeSoldListings.
            PlaceHolder content = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();
            if (content != null)
            {
                // Uses module type 59 again, so the showcase kind is set only by the expressions
                // and DetailsPage below.
                Section section = new Section { Title = "Under Contract", ModuleTypeId = 59, ShowTitle = false, Position = position, InsertTimeStamp = DateTime.Now, UpdateTimeStamp = DateTime.Now, PlaceHolderId = content.Id };
                section.Settings.Add(new Setting { Key = "FeaturedTypesSupported", Value = "1", SectionId = section.Id });
                section.Settings.Add(new Setting { Key = "FeaturedListingsType", Value = "1", SectionId = section.Id });
                section.Settings.Add(new Setting { Key = "FeaturedListingsSelection", Value = "true", SectionId = section.Id });
                section.Settings.Add(new Setting { Key = "MaxFeaturedListingsNumber", Value = "6", SectionId = section.Id });
                // DetailsPage 183 is this helper's own target, different from the featured and
                // sold ones.
                section.Settings.Add(new Setting { Key = "DetailsPage", Value = "183", SectionId = section.Id });
                // featured listings
                SearchExpression featuredListings = new SearchExpression { Expression = "(Status@Equal@UnderContract)" };
                // The featured criteria match UnderContract status only, written in the same form
                // as the Sold and Active expressions.
                featuredListings.Save();
                section.Settings.Add(new Setting { Key = "FeaturedListings", Value = featuredListings.Id.ToString(), SectionId = section.Id });
                // default listings
                SearchExpression defaultListings = new SearchExpression { Expression = "((MlsId@In@1)And(Status@Equal@UnderContract))" };
                // The default criteria combine MlsId@In@1 with UnderContract status, the same
                // pattern the sold helper uses with Sold.
                defaultListings.Save();
                section.Settings.Add(new Setting { Key = "DefaultCriteria", Value = defaultListings.Id.ToString(), SectionId = section.Id });
                // website listings
                SearchExpression listingsExpression = new SearchExpression { Expression = string.Format(@"{0}", Setting.SiteSettings(page.SiteId).Key("AdminEditListings")) };
                // Saves the site's AdminEditListings text as it stands, so sold and under-contract
                // sections get identical website criteria.
                listingsExpression.Save();
                section.Settings.Add(new Setting { Key = "WebsiteListings", Value = listingsExpression.Id.ToString(), SectionId = section.Id });
                page.Sections.Add(section);
                // The page is saved only when the placeholder was found; otherwise the page and
                // the database are left as they were.
                page.Save();
            }
        }
    }
}
