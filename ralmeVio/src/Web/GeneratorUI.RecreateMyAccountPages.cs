/*
 * Rebuilds a site's listing, print, contact and buyer account pages for the current theme, with
 * one protected method per page or small group of pages, each keyed by a site id. The listing
 * methods get their pages from CheckAndCreatePage. The others look a page up by PageType, some
 * with a second fallback type, then either point it at a theme template and save it, or build and
 * save a new CmsPage. The template is the first entry in CurrentThemeTemplates whose BasePath
 * contains a given master path. In every method the section calls come only after the page is in
 * hand, in a fixed order with explicit positions wherever the helper takes one.
 */
using System;
using System.Web;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Web;
using CmsPage = ralmeVio.CMS.Data.Entities.Page;

namespace ralmeVio.Web
{
    public partial class GeneratorUI : WebsitesAdminBase
    {
        /// <summary>
        /// Sets up the under-contract pages as a pair: a listings page at alias "under-contract"
        /// and a details page at "under-contract/property", whose alias nests under the listing
        /// alias. Unlike RecreateListings, the listing page gets a static HTML block headed "Under
        /// Contract" before the search form. Every later section therefore sits one position lower:
        /// quick search 2, map 3, criteria 4, results 5, disclaimer 6.
        /// </summary>
        protected void RecreateUnderContractListings(int siteId)
        {
            // CheckAndCreatePage receives the page type, alias, title, master and, for this page,
            // ContentPageType.Listings; the page it returns is the target of every section call
            // below.
            var lisiting_page = CheckAndCreatePage(siteId, PageType.SavedSearchListings, "under-contract", "Under Contract",
                SecondaryRightMenuMaster, ContentPageType.Listings);
            // ClearSections is called on the returned page before any Add call; keep it first,
            // since the Add calls that follow are what fill the page on this run.
            ClearSections(lisiting_page);

            // AddQuestionForm and the static HTML block below both receive position 1; they differ
            // in the last argument ("RightMenuForm" against "Right"), the slot the other section
            // calls use for a zone name.
            AddQuestionForm(lisiting_page,1, "Question Form", "RightMenuForm");
            AddStaticHTML_Empty(lisiting_page, 1, "Right", "Under Contract", true);
            AddQSHorizontalNoTowns(lisiting_page, 2, "Right");
            // AddGoogleMapSearchResults takes no zone argument, only the position 3 that places it
            // between the quick search at 2 and the sort criteria at 4.
            AddGoogleMapSearchResults(lisiting_page, 3);
            AddSearchCriteriaWithSort(lisiting_page, 4, "Right");
            AddSearchResults(lisiting_page, 5, "Right");
            AddStratusDisclaimer(lisiting_page, 6, "Right");
            AddPageMeta(lisiting_page, "Under Contract Listings", "", "", 99, "Right");            

            //And property details
            var details_page = CheckAndCreatePage(siteId, PageType.SavedSearchListingDetails, "under-contract/property", "Under Contract Details",
                SecondarySimpleMaster);
            // The details page uses SecondarySimpleMaster and passes no ContentPageType; its two
            // sections (map 1, details 2) take no zone, and the empty string given to
            // AddListingDetails fills the same slot RecreateFeaturedListings fills with its areas
            // value.
            ClearSections(details_page);
            AddGoogleMap(details_page, 1);
            AddListingDetails(details_page, 2, "");
        }

