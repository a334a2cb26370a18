/*
 * Lists a site's agents in a paging repeater, with text search, an office filter and sorting.
 * Page_Load builds the office drop-down on the first request and binds. Each postback handler
 * (search, clear, office change, sort change, page change) calls BindData again. BindData works
 * out the sort, and ResultAgents loads the agents, filters them by search and office, sorts them
 * and cuts out one page. Search and sort state are plain per-request properties, so each bind
 * rebuilds them from the posted controls. The public settings live in ViewState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using System.Web.UI;
using ralmeVio.DataCore;
using ralmeVio.Data.Entities;
using ralmeVio.Components;
using ralmeVio.eResourceManager;
using System.Web.UI.HtmlControls;

namespace ralmeVio.Web
{
    public abstract class AgentDirectory : ralmeVio.Web.ModalPopupTriggerControl
    {
        /// <summary>
        /// Comparers for List.Sort. Each DESC variant swaps the two arguments so that its ASC
        /// counterpart's order is reversed.
        /// </summary>
        private static Comparison<ContactAgent> OfficeDESC = delegate(ContactAgent c1, ContactAgent c2) { return c2.OfficeId.CompareTo(c1.OfficeId); };
        private static Comparison<ContactAgent> OfficeASC = delegate(ContactAgent c1, ContactAgent c2) { return c1.OfficeId.CompareTo(c2.OfficeId); };

        private static Comparison<ContactAgent> FullNameDESC = delegate(ContactAgent c1, ContactAgent c2) { return c2.FullName.CompareTo(c1.FullName); };
        private static Comparison<ContactAgent> FullNameASC = delegate(ContactAgent c1, ContactAgent c2) { return c1.FullName.CompareTo(c2.FullName); };

        private static Comparison<ContactAgent> TitleWeightDESC = delegate(ContactAgent c1, ContactAgent c2) { return c2.TitleWeight.CompareTo(c1.TitleWeight); };
        private static Comparison<ContactAgent> TitleWeightASC = delegate(ContactAgent c1, ContactAgent c2) { return c1.TitleWeight.CompareTo(c2.TitleWeight); };


        /// <summary>
        /// Orders by Weight descending, with ties broken by TitleWeight descending. Unlike the
        /// ascending version, it has no name tie-break.
        /// </summary>
        private static Comparison<ContactAgent> DefaultCriteriaDESC = delegate(ContactAgent c1, ContactAgent c2) { if (c2.Weight.CompareTo(c1.Weight) == 0) return c2.TitleWeight.CompareTo(c1.TitleWeight); return c2.Weight.CompareTo(c1.Weight); };
        /// <summary>
        /// Default order when no sort is chosen: Weight ascending, then TitleWeight, then FullName.
        /// For example, two agents that both have Weight 1 and TitleWeight 2 end up in alphabetical
        /// order by full name.
        /// </summary>
        private static Comparison<ContactAgent> DefaultCriteriaASC = delegate(ContactAgent c1, ContactAgent c2) 
        { 
            if (c1.Weight.CompareTo(c2.Weight) == 0) 
            {
                if (c1.TitleWeight.CompareTo(c2.TitleWeight) == 0) return c1.FullName.CompareTo(c2.FullName);
                return c1.TitleWeight.CompareTo(c2.TitleWeight); 
            }
            return c1.Weight.CompareTo(c2.Weight); 
        };

		/// <summary>
		/// Each read queries SiteMembers again with DefaultAgentsCriteria and drops entries flagged
		/// IsOffice, returning a new list. Sorting or filtering that list does not affect later
		/// reads.
		/// </summary>
		private List<ContactAgent> AllAgents 
		{
            get 
			{
                return ralmeVio.Data.Entities.MemberSite.SiteMembers(RewriteUrlHelper.SiteID, DefaultAgentsCriteria, string.Empty).Where(ca => !ca.IsOffice).ToList();
            }            
        }

        /// <summary>
        /// Empty hook that derived controls can override.
        /// </summary>
        protected virtual void ShowPopup(object sender, ModalPopupEventArgs e) { }

		/// <summary>
		/// When DisplayAgentEmail is true, shows the item's field value (the address itself).
		/// Otherwise it shows the localized "Email Me" caption.
		/// </summary>
		protected string EmailText(object item, string fieldName)
        {
            string title = string.Empty;
            if (DisplayAgentEmail) title = string.Format("{0}", ralmeVio.Data.Utils.GetValue(item, fieldName)); else title = syriVoResourceManager.GetString("Messages", "Email Me");
            return title;
        }

        /// <summary>
        /// Per-request search state. It is set by lnkSearch_Click or restored by ResultAgents, and
        /// is null at the start of every request.
        /// </summary>
        private string SearchFor { get; set; }
        private string SearchBy { get; set; }

        /// <summary>
        /// A null FieldName means no explicit sort has been chosen, so ResultAgents falls back to
        /// DefaultCriteriaASC.
        /// </summary>
        private OrderByStruct orderBy { get; set; }

        /// <summary>
        /// Query-string values are read on each access. They return an empty string when the key is
        /// absent.
        /// </summary>
        private String AgentName
        {
            get
            {
                if (Request.QueryString["AgentName"] != null)
                    return Request.QueryString["AgentName"].ToString();
                else
                    return string.Empty;
            }
        }

        private String Office
        {
            get
            {
                if (Request.QueryString["Office"] != null)
                    return Request.QueryString["Office"].ToString();
                return string.Empty;
            }
        }

        private String NameStartsWith
        {
            get
            {
                if (Request.QueryString["NameStartsWith"] != null)
                    return Request.QueryString["NameStartsWith"].ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Wires Enter in the search box to the search link through the client function
        /// clickButton. On the first request only, it seeds the box from the query string, fills
        /// the office list, sets the page size and binds.
        /// </summary>
        protected virtual void Page_Load(object sender, EventArgs e)
        {
            TextBox txtSearchFor = (TextBox)FindControl("txtSearchFor");
            LinkButton lnkSearch = (LinkButton)FindControl("lnkSearch");

            if (txtSearchFor != null && lnkSearch != null)
                txtSearchFor.Attributes.Add("onkeypress", "return clickButton(event,'" + lnkSearch.ClientID + "');");           

            MultiTemplateRepeater rptData = FindControl("rptData") as MultiTemplateRepeater;

            // Runs on every request, not only the first one.
            InitializePagerText();
           
            if (!Page.IsPostBack)
            {
                if (!String.IsNullOrEmpty(AgentName))
                    Extensions.SetValue<String>("txtSearchFor", this, AgentName.Replace('-',' '));

                // When both keys are present, NameStartsWith wins because it is written into the
                // box second.
                if (!String.IsNullOrEmpty(NameStartsWith))
                    Extensions.SetValue<String>("txtSearchFor", this, NameStartsWith);

                DropDownList ddlOffices = FindControl("ddlOffices") as DropDownList;

                if (ddlOffices != null)
                {
                    List<ralmeVio.Data.Entities.Office> AllOffices = new List<ralmeVio.Data.Entities.Office>();

                    // Offices come from the site's websites whose Discriminator is "Office". Each
                    // is matched by OfficeId against all offices, and websites without an OfficeId
                    // or without a matching office are skipped.
                    List<ralmeVio.Data.Entities.Website> officeWebSites = ralmeVio.Data.Entities.Website.GetBySiteId(ralmeVio.Web.RewriteUrlHelper.SiteID).Where(b => b.Discriminator == "Office").ToList();
                    List<ralmeVio.Data.Entities.Office> allOffices = ralmeVio.Data.Entities.Office.GetOffices(string.Empty);
                    foreach (ralmeVio.Data.Entities.Website officeW in officeWebSites)
                        if (officeW.OfficeId.HasValue)
                        {
                            var office = allOffices.FirstOrDefault(of => of.Id == officeW.OfficeId.Value);
                            if (office != null) AllOffices.Add(office);
                        }

                    // Distinct removes repeats according to the Office type's own equality.
                    ddlOffices.DataSource = AllOffices.Distinct().ToList();
                    ddlOffices.DataTextField = "OfficeName";
                    ddlOffices.DataValueField = "Id";

                    ddlOffices.DataBind();
                    var TextAll = syriVoResourceManager.GetString("AgentDirectory", "All Agents");
                    // The "All Agents" item has an empty value. ResultAgents treats an empty
                    // SelectedValue as "no office filter".
                    ddlOffices.Items.Insert(0, new ListItem(TextAll, ""));

                    // With exactly one office, that office is preselected and the filter row is
                    // hidden. The list then shows only that office's agents.
                    if (AllOffices.Count == 1)
                    {
                        if (ddlOffices.Items.Count > 1)
                            ddlOffices.SelectedIndex = 1;

                        HtmlTableRow trOfficeFilter = FindControl("trOfficeFilter") as HtmlTableRow;
                        if(trOfficeFilter != null)
                        {
                            trOfficeFilter.Visible = false;
                        }

                    }

                    // The Office query string applies only when it matches a list value. It runs
                    // after the single-office case, so it can override that selection.
                    if (!String.IsNullOrEmpty(Office) && ddlOffices.Items.FindByValue(Office) != null)
                        ddlOffices.SelectedValue = Office;

                }

                // DefaultPageSize falls back to Int32.MaxValue when unset.
                rptData.PageSize = DefaultPageSize;

                BindData();
            }

        }

        protected void ddlOffices_SelectedIndexChanged(object sender, EventArgs e) { BindData(); }

        protected void lnkSearch_Click(object sender, EventArgs e)
        {
            // An empty box does nothing. No rebind happens, so the repeater keeps showing its
            // current results.
            if (!String.IsNullOrEmpty(Extensions.GetValue<string>("txtSearchFor", this)))
            {
                SearchBy = Extensions.GetValue<string>("ddlSearch", this);
                SearchFor = Extensions.GetValue<string>("txtSearchFor", this);
                BindData();
            }
        }

        protected virtual void lnkClearSearch_Click(object sender, EventArgs e)
        {
            // After clearing, SearchFor is unset and the box is empty, so the bind shows all
            // agents. A NameStartsWith query string still reapplies its filter in ResultAgents.
            Extensions.SetValue<String>("txtSearchFor", this, string.Empty);
            BindData();
        }

        /// <summary>
        /// Predicate for FindAll; SearchBy selects which field is tested. "Name" is a
        /// case-insensitive substring of FullName, also tried with hyphens turned into spaces, so
        /// "mary ann" matches "Mary-Ann". "Phone" checks the raw number and two variants: "555
        /// 1234" matches "555-1234" via the hyphen-to-space form. "Email" is a case-insensitive
        /// substring; "NameStartsWith" is a LastName prefix. Any other SearchBy value matches
        /// nothing.
        /// </summary>
        private bool callBackFunc(ContactAgent c)
        {
            // search by name   
            if (SearchBy.Equals("Name"))
            {
                if (c.FullName.ToLower().Contains(SearchFor.ToLower()) || c.FullName.ToLower().Replace('-', ' ').Contains(SearchFor.ToLower())) return true;
            }

            // search by phone
            if (SearchBy.Equals("Phone"))
            {
                foreach (AgentPhone phone in c.Phones)
                {
                    if (phone.PhoneNumber.Contains(SearchFor) || phone.PhoneNumber.Replace('-', ' ').Contains(SearchFor) || phone.PhoneNumber.Replace(' ', '-').Contains(SearchFor))
                        return true;
                }
            }

            // search by email
            if (SearchBy.Equals("Email"))
            {
                foreach (var email in c.Emails)
                {
                    if (email.EmailAddress.ToLower().Contains(SearchFor.ToLower()))
                        return true;
                }
            }

            if (SearchBy.Equals("NameStartsWith"))
            {
                if (c.LastName.ToLower().StartsWith(SearchFor.ToLower())) return true;
            }
            return false;
        }

        /// <summary>
        /// Sort values have the form "Field_DIRECTION". For example, "FullName_ASC" splits at the
        /// first underscore into field "FullName" and direction ASC. A suffix other than ASC or
        /// DESC leaves orderBy unset.
        /// </summary>
        protected void ddlSortby_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddlSortBy = (DropDownList)Helper.FindControlRecursive(Page, "ddlSortby");

            if (string.IsNullOrEmpty(ddlSortBy.SelectedValue)) return;

            string fieldName = ddlSortBy.SelectedValue.Substring(0, ddlSortBy.SelectedValue.IndexOf("_"));

            switch (ddlSortBy.SelectedValue.Substring(ddlSortBy.SelectedValue.IndexOf("_") + 1))
            {
                case "ASC":
                    orderBy = new OrderByStruct(fieldName, OrderDirection.ASC);
                    break;
                case "DESC":
                    orderBy = new OrderByStruct(fieldName, OrderDirection.DESC);
                    break;
            }
            BindData();
        }

        private CustomDataSource ResultAgents(OrderByStruct orderBy, string searchFor, string searchBy, int PageSize, int CurrentPageIndex)
        {
            MultiTemplateRepeater rptData = FindControl("rptData") as MultiTemplateRepeater;
			
			List<ContactAgent> cAgents = null;
			
			// On postbacks other than the search click (paging, sorting, office change), SearchFor
			// is unset. Re-reading the text box and the search-type drop-down keeps the current
			// filter in force.
			if (string.IsNullOrEmpty(SearchFor) && !string.IsNullOrEmpty(Extensions.GetValue<string>("txtSearchFor", this))) 
			{
				 SearchFor = Extensions.GetValue<string>("txtSearchFor", this);
                 searchFor = Extensions.GetValue<string>("txtSearchFor", this);
                 SearchBy = Extensions.GetValue<string>("ddlSearch", this);
			}
			
			// A NameStartsWith query string overrides any typed search on every bind.
			if(!string.IsNullOrEmpty(NameStartsWith))
			{
				SearchBy = "NameStartsWith";
				SearchFor = NameStartsWith;
				
			}		

			if (!string.IsNullOrEmpty(SearchFor))
			{

                Predicate<ContactAgent> isAgent = new Predicate<ContactAgent>(callBackFunc);
                cAgents = AllAgents.FindAll(isAgent);

                // Moves the page index back while the page's first row lies past the result count.
                // For example, with PageSize 10, index 3 and 25 matches: 30 > 25 gives index 2,
                // then 20 > 25 is false, so rows 21 to 25 are shown. The repeater is updated as
                // well, keeping its pager in step.
                while ((CurrentPageIndex * PageSize) > cAgents.Count)
                {
                    CurrentPageIndex -= 1;
                    rptData.CurrentPageIndex = CurrentPageIndex;
                }
			}
			else
			{
				cAgents = AllAgents;
			}   

            DropDownList ddlOffices = FindControl("ddlOffices") as DropDownList;
            if (ddlOffices != null)
                if (ddlOffices.SelectedValue != "")
                {
                    // The office filter applies after the search filter. It parses the selected
                    // value as an integer and keeps agents whose OfficeId equals it.
                    cAgents = cAgents.Where(b => b.OfficeId == int.Parse(ddlOffices.SelectedValue)).ToList();
                }

            // orderBy is not kept across postbacks, so BindData rebuilds it from the sort
            // drop-down on later postback binds.
            if (orderBy.FieldName != null) {
				// Only FullName, Office and TitleWeight are recognized. Any other field name
				// leaves the list in the order it was loaded and filtered.
				if (orderBy.FieldName.Equals("FullName"))
				{
					if (orderBy.Direction == OrderDirection.ASC) cAgents.Sort(FullNameASC);
					if (orderBy.Direction == OrderDirection.DESC) cAgents.Sort(FullNameDESC);
				} 
				
				if (orderBy.FieldName.Equals("Office"))
				{
					if (orderBy.Direction == OrderDirection.ASC) cAgents.Sort(OfficeASC);
					if (orderBy.Direction == OrderDirection.DESC) cAgents.Sort(OfficeDESC);
				}

                if (orderBy.FieldName.Equals("TitleWeight"))
                {
                    if (orderBy.Direction == OrderDirection.ASC) cAgents.Sort(TitleWeightASC);
                    if (orderBy.Direction == OrderDirection.DESC) cAgents.Sort(TitleWeightDESC);
                }
            }
            else
			{
				// With no explicit sort, the default Weight, TitleWeight, FullName order applies.
				cAgents.Sort(DefaultCriteriaASC);
			}
			
            // Returns one page plus the total count for the pager. For example, with 25 agents,
            // PageSize 10 and index 2, it skips 20 and takes up to 10, giving 5 rows with a count
            // of 25.
            return new CustomDataSource(cAgents.Skip(PageSize * CurrentPageIndex).Take(PageSize).ToList(), cAgents.Count);
        }

        /// <summary>
        /// The resource provider's site is set before binding, so resource lookups during binding
        /// resolve for the current site.
        /// </summary>
        protected void BindData()
        {
            ralmeVio.eResourceManager.ResourceProvider.SiteId = RewriteUrlHelper.SiteID;
            MultiTemplateRepeater rptData = FindControl("rptData") as MultiTemplateRepeater;
            DropDownList ddlSortBy = Helper.FindControlRecursive(Page, "ddlSortby") as DropDownList;
            // Rebuilds the sort from the drop-down only on postbacks where no handler has already
            // set orderBy this request. Paging and filtering therefore keep the chosen order. On
            // the first request the drop-down is ignored and the default order applies.
            if (Page.IsPostBack && orderBy.FieldName == null && ddlSortBy != null && ddlSortBy.SelectedValue.Contains("_"))
            {
                string sortValue = ddlSortBy.SelectedValue;
                string direction = sortValue.Substring(sortValue.IndexOf("_") + 1);
                if (direction == "ASC")
                    orderBy = new OrderByStruct(sortValue.Substring(0, sortValue.IndexOf("_")), OrderDirection.ASC);
                else if (direction == "DESC")
                    orderBy = new OrderByStruct(sortValue.Substring(0, sortValue.IndexOf("_")), OrderDirection.DESC);
            }
            CustomDataSource dataSource = ResultAgents(orderBy, SearchFor, SearchBy, rptData.PageSize, rptData.CurrentPageIndex);
            rptData.DataSource = dataSource;
            rptData.DataBind();
        }

        protected void rptData_OnPageIndexChanged(object sender, PagingRepeaterPageChangedEventArgs e) { BindData(); }

        /// <summary>
        /// Copies localized pager captions from the "PagerAgentDirectory" resource group into the
        /// repeater's pager style.
        /// </summary>
        private void InitializePagerText()
        {
            MultiTemplateRepeater rptData = FindControl("rptData") as MultiTemplateRepeater;
            PagingRepeaterPagerStyle ps = rptData.PagerStyle;

            ps.ShowingResultsShowingResultsText = syriVoResourceManager.GetString("PagerAgentDirectory", "ShowingResultsShowingResultsText");
            ps.PageNavigationFirstText = syriVoResourceManager.GetString("PagerAgentDirectory", "PageNavigationFirstText");
            ps.PageNavigationIntermediarItemsText = syriVoResourceManager.GetString("PagerAgentDirectory", "PageNavigationIntermediarItemsText");
            ps.PageNavigationLastText = syriVoResourceManager.GetString("PagerAgentDirectory", "PageNavigationLastText");
            ps.PageNavigationNextPageText = syriVoResourceManager.GetString("PagerAgentDirectory", "PageNavigationNextPageText");
            ps.PageNavigationPrevPageText = syriVoResourceManager.GetString("PagerAgentDirectory", "PageNavigationPrevPageText");
            ps.PageSizeResultsPerPageText = syriVoResourceManager.GetString("PagerAgentDirectory", "PageSizeResultsPerPageText");
            ps.PageSizeShowingText = syriVoResourceManager.GetString("PagerAgentDirectory", "PageSizeShowingText");
            ps.ShowingResultsEndText = syriVoResourceManager.GetString("PagerAgentDirectory", "ShowingResultsEndText");
            ps.ShowingResultsOfText = syriVoResourceManager.GetString("PagerAgentDirectory", "ShowingResultsOfText");
            ps.ShowingResultsShowingResultsText = syriVoResourceManager.GetString("PagerAgentDirectory", "ShowingResultsShowingResultsText");
        }

        /// <summary>
        /// Builds a new three-key ascending order on each read: Weight, TitleWeight, then
        /// Person.FirstName.
        /// </summary>
        private List<OrderByStruct> OrderBy
        {
            get
            {
                List<OrderByStruct> order = new List<OrderByStruct>() { new OrderByStruct("Weight", OrderDirection.ASC), new OrderByStruct("TitleWeight", OrderDirection.ASC), new OrderByStruct("Person.FirstName", OrderDirection.ASC) };
                return order;
            }
        }

        /// <summary>
        /// Returns a JavaScript expression. A non-empty path becomes a single-quoted string
        /// literal; otherwise it is the src of the pictureNotAvailable element, looked up through
        /// $get.
        /// </summary>
        protected string AgentPicture(string picturePath)
        {
            if (!String.IsNullOrEmpty(picturePath))
                return string.Format("'{0}'", picturePath);
            else return string.Format("$get('{0}').src", FindControl("pictureNotAvailable").ClientID);
        }

        #region Properties
        /// <summary>
        /// The settings below are stored in ViewState, so they survive postbacks. When unset, the
        /// getters return defaults: "0" for OfficeId, "60" and "80" for photo width and height.
        /// </summary>
        public string OfficeId
        {
            get 
            {
                if (ViewState["OfficeId"] != null) return (string)ViewState["OfficeId"];
                return "0";
            }
            set 
            {
                ViewState["OfficeId"] = value;
            }
        }

        public string AgentDirectoryPhotoWidth
        {
            get
            {
                if (ViewState["AgentDirectoryPhotoWidth"] != null) return (string)ViewState["AgentDirectoryPhotoWidth"];
                return "60";
            }
            set
            {
                ViewState["AgentDirectoryPhotoWidth"] = value;
            }
        }

        public string AgentDirectoryPhotoHeight
        {
            get
            {
                if (ViewState["AgentDirectoryPhotoHeight"] != null) return (string)ViewState["AgentDirectoryPhotoHeight"];
                return "80";
            }
            set
            {
                ViewState["AgentDirectoryPhotoHeight"] = value;
            }
        }

        /// <summary>
        /// When unset this returns null, and that null is passed straight to SiteMembers by
        /// AllAgents.
        /// </summary>
        public string DefaultAgentsCriteria
        {
            get 
            { 
                if (ViewState["DefaultAgentsCriteria"] != null) return (string)ViewState["DefaultAgentsCriteria"];
                return null;
            }
            set 
            {
                ViewState["DefaultAgentsCriteria"] = value;
            }
        }

        /// <summary>
        /// The Int32.MaxValue default shows every agent on a single page.
        /// </summary>
        public int DefaultPageSize
        {
            get 
            {
                if (ViewState["DefaultPageSize"] != null) return (int)ViewState["DefaultPageSize"];
                return Int32.MaxValue;
            }
            set 
            {
                ViewState["DefaultPageSize"] = value;
            }
        }

        public string DefaultAgentDirectoryStatuses
        {
            get
            {
                if (ViewState["DefaultAgentDirectoryStatuses"] != null) return ViewState["DefaultAgentDirectoryStatuses"].ToString();
                return string.Empty;
            }
            set
            {
                ViewState["DefaultAgentDirectoryStatuses"] = value;
            }
        }

        /// <summary>
        /// Defaults to true, meaning addresses are shown rather than the "Email Me" caption.
        /// </summary>
        public bool DisplayAgentEmail
        {
            get
            {
                if (ViewState["DisplayAgentEmail"] != null) return (bool)ViewState["DisplayAgentEmail"];
                return true;
            }
            set 
            {
                ViewState["DisplayAgentEmail"] = value;
            }
        }

        /// <summary>
        /// Returns null when no title has been stored.
        /// </summary>
        public string PageTitle
        {
            get 
            {
                if (ViewState["PageTitle"] != null) return (string)ViewState["PageTitle"];
                return null;
            }
            set 
            {
                ViewState["PageTitle"] = value;
            }
        }
        #endregion
    }
}
