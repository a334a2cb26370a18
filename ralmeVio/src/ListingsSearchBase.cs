/*
 * Runs a property-listing search form. On the first request it binds the property-type lists,
 * wires the client-side town and property-style pickers, and registers a county-to-town callback.
 * Each search button collects the form's control values into a query string, overrides the
 * AuxCity, PropertyStyle and related keys, may turn the URL into an SEO URL, and then redirects.
 * Inside an iframe it moves the parent window with a startup script instead. Settings live in
 * ViewState. In saved-search edit mode the save buttons replace the search buttons, and
 * lnkSaveSearch_Click rewrites the stored criteria of the signed-in contact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ralmeVio.Web;
using ralmeVio.CMS;
using System.Web;
using System.Configuration;
using ralmeVio.Web.Contacts.elreRelServices;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using System.IO;
using System.Collections;
using System.Web.Script.Serialization;
using ralmeVio.Files;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Components;
using ralmeVio.Log;
using System.Web.UI;
using System.Linq.Expressions;
using Entities = ralmeVio.Data.Entities;
using CmsEntities = ralmeVio.CMS.Data.Entities;

/// <summary>
/// Builds on SearchFunctions for binding and query helpers. ICallbackEventHandler serves the
/// county-to-town callback through RaiseCallbackEvent and GetCallbackResult, and ITitlePage is met
/// by PageTitle.
/// </summary>
public class ListingsSearchBase : SearchFunctions, ICallbackEventHandler, ITitlePage
{
    #region Attributes
        /// <summary>
        /// Kept in ViewState so the title survives postbacks; reads as null until something assigns
        /// it.
        /// </summary>
        public string PageTitle
        {
            get
            {
                if (ViewState["PageTitle"] != null)
                    return ((string)(ViewState["PageTitle"]));
                else
                    return null;
            }
            set
            {
                ViewState["PageTitle"] = value;
            }
        }
            
        /// <summary>
        /// Holds the callback response between RaiseCallbackEvent, which builds it, and
        /// GetCallbackResult, which returns it in the same callback request.
        /// </summary>
        StringBuilder arg;

        /// <summary>
        /// Receives a URL-decoded copy of the saved-search URL in lnkSaveSearch_Click; the stored
        /// record itself gets the undecoded returnUrl.
        /// </summary>
        private string searchCrit = string.Empty;

        /// <summary>
        /// Query string of the selected towns if there are multiple locations.
        /// <para>Auxiliary property</para>
        /// </summary>
        protected virtual string TownsQS
        {
            // Reads the comma list that the client scripts keep in hidTowns. A missing hidden
            // field or an empty value gives an empty string.
            get
            {
                HiddenField hidTowns = (HiddenField)FindControl("hidTowns");
                if (hidTowns == null) return string.Empty;

                string cities = hidTowns.Value;
                if (string.IsNullOrEmpty(cities)) return string.Empty;
                // Drops one trailing comma, so "Boston,Salem," becomes "Boston,Salem".
                if (cities.EndsWith(",")) { cities = cities.Remove(cities.LastIndexOf(",")); }
                // Catches a value of ",,": removing the last comma leaves ",", which is treated as
                // no selection. A lone "," is already reduced to "" by the step above.
                if (cities.Equals(",")) return string.Empty;
                return string.Format("{0}", cities);
            }
        }

        protected string PropertyStyleQS
        {
            get
            {
                // Two sources: with a hidPropertyStyles field present, its client-maintained value
                // is trimmed like TownsQS; without it, the selected items of the
                // ddlMultiplePropertyStyles list box are joined.
                HiddenField hidPropertyStyles = (HiddenField)FindControl("hidPropertyStyles");
                if (hidPropertyStyles == null)
                {
                    string styles = string.Empty;
                    try
                    {
                        ListBox ddl = FindControl("ddlMultiplePropertyStyles") as ListBox;
                        if (ddl != null)
                        {
                            // Joins the values of the selected items only, for example
                            // "Ranch,Colonial"; no selection gives an empty string.
                            styles = string.Join(",", ddl.Items.Cast<ListItem>()
                                                              .Where((item) => item.Selected)
                                                              .Select((item) => item.Value)
                                                              .ToArray());
                        }
                    }
                    catch (Exception)
                    { }
                    return styles;
                }
                else
                {
                    string styles = hidPropertyStyles.Value;
                    if (string.IsNullOrEmpty(styles)) return string.Empty;
                    if (styles.EndsWith(",")) { styles = styles.Remove(styles.LastIndexOf(",")); }
                    if (styles.Equals(",")) return string.Empty;
                    return string.Format("{0}", styles);
                }
                
                
            }
        }
        
    #endregion

    #region Page Methods

        private void RegisterCallBack(string context)
        {
            // Only a DropDownList named ddlCounties is wired; without it no callback is
            // registered.
            DropDownList ddlCounties = (DropDownList)FindControl("ddlCounties");
            if (ddlCounties != null)
            {
                // On change, the browser sends the selected county value to RaiseCallbackEvent and
                // hands the reply to the client function ReceiveServerData. The context argument
                // is the client ID of the town list set up in Page_Load.
                ddlCounties.Attributes["onchange"] =
                   Page.ClientScript.GetCallbackEventReference(this, string.Format("document.getElementById('{0}')[this.selectedIndex].value", ddlCounties.ClientID), "ReceiveServerData", context);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // A client callback also runs the page life cycle; returning here keeps it from
            // rebinding lists or registering scripts while RaiseCallbackEvent serves the county
            // request.
            if (Page.IsCallback)
                return;

            // In saved-search edit mode the plain search buttons give way to the save-criteria
            // buttons; otherwise the save buttons are hidden. Missing buttons are ignored by
            // HideButton and ShowButton.
            if (IsMyAccountSearchEdit)
            {
                //Hide Go, Advanced & MLS ID Search
                HideButton("lnkSearchAdvanced");
                HideButton("lnkSearchMLS");
                HideButton("lnkSearch");

                //Show Save Criteria Buttons
                ShowButton("lnkSaveBuyersSearch");
                ShowButton("lnkMlsBuyersSave");
                ShowButton("lnkMiddleSaveBuyersSearch");
            }
            else
            {
                HideButton("lnkSaveBuyersSearch");
                HideButton("lnkMlsBuyersSave");
                HideButton("lnkMiddleSaveBuyersSearch");
            }

            Control ddlPType = FindControl("ddlPropertyTypes");
            // A RepeaterSelectedItem is rebound on every non-callback request, while a
            // DropDownList property-type control is bound only in BindData on the first request.
            if (ddlPType is RepeaterSelectedItem)
                BindPropertyTypes(ddlPType);

            // Ends up holding the client ID of whichever town control gets wired below, and is
            // passed to RegisterCallBack as the callback context. It stays empty when no town
            // control matches.
            string ddlMulti = string.Empty;
            if (!this.Page.IsPostBack)
            {
                Control liIsForeclose = Helper.FindControlRecursive(Page, "liIsForeclose");
                // The foreclosure option is shown only when both ShowForeclose and ShowShortSale
                // are true.
                if (liIsForeclose != null) liIsForeclose.Visible = (ShowForeclose && ShowShortSale);

                #region Setup Towns Listbox

                try
                {
                    Control lbAllTowns = FindControl("lbAllTowns");
                    Control ddlTowns = FindControl("ddlTowns");
                    // The dual list-box picker needs both lists to be ListBox controls plus the
                    // hidTowns field. The client functions additem and removeitem move entries
                    // between the lists and keep the hidden field in step, using the localized
                    // "all towns" label.
                    if (lbAllTowns is ListBox && ddlTowns is ListBox)
                    {
                        HiddenField hidTowns = (HiddenField)FindControl("hidTowns");
                        if (lbAllTowns != null && ddlTowns != null && hidTowns != null)
                        {
                            ddlMulti = lbAllTowns.ClientID;
                            ((ListBox)lbAllTowns).Attributes["onclick"] = "additem('" + lbAllTowns.ClientID + "', '" + ddlTowns.ClientID + "', '" + hidTowns.ClientID + "', '" + syriVoResourceManager.GetString("Listing", "All_Towns").ToString() + "');";
                            ((ListBox)ddlTowns).Attributes["onclick"] = "removeitem('" + ddlTowns.ClientID + "', '" + hidTowns.ClientID + "', '" + syriVoResourceManager.GetString("Listing", "All_Towns").ToString() + "');";

                            // On load, buildHidden rebuilds the hidden field from the
                            // selected-towns list, so TownsQS matches what the user sees.
                            this.Page.ClientScript.RegisterStartupScript(typeof(Page), "", string.Format("buildHidden($get('{0}'), $get('{1}'));", FindControl("hidTowns").ClientID, FindControl("ddlTowns").ClientID), true);
                        }
                    }
                }
                catch (Exception ex) { ralmeVio.DataCore.ObjectDumper.Error(ex); }
                #endregion

                #region Setup Towns Dropdownlist
                try
                {
                    HiddenField hidTowns = (HiddenField)FindControl("hidTowns");
                    Control ddlTowns = FindControl("ddlTowns");
                    // The single-select variant: a DropDownList named ddlTowns copies its value
                    // into hidTowns on change. It cannot overlap the list-box branch above, which
                    // needs ddlTowns to be a ListBox.
                    if (ddlTowns is DropDownList)
                    {
                        DropDownList ddlTowns2 = (DropDownList)ddlTowns;
                        if (hidTowns != null && ddlTowns2 != null)
                        {
                            ddlMulti = ddlTowns2.ClientID;
                            ddlTowns2.Attributes.Add("onchange", string.Format("javascript:document.getElementById('{0}').value = this.value", hidTowns.ClientID));
                        }
                    }
                }
                catch (Exception ex) { ralmeVio.DataCore.ObjectDumper.Error(ex); }
                #endregion

                #region Setup PropertyStyles Listbox

                try
                {
                    Control lbAllPropertyStyles = FindControl("lbAllPropertyStyles");
                    Control lbSelectedPropertyStyles = FindControl("lbSelectedPropertyStyles");
                    // Same dual-list wiring as the towns, here for property styles with the
                    // hidPropertyStyles field. The startup script runs buildDropDown and is keyed
                    // "hidStyle" so it does not clash with the towns script.
                    if (lbAllPropertyStyles is ListBox && lbSelectedPropertyStyles is ListBox)
                    {
                        HiddenField hidPropertyStyles = (HiddenField)FindControl("hidPropertyStyles");
                        if (lbAllPropertyStyles != null && lbSelectedPropertyStyles != null && hidPropertyStyles != null)
                        {
                            ((ListBox)lbAllPropertyStyles).Attributes["onclick"] = "additem('" + lbAllPropertyStyles.ClientID + "', '" + lbSelectedPropertyStyles.ClientID + "', '" + hidPropertyStyles.ClientID + "', '" + syriVoResourceManager.GetString("Listing", "All_Property_Style").ToString() + "');";
                            ((ListBox)lbSelectedPropertyStyles).Attributes["onclick"] = "removeitem('" + lbSelectedPropertyStyles.ClientID + "', '" + hidPropertyStyles.ClientID + "', '" + syriVoResourceManager.GetString("Listing", "All_Property_Style").ToString() + "');";

                            this.Page.ClientScript.RegisterStartupScript(typeof(Page), "hidStyle", string.Format("buildDropDown($get('{0}'), $get('{1}'));", FindControl("hidPropertyStyles").ClientID, FindControl("lbSelectedPropertyStyles").ClientID), true);
                        }
                    }
                }
                catch (Exception ex) { ralmeVio.DataCore.ObjectDumper.Error(ex); }
                #endregion

                // The current property type comes from the repeater's selected value or the
                // dropdown's SelectedValue. It seeds the subtype list and SelectedPropertyType; it
                // stays empty when neither control type matches.
                string psType = string.Empty;
                if (ddlPType != null)
                {
                    if (ddlPType is RepeaterSelectedItem)
                    {
                        try
                        {
                            // property type in quicksearch...
                            // works with repeater selected item (blue buttons)
                            psType = ((RepeaterSelectedItem)ddlPType).SelectedValue.ToString();
                        }
                        catch (Exception ex) 
                        { 
                            //no buttons on this search
                            ralmeVio.DataCore.ObjectDumper.Error(ex);
                        }
                    }
                    if (ddlPType is DropDownList) psType = ((DropDownList)ddlPType).SelectedValue;
                }

                // Subtypes are bound before SelectedPropertyType is set and before BindData runs.
                BindPropertySubTypes("ddlPropertySubTypes", psType);
                SelectedPropertyType = psType;

                RegisterCallBack(ddlMulti);
                
                BindData();
            }

            // When the postback came from a control inside this form, refilling from DefaultValues
            // would overwrite the user's choice, so FillValues runs only for other requests.
            if (!LocalPostBackEvent()) //If local postback of fillvalues overwrites selection
                FillValues();

            Log(string.Format("ListingsSearchBase Page_Load: {0:o} - {1:o}", startDate, DateTime.Now));
            // The composite scripts are added only when a ScriptManagerProxy named smProxy exists
            // somewhere in the page.
            ScriptManagerProxy proxy  = Helper.FindControlRecursive(this.Page, "smProxy") as ScriptManagerProxy;
            if (proxy != null)
            {
                AddCompositeScript("jQueryUI");
                AddCompositeScript("syriVo-jquery.watermark");
                AddCompositeScript("syriVo-SearchForm");
            }
        }

        private bool LocalPostBackEvent()
        {
            Control postBackControl = null;
            // __EVENTTARGET carries the UniqueID of the control that posted back, for example
            // "ctl00$search$ddlTypeSale". Its last '$' segment, "ddlTypeSale", is looked up within
            // this control, so a match means the postback started here.
            string postBackEvent = this.Page.Request.Params["__EVENTTARGET"];
            if (postBackEvent != null && postBackEvent != string.Empty)
            {
                postBackControl = this.FindControl(postBackEvent.Split('$').LastOrDefault());
            }
            return (postBackControl != null);
        }

        #region Binders

        /// <summary>
        /// Runs on the first request only. It expects PropertTypes to have at least one entry,
        /// because the first entry's name drives which fields are shown and bound.
        /// </summary>
        protected void BindData()
        {
            Control ddlPType = FindControl("ddlPropertyTypes");
            if (ddlPType is DropDownList)
                BindPropertyTypes(ddlPType);

            UpdateShowHide(PropertTypes[0].Name);
            BindFields(PropertTypes[0].Name);
            UpdatePanels();
        }

        protected void FillValues()
        {
            // Since ExpandPanels sets Collapsed to the inverse of ShowQuickSearchExpanded, calling
            // it only when that flag is true opens every collapsible panel.
            if (ShowQuickSearchExpanded)
                ExpandPanels(this.Controls);

            // FillControls sets the controls from DefaultValues and returns a table. That table is
            // serialized to JSON as the client variable defaultValues, so page scripts can read
            // the same defaults.
            Hashtable ht = UrlFunctions.FillControls(this.Controls, DefaultValues);
            JavaScriptSerializer js = new JavaScriptSerializer();

            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "defaultValues", string.Format("var defaultValues = {0};", js.Serialize(ht)), true);
        }

        private void ExpandPanels(ControlCollection controls)
        {
            foreach (CollapsiblePanelExtender item in FindControl<CollapsiblePanelExtender>(controls))
            {
                item.Collapsed = !ShowQuickSearchExpanded;
            }
        }

        /// <summary>
        /// A depth-first search of the control tree. A control of type T is collected and its
        /// children are not searched; any other control is searched recursively. A null or empty
        /// collection gives an empty list.
        /// </summary>
        public static List<T> FindControl<T>(ControlCollection controls) where T : class
        {
            List<T> resultControls = new List<T>();   //This will hold any found controls of type T

            if (controls != null && controls.Count > 0)    //If controls is null, just get outta here
            {
                for (int i = 0; i < controls.Count; ++i)            //Otherwise loop thru the collection
                {
                    if (controls[i] is T)                           //If this control is of type T
                    {
                        resultControls.Add(controls[i] as T);
                    }
                    else    //The control is not of type T, so it may have child controls that are ?? 
                    {
                        //So call this function recursively with the parent control to get its child controls
                        //And add them to the resulting List
                        resultControls.AddRange(FindControl<T>(controls[i].Controls));
                    }
                }
            }
            return resultControls;  //Return the Generic List of type T
        }

        protected virtual void ChangePropertyType(object source, RepeaterCommandEventArgs e)
        {
            // The repeater button's CommandArgument carries the property type to switch to.
            ChangePropertyType("ddlPropertyTypes", e.CommandArgument.ToString());
        }

        protected virtual void ChangePrices(object source, EventArgs e)
        {
            // Prefixes the sale choice with "For", so a selected value of "Sale" binds prices for
            // "ForSale" and "Rent" binds them for "ForRent".
            string typeSale = string.Format("For{0}", ((DropDownList)source).SelectedValue);
            this.BindPrices("ddlPrices", typeSale);
            UpdatePanels();
        }

        protected virtual void ChangeCommercialData(object source, EventArgs e)
        {
            string typeSale = string.Format("For{0}", ((DropDownList)source).SelectedValue);
            this.BindPrices("ddlPrices", typeSale);
            // Besides the prices, commercial subtypes are rebound for the chosen sale or lease
            // value.
            BindCommercialPropertySubTypes(FindControl("ddlPropertySubTypes"), ((DropDownList)source).SelectedValue);
            UpdatePanels();
        }

        /// <summary>
        /// Builds the commercial subtype dropdown. The MLS systems come from site settings, the
        /// subtypes are filtered by sale or lease name lists when those are set, their text is
        /// localized, and an "all types" item with an empty value is added at the top. aspControl
        /// must be a DropDownList.
        /// </summary>
        protected void BindCommercialPropertySubTypes(Control aspControl, string saleOrLease)
        {
            List<int> mlsIDs = new List<int>();

            //Get MLS_ID
            string singleMlsSearch = CmsEntities.Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("SiteMultipleMlsSystems");
            if (!string.IsNullOrEmpty(singleMlsSearch))
            {
                // Takes the comma-separated setting and keeps only the entries that parse as
                // integers, so "3,x,7" gives [3, 7].
                foreach (string mlsID in singleMlsSearch.Split(','))
                {
                    int MLSID;
                    if (int.TryParse(mlsID, out MLSID))
                        mlsIDs.Add(MLSID);
                }
            }

            // With no usable setting, the site's default MLS is searched alone.
            if (mlsIDs.Count == 0) mlsIDs.Add(RewriteUrlHelper.DefaultMLSID);

            IList<PropertySubType> list =
                Entities.PropertyTypeSubtype.List("Commercial", RewriteUrlHelper.SiteID, PropertySubTypesUsed, mlsIDs);

            // Check to see if Site setting for filtering Commercial PST by SaleOrLease value...
            // If site settings don't exist, then just show list as is...
            List<CmsEntities.Setting> settings = CmsEntities.Setting.SiteSettings(RewriteUrlHelper.SiteID);
            string saleSubtypes = settings.Key("CommercialSaleSubtypes") ?? string.Empty;
            string leaseSubtypes = settings.Key("CommercialLeaseSubtypes") ?? string.Empty;

            // Only the exact value "Sale" uses the sale list; every other value, including empty,
            // uses the lease list. Each list is pipe-separated subtype names, and an empty or
            // missing setting leaves the list unfiltered.
            if (saleOrLease == "Sale")
            {
                //Sale - find type names
                if (!string.IsNullOrEmpty(saleSubtypes) && saleSubtypes.Split('|').Count() > 0)
                    list = list.Where(ds => saleSubtypes.Split('|').Contains(ds.Name)).ToList();
            }
            else
            {
                //Lease - find type names
                if (!string.IsNullOrEmpty(leaseSubtypes) && leaseSubtypes.Split('|').Count() > 0)
                    list = list.Where(ds => leaseSubtypes.Split('|').Contains(ds.Name)).ToList();
            }

            BindData(aspControl, list, "Name", "Name");
            // The item value stays the raw subtype name for the query, while the text shows the
            // localized name.
            foreach (ListItem li in ((DropDownList)aspControl).Items)
                li.Text = syriVoResourceManager.GetPropertyTypeString(li.Value);

            ((DropDownList)aspControl).Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Listing", "All_Property_Types"), ""));
        }

        protected void dlPTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebinds the subtypes when the property-type dropdown changes; it does nothing if
            // that control is not a DropDownList.
            Control ddlPType = FindControl("ddlPropertyTypes");
            if (ddlPType != null && ddlPType is DropDownList)
            {
                BindPropertySubTypes("ddlPropertySubTypes", ((DropDownList)ddlPType).SelectedValue);
            }
        }

        /// <summary>
        /// Joins the selected values of ddlTowns, or of ddlMultipleTowns when ddlTowns is absent.
        /// The cast throws when ddlTowns is a DropDownList; the catch turns that into an empty
        /// string, so this reads only list-box town pickers.
        /// </summary>
        private string ddlMultipleTowns_TownsQS
        {
            get
            {
                string cities = string.Empty;
                try
                {
                    ListBox ddl = (ListBox)FindControl("ddlTowns");
                    if (ddl != null)
                    {
                        cities = string.Join(",", ddl.Items.Cast<ListItem>()
                                                          .Where((item) => item.Selected)
                                                          .Select((item) => item.Value)
                                                          .ToArray());
                    }
                    else
                    {
                        // old way
                        ListBox ddlll = (ListBox)FindControl("ddlMultipleTowns");
                        if (ddlll != null)
                            cities = string.Join(",", ddlll.Items.Cast<ListItem>()
                                                              .Where((item) => item.Selected)
                                                              .Select((item) => item.Value)
                                                              .ToArray());
                    }
                }
                catch (Exception)
                { }
                return cities;
            }
        }
        
        /// <summary>
        /// This Function fires every time a search is to be performed.  
        /// It does two things:
        /// 1) Redirects user to the correct search results page.
        /// 2) Dedect if search is from mls search pod. (alt search)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void lnkSearch_Click(object sender, EventArgs e)
        {
            // Sorting is appended as "&orderby=field_direction", for example
            // "&orderby=Price_DESC", and only when both sort dropdowns exist.
            Control ddlSortBy = FindControl("ddlSortBy");
            Control ddlSortDirection = FindControl("ddlSortDirection");
            string orderby = "";
            if (ddlSortBy != null && ddlSortDirection != null)
                orderby = string.Format("&orderby={0}_{1}", ((DropDownList)ddlSortBy).SelectedValue, ((DropDownList)ddlSortDirection).SelectedValue);

            string returnUrl = string.Empty;
            // The page's own PageId is used only when searching in the same page; otherwise the
            // configured results page type picks the target.
            int pageId = 0; int.TryParse(Request.QueryString["PageId"], out pageId);
            string page = DoSearchInSamePage
                          ? RewriteUrlHelper.GetPage(pageId, false)
                          : RewriteUrlHelper.GetPage(SearchResultsPage, false);
            // The base query holds every search control's value; later steps override single keys
            // in it.
            string query = UrlFunctions.CreateQueryString(this.Controls);

            //This segment of code is to deal with different mls search pod types.

            string mlsSiteKeyword = string.Empty;
            Control ddlMultipleTowns = FindControl("ddlMultipleTowns");
            Control BusinessType = FindControl("ddlBusinessType");
            Control ddlTypeSale = FindControl("ddlTypeSale");
            Control txtKeyword = FindControl("txtKeyword");
            // With a multi-town list and multiple-town search on, a keyword that the site
            // classifies as a location is moved out of Keyword. It is kept in mlsSiteKeyword and
            // later added to AuxCity, and the query is rebuilt without the Keyword criterion.
            if (ddlMultipleTowns != null)
            {
                if (EnableMultipleTownSearch)
                {
                    if (txtKeyword != null && txtKeyword is TextBox)
                    {
                        //In this case you are doing a location search: 
                        //move this location into current AuxCity search
                        if (Listing.GetKeywordSearchType(((TextBox)txtKeyword).Text, RewriteUrlHelper.SiteID) == ralmeVio.DataCore.SearchType.Location)
                        {
                            mlsSiteKeyword = ((TextBox)txtKeyword).Text;
                            List<ralmeVio.DataCore.Criteria> critList = new List<ralmeVio.DataCore.Criteria>();
                            UrlFunctions.CreateCriteriaList(this.Controls, critList);
                            var criteria = critList.Where(b => b.ObjectKey.QSValue == "Keyword").First();
                            critList.Remove(criteria);

                            query = critList.ToQueryString();
                        }
                    }
                }
            }

            // Splits the query into key=value pairs and checks for a Keyword pair with a non-empty
            // value. When one is present, AuxCity is not overwritten from TownsQS; otherwise
            // TownsQS replaces AuxCity.
            if (query.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries).Where(s => s.Split('=')[1] != "").Any(s => s.Split('=')[0] == "Keyword"))  //Keyword QS with a value
            {
                returnUrl = string.Format("{0}&{1}{2}", page, query, orderby);
            }
            else
            {
                //Set New QS for selected towns
                returnUrl = RewriteUrlHelper.UpdateQueryString(string.Format("{0}&{1}{2}", page, query, orderby), "AuxCity", TownsQS);
            }

            //Set New QS for selected property styles
            returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "PropertyStyle", PropertyStyleQS);

            // The multi-town list wins for AuxCity. A location keyword is appended when its text
            // is not already in the list, ignoring case, so "Salem" plus keyword "Boston" gives
            // "Salem,Boston".
            if (!string.IsNullOrEmpty(ddlMultipleTowns_TownsQS))
            {
                //Set New QS for selected towns in ddlMultipleTowns control.

                if (!string.IsNullOrEmpty(mlsSiteKeyword) && ddlMultipleTowns_TownsQS.ToLower().IndexOf(mlsSiteKeyword.ToLower()) == -1)
                    returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "AuxCity", ddlMultipleTowns_TownsQS + "," + mlsSiteKeyword);
                else
                    returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "AuxCity", ddlMultipleTowns_TownsQS);
            }
            else
            {
                // Without list selections, AuxCity falls back to the moved keyword only when the
                // original query had AuxCity and the URL has lost it. Otherwise multiple-town
                // search clears AuxCity.
                if (query.IndexOf("AuxCity") != -1 && returnUrl.IndexOf("AuxCity") == -1 && !string.IsNullOrEmpty(mlsSiteKeyword))
                    returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "AuxCity", mlsSiteKeyword);
                else if(EnableMultipleTownSearch)
                    returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "AuxCity", "");
            }

            //Alter QS for Business & Type type sales
            returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "BusinessType", qsMultiple_BusinessType);
            // BusinessType and TypeSale become comma lists of every selected item, which allows
            // multi-select controls.
            returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "TypeSale", qsMultiple_TypeSale);

            //Copies QS for Saved Search Criteria
            if (Request.QueryString["ContactSavedSearchId"] != null)
                returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "ContactSavedSearchId", Request.QueryString["ContactSavedSearchId"].ToString());

            // The saved-search and development IDs from the current URL are carried over so the
            // results page keeps that context.
            if (Request.QueryString["DevelopmentSiteId"] != null)
                returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "DevelopmentSiteId", Request.QueryString["DevelopmentSiteId"].ToString());

            if (RewriteUrlHelper.RewriteURL)
                returnUrl = string.Format("{0}", RewriterUrlUtil.ToSeoUrl(returnUrl));

            // For a signed-in visitor on a site with the follow-up service enabled, the search is
            // reported as a contact activity before redirecting.
            if (Authenticated)
            {
                elreRelFollowUpBossService fp = new elreRelFollowUpBossService(RewriteUrlHelper.SiteID);
                if (fp.Enabled)
                {
                    string siteUrl = CmsEntities.Site.GetSiteById(RewriteUrlHelper.SiteID).HomeUrl ?? "";
                    string priceRange = RewriteUrlHelper.GetQueryString(returnUrl, "ListingPricingListPrice");
                    int listPriceMin = 0;
                    int listPriceMax = 0;
                    if (!String.IsNullOrEmpty(priceRange))
                    {
                        // A range such as "100000-250000" gives min 100000 and max 250000.
                        // "100000-" splits to one part, and any part that fails to parse as an
                        // integer gives 0, so both bounds fall back to 0 in those cases.
                        string[] range = priceRange.Split(new char[] {'-'}, StringSplitOptions.RemoveEmptyEntries);
                        listPriceMin = range.Length == 2 ? Int32.TryParse(range[0], out listPriceMin) ? listPriceMin : 0 : 0;
                        listPriceMax = range.Length == 2 ? Int32.TryParse(range[1], out listPriceMax) ? listPriceMax : 0 : 0;
                    }
                    var des = LocalEvent.SearchEvent
                        (RewriteUrlHelper.GetQueryString(returnUrl, "PropertyType"),
                         RewriteUrlHelper.GetQueryString(returnUrl, "AuxCity"),
                         listPriceMax,
                         listPriceMin,
                         RewriteUrlHelper.GetQueryString(returnUrl, "AuxZip"),
                         RewriteUrlHelper.GetQueryString(returnUrl, "ListingName"),
                         RewriteUrlHelper.GetQueryString(returnUrl, "Keyword"));
                    LocalEvent le = LocalEvent.CreatePageViewEvent(
                        CurrentContact,
                        ContactActivityType.PropertySearch,
                        siteUrl,
                        "Property Search",
                        siteUrl + "/" + returnUrl,
                        "Property Search",
                        null,
                        des
                    );
                    fp.ProcessActivity(le);
                }
            }

            //Redirect user to correct search results page.
            if (IsIframe)
            {
                string script = "";
                script = script + "document.domain = '" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.ServerVariables["SERVER_NAME"]) + "';";
                // Inside an iframe, a server redirect would only move the frame. This script sets
                // document.domain to the server name and points the parent window at the full URL;
                // both values are JavaScript-string encoded.
                script = script + "parent.location='" + HttpUtility.JavaScriptStringEncode(RewriterUrlUtil.GetFullBasePath() + returnUrl) + "';";

                ScriptManager.RegisterStartupScript(this, this.GetType(), "searchredirect", script, true);
            }
            else Response.Redirect(returnUrl);
        }

        /// <summary>
        /// Rebuilds the search URL like lnkSearch_Click, strips the page and context keys, and
        /// stores the result as the criteria of the saved search named in the query string. Any
        /// exception, including the ownership check, shows the "not saved" alert instead.
        /// </summary>
        protected void lnkSaveSearch_Click(object sender, EventArgs e)
        {
            try
            {
                Control ddlSortBy = FindControl("ddlSortBy");
                Control ddlSortDirection = FindControl("ddlSortDirection");
                string orderby = "";
                if (ddlSortBy != null && ddlSortDirection != null)
                    orderby = string.Format("&orderby={0}_{1}", ((DropDownList)ddlSortBy).SelectedValue, ((DropDownList)ddlSortDirection).SelectedValue);

                string returnUrl = string.Empty;
                int pageId = 0; int.TryParse(Request.QueryString["PageId"], out pageId);
                string page = DoSearchInSamePage
                                ? RewriteUrlHelper.GetPage(pageId, false)
                                : RewriteUrlHelper.GetPage(SearchResultsPage, false);

                //Set New QS for selected towns
                returnUrl = RewriteUrlHelper.UpdateQueryString(string.Format("{0}&{1}{2}", page, UrlFunctions.CreateQueryString(this.Controls), orderby), "AuxCity", TownsQS);

                //Set New QS for selected property styles
                returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "PropertyStyle", PropertyStyleQS);

                //Remove old stuff
                returnUrl = returnUrl.Replace(RewriteUrlHelper.ResultsPage(), "");

                #region Remove Query Strings

                //Site ID
                int qsPos = returnUrl.IndexOf("SiteId");
                // Each block removes "key=value&" starting where the key's name is first found.
                // For "a=1&SiteId=5&b=2" that deletes "SiteId=5&", giving "a=1&b=2". When no '&'
                // follows, everything from the key to the end is cut.
                if (qsPos != -1)
                {
                    int endPos = returnUrl.IndexOf("&", qsPos);
                    if (endPos == -1) endPos = returnUrl.Length - 1;

                    returnUrl = returnUrl.Remove(qsPos, endPos - qsPos + 1);
                }

                //Page Id
                qsPos = returnUrl.IndexOf("PageId");
                if (qsPos != -1)
                {
                    int endPos = returnUrl.IndexOf("&", qsPos);
                    if (endPos == -1) endPos = returnUrl.Length - 1;

                    returnUrl = returnUrl.Remove(qsPos, endPos - qsPos + 1);
                }

                //ContactSaveSearch Id
                qsPos = returnUrl.IndexOf("ContactSavedSearchId");
                if (qsPos != -1)
                {
                    int endPos = returnUrl.IndexOf("&", qsPos);
                    if (endPos == -1) endPos = returnUrl.Length - 1;

                    returnUrl = returnUrl.Remove(qsPos, endPos - qsPos + 1);
                }

                //ReturnUrl
                qsPos = returnUrl.IndexOf("ReturnUrl");
                if (qsPos != -1)
                {
                    int endPos = returnUrl.IndexOf("&", qsPos);
                    if (endPos == -1) endPos = returnUrl.Length - 1;

                    returnUrl = returnUrl.Remove(qsPos, endPos - qsPos + 1);
                }

                StringWriter sw = new StringWriter();
                Server.UrlDecode(returnUrl, sw);
                searchCrit = sw.ToString();

                #endregion

                #region Update ContactSaveSearch Criteria

                // A ContactSavedSearchId of 0, from a missing or non-numeric value, goes to the
                // lookup like any other ID; a failed lookup ends in the catch below.
                Entities.ContactSavedSearch savedSearch = Entities.ContactSavedSearch.GetSavedSearchById(ContactSavedSearchId);
                // Only the signed-in contact's own search is changed; another's is not saved.
                if (CurrentContact == null || savedSearch.ContactId != CurrentContact.Id) throw new UnauthorizedAccessException();
                savedSearch.SearchCriteria = returnUrl;
                // Clearing UserSiteSavedSearchId detaches the record from whatever it pointed to
                // before the update.
                savedSearch.UserSiteSavedSearchId = null;
                savedSearch.SaveOrUpdate();

                // After saving, the user sees a localized confirmation and is sent to the
                // ReturnUrl from the query string, passed through ToSeoUrl and NavigableUrl and
                // then JavaScript-encoded.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "saveSearchOk", string.Format("alert('{1}');window.location.href = '{0}';", HttpUtility.JavaScriptStringEncode(NavigableUrl(RewriterUrlUtil.ToSeoUrl(ReturnUrl))), syriVoResourceManager.GetString("Messages", "Criteria succesfully saved!")), true);
                #endregion
            }
            catch (Exception)
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "saveSearchBad", string.Format("alert('{0}')", syriVoResourceManager.GetString("Messages", "Criteria was not saved!")), true);
            }
        }
        
        protected void lnkAdvancedSearch_Click(object sender, EventArgs e)
        {
            // The advanced search carries the hidden-field towns as AuxCity.
            AdvancedSearch(TownsQS);
        }

        /// <summary>
        /// Whitespace and control characters are removed, then any text before the first ':' that
        /// has no '/', '?' or '#' in it is read as a scheme. A scheme other than http or https
        /// gives an empty string; relative URLs and http(s) URLs are returned unchanged.
        /// </summary>
        private static string NavigableUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return url;
            string compact = new string(url.Where(c => !char.IsWhiteSpace(c) && !char.IsControl(c)).ToArray());
            int colon = compact.IndexOf(':');
            if (colon > 0 && compact.IndexOfAny(new[] { '/', '?', '#' }, 0, colon) == -1)
            {
                string scheme = compact.Substring(0, colon);
                if (!scheme.Equals(Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase) && !scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
                    return string.Empty;
            }
            return url;
        }

        #endregion

        #endregion

        #region Page Attributes

        protected bool DoSearchInSamePage
        {
            get
            {
                // Only the exact string "1" means same-page search.
                return SearchInSamePage.Equals("1");
            }
        }
        /// <summary>
        /// 0 = different page, 1 = same page
        /// </summary>
        public string SearchInSamePage
        {
            // Each ViewState-backed getter stores its default on first read, so the default then
            // persists across postbacks like an assigned value.
            get { if (ViewState["SearchInSamePage"] == null) ViewState["SearchInSamePage"] = "0";  return ((string)(ViewState["SearchInSamePage"]));  }
            set { ViewState["SearchInSamePage"] = value; }
        }

        public bool IsMyAccountSearchEdit
        {
            get { if (ViewState["IsMyAccountSearchEdit"] == null) ViewState["IsMyAccountSearchEdit"] = false; return ((bool)(ViewState["IsMyAccountSearchEdit"])); }
            set { ViewState["IsMyAccountSearchEdit"] = value; }
        }

        /// <summary>
        /// Gives 0 when the query string has no ContactSavedSearchId or its value is not an
        /// integer.
        /// </summary>
        protected int ContactSavedSearchId 
        {
            get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["ContactSavedSearchId"]))
                {
                    int searchCriteriaId = 0;
                    if (int.TryParse(Request.QueryString["ContactSavedSearchId"].ToString(), out searchCriteriaId))
                        return searchCriteriaId;
                }

                return 0;
            }
        }

        protected string ReturnUrl
        {
            get
            {
                // Gives null for a missing or empty ReturnUrl.
                if (!string.IsNullOrEmpty(Request.QueryString["ReturnUrl"]))
                    return Request.QueryString["ReturnUrl"].ToString();
                else
                    return null;
            }
        }

        public bool IsIframe
        {
            get { if (ViewState["IsIframe"] == null) ViewState["IsIframe"] = false;  return ((bool)(ViewState["IsIframe"]));  }
            set { ViewState["IsIframe"] = value; }
        }

        public bool IsHomePageSearch
        {
            get { if (ViewState["IsHomePageSearch"] == null) ViewState["IsHomePageSearch"] = false; return ((bool)(ViewState["IsHomePageSearch"])); }
            set { ViewState["IsHomePageSearch"] = value; }
        }

        public bool ShowQuickSearchExpanded
        {
            // Defaults to expanded; FillValues opens the collapsible panels while this is true.
            get { if (ViewState["ShowQuickSearchExpanded"] == null) ViewState["ShowQuickSearchExpanded"] = true; return ((bool)(ViewState["ShowQuickSearchExpanded"])); }
            set { ViewState["ShowQuickSearchExpanded"] = value; }
        }

        public bool ShowFullSearchExpanded
        {
            get { if (ViewState["ShowFullSearchExpanded"] == null) ViewState["ShowFullSearchExpanded"] = true; return ((bool)(ViewState["ShowFullSearchExpanded"])); }
            set { ViewState["ShowFullSearchExpanded"] = value; }
        }

        /// <summary>
        /// SearchInPage is parsed as an integer PageType, so markup can set a number; text that
        /// does not parse falls back to PageType.Results.
        /// </summary>
        protected PageType SearchResultsPage
        {
            get
            {
                int page = 2;
                if (int.TryParse(SearchInPage, out page)) return (PageType)page;
                return PageType.Results;
            }
        }
        /// <summary>
        /// Default is 2 PageType.Results : so you can put a number in aspx
        /// </summary>
        public string SearchInPage
        {
            // The default is the Results page type written out as its integer text.
            get { if (ViewState["SearchInPage"] == null) ViewState["SearchInPage"] = ((int)PageType.Results).ToString(); return ((string)(ViewState["SearchInPage"])); }
            set { ViewState["SearchInPage"] = value; }
        }

        protected string AdvancedSearchPageLink()
        {
            return RewriteUrlHelper.GetPage(AdvancedSearchPageType, false);
        }

        /// <summary>
        /// Same parsing as SearchResultsPage, for the advanced search target, with PageType.Search
        /// as the fallback.
        /// </summary>
        private PageType AdvancedSearchPageType
        {
            get
            {
                int page = (int) PageType.Search;
                if (int.TryParse(AdvancedSearchPage, out page))
                    return (PageType) page;
                return PageType.Search;
            }
        }

        public string AdvancedSearchPage
        {
            get { if (ViewState["AdvancedSearchPage"] == null) ViewState["AdvancedSearchPage"] = ((int)PageType.Search).ToString(); return ((string)(ViewState["AdvancedSearchPage"])); }
            set { ViewState["AdvancedSearchPage"] = value; }
        }

        public bool HasMlsIdSearch
        {
            get { if (ViewState["HasMlsIdSearch"] == null) ViewState["HasMlsIdSearch"] = true; return ((bool)(ViewState["HasMlsIdSearch"])); }
            set { ViewState["HasMlsIdSearch"] = value; }
        }

        public bool UsePriceDropDowns
        {
            get { if (ViewState["UsePriceDropDowns"] == null) ViewState["UsePriceDropDowns"] = false; return ((bool)(ViewState["UsePriceDropDowns"])); }
            set { ViewState["UsePriceDropDowns"] = value; }
        }

        public bool HasAgentsSearch
        {
            get { if (ViewState["HasAgentsSearch"] == null) ViewState["HasAgentsSearch"] = true; return ((bool)(ViewState["HasAgentsSearch"])); }
            set { ViewState["HasAgentsSearch"] = value; }
        }

        public string TownUsed
        {
            // The ViewState key is "TownsUsed", which differs from the property name.
            get { if (ViewState["TownsUsed"] == null) ViewState["TownsUsed"] = string.Empty; return ((string)(ViewState["TownsUsed"])); }
            set { ViewState["TownsUsed"] = value; }
        }


        public string QuickSearchHideElements
        {
            get { if (ViewState["QuickSearchHideElements"] == null) ViewState["QuickSearchHideElements"] = string.Empty; return ((string)(ViewState["QuickSearchHideElements"])); }
            set { ViewState["QuickSearchHideElements"] = value; }
        }

        public bool AutocompleteSearch
        {
            get { if (ViewState["AutocompleteSearch"] == null) ViewState["AutocompleteSearch"] = false; return ((bool)(ViewState["AutocompleteSearch"])); }
            set { ViewState["AutocompleteSearch"] = value; }
        }

        /// <summary>
        /// Same selected-value join as ddlMultipleTowns_TownsQS but with no exception handling, so
        /// a non-ListBox ddlTowns throws here.
        /// </summary>
        private string qsMultiple_TownsQS
        {
            get
            {
                string cities = string.Empty;
                ListBox ddl = (ListBox)FindControl("ddlTowns");
                if (ddl != null)
                {
                    cities = string.Join(",", ddl.Items.Cast<ListItem>()
                                                      .Where((item) => item.Selected)
                                                      .Select((item) => item.Value)
                                                      .ToArray());
                }
                else
                {
                    // old way
                    ListBox ddlll = (ListBox)FindControl("ddlMultipleTowns");
                    if (ddlll != null)
                        cities = string.Join(",", ddlll.Items.Cast<ListItem>()
                                                          .Where((item) => item.Selected)
                                                          .Select((item) => item.Value)
                                                          .ToArray());
                }
                return cities;
            }
        }
        
        private string qsMultiple_BusinessType
        {
            get
            {
                string businessType = string.Empty;
                // Any ListControl works; the result lists every selected item's value, for example
                // "Retail,Office".
                ListControl typeControl = (ListControl)FindControl("ddlBusinessType");
                if (typeControl != null)
                    businessType = string.Join(",", typeControl.Items.Cast<ListItem>()
                                                      .Where((item) => item.Selected)
                                                      .Select((item) => item.Value)
                                                      .ToArray());
                return businessType;
            }
        }

        private string qsMultiple_TypeSale
        {
            get
            {
                string typeSale = string.Empty;
                ListControl typeControl = (ListControl)FindControl("ddlTypeSale");
                if (typeControl != null)
                    typeSale = string.Join(",", typeControl.Items.Cast<ListItem>()
                                                      .Where((item) => item.Selected)
                                                      .Select((item) => item.Value)
                                                      .ToArray());
                return typeSale;
            }
        }

        /// <summary>
        /// Takes the free-text location box and keeps the part before the first comma, trimmed, so
        /// "Boston, MA" gives "Boston". An empty box or an exception while reading falls back to
        /// the selected towns list.
        /// </summary>
        private string qs34Min_TownsQS
        {
            get
            {
                string auxCity = "";
                try
                {
                    //Code to accommodate wildcard search entries
                    auxCity = Extensions.GetValue<string>("txtSearchLocation", this);

                    if (auxCity.IndexOf(',') != -1)//If there are multiple entries include only the first
                        auxCity = auxCity.Substring(0, auxCity.IndexOf(','));
                }
                catch
                { }
                return string.IsNullOrEmpty(auxCity) ? qsMultiple_TownsQS : auxCity.Trim();
            }
        }

        private string qs_Agentname
        {
            get
            {
                string a_name = Extensions.GetValue<string>("txtAgentsName", this);
                // Spaces become dashes, so "x y" is sent as "x-y".
                return a_name.Replace(' ', '-');
            }
        }

        #endregion


        #region Page Events

        /// <summary>
        /// Builds the advanced-search URL the same way the basic search builds its URL, with the
        /// given towns as AuxCity. It has no keyword or iframe handling and always uses a server
        /// redirect.
        /// </summary>
        private void AdvancedSearch(string town)
        {
            Control ddlSortBy = FindControl("ddlSortBy");
            Control ddlSortDirection = FindControl("ddlSortDirection");
            string orderby = "";
            if (ddlSortBy != null && ddlSortDirection != null)
                orderby = string.Format("&orderby={0}_{1}", ((DropDownList)ddlSortBy).SelectedValue, ((DropDownList)ddlSortDirection).SelectedValue);

            string returnUrl = string.Empty;
            int pageId = 0; int.TryParse(Request.QueryString["PageId"], out pageId);
            string page = AdvancedSearchPageLink();

            returnUrl = RewriteUrlHelper.UpdateQueryString(string.Format("{0}&{1}{2}", page, UrlFunctions.CreateQueryString(this.Controls), orderby), "AuxCity", town);
            //Set New QS for selected property styles
            returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "PropertyStyle", PropertyStyleQS);

            //Copies QS for Saved Search Criteria
            if (Request.QueryString["ContactSavedSearchId"] != null)
                returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "ContactSavedSearchId", Request.QueryString["ContactSavedSearchId"].ToString());

            if (Request.QueryString["DevelopmentSiteId"] != null)
                returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "DevelopmentSiteId", Request.QueryString["DevelopmentSiteId"].ToString());

            if (RewriteUrlHelper.RewriteURL)
                returnUrl = string.Format("{0}", RewriterUrlUtil.ToSeoUrl(returnUrl));

            Response.Redirect(returnUrl);
        }
        bool IsNumeric(string valueToTest)
        {
            int outValue = 0;
            return int.TryParse(valueToTest, out outValue);
        }

        /// <summary>
        /// True only for a five-character string that parses as an int: "02134" passes, while
        /// "2134" and "0213A" do not.
        /// </summary>
        bool IsZip(string valueToTest)
        {
            if (!IsNumeric(valueToTest))
                return false;
            else if (valueToTest.Length != 5)
                return false;
            return true;
        }

        /// <summary>
        /// Mashup events.  Many search events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void qs34Min_lnkSearch_Click(object sender, EventArgs e)
        {
            // The quick search has no sort options, so its URL is the results page plus the form
            // query and nothing else.
            string page = RewriteUrlHelper.GetPage(SearchResultsPage, false);
            string returnUrl = string.Format("{0}&{1}{2}", page, UrlFunctions.CreateQueryString(this.Controls), "");

            // Sends the location text to one key: a five-digit zip goes to AuxZip, text starting
            // with "*" or any integer goes to ListingName as a listing search, and anything else
            // goes to AuxCity.
            if (!string.IsNullOrEmpty(qs34Min_TownsQS))
            {
                if (IsZip(qs34Min_TownsQS)) returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "AuxZip", qs34Min_TownsQS);
                else if (qs34Min_TownsQS.StartsWith("*") || IsNumeric(qs34Min_TownsQS)) returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "ListingName", qs34Min_TownsQS);
                else returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "AuxCity", qs34Min_TownsQS);
            }

            //Set New QS for selected property styles
            returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "PropertyStyle", PropertyStyleQS);

            // A range is written when either bound is filled. An empty minimum becomes "0", and
            // commas are stripped, so min "" and max "300,000" give "0-300000". Beds and baths
            // follow the same rule.
            if (!string.IsNullOrEmpty(Extensions.GetValue<string>("txtPriceMin", this)) || !string.IsNullOrEmpty(Extensions.GetValue<string>("txtPriceMax", this)))
                returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "ListingPricingListPrice", (string.IsNullOrEmpty(Extensions.GetValue<string>("txtPriceMin", this)) ? "0" : Extensions.GetValue<string>("txtPriceMin", this).Replace(",", "")) + "-" + Extensions.GetValue<string>("txtPriceMax", this).Replace(",", ""));

            if (!string.IsNullOrEmpty(Extensions.GetValue<string>("txtBedMin", this)) || !string.IsNullOrEmpty(Extensions.GetValue<string>("txtBedMax", this)))
                returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "Beds", (string.IsNullOrEmpty(Extensions.GetValue<string>("txtBedMin", this)) ? "0" : Extensions.GetValue<string>("txtBedMin", this).Replace(",", "")) + "-" + Extensions.GetValue<string>("txtBedMax", this).Replace(",", ""));

            if (!string.IsNullOrEmpty(Extensions.GetValue<string>("txtBathMin", this)) || !string.IsNullOrEmpty(Extensions.GetValue<string>("txtBathMax", this)))
                returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "Baths", (string.IsNullOrEmpty(Extensions.GetValue<string>("txtBathMin", this)) ? "0" : Extensions.GetValue<string>("txtBathMin", this).Replace(",", "")) + "-" + Extensions.GetValue<string>("txtBathMax", this).Replace(",", ""));

            if (RewriteUrlHelper.RewriteURL)
                returnUrl = string.Format("{0}", RewriterUrlUtil.ToSeoUrl(returnUrl));
           
            // In an iframe, the parent window is navigated by script, as in lnkSearch_Click.
            if (IsIframe)
            {

                string script = "";
                script = script + "document.domain = '" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.ServerVariables["SERVER_NAME"]) + "';";

                script = script + "document.domain = '" + HttpUtility.JavaScriptStringEncode(HttpContext.Current.Request.ServerVariables["SERVER_NAME"]) + "';";
                script = script + "parent.location='" + HttpUtility.JavaScriptStringEncode(RewriterUrlUtil.GetFullBasePath() + returnUrl) + "';";

                ScriptManager.RegisterStartupScript(this, this.GetType(), "searchredirect", script, true);
            }
            else Response.Redirect(returnUrl);
        }

        protected void qsAgents_lnkSearch_Click(object sender, EventArgs e)
        {
            //QuickSearch by Agents

            string returnUrl = string.Empty;
            // Agent search goes to the agent results page with only the AgentName key set from
            // qs_Agentname.
            string resultpage = RewriteUrlHelper.GetPage(PageType.AgentSearchResults, false);

            returnUrl = RewriteUrlHelper.UpdateQueryString(string.Format("{0}", resultpage, UrlFunctions.CreateQueryString(this.Controls), ""), "AgentName", qs_Agentname);
            returnUrl = RewriteUrlHelper.UpdateQueryString(returnUrl, "AgentName", qs_Agentname);
            
            if (RewriteUrlHelper.RewriteURL)
                returnUrl = string.Format("{0}", RewriterUrlUtil.ToSeoUrl(returnUrl));

            Response.Redirect(returnUrl);
        }
        protected void qs34Min_lnkAdvancedSearch_Click(object sender, EventArgs e)
        {
            AdvancedSearch(qs34Min_TownsQS);
        }

        protected void lnkSearchMLS_Click(object sender, EventArgs e)
        {
            string allMls = string.Empty;
            // Collects up to twenty MLS number boxes, txtMLS1 to txtMLS20; missing or blank boxes
            // add nothing. Values "123" and "456" give "123,456," and all go to ListingName.
            for (int i = 1; i <= 20; i++)
            {
                allMls += MlsSearch(string.Format("txtMLS{0}", i));
            }

            string page = RewriteUrlHelper.GetPage(SearchResultsPage, false);
            string redirect = string.Format("{0}&{1}", page, "&ListingName=" + allMls);
            if (RewriteUrlHelper.RewriteURL) Response.Redirect(RewriterUrlUtil.ToSeoUrl(redirect)); else Response.Redirect(redirect);
        }

        private string MlsSearch(string whichTextbox)
        {
            TextBox txtMLS = FindControl(whichTextbox) as TextBox;
            if (txtMLS != null && !string.IsNullOrEmpty(txtMLS.Text))
            {
                // Each value is trimmed and followed by a comma, so results from several boxes
                // join directly.
                return txtMLS.Text.Trim() + ",";
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Hides control on webform using unique string
        /// </summary>
        /// <param name="ButtonId">Search On Page control unique string</param>
        private void HideButton(string ButtonId)
        {
            Control btn = this.FindControl(ButtonId);
            if (btn != null)
                btn.Visible = false;
        }

        /// <summary>
        /// Shows control ony webform using unique string
        /// </summary>
        /// <param name="ButtonId">Search On Page control unique string</param>
        private void ShowButton(string ButtonId)
        {
            Control btn = this.FindControl(ButtonId);
            if (btn != null)
                btn.Visible = true;
        }

        #endregion

        #region Page Events - Call back

        public string GetCallbackResult()
        {
            // ASP.NET calls this after RaiseCallbackEvent in the same callback request, so arg
            // holds the list built from that request's county.
            return arg.ToString();
        }

        /// <summary>
        /// The callback argument is the county name chosen on the client. The county is resolved
        /// for this site, its cities are listed with TownsUsed and the page ID, and duplicate names
        /// are removed.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                // County = Area
                var source = Entities.Aux.List<Entities.City>(Entities.Aux.GetEntityByName<Entities.County>(eventArgument.ToString(), RewriteUrlHelper.SiteID),
                                                          RewriteUrlHelper.SiteID,
                                                          TownsUsed, 
                                                          RewriteUrlHelper.PageID)
                                                          .Select((c) => new { Name = ((Aux)c).Name })
                                                          .Distinct()
                                                          .ToList();

                // The reply is encoded as "value|text||" per town, with the name used for both,
                // for example "Salem|Salem||Lynn|Lynn||", for the client function
                // ReceiveServerData to split.
                arg = new StringBuilder();
                foreach (var item in source)
                {
                    arg.Append(item.Name);
                    arg.Append("|");
                    arg.Append(item.Name);
                    arg.Append("||");
                }
            }
            catch (Exception ex) { ralmeVio.DataCore.ObjectDumper.Error(ex); }
        }

        #endregion

        public string SaleOrRent
        {
            get
            {
                string _this = string.Empty;
                // Checks that the raw URL contains "SaleOrRent=" before reading the key; an empty
                // value leaves the result empty.
                bool query = Request.Url.AbsoluteUri.IndexOf("SaleOrRent=") < 0 ? false : true;
                if (query) 
                    if(!string.IsNullOrEmpty(Request.QueryString["SaleOrRent"].ToString()))
                        _this = Request.QueryString["SaleOrRent"].ToString();
                return _this;
            }
        }
    }