        /// <summary>
        /// Builds three pages in sequence: advanced search at alias "search", search results at
        /// "properties" and the property details page at "property". None of these three
        /// CheckAndCreatePage calls passes a ContentPageType, unlike the under-contract and
        /// featured listing pages.
        /// </summary>
        protected void RecreateListings(int siteId)
        {
            var advanced_search = CheckAndCreatePage(siteId, PageType.PropertyAdvSearch, "search", "Advanced Search",
                SecondaryMaster);
            ClearSections(advanced_search);
            // Advanced search gets only a title at position 1 and the horizontal quick search at
            // 2, both in the "Right" zone.
            AddPageTitle(advanced_search, 1, "Advanced Search", "Right");           
            AddQSHorizontalNoTowns(advanced_search,2,"Right");            

            //and properties list
            var lisiting_page = CheckAndCreatePage(siteId, PageType.PropertyListings, "properties", "Search Results",
                SecondaryRightMenuMaster);
            ClearSections(lisiting_page);

            // Here the question form and the quick search both get position 1 and there is no
            // static heading block. The map, criteria, results and disclaimer therefore sit at 2
            // to 5, one lower than on the under-contract and featured pages.
            AddQuestionForm(lisiting_page,1, "Question Form", "RightMenuForm");
            AddQSHorizontalNoTowns(lisiting_page, 1, "Right");
            AddGoogleMapSearchResults(lisiting_page, 2);
            AddSearchCriteriaWithSort(lisiting_page, 3,"Right");
            AddSearchResults(lisiting_page, 4,"Right");            
            AddStratusDisclaimer(lisiting_page, 5,"Right");
            AddPageMeta(lisiting_page, "Search Results", "", "", 99,"Right");

            //And property details
            var details_page = CheckAndCreatePage(siteId, PageType.PropertyDetails, "property", "Listing Details",
                SecondarySimpleMaster);
            ClearSections(details_page);
            AddGoogleMap(details_page, 1);
            AddListingDetails(details_page, 2, "");
        }

        /// <summary>
        /// Same layout as the under-contract pair, at aliases "featured-listings" and
        /// "featured-listings/property" and with the AgentPicks page types. The areas string, empty
        /// by default, is passed unchanged to the sort criteria, search results and listing details
        /// calls. When the caller omits it, those three calls receive "" exactly as the other
        /// listing methods pass it.
        /// </summary>
        protected void RecreateFeaturedListings(int siteId, string areas = "")
        {            
            var lisiting_page = CheckAndCreatePage(siteId, PageType.AgentPicks, "featured-listings", "Featured Listings",
                SecondaryRightMenuMaster, ContentPageType.Listings);
            ClearSections(lisiting_page);

            AddQuestionForm(lisiting_page,1, "Question Form", "RightMenuForm");

            AddStaticHTML_Empty(lisiting_page, 1, "Right", "Featured Listings", true);
            AddQSHorizontalNoTowns(lisiting_page, 2, "Right");
            AddGoogleMapSearchResults(lisiting_page, 3);
            // Passing areas both here and to AddSearchResults means the criteria and the results
            // on this page are built from the same value.
            AddSearchCriteriaWithSort(lisiting_page, 4, "Right", areas);
            AddSearchResults(lisiting_page, 5, "Right", areas);
            AddStratusDisclaimer(lisiting_page, 6, "Right");
            AddPageMeta(lisiting_page, "Featured Listings", "", "", 99, "Right");

            //And property details
            var details_page = CheckAndCreatePage(siteId, PageType.AgentPicksListingDetails, "featured-listings/property", "Featured Listing Details",
                SecondarySimpleMaster);
            ClearSections(details_page);
            AddGoogleMap(details_page, 1);
            AddListingDetails(details_page, 2, areas);
        }

        /// <summary>
        /// Recreates the print flyer page without CheckAndCreatePage. It looks the page up by
        /// PageType.PrintPropertyPage and either re-points the existing page or creates one with
        /// the popup master template. It then adds a single print section at position 1 in the
        /// "Content" zone.
        /// </summary>
        protected void RecreatePrintProperty(int siteId)
        {
            #region"PrintPropertyPage"
            CmsPage printProperty = CmsPage.GetPageByType(siteId, PageType.PrintPropertyPage);
            // Picks the first current-theme template whose BasePath contains PopupMaster. If none
            // matches, masterData is null: the existing-page branch stores that null as Template,
            // and the new-page branch throws NullReferenceException on masterData.Id. A matching
            // template is therefore a precondition for first-time creation.
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(PopupMaster)).FirstOrDefault();
            if (printProperty != null)
            {
                // The existing page keeps its stored PageType, Title, ContentPageType and
                // ShowInSitemap; only template, alias and theme are reset, and ClearSections
                // follows the Save.
                printProperty.Template = masterData;
                printProperty.PageAlias = "printproperty";
                printProperty.Theme = "";
                printProperty.Save();
                ClearSections(printProperty);
            }
            else
            {
                // A new page is hidden from the sitemap at position 0, with both timestamps set
                // from DateTime.Now (local time); it is saved without a ClearSections call.
                printProperty = new CmsPage
                {
                    PageAlias = "printproperty",
                    PageType = PageType.PrintPropertyPage,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "Print Flyer",
                    ShortDescription = "Print Flyer",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Simple
                };
                printProperty.Save();
            }
            #endregion"End Page Save"

