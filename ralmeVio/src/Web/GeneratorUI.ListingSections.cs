/*
 * Builds CMS page content for a site generator by attaching preconfigured module sections to a
 * page's template placeholders and saving the page. Each method follows one pattern: find a
 * placeholder on the page's template by its content placeholder id, create a Section for a given
 * module type and position, attach Setting rows chosen by the page's type, add the section to the
 * page, then call page.Save. Results-type pages get SearchExpression rows, which are saved first
 * and then referenced by Id from the section settings. Details-type pages point back to their
 * results page type, and for some types they copy the DefaultCriteria or WebsiteListings values
 * from the site's existing results page. Details pages therefore pick up criteria only when the
 * matching results page already exists with those settings.
 */
using ralmeVio.CMS.Data.Entities;
using ralmeVio.CMS;
using System;
using System.Linq;

namespace ralmeVio.Web
{
    public partial class GeneratorUI : WebsitesAdminBase
    {
        /// <summary>
        /// Adds a criteria-with-sort section to the named placeholder (default "Content") and,
        /// depending on the page type, creates the search expressions and settings that decide
        /// which listings it shows. The areas string, when non-empty, is spliced into an AuxCity@In
        /// clause for SearchResults and NewListingResults pages only. The page is saved even when
        /// the placeholder is not found, in which case nothing is added.
        /// </summary>
        protected void AddSearchCriteriaWithSort(Page page, int position, string contentPlaceHolderId = "Content", string areas = "")
        {
            // FirstOrDefault returns null when the template has no placeholder with this id, and
            // that skips the whole section build.
            PlaceHolder ph = page.Template.PlaceHolders
                                    .Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();
            if (ph != null)
            {
                // Both timestamps use local DateTime.Now; SectionId on each setting below is taken
                // from s.Id while the section is still new and not yet added to the page.
                Section s = new Section
                {
                    Title = "Criteria String with Sort",
                    ModuleTypeId = (int)ModuleTypes.CriteriaStringWithSort,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PlaceHolderId = ph.Id
                };
                // Only home pages get the ShowSaveSearch flag, set to "1".
                if (page.PageType == PageType.HomePage)
                    s.Settings.Add(new Setting
                    {
                        Key = "ShowSaveSearch",
                        Value = "1",
                        SectionId = s.Id
                    });

                // Set the Default criteria based on the page type and site settings
                if (page.PageType == PageType.SearchResults)
                {
                    // The site's AdminEditListings value is inserted verbatim as an expression
                    // fragment, so it must itself be a well-formed clause for the combined
                    // expression to hold together.
                    string status = Setting.SiteSettings(page.SiteId).Key("AdminEditListings");
                    // For SearchResults pages, SearchResultsPage holds the page's own type number,
                    // so the section targets its own page.
                    s.Settings.Add(new Setting
                    {
                        Key = "SearchResultsPage",
                        Value = ((int)page.PageType).ToString(),
                        SectionId = s.Id
                    });

                    // Example with status "S": the expression becomes
                    // "((Status@Equal@Active)AndS)", which combines active status with the site
                    // clause.
                    string expression = string.Format("((Status@Equal@Active)And{0})", status);
                    // With areas "A,B" it becomes
                    // "((Status@Equal@Active)And(SOr(AuxCity@In@A,B)))", so listings match the
                    // site clause or the listed cities; an empty areas keeps the simpler form.
                    if (!string.IsNullOrEmpty(areas))
                        expression = string.Format("((Status@Equal@Active)And({0}Or(AuxCity@In@{1})))", status, areas);

                    SearchExpression searchExpression = new SearchExpression
                    {
                        Expression = expression
                    };
                    // The expression is stored here, before the WebsiteListings setting below
                    // copies its Id.
                    searchExpression.Save();

                    s.Settings.Add(new Setting
                    {
                        Key = "DetailsPage",
                        Value = ((int)PageType.ListingDetails).ToString(),
                        SectionId = s.Id
                    });
                    // WebsiteListings references the saved expression by its Id as text, not by
                    // the expression string itself.
                    s.Settings.Add(new Setting
                    {
                        Key = "WebsiteListings",
                        Value = searchExpression.Id.ToString(),
                        SectionId = s.Id
                    });
                }
                // New listings are filtered to active status with NewInLastDays 14; this branch
                // does not read the AdminEditListings site setting.
                if (page.PageType == PageType.NewListingResults)
                {
                    // The format string has no placeholders and the argument array is empty, so
                    // the literal is used as written.
                    string expression = string.Format("((Status@Equal@Active)And(NewInLastDays@Equal@14))", new object[] { });
                    // With areas, the city clause is ANDed on and narrows results to those cities,
                    // unlike the SearchResults branch where it is ORed with the site clause.
                    if (!string.IsNullOrEmpty(areas))
                        expression = string.Format("(((Status@Equal@Active)And(NewInLastDays@Equal@14))And(AuxCity@In@{0}))", areas);

                    SearchExpression searchExpression = new SearchExpression
                    {
                        Expression = expression
                    };
                    searchExpression.Save();

                    // Results in this branch link to NewListingDetails rather than ListingDetails.
                    s.Settings.Add(new Setting
                    {
                        Key = "DetailsPage",
                        Value = ((int)PageType.NewListingDetails).ToString(),
                        SectionId = s.Id
                    });
                    s.Settings.Add(new Setting
                    {
                        Key = "WebsiteListings",
                        Value = searchExpression.Id.ToString(),
                        SectionId = s.Id
                    });
                }
                // Two expressions are saved here: a status-only one for WebsiteListings and a
                // narrower ForSale-plus-site-clause one for DefaultCriteria.
                if (page.PageType == PageType.ActiveUnderContractResults)
                {
                    string status = Setting.SiteSettings(page.SiteId).Key("AdminEditListings");

                    SearchExpression searchExpression1 = new SearchExpression
                    {
                        Expression = string.Format("(Status@Equal@UnderContract)", new object[] { })
                    };
                    searchExpression1.Save();

                    // With status "S" this yields
                    // "(((PropertyTypeName@Equal@ForSale)And(Status@In@UnderContract))AndS)".
                    SearchExpression searchExpression = new SearchExpression
                    {
                        Expression = string.Format("(((PropertyTypeName@Equal@ForSale)And(Status@In@UnderContract))And{0})", status)
                    };
                    searchExpression.Save();

                    s.Settings.Add(new Setting
                    {
                        Key = "DetailsPage",
                        Value = ((int)PageType.ActiveUnderContract).ToString(),
                        SectionId = s.Id
                    });
                    // DefaultCriteria takes the combined expression's Id while WebsiteListings
                    // below takes the status-only one; swapping the two variables would swap the
                    // filters.
                    s.Settings.Add(new Setting
                    {
                        Key = "DefaultCriteria",
                        Value = searchExpression.Id.ToString(),
                        SectionId = s.Id
                    });
                    s.Settings.Add(new Setting
                    {
                        Key = "WebsiteListings",
                        Value = searchExpression1.Id.ToString(),
                        SectionId = s.Id
                    });
                }
                // Sold
                if (page.PageType == PageType.SoldResults)
                {
                    // The Sold branch mirrors the under-contract branch, using Sold status and
                    // SoldDetails as the details page.
                    string status = Setting.SiteSettings(page.SiteId).Key("AdminEditListings");

                    SearchExpression searchSoldOnlyExpression = new SearchExpression
                    {
                        Expression = string.Format("(Status@Equal@Sold)", new object[] { })
                    };
                    searchSoldOnlyExpression.Save();

                    SearchExpression sold = new SearchExpression
                    {
                        Expression = string.Format("(((PropertyTypeName@Equal@ForSale)And(Status@In@Sold))And{0})", status)
                    };
                    sold.Save();

                    s.Settings.Add(new Setting
                    {
                        Key = "DetailsPage",
                        Value = ((int)PageType.SoldDetails).ToString(),
                        SectionId = s.Id
                    });
                    s.Settings.Add(new Setting
                    {
                        Key = "DefaultCriteria",
                        Value = sold.Id.ToString(),
                        SectionId = s.Id
                    });
                    // searchSoldOnlyExpression, which matches only sold status, is the one
                    // referenced by WebsiteListings.
                    s.Settings.Add(new Setting
                    {
                        Key = "WebsiteListings",
                        Value = searchSoldOnlyExpression.Id.ToString(),
                        SectionId = s.Id
                    });
                }
                // Leased
                if (page.PageType == PageType.LeasedResults)
                {
                    // Leased pages use Rented status, and unlike the sold and under-contract
                    // branches the combined expression has no PropertyTypeName filter.
                    string status = Setting.SiteSettings(page.SiteId).Key("AdminEditListings");

                    SearchExpression searchExpression1 = new SearchExpression
                    {
                        Expression = string.Format("(Status@Equal@Rented)", new object[] { })
                    };
                    searchExpression1.Save();

                    // With status "S" this yields "((Status@In@Rented)AndS)".
                    SearchExpression searchExpression = new SearchExpression
                    {
                        Expression = string.Format("((Status@In@Rented)And{0})", status)
                    };
                    searchExpression.Save();

                    s.Settings.Add(new Setting
                    {
                        Key = "DetailsPage",
                        Value = ((int)PageType.LeasedDetails).ToString(),
                        SectionId = s.Id
                    });
                    s.Settings.Add(new Setting
                    {
                        Key = "DefaultCriteria",
                        Value = searchExpression.Id.ToString(),
                        SectionId = s.Id
                    });
                    s.Settings.Add(new Setting
                    {
                        Key = "WebsiteListings",
                        Value = searchExpression1.Id.ToString(),
                        SectionId = s.Id
                    });
                }
                // Open Houses
                if (page.PageType == PageType.FeaturedListings)
                {
                    // FeaturedListings pages filter on UpcomingOpenHouse and link to
                    // OpenHouseListingDetails; only one expression is saved, so no DefaultCriteria
                    // setting is added.
                    string status = Setting.SiteSettings(page.SiteId).Key("AdminEditListings");
                    string expression = string.Format("((UpcomingOpenHouse@Equal@True)And{0})", status);

                    SearchExpression searchExpression = new SearchExpression
                    {
                        Expression = expression
                    };
                    searchExpression.Save();

                    s.Settings.Add(new Setting
                    {
                        Key = "DetailsPage",
                        Value = ((int)PageType.OpenHouseListingDetails).ToString(),
                        SectionId = s.Id
                    });
                    s.Settings.Add(new Setting
                    {
                        Key = "WebsiteListings",
                        Value = searchExpression.Id.ToString(),
                        SectionId = s.Id
                    });
                }
                // The section and its settings reach the page only here; a page type that matches
                // no branch still gets a bare section.
                page.Sections.Add(s);
            }
            // Save runs on both paths, so a missing placeholder still saves the page unchanged.
            page.Save();
        }
        /// <summary>
        /// Adds a listing details section to the "Right" placeholder and wires SearchResultsPage
        /// back to the results page type that matches the page's own type. For PropertyDetails,
        /// SoldDetails, ActiveUnderContract and OpenHouseListingDetails it also copies settings
        /// from the site's results page, so that page has to be built first for the values to be
        /// found. The areas parameter only matters for ListingDetails pages.
        /// </summary>
        protected void AddListingDetails(Page page, int position, string areas = "")
        {
            PlaceHolder ph = page.Template.PlaceHolders
                                    .Where(b => b.ContentPlaceHolderId == "Right").FirstOrDefault();
            if (ph != null)
            {
                // The section starts with no settings; which ones it gets depends entirely on the
                // page type checks below.
                Section s = new Section
                {
                    Title = "Listing Details",
                    ModuleTypeId = (int)ModuleTypes.ListingDetails,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PlaceHolderId = ph.Id
                };

                if (page.PageType == PageType.PropertyDetails)
                {
                    s.Settings.Add(new Setting
                    {
                        Key = "SearchResultsPage",
                        Value = ((int)PageType.PropertySearchResults).ToString(),
                        SectionId = s.Id
                    });
                    // Sort order is list price descending, then listing status ascending.
                    s.Settings.Add(new Setting
                    {
                        Key = "DefaultOrderBy",
                        Value = "orderBy=ListingPricingListPrice_Desc,ListingStatus_Asc",
                        SectionId = s.Id
                    });
                    // Looks up the site's PropertySearchResults page; when none is returned, only
                    // the two fixed settings above are added.
                    Page defaultPage = CMS.Data.Entities.Page.GetPageByTypeNoCache(page.SiteId, PageType.PropertySearchResults);
                    if (defaultPage != null)
                    {
                        // Picks the first CriteriaString section on that page that has a
                        // DefaultCriteria setting; sections of the with-sort module type are not
                        // matched by this filter.
                        var sv = defaultPage.PageSections
                            .Where(b => b.ModuleTypeId == (int)ModuleTypes.CriteriaString && b.Settings.Where(st => st.Key == "DefaultCriteria").Any()).FirstOrDefault();
                        if (sv != null)
                        {
                            // The setting's value, an expression Id, is copied as it is, so both
                            // sections then refer to the same stored expression.
                            var st = sv.Settings.Where(b => b.Key == "DefaultCriteria").FirstOrDefault();
                            if (st != null)
                                s.Settings.Add(new Setting
                                {
                                    Key = "DefaultCriteria",
                                    Value = st.Value,
                                    SectionId = s.Id
                                });
                        }
                        // WebsiteListings is searched separately, so it may come from a different
                        // CriteriaString section than DefaultCriteria, or be absent while
                        // DefaultCriteria is present.
                        var wl = defaultPage.PageSections
                           .Where(b => b.ModuleTypeId == (int)ModuleTypes.CriteriaString && b.Settings.Where(st => st.Key == "WebsiteListings").Any()).FirstOrDefault();
                        if (wl != null)
                        {
                            var st = wl.Settings.Where(b => b.Key == "WebsiteListings").FirstOrDefault();
                            if (st != null)
                                s.Settings.Add(new Setting
                                {
                                    Key = "WebsiteListings",
                                    Value = st.Value,
                                    SectionId = s.Id
                                });
                        }
                    }
                }
                // ListingDetails pages link back to SearchResults, the page type whose criteria
                // section sets DetailsPage to ListingDetails.
                if (page.PageType == PageType.ListingDetails)
                {
                    s.Settings.Add(new Setting
                    {
                        Key = "SearchResultsPage",
                        Value = ((int)PageType.SearchResults).ToString(),
                        SectionId = s.Id
                    });
                    // ShowWebsiteListingsFirst is turned on only when areas were given, matching
                    // the area-restricted criteria built for SearchResults pages.
                    if (!string.IsNullOrEmpty(areas))
                        s.Settings.Add(new Setting
                        {
                            Key = "ShowWebsiteListingsFirst",
                            Value = "On",
                            SectionId = s.Id
                        });
                }
                // NewListingDetails and LeasedDetails pages get only the back-link setting, with
                // nothing copied from their results pages.
                if (page.PageType == PageType.NewListingDetails)
                {
                    s.Settings.Add(new Setting
                    {
                        Key = "SearchResultsPage",
                        Value = ((int)PageType.NewListingResults).ToString(),
                        SectionId = s.Id
                    });
                }
                if (page.PageType == PageType.SoldDetails)
                {
                    s.Settings.Add(new Setting
                    {
                        Key = "SearchResultsPage",
                        Value = ((int)PageType.SoldResults).ToString(),
                        SectionId = s.Id
                    });
                    // Only DefaultCriteria is copied from the sold results page; WebsiteListings
                    // is not.
                    Page defaultPage = CMS.Data.Entities.Page.GetPageByTypeNoCache(page.SiteId, PageType.SoldResults);
                    if (defaultPage != null)
                    {
                        var sv = defaultPage.PageSections
                            .Where(b => b.ModuleTypeId == (int)ModuleTypes.CriteriaString && b.Settings.Where(st => st.Key == "DefaultCriteria").Any()).FirstOrDefault();
                        if (sv != null)
                        {
                            var st = sv.Settings.Where(b => b.Key == "DefaultCriteria").FirstOrDefault();
                            if (st != null)
                                s.Settings.Add(new Setting
                                {
                                    Key = "DefaultCriteria",
                                    Value = st.Value,
                                    SectionId = s.Id
                                });
                        }
                    }
                }
                if (page.PageType == PageType.ActiveUnderContract)
                {
                    s.Settings.Add(new Setting
                    {
                        Key = "SearchResultsPage",
                        Value = ((int)PageType.ActiveUnderContractResults).ToString(),
                        SectionId = s.Id
                    });
                    // Same copy as for sold details, this time reading from the site's
                    // ActiveUnderContractResults page.
                    Page defaultPage = CMS.Data.Entities.Page.GetPageByTypeNoCache(page.SiteId, PageType.ActiveUnderContractResults);
                    if (defaultPage != null)
                    {
                        var sv = defaultPage.PageSections
                            .Where(b => b.ModuleTypeId == (int)ModuleTypes.CriteriaString && b.Settings.Where(st => st.Key == "DefaultCriteria").Any()).FirstOrDefault();
                        if (sv != null)
                        {
                            var st = sv.Settings.Where(b => b.Key == "DefaultCriteria").FirstOrDefault();
                            if (st != null)
                                s.Settings.Add(new Setting
                                {
                                    Key = "DefaultCriteria",
                                    Value = st.Value,
                                    SectionId = s.Id
                                });
                        }
                    }
                }
                if (page.PageType == PageType.LeasedDetails)
                {
                    s.Settings.Add(new Setting
                    {
                        Key = "SearchResultsPage",
                        Value = ((int)PageType.LeasedResults).ToString(),
                        SectionId = s.Id
                    });
                }
                if (page.PageType == PageType.OpenHouseListingDetails)
                {
                    s.Settings.Add(new Setting
                    {
                        Key = "SearchResultsPage",
                        Value = ((int)PageType.FeaturedListings).ToString(),
                        SectionId = s.Id
                    });
                    // Reads DefaultCriteria from the site's FeaturedListings page, which is the
                    // results page that open house details link back to.
                    Page defaultPage = CMS.Data.Entities.Page.GetPageByTypeNoCache(page.SiteId, PageType.FeaturedListings);
                    if (defaultPage != null)
                    {
                        var sv = defaultPage.PageSections
                            .Where(b => b.ModuleTypeId == (int)ModuleTypes.CriteriaString && b.Settings.Where(st => st.Key == "DefaultCriteria").Any()).FirstOrDefault();
                        if (sv != null)
                        {
                            var st = sv.Settings.Where(b => b.Key == "DefaultCriteria").FirstOrDefault();
                            if (st != null)
                                s.Settings.Add(new Setting
                                {
                                    Key = "DefaultCriteria",
                                    Value = st.Value,
                                    SectionId = s.Id
                                });
                        }
                    }
                }
                page.Sections.Add(s);
            }
            // As in the criteria method, the page is saved whether or not the placeholder exists.
            page.Save();
        }
        /// <summary>
        /// Adds a plain map section with no settings to "Right"; it differs from the next method
        /// only in module type.
        /// </summary>
        protected void AddGoogleMap(Page page, int position)
        {
            PlaceHolder ph = page.Template.PlaceHolders
                                    .Where(b => b.ContentPlaceHolderId == "Right").FirstOrDefault();
            // Without the placeholder nothing is added, but the Save below still runs.
            if (ph != null)
                page.Sections.Add(new Section
                {
                    Title = "Google Map",
                    ModuleTypeId = (int)ModuleTypes.GoogleMap,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PlaceHolderId = ph.Id
                });
            page.Save();
        }
        /// <summary>
        /// Same as AddGoogleMap but with the search-results map module type, for results pages.
        /// </summary>
        protected void AddGoogleMapSearchResults(Page page, int position)
        {
            PlaceHolder ph = page.Template.PlaceHolders
                                    .Where(b => b.ContentPlaceHolderId == "Right").FirstOrDefault();
            if (ph != null)
                page.Sections.Add(new Section
                {
                    Title = "Google Map",
                    ModuleTypeId = (int)ModuleTypes.GoogleMapSearchResults,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PlaceHolderId = ph.Id
                });
            page.Save();
        }
        /// <summary>
        /// Placeholder and position default to "Right" and 6, and both can be overridden.
        /// </summary>
        protected void AddStratusDisclaimer(Page page, int position = 6, string contentPlaceHolderId = "Right")
        {
            PlaceHolder ph = page.Template.PlaceHolders
                                    .Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();
            if (ph != null)
                page.Sections.Add(new Section
                {
                    Title = "Disclaimer",
                    ModuleTypeId = (int)ModuleTypes.StratusDisclaimers,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PlaceHolderId = ph.Id
                });
            page.Save();
        }

