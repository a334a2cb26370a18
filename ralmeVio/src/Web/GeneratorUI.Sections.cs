/*
 * Builds and removes the content sections of a CMS page for the generator admin UI. Each Add
 * method finds the template placeholder whose ContentPlaceHolderId matches its argument and builds
 * a Section with a module type, position and timestamps. It may attach a StaticHtml or Setting
 * rows, then adds the section to page.Sections and calls page.Save. Search-result sections also
 * save new SearchExpression records and store their Ids as setting values, unless a settings
 * section on the same page already supplies ids. ClearSections works the other way, deleting a
 * page's stored sections together with their static HTML.
 */
using System.Collections.Generic;
using System.Linq;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;

namespace ralmeVio.Web
{
    public partial class GeneratorUI: WebsitesAdminBase
    {
		#region remove sections per page

        /// <summary>
        /// Deletes every stored section of the page except those whose module type name contains
        /// "meta" in any letter case. Each deleted section's StaticHtml record is deleted as well,
        /// so no orphaned HTML rows are left behind.
        /// </summary>
        protected void ClearSections(Page currentPage)
        {
            // Reads sections uncached, so sections saved moments earlier are also seen. ToLower
            // makes the "meta" match case-insensitive, so module types named "Meta Tags" or
            // "PageMETA" are both kept.
            List<Section> sections = Section.GetSectionByPageNoCache(currentPage.Id).Where(b => !b.ModuleType.Name.ToLower().Contains("meta")).ToList();

            foreach (Section section in sections)
            {
                if (!section.ModuleType.Name.ToLower().Contains("meta"))
                {
	                // The StaticHtml id is copied before the section is deleted, so it can still
	                // be used once the section is gone.
	                int? htmlId = section.StaticHtmlId;

                    Section.DelSection(section.Id);

                    // Sections with no static HTML have a null id and need only the section
                    // delete.
                    if (htmlId != null)
                    {
	                    // The HTML record is looked up again and deleted only if it still exists,
	                    // so an id that no longer matches a row is skipped.
	                    StaticHtml staticHtml = StaticHtml.GetById((int) htmlId);

                        if (staticHtml != null)
                            StaticHtml.DeleteStaticHtml(staticHtml.Id);
                    }
                }
            }
        }

        #endregion

        #region Private UI methods for controls

        /// <summary>
        /// Adds a section of module type 108 to the "Content" placeholder by default. Its
        /// DefaultCriteria setting points at a newly saved search expression. If the template has
        /// no matching placeholder, nothing is created and the page is not saved.
        /// </summary>
        protected void AddPrintProperty(Page page, int position = 1, string contentPlaceHolderId = "Content")
        {
            // Placeholders are matched by ContentPlaceHolderId, not by database id. If nothing
            // matches, the whole method does nothing.
            PlaceHolder contentPlaceholder = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();

            if (contentPlaceholder != null)
            {
                Section sectionTop = new Section()
                {
                    Title = "Print Property",
                    ModuleTypeId = 108,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = System.DateTime.Now,
                    UpdateTimeStamp = System.DateTime.Now,
                    PlaceHolderId = contentPlaceholder.Id
                };

                // The expression has the form field@operator@value inside parentheses. It is saved
                // first, so the Id stored in the setting below refers to a stored record.
                SearchExpression printPropertyDefaultSearch = new SearchExpression() { Expression = "(MlsId@In@1)" };
                printPropertyDefaultSearch.Save();
                // The setting value is the expression's Id as a string, not the expression text.
                sectionTop.Settings.Add(new Setting() { Key = "DefaultCriteria", Value = printPropertyDefaultSearch.Id.ToString(), SectionId = sectionTop.Id });

                page.Sections.Add(sectionTop);
                // Unlike most other Add methods, Save is called only when a section was actually
                // added.
                page.Save();
            }
        }