            // This call sits after the region, so in both branches it adds the section to
            // whichever page object the region left in printProperty.
            AddPrintProperty(printProperty, 1, "Content");
        }

        /// <summary>
        /// Uses a two-step lookup: first PageType.MyAccountHomePage, then
        /// PageType.BuyersAccountHomePage. A page found either way is retyped to
        /// BuyersAccountHomePage with alias "myaccounthome", which is why the fallback type is the
        /// one that finds it on later runs. Example: on a site holding only a MyAccountHomePage
        /// page, that page is retyped and re-aliased here rather than a second page being created
        /// beside it.
        /// </summary>
        protected void RecreateMyAccountHomePage(int siteId)
        {
            #region"MyAccountHomePage"
            CmsPage myAccountHomePage = CmsPage.GetPageByType(siteId, PageType.MyAccountHomePage);
            if (myAccountHomePage == null)
                myAccountHomePage = CmsPage.GetPageByType(siteId, PageType.BuyersAccountHomePage);
            // The home page alone among the account pages uses BuyersMyAccountHomeMaster; the
            // other tabbed account pages use BuyersMyAccountMaster.
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(BuyersMyAccountHomeMaster)).FirstOrDefault();
            if (myAccountHomePage != null)
            {
                myAccountHomePage.PageType = PageType.BuyersAccountHomePage;
                myAccountHomePage.PageAlias = "myaccounthome";
                myAccountHomePage.Template = masterData;
                myAccountHomePage.Theme = "";
                myAccountHomePage.Save();
                ClearSections(myAccountHomePage);
            }
            else
            {
                // A newly created home page gets ContentPageType.Registration, whereas the other
                // account pages are created as Simple. An existing page keeps whatever
                // ContentPageType it already has, because the branch above does not set it.
                myAccountHomePage = new CmsPage
                {
                    PageAlias = "myaccounthome",
                    PageType = PageType.BuyersAccountHomePage,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "My Account Home",
                    ShortDescription = "My Account Home",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Registration
                };
                myAccountHomePage.Save();
            }
            #endregion"End Page Save"

            // The welcome block and tabs come first, the same two calls that open every tabbed
            // account page. None of the calls here passes a position, and the three after them add
            // the welcome text, a quick search in the "QuickSearch" zone and recent activity.
            AddBuyerWelcome(myAccountHomePage);
            AddBuyerTabs(myAccountHomePage);