        /// <summary>
        /// Adds a page meta section that holds title, description and keywords as three settings;
        /// empty strings are stored as empty values rather than left out.
        /// </summary>
        protected void AddPageMeta(Page page, string metaTitle = "", string metaDescription = "", string metaKeywords = "", int position = 99, string contentPlaceHolderId = "Right")
        {
            PlaceHolder ph = page.Template.PlaceHolders
                                    .Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();
            if (ph != null)
            {
                Section s = new Section
                {
                    Title = "Page Meta",
                    ModuleTypeId = (int)ModuleTypes.CustomPagesMeta,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PlaceHolderId = ph.Id
                };
                s.Settings.Add(new Setting
                {
                    Key = "MetaTitle",
                    Value = metaTitle,
                    SectionId = s.Id
                });
                s.Settings.Add(new Setting
                {
                    Key = "MetaDescription",
                    Value = metaDescription,
                    SectionId = s.Id
                });
                s.Settings.Add(new Setting
                {
                    Key = "MetaKeywords",
                    Value = metaKeywords,
                    SectionId = s.Id
                });
                page.Sections.Add(s);
                // Unlike the other methods, Save here runs only when the placeholder exists, so a
                // missing placeholder leaves the page unsaved.
                page.Save();
            }
        }
        /// <summary>
        /// Puts the saved searches module at fixed position 1 in "Content"; there is no position
        /// parameter.
        /// </summary>
        protected void AddSavedSearches(Page page)
        {
            PlaceHolder ph = page.Template.PlaceHolders
                                    .Where(b => b.ContentPlaceHolderId == "Content").FirstOrDefault();
            if (ph != null)
                page.Sections.Add(new Section
                {
                    Title = "Saved Searches",
                    ModuleTypeId = (int)ModuleTypes.CustomSavedSearch,
                    ShowTitle = false,
                    Position = 1,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PlaceHolderId = ph.Id
                });
            page.Save();
        }

