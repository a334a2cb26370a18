/*
 * Builds the listing search form for the administration pages: it turns the user's choices into a
 * query string and either raises the Search event or redirects with it. On first load it binds the
 * lists, fills in defaults, copies listing names from the query string into the ID boxes, and may
 * run a search for the tab the query string asks for. SearchUrl is kept in ViewState and is the
 * shared state. UpdateSearchUrlFromControls rewrites it from the controls, and SearchByAllCriteria
 * and SearchByMlsIds read its query part afterwards. A client callback returns a county's cities
 * as a delimited string.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Components;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;
using DropDownList = System.Web.UI.WebControls.DropDownList;

#endregion

namespace ralmeVio.Administration
{
    /// <summary>
    /// Abstract base for listing search controls. It finds child controls by fixed IDs such as
    /// ddlPropertyTypes, txtMLS1 to txtMLS20 and the tab spans; a control that is missing is
    /// skipped, not required. It also implements ICallbackEventHandler for the county-to-cities
    /// lookup.
    /// </summary>
    public abstract class AdminListingsSearchBase : AdminSearchFunctions, ICallbackEventHandler
    {
        /*************************
         * Properties start here *
         *************************/
        #region Properties

        /// <summary>
        /// QueryString of Search's Redirect Url
        /// </summary>
        public string RedirectUrl
        {
            // Falls back to the current request path when nothing has been stored. The results
            // redirect goes to this path plus the search query.
            get { return ViewState["RedirectUrl"] == null ? Request.Path : (string) ViewState["RedirectUrl"]; }
            set { ViewState["RedirectUrl"] = value; }
        }
        public string SearchUrl
        {
            // With nothing stored, it starts from the full current URL, so the parameters already
            // in the request are carried into the next search. Callers split on '?' and take index
            // 1, so the value must contain a '?'.
            get { return ViewState["SearchUrl"] == null ? Page.Request.Url.ToString() : (string)ViewState["SearchUrl"]; }
            set { ViewState["SearchUrl"] = value; }
        }
        public string OrderBy
        {
            // A value stored by the sort dropdown handling wins; before that, the "orderby" query
            // parameter is returned, which may be null.
            get { 
                if (ViewState["OrderBy"] == null)
                {
                    return Request.QueryString["orderby"];
                }
                return (string)ViewState["OrderBy"]; }
            set { ViewState["OrderBy"] = value; }
        }

        private int QSPageId
        {
            get
            {
                int i;
                // A missing or non-numeric PageId leaves i at 0, so the page checks in Page_Load
                // compare against 0.
                int.TryParse(Request.QueryString["PageId"], out i);
                return i;
            }
        }
        private string QSContactId
        {
            get { return Request.QueryString["ContactId"]; }
        }
        public string SelectedTab
        {
            // Without a stored value, the "OfficeListings" tab is the default; Page_Load may
            // replace it from the query string.
            get { return ViewState["SelectedTab"] != null ? (string)ViewState["SelectedTab"] : "OfficeListings"; }
            set { ViewState["SelectedTab"] = value; }
        }

        private string TownsQS
        {
            get
            {
                string result = string.Empty;
                // Joins the values of every selected town with commas, for example "A,C" when A
                // and C are selected. It is empty when nothing is selected or ddlTowns is absent,
                // and UpdateSearchUrlFromControls then drops the AuxCity key.
                ListBox townList = (ListBox)FindControl("ddlTowns");
                if (townList != null)
                {
                    result = string.Join(",", (from item in townList.Items.Cast<ListItem>()
                                               where item.Selected
                                               select item.Value).ToArray());
                }
                return result;
            }
        }

        private string PropertyStyleQs
        {
            get
            {
                string result = string.Empty;

                // Same comma join as TownsQS, here for the selected property styles written as
                // PropertyStyle.
                var propertyStyleList = (ListBox) FindControl("ddlPropertyStyles");

                if (propertyStyleList != null)
                {
                    result =
                        string.Join(",", (from item in propertyStyleList.Items.Cast<ListItem>()
                                          where item.Selected
                                          select item.Value).ToArray());
                }

                return result;
            }
        }

        private string qsMultiple_BusinessType
        {
            get
            {
                string result = string.Empty;

                // The "as ListControl" cast means a missing control yields an empty string. The
                // recursive walk uses this for ListBoxes whose criteria key is BusinessType.
                var List = FindControl("ddlBusinessType") as ListControl;
                if (List != null)
                    result =
                        string.Join(",", (from item in List.Items.Cast<ListItem>()
                            where item.Selected
                            select item.Value).ToArray());
                return result;
            }
        }
        private string qsMultiple_TypeSale
        {
            get
            {
                string result = string.Empty;

                // Comma-joined selections of ddlTypeSale, used for ListBoxes whose criteria key is
                // TypeSale.
                var List = FindControl("ddlTypeSale") as ListControl;
                if (List != null)
                    result =
                        string.Join(",", (from item in List.Items.Cast<ListItem>()
                                          where item.Selected
                                          select item.Value).ToArray());
                return result;
            }
        }

        public AdminSearchResultsPage SearchResultsControl { get; set; }

        #endregion
        /**************************
         * Properties ends here *
         **************************/

        /************************************
         * Events Handlers start here *
         * Page Events Handlers go here    *
         ***********************************/
        #region PrivateMethods
        protected void Page_Load(object sender, EventArgs e)
        {
            // First load only: list controls are bound before default values are written into
            // Controls, and postbacks skip all of this so the user's entries are kept.
            if (!Page.IsPostBack)
            {
                BindPropertyTypesSubtypes();
                FillControlsWithDefaultValues();

                BindZipCode();
                BindKeywords();

                if (!string.IsNullOrEmpty(Request.QueryString["ListingName"]))
                {
                    // Empty entries are removed, so "A1,,B2," fills txtMLS1 with A1 and txtMLS2
                    // with B2. This reads back the trailing-comma list that SearchByMlsIds writes.
                    string[] mlsIDs = Request.QueryString["ListingName"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < mlsIDs.Length; i++)
                    {
                        Extensions.SetValue(string.Format("txtMLS{0}", i + 1), this, mlsIDs[i]);
                    }
                }

                // On the featured-view page no tab is highlighted and no search runs at load. On
                // any other page a SelectedTab query value replaces the stored tab, which is then
                // highlighted and searched at once.
                if (QSPageId != AdminPage.GetIdByPageAlias("ListingsFeaturedView.aspx", SiteId))
                {
                    if (!string.IsNullOrEmpty(Request.QueryString["SelectedTab"]))
                        SelectedTab = Request.QueryString["SelectedTab"];

                    SelectQuickSearchTab(SelectedTab);
                    SearchBySelectedTab(SelectedTab);
                }

                // The availability row is hidden on both the featured-view and the email-tools
                // pages.
                if (QSPageId == AdminPage.GetIdByPageAlias("ListingsFeaturedView.aspx", SiteId)
                    || QSPageId == AdminPage.GetIdByPageAlias("EmailTools.aspx", SiteId))
                {
                    var trAvailability = (HtmlTableRow)FindControl("trAvailability");
                    if (trAvailability != null) trAvailability.Visible = false;
                }
            }
            else
            {
                // When the URL carries ListedBy, every postback resets the agent dropdown to its
                // first item. SearchByAllCriteria also blanks ListedBy in SearchUrl, so that agent
                // filter does not persist.
                if (Request.QueryString["ListedBy"] != null)
                {
                    var ddlAgent = FindControl("ddlAgents") as DropDownList;
                    if (ddlAgent != null) ddlAgent.SelectedIndex = 0;
                }
            }
        }
        #endregion
        /********************************
         * Events Handlers ends here *
         ********************************/

        /************************************
         * Event Memebrs starts here *
         *   Events go here                 *
         ***********************************/
        #region Events

        public void BindPropertyTypesSubtypes()
        {
            // The current type selection is read before BindPropertyTypes runs, and the subtype
            // list is then bound for the value that was selected on entry.
            Control ddlPropertyTypes = FindControl("ddlPropertyTypes");
            string selectedPropertyType = string.Empty;

            if (ddlPropertyTypes != null && ddlPropertyTypes is ListControl)
                selectedPropertyType = ((ListControl)ddlPropertyTypes).SelectedValue;

            BindPropertyTypes(ddlPropertyTypes);

            BindPropertySubTypes("ddlPropertySubTypes", selectedPropertyType);

            ShowControlsAccordingToPropertyType();
        }
        private void ShowControlsAccordingToPropertyType()
        {
            // The selected property type takes priority. If there is none, the PropertyTypeName
            // query value is used, and an empty string goes to UpdateShowHide when neither exists.
            String selectedIndex = "";

            var ddlDropPropertyTypes = FindControl("ddlPropertyTypes") as ListControl;
            ListControl ddlPropertyTypes = ddlDropPropertyTypes;
            if (ddlDropPropertyTypes != null && !string.IsNullOrEmpty(ddlPropertyTypes.SelectedValue))
            {
                selectedIndex = ddlPropertyTypes.SelectedValue;
            }
            else
            {
                if (!string.IsNullOrEmpty(Request.QueryString["PropertyTypeName"]))
                    selectedIndex = Request.QueryString["PropertyTypeName"];
            }
            UpdateShowHide(selectedIndex);
        }

        /// <summary>
        /// Fills the controls with default values.
        /// </summary>
        public void FillControlsWithDefaultValues()
        {
            // Writes DefaultValues into the control tree; Page_Load calls it on first load only.
            AdminUrlFunctions.FillControls(Controls, DefaultValues);
        }

        /// <summary>
        /// Delegate to Search Event
        /// </summary>
        public event SearchBaseEventEventHandler Search;

        /// <summary>
        /// Occurs when user clicks the Search button and something is being seached
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnSearch(SearchBaseEventArgs e)
        {
            // With no subscribers the event is not raised. Callers check Search themselves and
            // redirect in that case.
            if (Search != null)
            {
                Search(this, e);
            }
        }
        #endregion
        /***************************************
         * Event Member ends here .*
         * Event function ends here .*
         **************************************/

        protected void dlCounties_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebinds the town lists for the county selected in ddlCounties.
            BindTowns("lbAllTowns", "ddlTowns", "ddlCounties");
        }


        protected void dlPTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            Control ddlPropertyTypes = FindControl("ddlPropertyTypes");

            // Only DropDownList and RadioButtonList selectors rebind subtypes and prices. Any
            // other control type still runs ShowControlsAccordingToPropertyType.
            if (ddlPropertyTypes != null && (ddlPropertyTypes is DropDownList || ddlPropertyTypes is RadioButtonList))
            {
                if (ddlPropertyTypes is DropDownList)
                {
                    BindPropertySubTypes("ddlPropertySubTypes", ((DropDownList)ddlPropertyTypes).SelectedValue);
                    BindPrices("ddlPrices", ((DropDownList)ddlPropertyTypes).SelectedValue);
                }
                if (ddlPropertyTypes is RadioButtonList)
                {
                    BindPropertySubTypes("ddlPropertySubTypes", ((RadioButtonList)ddlPropertyTypes).SelectedValue);
                    BindPrices("ddlPrices", ((RadioButtonList)ddlPropertyTypes).SelectedValue);
                }
            }

            ShowControlsAccordingToPropertyType();
        }

        /// <summary>
        /// Changes the property type.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.RepeaterCommandEventArgs"/> instance containing the event data.</param>
        protected void ChangePropertyType(object source, RepeaterCommandEventArgs e)
        {
            Control ddlPropertyTypes = FindControl("ddlPropertyTypes");

            // For the repeater-style selector, the clicked item's index and command argument are
            // set as the selection before the list is rebound. That same argument then drives the
            // subtype and price lists.
            if (ddlPropertyTypes != null && ddlPropertyTypes is RepeaterSelectedItem)
            {
                ((RepeaterSelectedItem)ddlPropertyTypes).SelectedIndex = e.Item.ItemIndex;
                ((RepeaterSelectedItem)ddlPropertyTypes).SelectedValue = e.CommandArgument.ToString();

                BindPropertyTypes(ddlPropertyTypes);

                BindPropertySubTypes("ddlPropertySubTypes", e.CommandArgument.ToString());
                BindPrices("ddlPrices", e.CommandArgument.ToString());
            }
        }

        /// <summary>
        /// Handles the Click event of the SearchButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void SearchButton_Click(object sender, EventArgs e)
        {
            SearchByAllCriteria();
        }

        private void SearchByAllCriteria()
        {
            // SearchUrl is rebuilt from the controls before it is read, so the event or redirect
            // always carries the current form state.
            UpdateSearchUrlFromControls(Controls);
            if (Search != null)
            {
                // On postback, a ListedBy carried over from the URL is blanked; the empty value is
                // then dropped by the cleanup at the end of UpdateSearchUrlFromControls.
                if(IsPostBack && Request.QueryString["ListedBy"] != null)
                    SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl,"ListedBy", string.Empty);
                // Only the part after '?' is passed on. For "x?a=1&b=2" subscribers get "a=1&b=2",
                // and without subscribers the browser goes to RedirectUrl with that query.
                OnSearch(new SearchBaseEventArgs(SearchUrl.Split('?')[1], SiteId));
            }
            else
                ResponseRedirectUtils.ResponseRedirect(RedirectUrl + "?" + SearchUrl.Split('?')[1], false);
        }

        /// <summary>
        /// By iterating all of the controls within the Search control, 
        /// the search controls creates the QueryString for the search on listings
        /// based on the information entered by the user.
        /// </summary>
        /// <param name="container">The container.</param>
        public void UpdateSearchUrlFromControls(ControlCollection container)
        {
            // Removes every existing AuxCity pair first. For "x?a=1&AuxCity=T&b=2" this leaves
            // "x?a=1&b=2", so town choices come only from the current selection.
            SearchUrl = string.Join("&", SearchUrl.Split('&').Where(qs => qs.Split('=')[0] != "AuxCity").ToArray());

            // The per-control walk runs first, then fixed keys are written. ContactId and
            // SelectedTab come from the request and the tab state, ListingName is blanked so an
            // earlier ID search does not stay active, and AuxCity and PropertyStyle come from the
            // multi-select lists.
            UpdateSearchUrlFromControlsRecursive(container);
            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, "ContactId", QSContactId);
            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, "SelectedTab", SelectedTab);
            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, "ListingName", "");
            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, "AuxCity", TownsQS);
            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, "PropertyStyle", PropertyStyleQs);

            // Drops each pair whose value is empty, so blanked keys vanish. For example
            // "x?a=1&b=&c=2" becomes "x?a=1&c=2"; the first piece "x?a=1" splits into "x?a" and
            // "1" and is kept.
            SearchUrl = string.Join("&", SearchUrl.Split('&').Where(qs => qs.Split('=')[1] != "").ToArray());               
        }
        public void UpdateSearchUrlFromControlsRecursive(ControlCollection container)
        {
            foreach (Control control in container)
            {
                // The control ID is looked up in CriteriaDictionary, and its QSValue is the query
                // key the control's value is written under.
                var csStruct = CriteriaDictionary.GetCriteriaStruct(control.ID);
                
                // The match uses the exact runtime class name, so a subclass of a listed control
                // has a different name and goes to the default branch, where only its children are
                // visited.
                switch (control.GetType().Name)
                {
                    case "DropDownList":
                        // The two sort dropdowns are not written as their own keys. The orderby
                        // value is built only when ddlSortDirection is reached, from both lists;
                        // for example "Price" and "DESC" give "Price_DESC". The same value is
                        // stored in OrderBy.
                        if (control.ID != "ddlSortBy" && control.ID != "ddlSortDirection")
                        {
                            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, ((DropDownList)control).SelectedValue);
                        }
                        else
                            if (control.ID != "ddlSortBy")
                            {
                                Control ddlSortBy = FindControl("ddlSortBy");
                                Control ddlSortDirection = FindControl("ddlSortDirection");
                                string sortBy = "";
                                if (ddlSortBy != null && ddlSortDirection != null)
                                {
                                    sortBy = string.Format("&orderby={0}_{1}", ((DropDownList)ddlSortBy).SelectedValue, ((DropDownList)ddlSortDirection).SelectedValue);
                                    OrderBy = string.Format("{0}_{1}", ((DropDownList)ddlSortBy).SelectedValue, ((DropDownList)ddlSortDirection).SelectedValue);
                                }

                                // The check is a plain substring test on the whole URL. Without a
                                // match, "&orderby=..." is appended to the text before it passes
                                // through UpdateQueryString; with a match the existing key is
                                // updated.
                                if(!SearchUrl.Contains("orderby"))
                                    SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl + sortBy, string.Empty, string.Empty);
                                else
                                    SearchUrl = RewriteUrlHelper.UpdateQueryString(
                                        SearchUrl, "orderby", string.Format("{0}_{1}", ((DropDownList)ddlSortBy).SelectedValue, ((DropDownList)ddlSortDirection).SelectedValue)
                                        );
                            }
                        break;
                    case "CheckBox":
                        // A checked box writes bool.ToString(), which is "True". An unchecked box
                        // writes an empty value, which the final cleanup removes.
                        if (((CheckBox)control).Checked)
                            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, ((CheckBox)control).Checked.ToString());
                        else
                            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, "");
                        break;
                    case "CheckBoxList":
                        // Selected item values are joined with commas. When none are selected the
                        // key is blanked.
                        var checkedValues = new List<string>();
                        foreach (ListItem item in ((CheckBoxList)control).Items)
                            if (item.Selected) checkedValues.Add(item.Value);
                        if (checkedValues.Count > 0)
                            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, string.Join(",", checkedValues.ToArray()));
                        else
                            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, "");
                        break;
                    case "RadioButtonList":
                        SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, ((RadioButtonList)control).SelectedValue);
                        break;
                    case "ListBox":
                        // For the TypeSale and BusinessType keys, the values come from the fixed
                        // ddlTypeSale or ddlBusinessType lists as comma-joined multi-selections.
                        // Any other ListBox writes only SelectedValue, which is its first selected
                        // item.
                        if(csStruct.QSValue == "TypeSale")
                            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, "TypeSale", qsMultiple_TypeSale);
                        else
                            if(csStruct.QSValue == "BusinessType")
                            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, "BusinessType", qsMultiple_BusinessType);
                        else 
                            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, ((ListBox)control).SelectedValue);
                        break;
                    // The dual controls write whatever their IDualControls.GetValue returns, with
                    // no change.
                    case "DualDates":
                        SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, ((IDualControls)control).GetValue());
                        break;
                    case "DualDropDown":
                        SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, ((IDualControls)control).GetValue());
                        break;
                    case "DualPrice":
                        // "0-0" is treated as no price range and blanked, so it is dropped from
                        // the URL.
                        if(((IDualControls)control).GetValue() == "0-0")
                            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, "");
                        else
                            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, ((IDualControls)control).GetValue());
                        break;
                    case "SearchControl":
                        SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, ((IDualControls)control).GetValue());
                        break;
                    case "TextBox":
                        // Only three text box IDs are written. Any other TextBox falls to the
                        // default case, which visits only its child controls, so its text is not
                        // added to the URL.
                        switch (control.ID)
                        {
                            case "txtZip":
                                // The zip filter is written only when the text parses as an
                                // integer, as typed (a leading zero kept). Zero clears it. Text that
                                // does not parse leaves the key unchanged, which can keep a value
                                // carried over in SearchUrl.
                                int zip = 0;
                                if (int.TryParse(((TextBox) control).Text, out zip))
                                    SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, (zip == 0 ? "" : ((TextBox) control).Text.Trim()));
                                break;
                            // Owner phone and the other free-text field are written untrimmed;
                            // empty text blanks the key.
                            case "txtOther":
                            case "txtOwnerPhone":
                                SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, csStruct.QSValue, ((TextBox)control).Text);
                                break;
                            default:
                                UpdateSearchUrlFromControlsRecursive(control.Controls);
                                break;
                        }
                        break;
                    // Containers such as panels and user controls are descended into, so form
                    // fields at any depth are reached.
                    default:
                        UpdateSearchUrlFromControlsRecursive(control.Controls);
                        break;                        
                }
            }
        }

        protected void lnkSearchMLS_Click(object sender, EventArgs e)
        {
            SearchByMlsIds();
        }
        private void SearchByMlsIds()
        {
            // Each filled box adds its trimmed text and a comma. Boxes 1 and 2 holding "A1" and "
            // B2 " give "A1,B2,", and Page_Load's split with RemoveEmptyEntries reads this back.
            string listingNames = string.Empty;

            listingNames += MlsSearch("txtMLS1");
            listingNames += MlsSearch("txtMLS2");
            listingNames += MlsSearch("txtMLS3");
            listingNames += MlsSearch("txtMLS4");
            listingNames += MlsSearch("txtMLS5");

            listingNames += MlsSearch("txtMLS6");
            listingNames += MlsSearch("txtMLS7");
            listingNames += MlsSearch("txtMLS8");
            listingNames += MlsSearch("txtMLS9");
            listingNames += MlsSearch("txtMLS10");

            listingNames += MlsSearch("txtMLS11");
            listingNames += MlsSearch("txtMLS12");
            listingNames += MlsSearch("txtMLS13");
            listingNames += MlsSearch("txtMLS14");
            listingNames += MlsSearch("txtMLS15");

            listingNames += MlsSearch("txtMLS16");
            listingNames += MlsSearch("txtMLS17");
            listingNames += MlsSearch("txtMLS18");
            listingNames += MlsSearch("txtMLS19");
            listingNames += MlsSearch("txtMLS20");

            // With all twenty boxes empty, ListingName in SearchUrl is not changed here.
            if (listingNames != string.Empty)
                SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, "ListingName", listingNames);
            SearchUrl = RewriteUrlHelper.UpdateQueryString(SearchUrl, "SelectedTab", SelectedTab);
            // SearchUrl is not rebuilt from the other controls here, so the query keeps whatever
            // criteria it already held plus ListingName and SelectedTab.
            string queryString = SearchUrl.Split('?')[1];

            if (Search != null)
                OnSearch(new SearchBaseEventArgs(queryString, SiteId));
            else ResponseRedirectUtils.ResponseRedirect(RedirectUrl + "?" + queryString, false);
        }

        private string MlsSearch(string whichTextbox)
        {
            var txtMLS = FindControl(whichTextbox) as TextBox;
            // The emptiness test runs before trimming. Text of only spaces passes it and adds just
            // a comma, which is removed later by the split in Page_Load.
            if (txtMLS != null && !string.IsNullOrEmpty(txtMLS.Text))
                return txtMLS.Text.Trim() + ",";
            return string.Empty;
        }

        /// <summary>
        /// Changed the quick search tab.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs"/> instance containing the event data.</param>
        protected void ChangeTab(object sender, CommandEventArgs e)
        {
            // The tab goes into ViewState first, so the next rebuild of SearchUrl writes the new
            // SelectedTab before the highlight and search run.
            SelectedTab = e.CommandArgument.ToString();
            SelectQuickSearchTab(SelectedTab);
            SearchBySelectedTab(SelectedTab);
        }

        protected void SearchBySelectedTab(string tabName)
        {
            // Six tab names run the full criteria search, and SearchById runs the ID search. Any
            // other name changes nothing.
            if (tabName == "MyListings" || tabName == "UnderContractListings"
                || tabName == "SoldListings" || tabName == "OfficeListings"
                || tabName == "MLSSearch" || tabName == "ManuallyAddedListings")
                SearchByAllCriteria();
            else if (tabName == "SearchById")
                SearchByMlsIds();
        }

        /// <summary>
        /// Selecteds the quick search tab.
        /// </summary>
        /// <param name="tabName">Name of the tab.</param>
        private void SelectQuickSearchTab(string tabName)
        {
            // FindControl returns null for an absent ID, and each use below checks for null before
            // setting attributes.
            var spanMyListings = (HtmlGenericControl)FindControl("spanMyListings");
            var spanUnderContractListings = (HtmlGenericControl)FindControl("spanUnderContractListings");
            var spanSoldListings = (HtmlGenericControl)FindControl("spanSoldListings");
            var spanOfficeListings = (HtmlGenericControl)FindControl("spanOfficeListings");
            var spanMLSSearch = (HtmlGenericControl)FindControl("spanMLSSearch");
            var spanSearchById = (HtmlGenericControl)FindControl("spanSearchById");

            var divSearchComplete = (HtmlGenericControl)FindControl("divSearchComplete");
            var divSearchById = (HtmlGenericControl)FindControl("divSearchById");

            var spanManuallyAddedSearch = (HtmlGenericControl)FindControl("spanManuallyAddedSearch");

            // Every tab's class is cleared and both panels are hidden before one is chosen, so at
            // most one tab carries TabSelected.
            if (spanMyListings != null) spanMyListings.Attributes["class"] = "";
            if (spanUnderContractListings != null) spanUnderContractListings.Attributes["class"] = "";
            if (spanSoldListings != null) spanSoldListings.Attributes["class"] = "";
            if (spanOfficeListings != null) spanOfficeListings.Attributes["class"] = "";
            if (spanMLSSearch != null) spanMLSSearch.Attributes["class"] = "";
            if (spanSearchById != null) spanSearchById.Attributes["class"] = "";
            if (spanManuallyAddedSearch != null) spanManuallyAddedSearch.Attributes["class"] = "";

            if (divSearchComplete != null) divSearchComplete.Attributes["style"] = "display: none;";
            if (divSearchById != null) divSearchById.Attributes["style"] = "display: none;";

            // Se define cuál se muestra y cual se oculta
            if (tabName == "MyListings" && spanMyListings != null)
            {
                spanMyListings.Attributes["class"] = "TabSelected";
                if (divSearchComplete != null) divSearchComplete.Attributes["style"] = "display: inline;";
            }
            else if (tabName == "UnderContractListings" && spanUnderContractListings != null)
            {
                spanUnderContractListings.Attributes["class"] = "TabSelected";
                if (divSearchComplete != null) divSearchComplete.Attributes["style"] = "display: inline;";
            }
            else if (tabName == "SoldListings" && spanSoldListings != null)
            {
                spanSoldListings.Attributes["class"] = "TabSelected";
                if (divSearchComplete != null) divSearchComplete.Attributes["style"] = "display: inline;";
            }
            else if (tabName == "OfficeListings" && spanOfficeListings != null)
            {
                spanOfficeListings.Attributes["class"] = "TabSelected";
                if (divSearchComplete != null) divSearchComplete.Attributes["style"] = "display: inline;";
            }
            else if (tabName == "MLSSearch")
            {
                spanMLSSearch.Attributes["class"] = "TabSelected";
                if (divSearchComplete != null) divSearchComplete.Attributes["style"] = "display: inline;";
            }
            else if (tabName == "SearchById")
            {
                // Only the ID tab shows divSearchById. Every other tab shows divSearchComplete.
                spanSearchById.Attributes["class"] = "TabSelected";
                if (divSearchById != null) divSearchById.Attributes["style"] = "display: inline;";
            }
            else if (tabName == "ManuallyAddedListings")
            {
                spanManuallyAddedSearch.Attributes["class"] = "TabSelected";
                if (divSearchComplete != null) divSearchComplete.Attributes["style"] = "display: inline;";
            }
        }

        #region ICallbackEventHandler Members

        /// <summary>
        /// Holds the callback result between the two ICallbackEventHandler calls. ASP.NET calls
        /// RaiseCallbackEvent first and then GetCallbackResult within the same client callback
        /// request.
        /// </summary>
        StringBuilder arg;

        public string GetCallbackResult()
        {
            return arg.ToString();
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                // The callback argument is a county name; the county entity is looked up for this
                // site and its cities are listed.
                IEnumerable<City> Cities = Aux.List<City>(Aux.GetEntityByName<County>(eventArgument.ToString(), SiteId), SiteId);   

                // A new builder is created on each successful call, so results from an earlier
                // callback are not carried over.
                arg = new StringBuilder();

                foreach (City city in Cities)
                {
                    // Each city is written as "Name|Name||", so Alpha and Beta give
                    // "Alpha|Alpha||Beta|Beta||". The client script splits these into value and
                    // text pairs.
                    arg.Append(city.Name);
                    arg.Append("|");
                    arg.Append(city.Name);
                    arg.Append("||");
                }
            }
            catch (Exception ex)
            {
                // Lookup failures are logged through ObjectDumper.Error and not rethrown, and arg
                // is not reassigned on that path.
                ObjectDumper.Error(ex);
            }
        }
        #endregion
    }
}