        /// <summary>
        /// Adds a module type 252 section that owns a new StaticHtml record. The record's Name
        /// matches the section title, and its content defaults to an empty string. The author and
        /// modifier ids are fixed at 1.
        /// </summary>
        protected void AddStaticHTML_Empty(Page page, int position = 1, string contentPlaceHolderId = "Right", string title = "Static HTML", bool showTitle = true, string htmlContent = "")
        {
            PlaceHolder contentPlaceholder = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();

            if (contentPlaceholder != null)
            {
                // The StaticHtml is created inline with the section, so both are stored by the
                // single page.Save call below.
                page.Sections.Add(new Section()
                {
                    Title = title,
                    ModuleTypeId = 252,
                    ShowTitle = showTitle,
                    Position = position,
                    InsertTimeStamp = System.DateTime.Now,
                    UpdateTimeStamp = System.DateTime.Now,
                    PlaceHolderId = contentPlaceholder.Id,
                    StaticHtml = new StaticHtml()
                    {
                        Content = htmlContent,
                        Name = title,
                        InsertDate = System.DateTime.Now,
                        LastUpdated = System.DateTime.Now,
                        AuthorId = 1,
                        ModifierId = 1,
                    }
                });
            }

            // Saves the page even when no placeholder matched and nothing was added.
            page.Save();
        }

        /// <summary>
        /// Adds a section of the module type registered under the name "WebsiteOffices - V25". It
        /// is added only if both that module type and the placeholder exist. The page is saved in
        /// either case.
        /// </summary>
        protected void AddWebsiteOffices(Page page, int position = 1, string contentPlaceHolderId = "Right")
        {
            PlaceHolder contentPlaceholder = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();

            // The module type is looked up by name instead of by a fixed id. A missing module type
            // therefore means no section is added, rather than a section with a wrong id.
            ModuleType websiteOffices = ModuleType.Get("WebsiteOffices - V25");

            if (contentPlaceholder != null && websiteOffices != null)
            {
                page.Sections.Add(new Section()
                {
                    Title = "Website Offices",
                    ModuleTypeId = websiteOffices.Id,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = System.DateTime.Now,
                    UpdateTimeStamp = System.DateTime.Now,
                    PlaceHolderId = contentPlaceholder.Id
                });
            }

            page.Save();
        }

        /// <summary>
        /// Adds a module type 252 section titled "Contact Us Right" to the right column by default.
        /// Its StaticHtml starts with a single empty paragraph.
        /// </summary>
        protected void AddRightTextContactUs(Page page, int position = 1, string contentPlaceHolderId = "Right")
        {
            PlaceHolder contentPlaceholder = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();

            if (contentPlaceholder != null)
            {
	            // Reads the site's SendEmailTo setting, which the HTML built below does not use.
	            string email = Setting.SiteSettings(page.SiteId).Key("SendEmailTo");

				page.Sections.Add(new Section()
                {
                    Title = "Contact Us Right",
                    ModuleTypeId = 252,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = System.DateTime.Now,
                    UpdateTimeStamp = System.DateTime.Now,
                    PlaceHolderId = contentPlaceholder.Id,
                    StaticHtml = new StaticHtml()
                    {
                        Content = "<p></p>",
                        Name = "Contact Us Right",
                        InsertDate = System.DateTime.Now,
                        LastUpdated = System.DateTime.Now,
                        AuthorId = 1,
                        ModifierId = 1,
                    }
                });
            }
            page.Save();
        }

        /// <summary>
        /// Adds a module type 38 contact block whose StaticHtml contains an email link and a
        /// telephone link. The email link is built from the site's SendEmailTo setting.
        /// </summary>
        protected void AddLeftTopContactUs(Page page, int position = 1, string contentPlaceHolderId = "Right")
        {
            PlaceHolder contentPlaceholder = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();

            if (contentPlaceholder != null)
            {
	            string email = Setting.SiteSettings(page.SiteId).Key("SendEmailTo");

                page.Sections.Add(new Section()
                {
                    Title = "Contact Us Left Top",
                    ModuleTypeId = 38,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = System.DateTime.Now,
                    UpdateTimeStamp = System.DateTime.Now,
                    PlaceHolderId = contentPlaceholder.Id,
                    StaticHtml = new StaticHtml()
                    {
                        Content = @"<h2>Get to know us better</h2>
                                <div class='ContactIco'>
                                    <a class='CI1' href='mailto:" + email + @"'>" + email +
                                @"</a> 
                                    <a class='CI2' href='tel:PHONE NUM'>PHONE NUM</a>
                                </div>",
                        Name = "Contact Us Left Top",
                        InsertDate = System.DateTime.Now,
                        LastUpdated = System.DateTime.Now,
                        AuthorId = 1,
                        ModifierId = 1,
                    }
                });
            }
            page.Save();
        }

