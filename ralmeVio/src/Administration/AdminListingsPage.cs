/*
 * Serves as the base for admin pages that list property records. It turns site settings into
 * feature flags and keeps paging, sort, search and filter state in ViewState so it survives
 * postbacks. At Page_Init it builds the repeater's templates from Templates, so only entries
 * present in that list at that point are added. Every BindData overload ends in BindData(string,
 * MultiTemplateRepeater). That method decodes criteria, builds the sort list and merges the
 * website and default filters. It then calls the overridable DataSource, binds the repeater and
 * records TotalItems, and finally toggles export and save-search links and refreshes the update
 * panel.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Xml.Serialization;

//components namespaces
using ralmeVio.DataCore;
using ralmeVio.Data.Entities;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Web;
using ralmeVio.Components;
using ralmeVio.CMS;

namespace ralmeVio.Administration
{
    public abstract class AdminListingsPage : ralmeVio.Administration.AdministrationModule, IListPage, IDefaultCriteria
    {
        #region Properties
        /// <summary>
        /// To retrieve the EnableAgentCustomPOC value.
        /// </summary>
        protected override bool EnableAgentCustomPOC
        {
            // The getter rereads the current site's setting on every call, and an empty or missing
            // value gives false. bool.Parse ignores case and surrounding whitespace but throws
            // FormatException on any other text, such as "On".
            get
            {
                string value = Setting.SiteSettings(Web.RewriteUrlHelper.SiteID).Key("EnableAgentCustomPOC");
                if (!string.IsNullOrEmpty(value))
                    return bool.Parse(value);
                else
                    return false;
            }
            set
            {
                ViewState["EnableAgentCustomPOC"] = value;
            }
        }

        /// <summary>
        /// To retrieve the EnableEnhancedPrintFlyer value.
        /// </summary>
        protected bool EnableEnhancedPrintFlyer
        {
            // Same pattern as EnableAgentCustomPOC: read per call from the site settings, false
            // when empty, and an exception for text that is not a boolean.
            get
            {
                string value = Setting.SiteSettings(Web.RewriteUrlHelper.SiteID).Key("EnableEnhancedPrintFlyer");
                if (!string.IsNullOrEmpty(value))
                    return bool.Parse(value);
                else
                    return false;
            }
        }

        /// <summary>
        /// To retrieve the EnablePrintToPdf value.
        /// </summary>
        protected bool EnablePrintToPdf
        {
            // Read the same way as the other flags: empty gives false, a non-boolean value throws.
            get
            {
                string value = Setting.SiteSettings(Web.RewriteUrlHelper.SiteID).Key("EnablePrintToPdf");
                if (!string.IsNullOrEmpty(value))
                    return bool.Parse(value);
                else
                    return false;
            }
        }

        /// <summary>
        /// To retrieve the Custom Agent POC.
        /// </summary>
        protected override int CustomAgentPOC
        {
            // Returns 0 whenever the flag is off. Otherwise a ViewState value takes priority over
            // the query string. For example, ?CustomAgentPOC=12 with nothing in ViewState gives
            // 12, while ?CustomAgentPOC=abc gives 0 because TryParse writes 0 when it fails.
            get
            {
                int selectedID = 0;
                if (!EnableAgentCustomPOC)
                    return selectedID;

                if (ViewState["CustomAgentPOC"] != null)
                    selectedID = (int)ViewState["CustomAgentPOC"];
                else
                {
                    if (!string.IsNullOrEmpty(Request.QueryString["CustomAgentPOC"]))
                        int.TryParse(Request.QueryString["CustomAgentPOC"], out selectedID);
                }

                return selectedID;
            }
            set
            {
                ViewState["CustomAgentPOC"] = value;
            }
        }

        public bool ShowNoResults
        {
            // Defaults to true until a value has been stored.
            get
            {
                if (ViewState["ShowNoResults"] != null)
                    return (bool)ViewState["ShowNoResults"];
                else
                    return true;
            }
            set
            {
                ViewState["ShowNoResults"] = value;
            }
        }

        /// <summary>
        /// To retrieve the EnableAgentFlyer value.
        /// </summary>
        protected bool EnableAgentFlyer
        {
            get
            {
                string value = Setting.SiteSettings(Web.RewriteUrlHelper.SiteID).Key("EnableAgentFlyer");
                if (!string.IsNullOrEmpty(value))
                    return bool.Parse(value);
                else
                    return false;
            }
        }

        protected OrderDirection OrderDir
        {
            // Ascending is the default until a direction is stored; it is only used together with
            // OrderByCriteria.
            get
            {
                if (ViewState["OrderDir"] != null)
                    return (OrderDirection)ViewState["OrderDir"];
                else
                    return OrderDirection.Asc;
            }
            set
            {
                ViewState["OrderDir"] = value;
            }
        }
        protected string OrderByCriteria
        {
            // An empty value means no custom sort column, and BindData appends a custom field only
            // when this is non-empty.
            get
            {
                if (ViewState["OrderByCriteria"] != null)
                    return (string)ViewState["OrderByCriteria"];
                else
                    return string.Empty;
            }
            set
            {
                ViewState["OrderByCriteria"] = value;
            }
        }
        private List<OrderByStruct> orderBy;
        private List<OrderByStruct> OrderBy
        {
            // OrderByString is decoded once and the list is cached in the field for the life of
            // this page instance. A change to OrderByString later in the same request does not
            // alter the cached list.
            get
            {
                if (orderBy == null)
                {
                    orderBy = new List<OrderByStruct>();
                    if (!string.IsNullOrEmpty(OrderByString))
                        orderBy = OrderByStruct.DecodeOrderBy(OrderByString);
                }
                return orderBy;
            }
        }

        public string OrderByString
        {
            // Null when unset; OrderBy treats null and empty alike and yields an empty list.
            get
            {
                if (ViewState["OrderByString"] != null)
                    return (string)ViewState["OrderByString"];
                else
                    return null;
            }
            set
            {
                ViewState["OrderByString"] = value;
            }
        }

        public int QSPageId
        {
            // A missing or non-numeric PageId yields 0.
            get
            {
                int qspageid;
                int.TryParse(Request.QueryString["PageId"], out qspageid);
                return qspageid;
            }
        }

        public string QuickSearchCriteria
        {
            get
            {
                if (ViewState["QuickSearchCriteria"] != null)
                    return (string)ViewState["QuickSearchCriteria"];
                else
                    return null;
            }
            set
            {
                ViewState["QuickSearchCriteria"] = value;
            }
        }

        protected string SearchCriteria
        {
            get
            {
                if (ViewState["SearchCriteria"] != null)
                    return (string)ViewState["SearchCriteria"];
                else
                    return null;
            }
            set
            {
                ViewState["SearchCriteria"] = value;
            }
        }

        public string WebsiteListings
        {
            get
            {
                if (ViewState["WebsiteListings"] != null)
                    return (string)ViewState["WebsiteListings"];
                else
                    return null;
            }
            set
            {
                ViewState["WebsiteListings"] = value;
            }
        }

        /// <summary>
        /// Get/Set the additional filter on listings page to apply filter on search criteria. 
        /// The page can be ListingsEditView.aspx and ListingsQueueView.aspx
        /// </summary>
        public string AdminEditListings
        {
            get
            {
                if (ViewState["AdminEditListings"] != null)
                    return (string)ViewState["AdminEditListings"];
                else
                    return null;
            }
            // The value is also copied into WebsiteListings when that is empty, so BindData uses
            // it as the website filter. A WebsiteListings value that was already set is left
            // unchanged.
            set
            {
                ViewState["AdminEditListings"] = value;
                //admin edit listings page has no uses as WebsiteCriteria
                if (string.IsNullOrEmpty(WebsiteListings))
                    WebsiteListings = value;
            }
        }

        public string FeaturedListings
        {
            get
            {
                if (ViewState["FeaturedListings"] != null)
                    return (string)ViewState["FeaturedListings"];
                else
                    return null;
            }
            set
            {
                ViewState["FeaturedListings"] = value;
            }
        }

        public int TotalItems
        {
            get
            {
                if (ViewState["TotalItems"] != null)
                    return (int)ViewState["TotalItems"];
                else
                    return 0;
            }
            set
            {
                ViewState["TotalItems"] = value;
            }
        }

        /// <summary>
        /// Property of User Control for Featured Listings Setting Value.
        /// </summary>
        public string FeaturedOrderString
        {
            // Casting a missing entry gives null; unlike the other properties, no default is
            // supplied.
            get
            {
                return (string)ViewState["FeaturedOrderString"];
            }
            set
            {
                ViewState["FeaturedOrderString"] = value;
            }
        }

        /// <summary>
        /// Get/Set Details Page opens in same window or new tab
        /// </summary>
        public string DetailsPageTargetBlank
        {
            // Stores whatever is assigned but returns a link target. "On" in any letter case gives
            // "_blank", and anything else, including unset, gives "_self".
            get
            {
                if (ViewState["DetailsPageTargetBlank"] != null && ViewState["DetailsPageTargetBlank"].ToString().ToString().Equals("On", StringComparison.InvariantCultureIgnoreCase))
                    return "_blank";
                else
                    return "_self";
            }
            set
            {
                ViewState["DetailsPageTargetBlank"] = value;
            }
        }

        #endregion

        /// <summary>
        /// Load templates in page Initialization
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            // Needs a MultiTemplateRepeater with ID rptData on the page whenever Templates is
            // non-empty, because the lookup yields null otherwise.
            LoadTemplates(FindControl("rptData") as MultiTemplateRepeater, Templates);
        }

        /// <summary>
        /// To load templates at runtime.
        /// </summary>
        /// <param name="rptData"></param>
        /// <param name="templates"></param>
        private void LoadTemplates(MultiTemplateRepeater rptData, List<PageListTemplate> templates)
        {
            // Each entry becomes one CustomItemTemplate, added in list order. Its item template,
            // and its alternating template when AlternateItemPath is set, is wired to ShowPopup,
            // and the entry's Expression is copied onto it.
            foreach (PageListTemplate tmpl in templates)
            {
                CustomItemTemplate cit = new CustomItemTemplate();

                ModalPopupTriggerControlTemplate mcont = new ModalPopupTriggerControlTemplate(tmpl.ItemPath);
                mcont.Show += ShowPopup;
                cit.ItemTemplate = mcont;

                if (!string.IsNullOrEmpty(tmpl.AlternateItemPath))
                {
                    ModalPopupTriggerControlTemplate amcont =
                        new ModalPopupTriggerControlTemplate(tmpl.AlternateItemPath);
                    amcont.Show += ShowPopup;
                    cit.AlternatingItemTemplate = amcont;
                }

                cit.Expression = tmpl.Expression;
                rptData.CustomItemTemplates.Add(cit);
            }
        }

        /// <summary>
        /// Virtual so derived pages can query differently. The default reads the repeater's current
        /// page index and page size and passes the rewrite site ID, false and ParentSiteId.
        /// </summary>
        public virtual CustomDataSource DataSource(MultiTemplateRepeater rptData, List<Criteria> searchCriteria,
            string defaultExpression, List<OrderByStruct> orderBy)
        {
            return Listing.AdminListSearchResults(searchCriteria,
                                                defaultExpression,
                                                orderBy,
                                                rptData.CurrentPageIndex,
                                                rptData.PageSize,
                                                RewriteUrlHelper.SiteID,
                                                false,
                                                ParentSiteId);
        }

        /// <summary>
        /// Perform Search
        /// </summary>
        public void BindData()
        {
            // Reuses the last stored quick search, so a rebind repeats the previous query.
            BindData(QuickSearchCriteria);
        }

        /// <summary>
        /// The event values are stored in ViewState before binding, so later parameterless BindData
        /// calls repeat this search.
        /// </summary>
        public void BindData(SearchBaseEventArgs e)
        {
            WebsiteListings = e.WebsiteListings;
            QuickSearchCriteria = e.SearchCriteria;
            BindData();
        }
        public virtual void BindData(string searchCriteria)
        {
            //Bind Data with custom datasource.
            if (FindControl("rptData") is MultiTemplateRepeater rptData)
            {
                // Paging from the query string is applied only on the first load, and on postback
                // the repeater keeps its own paging. A non-numeric PageSize leaves 0 rather than
                // AdminDefaultPageSize, because TryParse writes 0 when it fails. PageIndex is set
                // only when that parameter is present.
                if (!IsPostBack)
                {
                    int PageSize = AdminDefaultPageSize;
                    if (Request.QueryString["PageSize"] != null)
                    {
                        int.TryParse(Request.QueryString["PageSize"].ToString(), out PageSize);
                    }
                    rptData.PageSize = PageSize;

                    int PageIndex = 0;
                    if (Request.QueryString["PageIndex"] != null)
                    {
                        int.TryParse(Request.QueryString["PageIndex"].ToString(), out PageIndex);
                        rptData.CurrentPageIndex = PageIndex;
                    }
                }

                // Nothing binds when no rptData repeater is found.
                BindData(searchCriteria, rptData);
            }
        }

        protected void BindData(string queryString, MultiTemplateRepeater rptData)
        {
            // An empty query string leaves searchCriteria null, but the raw string, even if empty,
            // is still saved to SearchCriteria.
            List<Criteria> searchCriteria = null;
            //some times queryString is empty
            if (!string.IsNullOrEmpty(queryString))
                searchCriteria = Criteria.DecodeCriteria(queryString, null);
            SearchCriteria = queryString;

            // Sort fields decoded from the query string come first and are combined with the
            // stored OrderBy; when none are decoded, the stored list is used directly. With no
            // decoded order, no stored order and OrderByCriteria "Price" with Desc, the result is
            // [Price Desc, Id Desc]. With nothing at all, it is [ListingDate Desc, Id Desc].
            List<OrderByStruct> orderBy = OrderByStruct.DecodeOrderByNullIfNone(queryString);
            if (orderBy == null)
                orderBy = OrderBy;
            else
                orderBy.CombineWith(OrderBy);
            //If there is custom order by field. Add it to ordered list (only supports single field according to
            //requirement)
            if (!string.IsNullOrEmpty(OrderByCriteria))
                orderBy.Add(new OrderByStruct(OrderByCriteria, OrderDir));
            //if no order by field is selected then order by ListingDate
            if (orderBy.Count == 0)
                orderBy.Insert(0, new OrderByStruct("ListingDate", OrderDirection.Desc));

            // Id descending is always put last, after any decoded, custom or default sort
            // field, so rows that tie on those fields keep a stable order.
            orderBy.Add(new OrderByStruct("Id", OrderDirection.Desc));

            // When both filters are set they are wrapped as one expression. For example,
            // WebsiteListings "A" and DefaultCriteria "B" give "(AAndB)". Otherwise the website
            // filter is used, or else DefaultCriteria, which may itself be null or empty.
            string defaultCriteria = string.Empty;
            if (!string.IsNullOrEmpty(WebsiteListings) && !string.IsNullOrEmpty(DefaultCriteria))
                defaultCriteria = $"({WebsiteListings}And{DefaultCriteria})";
            else if (!string.IsNullOrEmpty(WebsiteListings))
                defaultCriteria = WebsiteListings;
            else
                defaultCriteria = DefaultCriteria;

            // The repeater is passed in so the data source can read the current page index and
            // page size from it.
            var dataSource = DataSource(rptData, searchCriteria, defaultCriteria, orderBy);

            rptData.DataSource = dataSource;
            rptData.DataBind();

            // TotalItems is saved after binding so it survives postbacks. Both export links are
            // shown only when their setting equals "On" exactly, which is case-sensitive, unlike
            // DetailsPageTargetBlank.
            TotalItems = dataSource.TotalItems;
            Extensions.ShowHide("lnkExportListings", this, Setting.SiteSettings(SiteId).Key("AllowExportListingsToExcel") == "On");
            Extensions.ShowHide("lnkExportListingsPDF", this, Setting.SiteSettings(SiteId).Key("AllowExportListingsToPDF") == "On");
            HideSaveSearchButtonForFeaturedView();
            // The update panel is refreshed only when one with ID up1 exists.
            if (FindControl("up1") is UpdatePanel up1)
                up1.Update();
        }

        // Hide save search button on featured view page
        private void HideSaveSearchButtonForFeaturedView()
        {
            // A missing or non-numeric PageId gives 0, which is compared with the page ID
            // registered for the featured view alias on this site.
            var currentPageId = 0;
            int.TryParse(Request.QueryString["PageId"], out currentPageId);

            if (currentPageId == AdminPage.GetIdByPageAlias("ListingsFeaturedView.aspx", SiteId))
            {
                var rptData = FindControl("rptData") as MultiTemplateRepeater;
                // The save-search link is searched for recursively inside the repeater and is
                // hidden only when it is a ModalPopupTriggerControl.
                if (rptData != null && Helper.FindControlRecursive(rptData, "lnkSaveSearch") is ModalPopupTriggerControl lnkSaveSearch)
                {
                    lnkSaveSearch.Visible = false;
                }
            }
        }

        /// <summary>
        /// Templates to load at run time
        /// </summary>
        public List<PageListTemplate> Templates
        {
            // An empty list is created on first read and stored in ViewState, so items added to
            // the returned list are saved with the page. Those items must therefore be
            // serializable for ViewState.
            get
            {
                if (ViewState["TemplatesToLoad"] == null)
                    ViewState["TemplatesToLoad"] = new List<PageListTemplate>();

                return (List<PageListTemplate>)ViewState["TemplatesToLoad"];
            }
            set
            {
                ViewState["TemplatesToLoad"] = value;
            }
        }
    }
}