            AddWelcomeText(myAccountHomePage);
            AddQSMin25(myAccountHomePage, "QuickSearch");
            AddRecentActivity(myAccountHomePage);
        }
        /// <summary>
        /// Same lookup, retyping and creation pattern as the home page, for the dream-home search
        /// page. It tries MyAccountDreamHome first, then BuyersDreamHomePage, and stores the page
        /// as BuyersDreamHomePage at alias "myaccountdreamhome".
        /// </summary>
        protected void RecreateMyAccountDreamHome(int siteId)
        {
            #region"MyAccountDreamHome"
            CmsPage myAccountDreamHomePage = CmsPage.GetPageByType(siteId, PageType.MyAccountDreamHome);
            if (myAccountDreamHomePage == null)
                myAccountDreamHomePage = CmsPage.GetPageByType(siteId, PageType.BuyersDreamHomePage);
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(BuyersMyAccountMaster)).FirstOrDefault();
            if (myAccountDreamHomePage != null)
            {
                myAccountDreamHomePage.PageType = PageType.BuyersDreamHomePage;
                myAccountDreamHomePage.PageAlias = "myaccountdreamhome";
                myAccountDreamHomePage.Template = masterData;
                myAccountDreamHomePage.Theme="";
                myAccountDreamHomePage.Save();
                ClearSections(myAccountDreamHomePage);
            }
            else
            {
                myAccountDreamHomePage = new CmsPage
                {
                    PageAlias = "myaccountdreamhome",
                    PageType = PageType.BuyersDreamHomePage,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "Find My Dream Home",
                    ShortDescription = "Find My Dream Home",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Simple
                };
                myAccountDreamHomePage.Save();
            }
            #endregion"End Page Save"

            AddBuyerWelcome(myAccountDreamHomePage);
            AddBuyerTabs(myAccountDreamHomePage);
            // After the shared welcome and tabs, the only content is the horizontal quick search
            // at position 1 in the "Content" zone.
            AddQSHorizontalNoTowns(myAccountDreamHomePage, 1, "Content");
        }
        /// <summary>
        /// Account settings page: MyAccountSettings is tried first, then BuyersEditPage, and the
        /// result is stored as BuyersEditPage at alias "myaccountedit" under BuyersMyAccountMaster.
        /// </summary>
        protected void RecreateMyAccountEdit(int siteId)
        {
            #region"MyAccountSettings"
            CmsPage myAccountSettingsPage = CmsPage.GetPageByType(siteId, PageType.MyAccountSettings);
            if (myAccountSettingsPage == null)
                myAccountSettingsPage = CmsPage.GetPageByType(siteId, PageType.BuyersEditPage);
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(BuyersMyAccountMaster)).FirstOrDefault();
            if (myAccountSettingsPage != null)
            {
                myAccountSettingsPage.PageType = PageType.BuyersEditPage;
                myAccountSettingsPage.PageAlias = "myaccountedit";
                myAccountSettingsPage.Template = masterData;
                myAccountSettingsPage.Theme="";
                myAccountSettingsPage.Save();
                ClearSections(myAccountSettingsPage);
            }
            else
            {
                myAccountSettingsPage = new CmsPage
                {
                    PageAlias = "myaccountedit",
                    PageType = PageType.BuyersEditPage,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "My Account Edit",
                    ShortDescription = "My Account Edit",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Simple
                };
                myAccountSettingsPage.Save();
            }
            #endregion"End Page Save"

            AddBuyerWelcome(myAccountSettingsPage);
            AddBuyerTabs(myAccountSettingsPage);
            // AddBuyersEdit is also used by RecreateMyAccountRegister; here it goes to the
            // "Content" zone after the tabs, there to "Right" with no welcome or tabs.
            AddBuyersEdit(myAccountSettingsPage, "Content");
        }
        /// <summary>
        /// Notifications page: MyAccountNotification is tried first, then BuyersNotificationsPage,
        /// and the page is stored as BuyersNotificationsPage at "myaccountnotifications". Its
        /// existing-page branch assigns the template before the alias, which changes nothing
        /// because nothing reads either value before Save.
        /// </summary>
        protected void RecreateMyAccountNotifications(int siteId)
        {
            #region"MyAccountNotificationsPage"
            CmsPage myAccountNotificationsPage = CmsPage.GetPageByType(siteId, PageType.MyAccountNotification);
            if (myAccountNotificationsPage == null)
                myAccountNotificationsPage = CmsPage.GetPageByType(siteId, PageType.BuyersNotificationsPage);
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(BuyersMyAccountMaster)).FirstOrDefault();
            if (myAccountNotificationsPage != null)
            {
                myAccountNotificationsPage.PageType = PageType.BuyersNotificationsPage;
                myAccountNotificationsPage.Template = masterData;
                myAccountNotificationsPage.PageAlias = "myaccountnotifications";
                myAccountNotificationsPage.Theme="";
                myAccountNotificationsPage.Save();
                ClearSections(myAccountNotificationsPage);
            }
            else
            {
                myAccountNotificationsPage = new CmsPage
                {
                    PageAlias = "myaccountnotifications",
                    PageType = PageType.BuyersNotificationsPage,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "Saved Notifications",
                    ShortDescription = "Saved Notifications",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Simple
                };
                myAccountNotificationsPage.Save();
            }
            #endregion"End Page Save"

            AddBuyerWelcome(myAccountNotificationsPage);
            AddBuyerTabs(myAccountNotificationsPage);
            AddNotifications(myAccountNotificationsPage);
        }
        /// <summary>
        /// Saved listings page: looked up as MyAccountFavorites, then BuyersSavedListingsPage, and
        /// stored as BuyersSavedListingsPage at "myaccountsavedlistings" with the tabbed account
        /// master.
        /// </summary>
        protected void RecreateMyAccountSavedListings(int siteId)
        {
            #region"MyAccountSavedListingsPage"
            CmsPage myAccountSavedListingsPage = CmsPage.GetPageByType(siteId, PageType.MyAccountFavorites);
            if (myAccountSavedListingsPage == null)
                myAccountSavedListingsPage = CmsPage.GetPageByType(siteId, PageType.BuyersSavedListingsPage);
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(BuyersMyAccountMaster)).FirstOrDefault();
            if (myAccountSavedListingsPage != null)
            {
                myAccountSavedListingsPage.PageType = PageType.BuyersSavedListingsPage;
                myAccountSavedListingsPage.PageAlias = "myaccountsavedlistings";
                myAccountSavedListingsPage.Template = masterData;
                myAccountSavedListingsPage.Theme="";
                myAccountSavedListingsPage.Save();
                ClearSections(myAccountSavedListingsPage);
            }
            else
            {
                myAccountSavedListingsPage = new CmsPage
                {
                    PageAlias = "myaccountsavedlistings",
                    PageType = PageType.BuyersSavedListingsPage,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "Saved Listings",
                    ShortDescription = "Saved Listings",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Simple
                };
                myAccountSavedListingsPage.Save();
            }
            #endregion"End Page Save"

            AddBuyerWelcome(myAccountSavedListingsPage);
            AddBuyerTabs(myAccountSavedListingsPage);
            AddSavedListings(myAccountSavedListingsPage);
        }

        /// <summary>
        /// Details page for saved listings, at "myaccountsavedlistings/property" so that it nests
        /// under the saved listings alias. It has a single lookup type, MyAccountFavoritesDetails,
        /// and the existing branch assigns that same type again. It uses SecondarySimpleMaster with
        /// no welcome or tabs, only the map at 1 and listing details at 2 with an empty areas
        /// string, as on the public details pages.
        /// </summary>
        protected void RecreateMyAccountSavedListingsDetails(int siteId)
        {
            #region"MyAccountSavedListingsPage"        
            CmsPage myAccountSavedDetailsPage = CmsPage.GetPageByType(siteId, PageType.MyAccountFavoritesDetails);
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(SecondarySimpleMaster)).FirstOrDefault();
            if (myAccountSavedDetailsPage != null)
            {
                myAccountSavedDetailsPage.PageType = PageType.MyAccountFavoritesDetails;
                myAccountSavedDetailsPage.PageAlias = "myaccountsavedlistings/property";
                myAccountSavedDetailsPage.Template = masterData;
                myAccountSavedDetailsPage.Theme="";
                myAccountSavedDetailsPage.Save();
                ClearSections(myAccountSavedDetailsPage);
            }
            else
            {
                myAccountSavedDetailsPage = new CmsPage
                {
                    PageAlias = "myaccountsavedlistings/property",
                    PageType = PageType.MyAccountFavoritesDetails,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "Property Details",
                    ShortDescription = "Property Details",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Simple
                };
                myAccountSavedDetailsPage.Save();
            }
            #endregion"End Page Save"

            AddGoogleMap(myAccountSavedDetailsPage, 1);
            AddListingDetails(myAccountSavedDetailsPage, 2, "");
        }

        /// <summary>
        /// Saved searches page: MyAccountSearch is tried first, then BuyersSavedSearchesPage, and
        /// the page is stored as BuyersSavedSearchesPage at "myaccountsavedsearches" with the
        /// tabbed account master.
        /// </summary>
        protected void RecreateMyAccountSavedSearches(int siteId)
        {
            #region"MyAccountSavedSearchesPage"
            CmsPage myAccountSavedSearchesPage = CmsPage.GetPageByType(siteId, PageType.MyAccountSearch);
            if (myAccountSavedSearchesPage == null)
                myAccountSavedSearchesPage = CmsPage.GetPageByType(siteId, PageType.BuyersSavedSearchesPage);
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(BuyersMyAccountMaster)).FirstOrDefault();
            if (myAccountSavedSearchesPage != null)
            {
                myAccountSavedSearchesPage.PageType = PageType.BuyersSavedSearchesPage;
                myAccountSavedSearchesPage.PageAlias = "myaccountsavedsearches";
                myAccountSavedSearchesPage.Template = masterData;
                myAccountSavedSearchesPage.Theme="";
                myAccountSavedSearchesPage.Save();
                ClearSections(myAccountSavedSearchesPage);
            }
            else
            {
                myAccountSavedSearchesPage = new CmsPage
                {
                    PageAlias = "myaccountsavedsearches",
                    PageType = PageType.BuyersSavedSearchesPage,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "Saved Searches",
                    ShortDescription = "Saved Searches",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Simple
                };
                myAccountSavedSearchesPage.Save();
            }
            #endregion"End Page Save"

            AddBuyerWelcome(myAccountSavedSearchesPage);
            AddBuyerTabs(myAccountSavedSearchesPage);
            AddSavedSearches(myAccountSavedSearchesPage);
        }

        /// <summary>
        /// Registration page: MyAccountRegister is tried first, then BuyersRegistration, and the
        /// page is stored as BuyersRegistration at "myaccountregister". It uses SecondaryMaster
        /// rather than the account master and gets neither welcome nor tabs, only the edit form in
        /// the "Right" zone.
        /// </summary>
        protected void RecreateMyAccountRegister(int siteId)
        {
            #region"MyAccountRegister"
            CmsPage myAccountRegister = CmsPage.GetPageByType(siteId, PageType.MyAccountRegister);
            if (myAccountRegister == null)
                myAccountRegister = CmsPage.GetPageByType(siteId, PageType.BuyersRegistration);
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(SecondaryMaster)).FirstOrDefault();
            if (myAccountRegister != null)
            {
                myAccountRegister.PageType = PageType.BuyersRegistration;
                myAccountRegister.PageAlias = "myaccountregister";
                myAccountRegister.Template = masterData;
                myAccountRegister.Theme="";
                myAccountRegister.Save();
                ClearSections(myAccountRegister);
            }
            else
            {
                myAccountRegister = new CmsPage
                {
                    PageAlias = "myaccountregister",
                    PageType = PageType.BuyersRegistration,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "My Account Register",
                    ShortDescription = "My Account Register",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Simple
                };
                myAccountRegister.Save();
            }
            #endregion"End Page Save"

            AddBuyersEdit(myAccountRegister, "Right");
        }

        /// <summary>
        /// Signup page: MyAccountsignup is tried first, then BuyersSignupPage, and the page is
        /// stored as BuyersSignupPage at "myaccountsignup" under SecondaryMaster. AddSignup is its
        /// only section call.
        /// </summary>
        protected void RecreateMyAccountSignup(int siteId)
        {
            #region"MyAccountSignupPage"
            CmsPage myAccountSignup = CmsPage.GetPageByType(siteId, PageType.MyAccountsignup);
            if (myAccountSignup == null)
                myAccountSignup = CmsPage.GetPageByType(siteId, PageType.BuyersSignupPage);
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(SecondaryMaster)).FirstOrDefault();
            if (myAccountSignup != null)
            {
                myAccountSignup.PageType = PageType.BuyersSignupPage;
                myAccountSignup.PageAlias = "myaccountsignup";
                myAccountSignup.Template = masterData;
                myAccountSignup.Theme="";
                myAccountSignup.Save();
                ClearSections(myAccountSignup);
            }
            else
            {
                myAccountSignup = new CmsPage
                {
                    PageAlias = "myaccountsignup",
                    PageType = PageType.BuyersSignupPage,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "My Account SignUp",
                    ShortDescription = "My Account SignUp",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Simple
                };
                myAccountSignup.Save();
            }
            #endregion"End Page Save"

            AddSignup(myAccountSignup);
        }

        /// <summary>
        /// Criteria edit page: a single lookup by MyAccountEditCriteria, and the page is kept under
        /// that type at "myaccounteditcriteria". Its save steps are not wrapped in a region, but
        /// the order is the same as elsewhere: find or create, save, then add sections.
        /// </summary>
        protected void RecreateMyAccountCriteriaEdit(int siteId)
        {
            CmsPage myAccountCriteriaEdit = CmsPage.GetPageByType(siteId, PageType.MyAccountEditCriteria);
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(BuyersMyAccountMaster)).FirstOrDefault();
            if (myAccountCriteriaEdit != null)
            {
                myAccountCriteriaEdit.PageType = PageType.MyAccountEditCriteria;
                myAccountCriteriaEdit.PageAlias = "myaccounteditcriteria";
                myAccountCriteriaEdit.Template = masterData;
                myAccountCriteriaEdit.Theme="";
                myAccountCriteriaEdit.Save();
                ClearSections(myAccountCriteriaEdit);
            }
            else
            {
                myAccountCriteriaEdit = new CmsPage
                {
                    PageAlias = "myaccounteditcriteria",
                    PageType = PageType.MyAccountEditCriteria,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "Edit Saved Search Criteria",
                    ShortDescription = "Edit Saved Search Criteria",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Simple
                };
                myAccountCriteriaEdit.Save();
            }
            AddBuyerWelcome(myAccountCriteriaEdit);
            AddBuyerTabs(myAccountCriteriaEdit);

            // Below the welcome and tabs, quick search, sort criteria and results take positions 1
            // to 3 of the "Content" zone; the public listing pages place the same trio in "Right".
            AddQSHorizontalNoTowns(myAccountCriteriaEdit, 1, "Content");
            AddSearchCriteriaWithSort(myAccountCriteriaEdit, 2, "Content");
            AddSearchResults(myAccountCriteriaEdit, 3,"Content");
        }
        /// <summary>
        /// Agent picks account page: a single lookup by MyAccountAgentPicks, kept under that type
        /// at "myaccountagentpicks" with the tabbed account master. It is separate from the public
        /// featured-listings page, which CheckAndCreatePage is given PageType.AgentPicks for.
        /// </summary>
        protected void RecreateAgentPicks(int siteId)
        {
            CmsPage myAccountAgentPicks = CmsPage.GetPageByType(siteId, PageType.MyAccountAgentPicks);
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(BuyersMyAccountMaster)).FirstOrDefault();
            if (myAccountAgentPicks != null)
            {
                myAccountAgentPicks.PageType = PageType.MyAccountAgentPicks;
                myAccountAgentPicks.PageAlias = "myaccountagentpicks";
                myAccountAgentPicks.Template = masterData;
                myAccountAgentPicks.Theme="";
                myAccountAgentPicks.Save();
                ClearSections(myAccountAgentPicks);
            }
            else
            {
                myAccountAgentPicks = new CmsPage
                {
                    PageAlias = "myaccountagentpicks",
                    PageType = PageType.MyAccountAgentPicks,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "Agent Picks",
                    ShortDescription = "Agent Picks",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Simple
                };
                myAccountAgentPicks.Save();
            }
            AddBuyerWelcome(myAccountAgentPicks);
            AddBuyerTabs(myAccountAgentPicks);
            AddAgentPicks(myAccountAgentPicks);
        }
        /// <summary>
        /// Unsubscribe page: found by scanning every page from GetPagesBySiteNoCache rather than by
        /// GetPageByType, because the match needs both a PageType and the alias
        /// "myaccountunsubscribe". When the LinkPage search misses, the page list is fetched a
        /// second time for the BlogPage search.
        /// </summary>
        protected void RecreateUnsubscribe(int siteId)
        {
            #region"UnsubscribePage"            
            CmsPage myAccountUnsubscribe = CmsPage.GetPagesBySiteNoCache(siteId).FirstOrDefault(p => p.PageType == PageType.LinkPage && p.PageAlias == "myaccountunsubscribe");
            // A LinkPage is taken before a BlogPage, but only when it already has the unsubscribe
            // alias, and either one is kept as a BlogPage with the unsubscribe alias.
            if (myAccountUnsubscribe == null)
                myAccountUnsubscribe = CmsPage.GetPagesBySiteNoCache(siteId).FirstOrDefault(p => p.PageType == PageType.BlogPage && p.PageAlias == "myaccountunsubscribe");
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(SecondaryMaster)).FirstOrDefault();
            if (myAccountUnsubscribe != null)
            {
                // A BlogPage lacking the unsubscribe alias is never matched; on a site with no
                // page passing either search, the else branch creates a new one.
                myAccountUnsubscribe.PageType = PageType.BlogPage;
                myAccountUnsubscribe.PageAlias = "myaccountunsubscribe";
                myAccountUnsubscribe.Template = masterData;
                myAccountUnsubscribe.Theme = "";
                myAccountUnsubscribe.Save();
                ClearSections(myAccountUnsubscribe);
            }
            else
            {
                myAccountUnsubscribe = new CmsPage
                {
                    PageAlias = "myaccountunsubscribe",
                    PageType = PageType.BlogPage,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "My Account Unsubscribe",
                    ShortDescription = "My Account Unsubscribe",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = false,
                    ContentPageType = ContentPageType.Simple
                };
                myAccountUnsubscribe.Save();
            }

            // Title at 1 and unsubscribe form at 2, both in "Right"; these calls sit inside the
            // region but after both branches have saved the page.
            AddPageTitle(myAccountUnsubscribe, 1, "My Account Unsubscribe", "Right");           
            AddUnsubscribe(myAccountUnsubscribe, 2, "Right");
            #endregion"End Page Save"
        }
        /// <summary>
        /// Contact page, held in a variable named printProperty: looked up by PageType.ContactUs
        /// only, pointed at SecondaryContactMaster and aliased "contact-us". Its existing-page
        /// branch is the only one here that also resets ContentPageType, to Registration. It is
        /// also the only page here created with ShowInSitemap set to true.
        /// </summary>
        protected void RecreateContactUs(int siteId)
        {
            #region"Contact Us"
            CmsPage printProperty = CmsPage.GetPageByType(siteId, PageType.ContactUs);
            var masterData = CurrentThemeTemplates
                .Where(b => b.BasePath.Contains(SecondaryContactMaster)).FirstOrDefault();
            if (printProperty != null)
            {
                printProperty.PageType = PageType.ContactUs;
                printProperty.PageAlias = "contact-us";
                printProperty.ContentPageType = ContentPageType.Registration;
                printProperty.Template = masterData;
                printProperty.Theme = "";
                printProperty.Save();
                ClearSections(printProperty);
            }
            else
            {
                printProperty = new CmsPage
                {
                    PageAlias = "contact-us",
                    PageType = PageType.ContactUs,
                    TemplateId = masterData.Id,
                    SiteId = siteId,
                    Title = "Contact Us",
                    ShortDescription = "Contact Us",
                    Position = 0,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    ShowInSitemap = true,
                    ContentPageType = ContentPageType.Registration
                };
                printProperty.Save();
            }
            #endregion"End Page Save"

            // Positions count within each zone: "Left" gets title 1, top text 2 and form 3, while
            // "Right" and "Center" each start again at 1 with one section apiece.
            AddPageTitle(printProperty, 1, "Contact Us", "Left");
            AddLeftTopContactUs(printProperty, 2, "Left");
            AddContactUs(printProperty, 3, "Left");
            AddRightTextContactUs(printProperty, 1, "Right");
            AddWebsiteOffices(printProperty, 1, "Center");
        }
    }
}