        /// <summary>
        /// Adds a module type 17 contact form. Only on pages whose type is ContactUs does it also
        /// get a watermark setting and make first name, last name, phone and subject required. On
        /// other pages the form has no settings from here.
        /// </summary>
        protected void AddContactUs(Page page, int position = 1, string contentPlaceHolderId = "Right")
        {
            PlaceHolder contentPlaceholder = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();

            if (contentPlaceholder != null)
            {
                Section sectionContactUs = new Section()
                {
                    Title = "Contact Us Form",
                    ModuleTypeId = 17,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = System.DateTime.Now,
                    UpdateTimeStamp = System.DateTime.Now,
                    PlaceHolderId = contentPlaceholder.Id,
                };
                // Pages of any other type get the form with whatever defaults the module applies
                // when these settings are absent.
                if (page.PageType == PageType.ContactUs)
                {
                    sectionContactUs.Settings.Add(new Setting() { Key = "DisplayTextboxWatermark", Value = "True", SectionId = sectionContactUs.Id });
                    sectionContactUs.Settings.Add(new Setting() { Key = "IsFirstNameRequired", Value = "true", SectionId = sectionContactUs.Id });
                    sectionContactUs.Settings.Add(new Setting() { Key = "IsLastNameRequired", Value = "true", SectionId = sectionContactUs.Id });
                    sectionContactUs.Settings.Add(new Setting() { Key = "IsPhoneRequired", Value = "true", SectionId = sectionContactUs.Id });
                    sectionContactUs.Settings.Add(new Setting() { Key = "IsSubjectRequired", Value = "true", SectionId = sectionContactUs.Id });
                }
                page.Sections.Add(sectionContactUs);
            }
            page.Save();
        }
        /// <summary>
        /// Adds the QuestionForm_v25 module to the "RightMenuForm" placeholder by default, unless
        /// the page already has a section of that module type. Calling it twice therefore adds the
        /// form only once.
        /// </summary>
        protected void AddQuestionForm(Page page, int position = 1, string title = "Question Form", string contentPlaceHolderId = "RightMenuForm")
        {
            PlaceHolder pl = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();
            if (pl != null)
            {
                // The module type is matched by its control path, ignoring case, on an uncached
                // module list.
                int customExpressionSearchModuleId = ModuleType.GetModulesNoCache().Where(b => b.Path.Equals("ModulesCustomTools\\v25\\QuestionForm_v25.ascx", System.StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().Id;

                // This duplicate check looks at page.PageSections, while the new section goes into
                // page.Sections below.
                Section questionForm = page.PageSections.FirstOrDefault(b => b.ModuleTypeId == customExpressionSearchModuleId);
                if (questionForm == null)
                {
                    Section sectionContactUs = new Section()
                    {
                        Title = title,
                        ModuleTypeId = customExpressionSearchModuleId,
                        ShowTitle = false,
                        Position = position,
                        InsertTimeStamp = System.DateTime.Now,
                        UpdateTimeStamp = System.DateTime.Now,
                        PlaceHolderId = pl.Id,
                    };

                    // Only the watermark setting is added here, using "true" in lower case, unlike
                    // the "True" used by AddContactUs.
                    sectionContactUs.Settings.Add(new Setting() { Key = "DisplayTextboxWatermark", Value = "true", SectionId = sectionContactUs.Id });

                    page.Sections.Add(sectionContactUs);
                }
            }

            page.Save();
        }

        /// <summary>
        /// Adds a page title module with ShowTitle on. ContactUs pages get the PageTitle.ascx
        /// control, and all other page types get PageTitle_V25.ascx.
        /// </summary>
        protected void AddPageTitle(Page page, int position = 1, string title = "Page Title", string contentPlaceHolderId = "Right")
        {
	        PlaceHolder contentPlaceholder = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();

            if (contentPlaceholder != null)
            {
                // Both branches build the same section apart from the control path. The module id
                // is found by path, ignoring case, in the cached module list.
                if (page.PageType != PageType.ContactUs)
                    page.Sections.Add(new Section()
                    {
                        Title = title,
                        ModuleTypeId = ModuleType.GetModules().Find(b => b.Path.Equals("ModulesCustomTools\\PageTitle_V25.ascx", System.StringComparison.InvariantCultureIgnoreCase)).Id,
                        ShowTitle = true,
                        Position = position,
                        InsertTimeStamp = System.DateTime.Now,
                        UpdateTimeStamp = System.DateTime.Now,
                        PlaceHolderId = contentPlaceholder.Id
                    });
                else
                    page.Sections.Add(new Section()
                    {
                        Title = title,
                        ModuleTypeId = ModuleType.GetModules().Find(b => b.Path.Equals("ModulesCustomTools\\PageTitle.ascx", System.StringComparison.InvariantCultureIgnoreCase)).Id,
                        ShowTitle = true,
                        Position = position,
                        InsertTimeStamp = System.DateTime.Now,
                        UpdateTimeStamp = System.DateTime.Now,
                        PlaceHolderId = contentPlaceholder.Id
                    });
            }
            page.Save();
        }

		#endregion

		/// <summary>
		/// Adds a module type 4 search results section. Its settings depend on the page type:
		/// Search, NewListings, NewCommunities, UnderContract, SoldListings, ForRent or OpenHouses.
		/// Each type gets its own DetailsPage value and a WebsiteListings expression id, and
		/// Search, UnderContract and SoldListings also get a DefaultCriteria id. Any other page
		/// type gets the section with no settings. Unlike the other Add methods, position has no
		/// default here.
		/// </summary>
		protected void AddSearchResults(Page page, int position, string contentPlaceHolderId = "Content", string areas = "")
        {
            PlaceHolder contentPlaceholder = page.Template.PlaceHolders.Where(b => b.ContentPlaceHolderId == contentPlaceHolderId).FirstOrDefault();

            if (contentPlaceholder != null)
            {
                Section sectionSearchResults = new Section()
                {
                    Title = "Search Results",
                    ModuleTypeId = 4,
                    ShowTitle = false,
                    Position = position,
                    InsertTimeStamp = System.DateTime.Now,
                    UpdateTimeStamp = System.DateTime.Now,
                    PlaceHolderId = contentPlaceholder.Id
                };

                // Both ids stay empty unless a settings section is found below, so every branch
                // then builds its own default expression.
                string setWebsiteListingsId = "";
                string setDefaultCriteriaId = "";
                // AdminEditListings is read from site settings for every page type. It is spliced
                // as an expression fragment into several default expressions below, joined with
                // And.
                string setAdminEditListings = Setting.SiteSettings(page.SiteId).Key("AdminEditListings");

				// A section of module type 264 on the same page acts as the source of listing
				// settings. Only the first one found is used.
				Section websiteSettingsSection = page.Sections.Where(b => b.ModuleTypeId == 264).FirstOrDefault();

                if (websiteSettingsSection != null)
                {
                    // Both values are read as strings holding SearchExpression ids. A value of "0"
                    // is treated as unset by every branch below.
                    setWebsiteListingsId = Setting.SectionSettings(websiteSettingsSection.Id).Key("WebsiteListings");
                    setDefaultCriteriaId = Setting.SectionSettings(websiteSettingsSection.Id).Key("DefaultCriteria");
                }

                // The page-type checks are separate ifs, but each compares against the page's
                // single type, so at most one of them adds settings.
                if (page.PageType == PageType.Search)
                {
                    sectionSearchResults.Settings.Add(new Setting() { Key = "DetailsPage", Value = "189", SectionId = sectionSearchResults.Id });
                    sectionSearchResults.Settings.Add(new Setting() { Key = "DefaultOrderBy", Value = "orderBy=ListingPricingListPrice_Desc,ListingStatus_Asc", SectionId = sectionSearchResults.Id });

                    // An empty WebsiteListings id (no section with module type 264 on the page) is
                    // treated like "0" and builds a default.
                    if (setWebsiteListingsId != "0" && !string.IsNullOrEmpty(setWebsiteListingsId))
                    {
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = setWebsiteListingsId, SectionId = sectionSearchResults.Id });
                    }
                    else
                    {
                        // Default listing set for search pages: the statuses Active, UnderContract
                        // and Sold, with no AdminEditListings filter.
                        SearchExpression expressionWebsiteListings = new SearchExpression() { Expression = "(Status@In@Active,UnderContract,Sold)" };
                        expressionWebsiteListings.Save();
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = expressionWebsiteListings.Id.ToString(), SectionId = sectionSearchResults.Id });
                    }

                    if (setDefaultCriteriaId != "0" && !string.IsNullOrEmpty(setDefaultCriteriaId))
                    {
                        sectionSearchResults.Settings.Add(new Setting() { Key = "DefaultCriteria", Value = setDefaultCriteriaId, SectionId = sectionSearchResults.Id });
                    }
                    else
                    {
                        SearchExpression expressionDefaultCriteria = new SearchExpression() { Expression = "(MlsId@In@1)" };
                        expressionDefaultCriteria.Save();
                        sectionSearchResults.Settings.Add(new Setting() { Key = "DefaultCriteria", Value = expressionDefaultCriteria.Id.ToString(), SectionId = sectionSearchResults.Id });
                    }
                }