        /// <summary>
        /// Adds an agent directory section titled "Our Team" to "Right", with position defaulting
        /// to 1.
        /// </summary>
        protected void AddAgentDirectory(Page page, int position = 1)
        {
            PlaceHolder ph = page.Template.PlaceHolders
                                    .Where(b => b.ContentPlaceHolderId == "Right").FirstOrDefault();
            if (ph != null)
                page.Sections.Add(new Section
                {
                    Title = "Our Team",
                    ModuleTypeId = (int)ModuleTypes.CustomAgentDirectory,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PlaceHolderId = ph.Id
                });
            page.Save();
        }

        /// <summary>
        /// Agent details always go to "Right" at position 1, and the page is saved even if that
        /// placeholder is missing.
        /// </summary>
        protected void AddAgentDetails(Page page)
        {
            PlaceHolder ph = page.Template.PlaceHolders
                                    .Where(b => b.ContentPlaceHolderId == "Right").FirstOrDefault();
            if (ph != null)
                page.Sections.Add(new Section
                {
                    Title = "Agent Details",
                    ModuleTypeId = (int)ModuleTypes.CustomAgentDetails,
                    ShowTitle = false,
                    Position = 1,
                    InsertTimeStamp = DateTime.Now,
                    UpdateTimeStamp = DateTime.Now,
                    PlaceHolderId = ph.Id
                });
            page.Save();
        }
    }
}