                // For new listings, the default WebsiteListings keeps active listings that also
                // match AdminEditListings. When areas are given, a listing may match
                // AdminEditListings or lie in one of the given cities.
                if (page.PageType == PageType.NewListings)
                {
                    sectionSearchResults.Settings.Add(new Setting() { Key = "DetailsPage", Value = "163", SectionId = sectionSearchResults.Id });

                    // As in the Search branch, an empty id (no section with module type 264 on the
                    // page) is treated like "0" and a default expression is built.
                    if (setWebsiteListingsId != "0" && !string.IsNullOrEmpty(setWebsiteListingsId))
                    {
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = setWebsiteListingsId, SectionId = sectionSearchResults.Id });
                    }
                    else
                    {
                        // With AdminEditListings "(P)", this gives
                        // "((Status@Equal@Active)And(P))".
                        string expression = string.Format("((Status@Equal@Active)And{0})", setAdminEditListings);

                        if (!string.IsNullOrEmpty(areas))
                            expression = string.Format("((Status@Equal@Active)And({0}Or(AuxCity@In@{1})))", setAdminEditListings, areas);

                        SearchExpression expressionWebsiteListings = new SearchExpression() { Expression = expression };
                        expressionWebsiteListings.Save();
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = expressionWebsiteListings.Id.ToString(), SectionId = sectionSearchResults.Id });

                        // ShowWebsiteListingsFirst is set only when a default was built with
                        // areas. An existing WebsiteListings id never gets it.
                        if (!string.IsNullOrEmpty(areas))
                            sectionSearchResults.Settings.Add(new Setting() { Key = "ShowWebsiteListingsFirst", Value = "On", SectionId = sectionSearchResults.Id });
                    }
                }

                // For new communities, the default keeps active listings with NewInLastDays equal
                // to 14. When areas are given, it is also limited to those cities, joined with And
                // rather than Or, and AdminEditListings is not used.
                if (page.PageType == PageType.NewCommunities)
                {
                    sectionSearchResults.Settings.Add(new Setting() { Key = "DetailsPage", Value = "195", SectionId = sectionSearchResults.Id });

                    if (setWebsiteListingsId != "0" && !string.IsNullOrEmpty(setWebsiteListingsId))
                    {
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = setWebsiteListingsId, SectionId = sectionSearchResults.Id });
                    }
                    else
                    {
                        string expression = string.Format("((Status@Equal@Active)And(NewInLastDays@Equal@14))");

                        if (!string.IsNullOrEmpty(areas))
                            expression = string.Format("(((Status@Equal@Active)And(NewInLastDays@Equal@14))And(AuxCity@In@{0}))", areas);

                        SearchExpression expressionWebsiteListings = new SearchExpression() { Expression = expression };
                        expressionWebsiteListings.Save();
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = expressionWebsiteListings.Id.ToString(), SectionId = sectionSearchResults.Id });
                    }
                }

                // Under-contract pages filter WebsiteListings by status alone. They add the
                // AdminEditListings fragment only to the default DefaultCriteria expression.
                if (page.PageType == PageType.UnderContract)
                {
                    sectionSearchResults.Settings.Add(new Setting() { Key = "DetailsPage", Value = "183", SectionId = sectionSearchResults.Id });

                    if (setWebsiteListingsId != "0" && !string.IsNullOrEmpty(setWebsiteListingsId))
                    {
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = setWebsiteListingsId, SectionId = sectionSearchResults.Id });
                    }
                    else
                    {
                        SearchExpression expressionWebsiteListings = new SearchExpression() { Expression = string.Format("(Status@Equal@UnderContract)") };
                        expressionWebsiteListings.Save();
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = expressionWebsiteListings.Id.ToString(), SectionId = sectionSearchResults.Id });
                    }

                    // An empty DefaultCriteria id is treated like "0" and a default is built.
                    if (setDefaultCriteriaId != "0" && !string.IsNullOrEmpty(setDefaultCriteriaId))
                    {
                        sectionSearchResults.Settings.Add(new Setting() { Key = "DefaultCriteria", Value = setDefaultCriteriaId, SectionId = sectionSearchResults.Id });
                    }
                    else
                    {
                        SearchExpression expressionDefaultCriteria = new SearchExpression() { Expression = string.Format("((Status@In@UnderContract)And{0})", setAdminEditListings) };
                        expressionDefaultCriteria.Save();
                        sectionSearchResults.Settings.Add(new Setting() { Key = "DefaultCriteria", Value = expressionDefaultCriteria.Id.ToString(), SectionId = sectionSearchResults.Id });
                    }
                }

                // Sold pages follow the same pattern as under-contract pages, with status Sold and
                // DetailsPage 160.
                if (page.PageType == PageType.SoldListings)
                {
                    sectionSearchResults.Settings.Add(new Setting() { Key = "DetailsPage", Value = "160", SectionId = sectionSearchResults.Id });

                    if (setWebsiteListingsId != "0" && !string.IsNullOrEmpty(setWebsiteListingsId))
                    {
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = setWebsiteListingsId, SectionId = sectionSearchResults.Id });
                    }
                    else
                    {
                        SearchExpression expressionWebsiteListings = new SearchExpression() { Expression = string.Format("(Status@Equal@Sold)") };
                        expressionWebsiteListings.Save();
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = expressionWebsiteListings.Id.ToString(), SectionId = sectionSearchResults.Id });
                    }

                    if (setDefaultCriteriaId != "0" && !string.IsNullOrEmpty(setDefaultCriteriaId))
                    {
                        sectionSearchResults.Settings.Add(new Setting() { Key = "DefaultCriteria", Value = setDefaultCriteriaId, SectionId = sectionSearchResults.Id });
                    }
                    else
                    {
                        SearchExpression expressionDefaultCriteria = new SearchExpression() { Expression = string.Format("((Status@In@Sold)And{0})", setAdminEditListings) };
                        expressionDefaultCriteria.Save();
                        sectionSearchResults.Settings.Add(new Setting() { Key = "DefaultCriteria", Value = expressionDefaultCriteria.Id.ToString(), SectionId = sectionSearchResults.Id });
                    }
                }

                // Rental pages match PropertyTypeName ForRent combined with AdminEditListings.
                // They get no DefaultCriteria setting.
                if (page.PageType == PageType.ForRent)
                {
                    sectionSearchResults.Settings.Add(new Setting() { Key = "DetailsPage", Value = "185", SectionId = sectionSearchResults.Id });

                    if (setWebsiteListingsId != "0" && !string.IsNullOrEmpty(setWebsiteListingsId))
                    {
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = setWebsiteListingsId, SectionId = sectionSearchResults.Id });
                    }
                    else
                    {
                        SearchExpression expressionWebsiteListings = new SearchExpression() { Expression = string.Format("((PropertyTypeName@Equal@ForRent)And{0})", setAdminEditListings) };
                        expressionWebsiteListings.Save();
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = expressionWebsiteListings.Id.ToString(), SectionId = sectionSearchResults.Id });
                    }
                }

                // Open house pages match listings whose UpcomingOpenHouse is True and that also
                // match AdminEditListings. They get no DefaultCriteria setting.
                if (page.PageType == PageType.OpenHouses)
                {
                    sectionSearchResults.Settings.Add(new Setting() { Key = "DetailsPage", Value = "164", SectionId = sectionSearchResults.Id });

                    if (setWebsiteListingsId != "0" && !string.IsNullOrEmpty(setWebsiteListingsId))
                    {
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = setWebsiteListingsId, SectionId = sectionSearchResults.Id });
                    }
                    else
                    {
                        string expression = string.Format("((UpcomingOpenHouse@Equal@True)And{0})", setAdminEditListings);

                        SearchExpression expressionWebsiteListings = new SearchExpression() { Expression = expression };
                        expressionWebsiteListings.Save();
                        sectionSearchResults.Settings.Add(new Setting() { Key = "WebsiteListings", Value = expressionWebsiteListings.Id.ToString(), SectionId = sectionSearchResults.Id });
                    }
                }

                // The section is added after all settings are attached, so the page.Save below
                // stores it together with its settings.
                page.Sections.Add(sectionSearchResults);
            }

            // Saves the page even when no placeholder matched. Any SearchExpression records saved
            // above are already stored by then.
            page.Save();
        }
    }
}
