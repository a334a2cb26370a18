/*
 * Fills and toggles the controls of a property search form: price, square-foot, bed, bath and
 * parking range pickers, county and town lists, property type, subtype and style lists, lookup
 * lists, sort choices and added-date options. Configuration comes from two places.
 * View-state-backed properties hold the filters for property types, towns, counties, styles and
 * subtypes, plus encoded default values. Site settings are read on each call by site id.
 * BindFields is the bulk entry point, and ChangePropertyType rebinds the type-dependent lists,
 * shows or hides rows wrapped in controls named "li" plus a field name, and then refreshes update
 * panels. Most list values are lowercased, while their text is translated through
 * syriVoResourceManager.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Components;
using ralmeVio.Data.Entities;

#endregion

namespace ralmeVio.Web
{
    public partial class SearchFunctions : syriVoModuleBase
    {
        /// <summary>
        /// Lowercase key compared with propertyType.ToLower() in BindPrices, so "ForRent" in any
        /// casing selects the rental price steps.
        /// </summary>
        public const string PTYPE_RENTAL = "forrent";

        /// <summary>
        /// Holds the last value passed to ChangePropertyType, as a string. As an auto-property it
        /// lives only on this control instance and is not kept in view state like the properties
        /// below.
        /// </summary>
        protected string SelectedPropertyType { get; set; }

        /// <summary>
        /// to show foreclose on search page
        /// </summary>
        public bool ShowForeclose
        {
            get
            {
                // A non-empty site setting always decides the result, and the MLS system is not
                // consulted. A value that bool.TryParse rejects, such as "yes", yields false.
                string hideForeclose = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("ShowForeclose");
                // Starts false, so an unparsable setting, an unparsable MlsId, an MLS system that
                // is not found and a null flag all give false.
                bool result = false;
                if (!string.IsNullOrEmpty(hideForeclose))
                    bool.TryParse(hideForeclose, out result);
                else
                {
                    // Fallback used only when the setting is empty. The "MlsId" setting must parse
                    // as an integer, for example "12", before the MLS system is looked up for this
                    // site.
                    string mlsId = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("MlsId");
                    int mlsIdInt = -1;
                    if (int.TryParse(mlsId, out mlsIdInt))
                    {
                        // A null result, meaning no system was found, leaves the result false.
                        MlsSystem ms = MlsSystem.GetById(mlsIdInt, RewriteUrlHelper.SiteID);
                        if (ms != null)
                            result = ms.HasForecloseShortSale == null ? false : ms.HasForecloseShortSale.Value;
                    }
                }
                return result;
            }
            set
            {
                ViewState["ShowForeclose"] = value;
            }
        }

        /// <summary>
        /// to show shortsale on search page
        /// </summary>
        public bool ShowShortSale
        {
            get
            {
                // Same lookup order as ShowForeclose: the site setting "ShowShortSale" first, then
                // the HasForecloseShortSale flag of the MLS system named by the "MlsId" setting.
                string hideShortSale =Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("ShowShortSale");
                // Starts false for the same reasons as in ShowForeclose.
                bool result = false;
                if (!string.IsNullOrEmpty(hideShortSale))
                    bool.TryParse(hideShortSale, out result);
                else
                {
                    // The fallback reads the same HasForecloseShortSale flag as ShowForeclose.
                    // When neither site setting is present, both properties therefore return the
                    // same value.
                    string mlsId = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("MlsId");
                    int mlsIdInt = -1;
                    if (int.TryParse(mlsId, out mlsIdInt))
                    {
                        MlsSystem ms = MlsSystem.GetById(mlsIdInt, RewriteUrlHelper.SiteID);
                        if (ms != null)
                            result = ms.HasForecloseShortSale == null ? false : ms.HasForecloseShortSale.Value;
                    }
                }
                return result;

            }
            set
            {
                ViewState["ShowShortSale"] = value;
            }
        }

        /// <summary>
        /// to show saleOrRent on search page
        /// </summary>
        public string ShowSaleOrRent
        {
            // The first read stores "On" in view state. UpdateShowHide compares the value
            // case-insensitively with "On", so any other stored value hides the SaleOrRent row for
            // commercial searches.
            get { if (ViewState["ShowSaleOrRent"] == null) ViewState["ShowSaleOrRent"] = "On"; return ((string)ViewState["ShowSaleOrRent"]); }
            set { ViewState["ShowSaleOrRent"] = value; }
        }
        /// <summary>
        /// Raw filter string that PropertTypes passes to PropertyType.List. It is null until set,
        /// and view state keeps it across postbacks.
        /// </summary>
        public string PropertyTypesUsed
        {
            get
            {
                if (ViewState["PropertyTypesUsed"] != null)
                    return ((string)ViewState["PropertyTypesUsed"]);
                return null;
            }
            set
            {
                ViewState["PropertyTypesUsed"] = value;
            }
        }
        /// <summary>
        /// Town filter passed as townsUsed to every City.List call made by the BindTowns overloads.
        /// It is null until set.
        /// </summary>
        public string TownsUsed
        {
            get
            {
                if (ViewState["TownsUsed"] != null)
                    return ((string)ViewState["TownsUsed"]);
                return null;
            }
            set
            {
                ViewState["TownsUsed"] = value;
            }
        }
        /// <summary>
        /// Returns true whenever any TownsUsed value is stored in view state, whatever that value
        /// is. BindFields uses it to give the bed and bath pickers one shared label instead of
        /// separate min and max labels.
        /// </summary>
        public bool IsTownQuichSearh
        {
            get
            {
                if (ViewState["TownsUsed"] != null)
                    return true;
                return false;
            }
            set
            {
                ViewState["IsTownQuichSearch"] = value;
            }
        }
        /// <summary>
        /// County filter that the instance BindCounties overloads pass to County.List. It is null
        /// until set.
        /// </summary>
        public string CountiesUsed
        {
            get
            {
                if (ViewState["CountiesUsed"] != null)
                    return ((string)ViewState["CountiesUsed"]);
                return null;
            }
            set
            {
                ViewState["CountiesUsed"] = value;
            }
        }
        /// <summary>
        /// Style filter given to PropertyStyle.List on both BindPropertyStyle paths.
        /// </summary>
        public string PropertyStyleUsed
        {
            get
            {
                if (ViewState["PropertyStyleUsed"] != null)
                    return ((string)ViewState["PropertyStyleUsed"]);
                return null;
            }
            set
            {
                ViewState["PropertyStyleUsed"] = value;
            }
        }
        /// <summary>
        /// Subtype filter, used only when BindPropertySubTypes receives a non-empty property type
        /// name.
        /// </summary>
        public string PropertySubTypesUsed
        {
            get
            {
                if (ViewState["PropertySubTypesUsed"] != null)
                    return ((string)ViewState["PropertySubTypesUsed"]);
                return null;
            }
            set
            {
                ViewState["PropertySubTypesUsed"] = value;
            }
        }
        /// <summary>
        /// Encoded defaults that UrlFunctions.GetDefaultValues turns into a Hashtable keyed by
        /// field name. BindSortBy and BindSortDirection read its "orderby" entry when the query
        /// string gives no usable order.
        /// </summary>
        public string DefaultValues
        {
            get
            {
                if (ViewState["DefaultValues"] != null)
                    return ((string)ViewState["DefaultValues"]);
                return null;
            }
            set
            {
                ViewState["DefaultValues"] = value;
            }
        }
        /// <summary>
        /// Off unless set, and the first read stores false. It decides whether the
        /// MultipleTownSearch row is shown and whether BindFields binds ddlMultipleTowns.
        /// </summary>
        public bool EnableMultipleTownSearch
        {
            get
            {
                if (ViewState["EnableMultipleTownSearch"] == null)
                    ViewState["EnableMultipleTownSearch"] = false;
                return ((bool)ViewState["EnableMultipleTownSearch"]);
            }
            set
            {
                ViewState["EnableMultipleTownSearch"] = value;
            }
        }

        /// <summary>
        /// The ID is looked up under parent. A missing control, or one that is not a DualDropDown,
        /// is skipped without error.
        /// </summary>
        public static void BindPrices(System.Web.UI.Control parent, string aspControlId, string propertyType)
        {
            System.Web.UI.Control control = parent.FindControl(aspControlId);
            if (control != null && control is DualDropDown)
                BindPrices((DualDropDown)control, propertyType);
        }
        public static void BindPrices(DualDropDown aspControl, string propertyType)
        {
            // Reads the site setting "<propertyType>Prices", for example "ForRentPrices" or
            // "ForSalePrices". The setting key keeps the caller's casing, while the switch below
            // compares in lower case.
            aspControl.ListOfElements = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key(string.Format("{0}Prices", propertyType));
            // Adds digit grouping for display, so 50000 renders as "50,000" under the current
            // culture. Zero renders as an empty string, because a format made only of #
            // placeholders prints no digit for it.
            aspControl.ElementTextFormat = "{0:###,###,###,###}";
            // Lowercasing means "ForRent", "FORRENT" and "forrent" all pick the rental steps.
            // Anything else, including "ForSale" and "Commercial", gets the sale steps.
            switch (propertyType.ToLower())
            {
                // Rentals step by 500 and everything else by 50000. Both start at 0 and have 20
                // entries.
                case PTYPE_RENTAL:
                    // The max label comes before the min label, matching the parameter order of
                    // BindDualDL.
                    BindDualDL(aspControl, 0, 500, 20, syriVoResourceManager.GetString("Listing", "Max Price"), syriVoResourceManager.GetString("Listing", "Min Price"));
                    break;
                default:
                    BindDualDL(aspControl, 0, 50000, 20, syriVoResourceManager.GetString("Listing", "Max Price"), syriVoResourceManager.GetString("Listing", "Min Price"));
                    break;
            }
        }
        /// <summary>
        /// Instance wrapper. BindFields calls it with this control as the parent.
        /// </summary>
        protected void BindSQFT(System.Web.UI.Control parent, string aspControlId)
        {
            System.Web.UI.Control control = parent.FindControl(aspControlId);
            if (control != null && control is DualDropDown)
                BindSQFT((DualDropDown)control);
        }

        /// <summary>
        /// Virtual, so a derived form can change how the square-foot picker is bound. The ranges
        /// start at 0 with step 100 and 20 elements, and ListOfElements comes from the
        /// "SqftSelection" site setting.
        /// </summary>
        protected virtual void BindSQFT(DualDropDown aspControl)
        {
            aspControl.ListOfElements = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("SqftSelection");

            // An existing ElementTextFormat is kept, so a derived class or the markup can override
            // "{0:#}".
            if (string.IsNullOrEmpty(aspControl.ElementTextFormat))
                aspControl.ElementTextFormat = "{0:#}";
            BindDualDL(aspControl, 0, 100, 20, syriVoResourceManager.GetString("Listing", "Max SQFT"), syriVoResourceManager.GetString("Listing", "Min SQFT"));
        }
        /// <summary>
        /// Assigns the four range values before RecreateControls is called, and sets the min label
        /// after it. Keep this order when adding settings, because the rebuild reads the values
        /// assigned before it.
        /// </summary>
        public static void BindDualDL(DualDropDown control, int startValue, int iteration, int elements, string maxValue, string minValue)
        {
            control.StartValue = startValue;
            control.Iteration = iteration;
            control.Elements = elements;
            control.MaxValue = maxValue;
            control.RecreateControls();
            control.SetMinText(minValue);
        }
        /// <summary>
        /// The search starts from this control, so the price picker must be inside this form's
        /// naming container.
        /// </summary>
        protected void BindPrices(string aspControlId, string propertyType)
        {
            BindPrices(this, aspControlId, propertyType);
        }
        /// <summary>
        /// Does nothing when the ID is absent or names another control type. A form without
        /// ddlParkingSpaces, for example, still binds.
        /// </summary>
        protected void BindDualDL(string aspControlId, int startValue, int iteration, int elements, string maxValue, string minValue)
        {
            System.Web.UI.Control control = FindControl(aspControlId);
            if (control != null && control is DualDropDown)
                BindDualDL((DualDropDown)control, startValue, iteration, elements, maxValue, minValue);
        }
        /// <summary>
        /// Does nothing when no control has this ID. The overload below then checks the control
        /// type.
        /// </summary>
        protected void BindAddedDate(string aspControlId)
        {
            System.Web.UI.Control control = FindControl(aspControlId);
            if (control != null)
                BindAddedDate(control);
        }
        /// <summary>
        /// Only a RadioButtonList is filled, and other control types are left untouched. Values are
        /// cut-off dates taken from the server clock at bind time in MM-dd-yyyy form. Week carries
        /// the date seven days before now and Month thirty days before. The empty-valued All item
        /// is preselected, which means no date limit.
        /// </summary>
        protected void BindAddedDate(System.Web.UI.Control aspControl)
        {
            if (aspControl is System.Web.UI.WebControls.RadioButtonList)
            {
                ((System.Web.UI.WebControls.RadioButtonList)aspControl).Items.Clear();
                ((System.Web.UI.WebControls.RadioButtonList)aspControl).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "Day"), DateTime.Now.AddDays(-1).ToString("MM-dd-yyyy")));
                ((System.Web.UI.WebControls.RadioButtonList)aspControl).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "Week"), DateTime.Now.AddDays(-7).ToString("MM-dd-yyyy")));
                ((System.Web.UI.WebControls.RadioButtonList)aspControl).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "Month"), DateTime.Now.AddDays(-30).ToString("MM-dd-yyyy")));
                ((System.Web.UI.WebControls.RadioButtonList)aspControl).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "All"), ""));
                ((System.Web.UI.WebControls.RadioButtonList)aspControl).SelectedValue = "";
            }
        }
        /// <summary>
        /// Does nothing when no control has this ID.
        /// </summary>
        protected void BindSortBy(string aspControlId)
        {
            System.Web.UI.Control control = FindControl(aspControlId);
            if (control != null)
                BindSortBy(control);
        }
        /// <summary>
        /// Returns group 1 of the pattern in place of the match, or an empty string when either
        /// input is empty or nothing matches. With "ListingPricingListPrice_Desc", "(.*)_.*" gives
        /// "ListingPricingListPrice" and ".*_(.*)" gives "Desc". Both groups are greedy, so "a_b_c"
        /// splits into "a_b" and "c".
        /// </summary>
        public static string GetPattern(string content, string pattern)
        {
            // Empty content, such as a missing "orderby" query value, returns empty before any
            // Regex is built.
            if (!string.IsNullOrEmpty(content) && !string.IsNullOrEmpty(pattern))
            {
                // A new Regex is built on each call. Callers in this class pass one of two fixed
                // patterns.
                Regex r = new Regex(pattern);
                // Content that does not match returns empty rather than the original text. With
                // these patterns the greedy .* lets the first match span the whole input, so
                // Replace leaves only the captured group.
                if (r.IsMatch(content))
                    return r.Replace(content, "$1");
            }
            return string.Empty;
        }
        /// <summary>
        /// Fills the sort-field list with three fixed values and picks the selection. The query
        /// field is used when it is one of the items, otherwise the DefaultValues field, otherwise
        /// the first item stays selected. For example, "orderby=AuxCity_Asc" selects "AuxCity",
        /// while "orderby=Bedrooms_Asc" is not in the list and falls back to the defaults.
        /// </summary>
        protected void BindSortBy(System.Web.UI.Control aspControl)
        {
            if (aspControl is System.Web.UI.WebControls.DropDownList)
            {
                ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Clear();
                ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "Price"), "ListingPricingListPrice"));
                ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "Location"), "AuxCity"));
                ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "Date"), "ListingLastModifiedDate"));
                // The query string "orderby" has the form "<field>_<direction>". Only the part
                // before the last underscore is used here. A value with no underscore does not
                // match and falls through to the configured defaults.
                if (!string.IsNullOrEmpty(GetPattern(Request.QueryString["orderby"], "(.*)_.*"))
                    && ((System.Web.UI.WebControls.DropDownList)aspControl).Items.FindByValue(GetPattern(Request.QueryString["orderby"], "(.*)_.*")) != null)
                {
                    ((System.Web.UI.WebControls.DropDownList)aspControl).SelectedValue = GetPattern(Request.QueryString["orderby"], "(.*)_.*");
                    // ExpandContainer is called only when a selection was made, whether from the
                    // query string or from the defaults.
                    UrlFunctions.ExpandContainer(aspControl);
                }
                else
                {
                    // Reached when the query string gave nothing usable. A missing "orderby"
                    // default leaves the first item, Price, selected.
                    Hashtable defaultValues = UrlFunctions.GetDefaultValues(DefaultValues);
                    UrlFunctions.ValueControl vc = (UrlFunctions.ValueControl)defaultValues["orderby"];
                    if (vc != null)
                    {
                        // The configured default must name one of the three field values. A
                        // DropDownList does not accept a SelectedValue that is absent from its
                        // items.
                        string orderby = GetPattern(vc.Value, "(.*)_.*");
                        if (!string.IsNullOrEmpty(orderby))
                        {
                            ((System.Web.UI.WebControls.DropDownList)aspControl).SelectedValue = orderby;
                            UrlFunctions.ExpandContainer(aspControl);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing when no control has this ID.
        /// </summary>
        protected void BindSortDirection(string aspControlId)
        {
            System.Web.UI.Control control = FindControl(aspControlId);
            if (control != null)
                BindSortDirection(control);
        }
        /// <summary>
        /// The direction list holds "Asc" and "Desc". For example,
        /// "orderby=ListingPricingListPrice_Asc" selects "Asc", while "price_up" yields "up", which
        /// is not an item, so the defaults apply. Unlike BindSortBy, a missing default entry
        /// selects "Desc" explicitly.
        /// </summary>
        protected void BindSortDirection(System.Web.UI.Control aspControl)
        {
            if (aspControl is System.Web.UI.WebControls.DropDownList)
            {
                ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Clear();
                ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "Ascending"), "Asc"));
                ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "Descending"), "Desc"));
                // The direction is the part after the last underscore of "orderby". The query
                // string wins over the configured defaults.
                if (!string.IsNullOrEmpty(GetPattern(Request.QueryString["orderby"], ".*_(.*)"))
                    && ((System.Web.UI.WebControls.DropDownList)aspControl).Items.FindByValue(GetPattern(Request.QueryString["orderby"], ".*_(.*)")) != null)
                {
                    ((System.Web.UI.WebControls.DropDownList)aspControl).SelectedValue = GetPattern(Request.QueryString["orderby"], ".*_(.*)");
                    UrlFunctions.ExpandContainer(aspControl);
                }
                else
                {
                    // The same defaults table as BindSortBy, read for the part after the
                    // underscore.
                    Hashtable defaultValues = UrlFunctions.GetDefaultValues(DefaultValues);
                    UrlFunctions.ValueControl vc = (UrlFunctions.ValueControl)defaultValues["orderby"];
                    if (vc != null)
                    {
                        // A default of "AuxCity_Desc" gives "Desc". A default without an
                        // underscore gives empty and leaves the first item, "Asc", selected.
                        string sortDir = GetPattern(vc.Value, ".*_(.*)");
                        if (!string.IsNullOrEmpty(sortDir))
                        {
                            ((System.Web.UI.WebControls.DropDownList)aspControl).SelectedValue = sortDir;
                            UrlFunctions.ExpandContainer(aspControl);
                        }
                    }
                    else
                    {
                        ((System.Web.UI.WebControls.DropDownList)aspControl).SelectedValue = "Desc";
                    }
                }
            }
        }

        /// <summary>
        /// Static binder for a state list. It uses State.List for this site with Name as both text
        /// and value, puts an empty-valued All_States entry first and lowercases each value, so
        /// "New York" is posted as "new york". The casts assume a DropDownList.
        /// </summary>
        public static void BindStates(System.Web.UI.Control aspControl)
        {
            BindData(aspControl, State.List<State>(null, RewriteUrlHelper.SiteID), "Name", "Name");
            ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Insert(0, new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "All_States"), ""));
            foreach (System.Web.UI.WebControls.ListItem li in ((System.Web.UI.WebControls.DropDownList)aspControl).Items)
            {
                // Values are lowercased after the "All" item is inserted. Its empty value is
                // unaffected.
                li.Value = li.Value.ToLower();
            }
        }
        /// <summary>
        /// Applies the view-state CountiesUsed filter.
        /// </summary>
        protected void BindCounties(string aspControlId)
        {
            System.Web.UI.Control control = FindControl(aspControlId);
            if (control != null)
                BindCounties(control, CountiesUsed);
        }
        /// <summary>
        /// Lists counties for this site and page, filtered by countiesUsed but by no state. Name
        /// serves as text and value, and values are lowercased afterwards. BindTowns passes that
        /// lowercased selected value to County.GetEntityByName.
        /// </summary>
        public static void BindCounties(System.Web.UI.Control aspControl, string countiesUsed)
        {
            BindData(aspControl, County.List<County>(null, RewriteUrlHelper.SiteID, countiesUsed, RewriteUrlHelper.PageID), "Name", "Name");
            // The "All" entry is added only when there is more than one county. A single county
            // therefore stays as the sole, selected choice.
            if (((System.Web.UI.WebControls.DropDownList)aspControl).Items.Count > 1)
                ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Insert(0, new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "All_Counties"), ""));
            foreach (System.Web.UI.WebControls.ListItem li in ((System.Web.UI.WebControls.DropDownList)aspControl).Items)
            {
                li.Value = li.Value.ToLower();
            }
        }
        /// <summary>
        /// Applies the view-state CountiesUsed filter together with the state.
        /// </summary>
        protected void BindCounties(string aspControlId, int StateId)
        {
            System.Web.UI.Control control = FindControl(aspControlId);
            if (control != null)
                BindCounties(control, StateId, CountiesUsed);
        }
        /// <summary>
        /// Variant limited to one state. Unlike the stateless overload, it always inserts the
        /// All_Counties entry, even when there is a single county.
        /// </summary>
        protected void BindCounties(System.Web.UI.Control aspControl, int StateId, string countiesUsed)
        {
            BindData(aspControl, County.List<County>(StateId, RewriteUrlHelper.SiteID, countiesUsed, RewriteUrlHelper.PageID), "Name", "Name");
            ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Insert(0, new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "All_Counties"), ""));
            foreach (System.Web.UI.WebControls.ListItem li in ((System.Web.UI.WebControls.DropDownList)aspControl).Items)
            {
                li.Value = li.Value.ToLower();
            }
        }
        /// <summary>
        /// ddlCounties_SelectedIndexChanged calls this with the same IDs as BindFields, so changing
        /// the county rebuilds the towns.
        /// </summary>
        protected void BindTowns(string allTownsId, string selectedTownsId, string aspCountyId)
        {
            System.Web.UI.Control allTowns = FindControl(allTownsId);
            System.Web.UI.Control selectedTowns = FindControl(selectedTownsId);
            System.Web.UI.Control aspCounty = FindControl(aspCountyId);
            // A ListBox in allTowns selects the two-list picker. Otherwise only the single towns
            // control is filled.
            if (allTowns is System.Web.UI.WebControls.ListBox)
                BindTowns(allTowns, selectedTowns, aspCounty, TownsUsed);
            else
                BindTowns(selectedTowns, aspCounty, TownsUsed);
        }
        /// <summary>
        /// Fills the available-towns ListBox and resets the selected-towns ListBox to its single
        /// All_Towns placeholder, which drops any earlier picks. City names are projected to
        /// anonymous objects and made distinct by name, so a town found under two counties appears
        /// once when no county is chosen.
        /// </summary>
        public static void BindTowns(System.Web.UI.Control allTowns, System.Web.UI.Control SelectedTowns, System.Web.UI.Control aspCounty, string townsUsed)
        {
            IList lstCity = null;
            // The county list must be bound before this runs, because its selected value (a
            // lowercased name) picks the county whose towns are listed. An empty selection or a
            // missing county control lists every town allowed by townsUsed.
            if (aspCounty != null && aspCounty is System.Web.UI.WebControls.DropDownList)
                if (((System.Web.UI.WebControls.DropDownList)aspCounty).SelectedValue != string.Empty)
                    lstCity = City.List<City>(County.GetEntityByName<County>(((System.Web.UI.WebControls.DropDownList)aspCounty).SelectedValue, RewriteUrlHelper.SiteID), RewriteUrlHelper.SiteID, townsUsed, RewriteUrlHelper.PageID).Select(c => new { c.Name }).Distinct().ToList();
                else
                    lstCity = City.List<City>(null, RewriteUrlHelper.SiteID, townsUsed, RewriteUrlHelper.PageID).Select(c => new { c.Name }).Distinct().ToList();
            else
                lstCity = City.List<City>(null, RewriteUrlHelper.SiteID, townsUsed, RewriteUrlHelper.PageID).Select(c => new { c.Name }).Distinct().ToList();
            // Both casts below assume that allTowns and SelectedTowns are ListBoxes. An
            // empty-text, empty-value row is then inserted at the top and selected as the resting
            // choice.
            BindData(allTowns, lstCity, "Name", "Name");
            // An empty source list still gets an "All_Towns" entry with an empty value.
            if (((System.Web.UI.WebControls.ListBox)allTowns).Items.Count == 0)
                ((System.Web.UI.WebControls.ListBox)allTowns).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "All_Towns"), ""));

            ((System.Web.UI.WebControls.ListBox)allTowns).Items.Insert(0, new System.Web.UI.WebControls.ListItem("", ""));
            ((System.Web.UI.WebControls.ListBox)allTowns).SelectedIndex = 0;
            ((System.Web.UI.WebControls.ListBox)SelectedTowns).Items.Clear();
            ((System.Web.UI.WebControls.ListBox)SelectedTowns).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "All_Towns"), ""));
        }

        /// <summary>
        /// Single-control form used when there is no two-list picker. It runs the same
        /// county-driven city query as the static overload.
        /// </summary>
        protected void BindTowns(System.Web.UI.Control dlTowns, System.Web.UI.Control aspCounty, string townsUsed)
        {
            // Unlike the two-list overload, a missing control is tolerated here.
            if (dlTowns == null)
                return;
            IList lstCity = null;
            if (aspCounty != null && aspCounty is System.Web.UI.WebControls.DropDownList)
                if (((System.Web.UI.WebControls.DropDownList)aspCounty).SelectedValue != string.Empty)
                    lstCity = City.List<City>(County.GetEntityByName<County>(((System.Web.UI.WebControls.DropDownList)aspCounty).SelectedValue, RewriteUrlHelper.SiteID), RewriteUrlHelper.SiteID, townsUsed, RewriteUrlHelper.PageID).Select(c => new { c.Name }).Distinct().ToList();
                else
                    lstCity = City.List<City>(null, RewriteUrlHelper.SiteID, townsUsed, RewriteUrlHelper.PageID).Select(c => new { c.Name }).Distinct().ToList();
            else
                lstCity = City.List<City>(null, RewriteUrlHelper.SiteID, townsUsed, RewriteUrlHelper.PageID).Select(c => new { c.Name }).Distinct().ToList();
            BindData(dlTowns, lstCity, "Name", "Name");

            // Only a DropDownList gets the "SelectTown" prompt and lowercased values. A ListBox
            // keeps the names exactly as stored.
            if (dlTowns is System.Web.UI.WebControls.DropDownList)
            {
                ((System.Web.UI.WebControls.DropDownList)dlTowns).Items.Insert(0, new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Messages", "SelectTown"), ""));
                // The "SelectTown" prompt is part of this loop, but its value is already empty, so
                // lowercasing leaves it unchanged.
                foreach (System.Web.UI.WebControls.ListItem li in ((System.Web.UI.WebControls.DropDownList)dlTowns).Items)
                {
                    li.Value = li.Value.ToLower();
                }
            }
        }
        /// <summary>
        /// Copies the selected towns between the two ListBoxes named by ID. Nothing happens unless
        /// both IDs resolve to ListBoxes.
        /// </summary>
        protected void AddTowns(string fromId, string toId)
        {
            System.Web.UI.Control LBAll = FindControl(fromId);
            System.Web.UI.Control LBSelected = FindControl(toId);
            if (LBAll != null && LBAll is System.Web.UI.WebControls.ListBox
            && LBSelected != null && LBSelected is System.Web.UI.WebControls.ListBox)
                AddTowns((System.Web.UI.WebControls.ListBox)LBAll, (System.Web.UI.WebControls.ListBox)LBSelected);
        }
        /// <summary>
        /// Walks the source list and adds each selected item to the target. The source keeps its
        /// items, so both collections then hold the same ListItem objects. For example, with "Avon"
        /// and "Bristol" selected and the target holding only All_Towns, the target ends up as
        /// Avon, Bristol.
        /// </summary>
        public static void AddTowns(System.Web.UI.WebControls.ListBox from, System.Web.UI.WebControls.ListBox to)
        {
            foreach (System.Web.UI.WebControls.ListItem li in from.Items)
            {
                // ListItemCollection.IndexOf matches on text and value, so a town already in the
                // target list is not added twice.
                if (li.Selected && to.Items.IndexOf(li) < 0)
                {
                    // The empty-valued "All" placeholder is dropped as soon as a real item
                    // arrives.
                    if (to.Items.FindByValue("") != null)
                        to.Items.Remove(to.Items.FindByValue(""));
                    // The same ListItem object is moved. Its selection is cleared so it does not
                    // arrive selected in the target list.
                    li.Selected = false;
                    to.Items.Add(li);
                }
            }
        }
        /// <summary>
        /// Does nothing unless the ID resolves to a ListBox.
        /// </summary>
        protected void RemoveTowns(string fromId)
        {
            System.Web.UI.Control LBSelected = FindControl(fromId);
            if (LBSelected != null && LBSelected is System.Web.UI.WebControls.ListBox)
                RemoveTowns((System.Web.UI.WebControls.ListBox)LBSelected);
        }
        /// <summary>
        /// Removes only SelectedItem, which is the first selected item in a multi-select list. With
        /// nothing selected, the list is unchanged apart from the placeholder check.
        /// </summary>
        public static void RemoveTowns(System.Web.UI.WebControls.ListBox from)
        {
            from.Items.Remove(from.SelectedItem);
            // Emptying the list restores the empty-valued "All_Towns" placeholder, which stands
            // for no restriction.
            if (from.Items.Count == 0)
                from.Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "All_Towns"), ""));
        }
        /// <summary>
        /// Does nothing when no control has this ID.
        /// </summary>
        protected void BindPropertyTypes(string aspControlId)
        {
            System.Web.UI.Control control = FindControl(aspControlId);
            if (control != null)
                BindPropertyTypes(control);
        }

        /// <summary>
        /// Calls PropertyType.List with the PropertyTypesUsed filter on every read. Nothing is
        /// cached.
        /// </summary>
        protected List<PropertyType> PropertTypes
        {
            get
            {
                var propertyTypes = PropertyType.List(PropertyTypesUsed);
                return propertyTypes;
            }
        }

        /// <summary>
        /// Virtual, so a derived form can bind types differently. A Repeater or
        /// RepeaterSelectedItem, as passed by ChangePropertyType, gets the raw types through
        /// BindData only. Translation, lowercasing and the All_Property_Types entry apply to a
        /// DropDownList alone.
        /// </summary>
        protected virtual void BindPropertyTypes(System.Web.UI.Control aspControl)
        {
            BindData(aspControl, PropertTypes, "Name", "Name");
            if (aspControl is System.Web.UI.WebControls.DropDownList)
            {
                // Text is translated from the stored name before the value is lowercased. "All" is
                // inserted after the loop, so its text is not translated again.
                foreach (System.Web.UI.WebControls.ListItem li in ((System.Web.UI.WebControls.DropDownList)aspControl).Items)
                {
                    li.Text = syriVoResourceManager.GetPropertyTypeString(li.Text);
                    li.Value = li.Value.ToLower();
                }
                ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Insert(0, new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "All_Property_Types"), ""));
            }
        }
        /// <summary>
        /// Passes an empty type name, which takes the unfiltered branch.
        /// </summary>
        protected void BindPropertySubTypes(string aspControlId)
        {
            BindPropertySubTypes(aspControlId, string.Empty);
        }
        /// <summary>
        /// Does nothing when no control has this ID.
        /// </summary>
        protected void BindPropertySubTypes(string aspControlId, string propertyTypeName)
        {
            System.Web.UI.Control control = FindControl(aspControlId);
            if (control != null)
                BindPropertySubTypes(control, propertyTypeName);
            }
        /// <summary>
        /// Builds the MLS id list, binds the subtypes, translates and lowercases them, and then
        /// adds an All entry first and fixed foreclosure and short-sale entries last. For example,
        /// the setting "3,5,x" gives the ids 3 and 5.
        /// </summary>
        protected void BindPropertySubTypes(System.Web.UI.Control aspControl, string propertyTypeName)
        {
            List<Int32> mlsIdList = new List<Int32>();
            // "SiteMultipleMlsSystems" is a comma-separated list of ids. Entries that do not
            // parse, such as "12, 7" with a space, are skipped.
            string mlsIds = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("SiteMultipleMlsSystems");
            if (!string.IsNullOrEmpty(mlsIds))
            {
                foreach (string mi in mlsIds.Split(','))
                {
                    int mlsIdInt = 0;
                    if (int.TryParse(mi, out mlsIdInt))
                        mlsIdList.Add(mlsIdInt);
                }
            }
            // With no usable id, the site's default MLS id is used, so the list passed on is never
            // empty.
            if (mlsIdList.Count == 0)
            {
                mlsIdList.Add(RewriteUrlHelper.DefaultMLSID);
            }
            // An empty property type name lists every subtype, unfiltered by site, used subtypes
            // or MLS.
            if (propertyTypeName != string.Empty)
                BindData(aspControl, PropertyTypeSubtype.List(propertyTypeName, RewriteUrlHelper.SiteID, PropertySubTypesUsed, mlsIdList), "Name", "Name");
            else
                BindData(aspControl, PropertyTypeSubtype.List(), "Name", "Name");
            // The casts assume a DropDownList. The fixed "foreclosure" and "shortsale" items are
            // appended whatever ShowForeclose and ShowShortSale return.
            foreach (System.Web.UI.WebControls.ListItem li in ((System.Web.UI.WebControls.DropDownList)aspControl).Items)
            {
                // The text is built from the value before the value is lowercased. Swapping these
                // two lines would translate lowercased keys.
                li.Text = syriVoResourceManager.GetPropertyTypeString(li.Value);
                li.Value = li.Value.ToLower();
            }
            ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Insert(0, new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "All_Property_Types"), ""));
            ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("PropertyType", "Foreclosure"), "foreclosure"));
            ((System.Web.UI.WebControls.DropDownList)aspControl).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("PropertyType", "ShortSale"), "shortsale"));

        }
        /// <summary>
        /// Single-control form, with no selected-list ID.
        /// </summary>
        protected void BindPropertyStyle(string allPropertyStyleId)
        {
            BindPropertyStyle(allPropertyStyleId, string.Empty);
        }
        /// <summary>
        /// A missing "all" control reaches BindData as null on the single-control path, and nothing
        /// is bound.
        /// </summary>
        protected void BindPropertyStyle(string allPropertyStyleId, string selectedPropertyStyleId)
        {
            System.Web.UI.Control allPropertyStyle = FindControl(allPropertyStyleId);
            // With no selected-list id, styles are bound straight into the single control without
            // a prompt, translation or lowercasing.
            if (!string.IsNullOrEmpty(selectedPropertyStyleId))
            {
                System.Web.UI.Control selectedPropertyStyle = FindControl(selectedPropertyStyleId);
                // The two-list form is bound only when the "all" control is a ListBox.
                if (allPropertyStyle is System.Web.UI.WebControls.ListBox)
                    BindPropertyStyle(allPropertyStyle, selectedPropertyStyle);
            }
            else
            {
                BindData(allPropertyStyle, PropertyStyle.List<PropertyStyle>(null, RewriteUrlHelper.SiteID, PropertyStyleUsed, RewriteUrlHelper.PageID), "Name", "Name");
            }
        }
        /// <summary>
        /// Fills the available-styles ListBox and resets the selected-styles ListBox to its
        /// All_Property_Style placeholder. The Please_select_PropertyStyle prompt is inserted
        /// before the loop, so its text is also passed through the PropertyStyle resource lookup.
        /// </summary>
        protected void BindPropertyStyle(System.Web.UI.Control allPropertyStyle, System.Web.UI.Control selectedPropertyStyle)
        {
            BindData(allPropertyStyle, PropertyStyle.List<PropertyStyle>(null, RewriteUrlHelper.SiteID, PropertyStyleUsed, RewriteUrlHelper.PageID), "Name", "Name");
            ((System.Web.UI.WebControls.ListBox)allPropertyStyle).Items.Insert(0, new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "Please_select_PropertyStyle"), ""));
            foreach (System.Web.UI.WebControls.ListItem li in ((System.Web.UI.WebControls.ListBox)allPropertyStyle).Items)
            {
                // The value is lowercased from the stored name, and the text is translated from
                // the same name under the PropertyStyle category.
                li.Value = li.Value.ToLower();
                li.Text = syriVoResourceManager.GetString("PropertyStyle", li.Text);
            }
            ((System.Web.UI.WebControls.ListBox)allPropertyStyle).SelectedIndex = 0;
            ((System.Web.UI.WebControls.ListBox)selectedPropertyStyle).Items.Clear();
            ((System.Web.UI.WebControls.ListBox)selectedPropertyStyle).Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "All_Property_Style"), ""));
        }
        /// <summary>
        /// Does nothing unless both IDs resolve to ListBoxes.
        /// </summary>
        protected void AddPropertyStyle(string fromId, string toId)
        {
            System.Web.UI.Control LBAll = FindControl(fromId);
            System.Web.UI.Control LBSelected = FindControl(toId);
            if (LBAll != null && LBAll is System.Web.UI.WebControls.ListBox
            && LBSelected != null && LBSelected is System.Web.UI.WebControls.ListBox)
                AddPropertyStyle((System.Web.UI.WebControls.ListBox)LBAll, (System.Web.UI.WebControls.ListBox)LBSelected);
        }
        /// <summary>
        /// The source list keeps the added items, as in AddTowns.
        /// </summary>
        public static void AddPropertyStyle(System.Web.UI.WebControls.ListBox from, System.Web.UI.WebControls.ListBox to)
        {
            foreach (System.Web.UI.WebControls.ListItem li in from.Items)
            {
                // Same rules as AddTowns: no duplicates, the empty-valued placeholder is removed,
                // and the moved item arrives unselected.
                if (li.Selected && to.Items.IndexOf(li) < 0)
                {
                    if (to.Items.FindByValue("") != null)
                        to.Items.Remove(to.Items.FindByValue(""));
                    li.Selected = false;
                    to.Items.Add(li);
                }
            }
        }
        /// <summary>
        /// Does nothing unless the ID resolves to a ListBox.
        /// </summary>
        protected void RemovePropertyStyle(string fromId)
        {
            System.Web.UI.Control LBSelected = FindControl(fromId);
            if (LBSelected != null && LBSelected is System.Web.UI.WebControls.ListBox)
                RemovePropertyStyle((System.Web.UI.WebControls.ListBox)LBSelected);
        }
        /// <summary>
        /// Removes the first selected style. With nothing selected, the list is unchanged.
        /// </summary>
        public static void RemovePropertyStyle(System.Web.UI.WebControls.ListBox from)
        {
            from.Items.Remove(from.SelectedItem);
            // Emptying the list restores the "All_Property_Style" placeholder.
            if (from.Items.Count == 0)
                from.Items.Add(new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Listing", "All_Property_Style"), ""));
        }
        /// <summary>
        /// Does nothing when no control has this ID.
        /// </summary>
        protected void BindSchools(string aspControlId)
        {
            System.Web.UI.Control control = FindControl(aspControlId);
            if (control != null)
                BindSchools(control);
        }
        /// <summary>
        /// Works for any control type that BindData handles. Other types are left unbound.
        /// </summary>
        protected void BindSchools(System.Web.UI.Control aspControl)
        {
            // Schools show the community name and use the numeric Id as the value, not a
            // lowercased name.
            BindData(aspControl, Community.List<Community>(), "CommunityName", "Id");
        }

        /// <summary>
        /// Binds any supported control with the same source and field names. The type checks are
        /// separate ifs rather than else-ifs, so every branch that matches runs. Null and
        /// unsupported controls fall through all of them untouched.
        /// </summary>
        protected static void BindData(System.Web.UI.Control control, object dataSource, string dataTextField, string dataValueField)
        {
            if (control is System.Web.UI.WebControls.DropDownList)
            {
                ((System.Web.UI.WebControls.DropDownList)control).DataSource = dataSource;
                ((System.Web.UI.WebControls.DropDownList)control).DataTextField = dataTextField;
                ((System.Web.UI.WebControls.DropDownList)control).DataValueField = dataValueField;
                ((System.Web.UI.WebControls.DropDownList)control).DataBind();
            }
            if (control is System.Web.UI.WebControls.ListBox)
            {
                ((System.Web.UI.WebControls.ListBox)control).DataSource = dataSource;
                ((System.Web.UI.WebControls.ListBox)control).DataTextField = dataTextField;
                ((System.Web.UI.WebControls.ListBox)control).DataValueField = dataValueField;
                ((System.Web.UI.WebControls.ListBox)control).DataBind();
            }
            
            // A Repeater binds with its templates and ignores the text and value field names.
            if (control is System.Web.UI.WebControls.Repeater)
            {
                ((System.Web.UI.WebControls.Repeater)control).DataSource = dataSource;
                ((System.Web.UI.WebControls.Repeater)control).DataBind();
            }
            // When no value has been chosen yet, the first repeater item becomes the selection.
            // ChangePropertyType sets a value first, so its choice is kept across a rebind.
            if (control is RepeaterSelectedItem)
            {
                ((System.Web.UI.WebControls.Repeater)control).DataSource = dataSource;
                ((System.Web.UI.Control)control).DataBind();
                if (((RepeaterSelectedItem)control).SelectedValue==null)
                ((RepeaterSelectedItem)control).SelectedValue = UrlFunctions.GetRepeaterItemValue((RepeaterSelectedItem)control, 0);
            }
        }
        /// <summary>
        /// Does nothing unless the ID resolves to a RepeaterSelectedItem.
        /// </summary>
        public void ChangePropertyType(string aspControl, object value)
        {
            System.Web.UI.Control control = FindControl(aspControl);
            if (control != null && control is RepeaterSelectedItem)
            {
                    ChangePropertyType(control, value);
            }
        }

        /// <summary>
        /// The value must not be null, because each later step uses value.ToString(). For example,
        /// "ForRent" rebinds subtypes for that type, switches on the rental rows and binds prices
        /// with step 500. The fixed control IDs mean that a form missing ddlPropertySubTypes or
        /// ddlPrices simply skips those steps.
        /// </summary>
        public void ChangePropertyType(System.Web.UI.Control aspControl, object value)
        {
            ((RepeaterSelectedItem)aspControl).SelectedIndex = UrlFunctions.GetRepeaterSelectedindex((RepeaterSelectedItem)aspControl, value);
            ((RepeaterSelectedItem)aspControl).SelectedValue = value;
            BindPropertyTypes(((RepeaterSelectedItem)aspControl));
            // The control IDs used here must match the markup. Missing controls are skipped
            // silently.
            BindPropertySubTypes("ddlPropertySubTypes", value.ToString());
            UpdateShowHide(value.ToString());
            BindPrices("ddlPrices", value.ToString());
            SelectedPropertyType = value.ToString();
            // Panels are refreshed last so that an asynchronous postback renders the new
            // visibility and lists.
            UpdatePanels();
        }
        /// <summary>
        /// Each branch sets its own rows explicitly, so switching between the three types never
        /// leaves rows from the previous type showing.
        /// </summary>
        protected void UpdateShowHide(string propertyType)
        {
            // Matching is exact and case-sensitive after trimming: "Commercial", "ForSale" and
            // "ForRent". Any other value leaves every control as it was.
            switch (propertyType.Trim())
            {
                // Commercial hides every residential and rental feature row, then shows square
                // footage, sale type, business type and parking.
                case "Commercial":
                    HideControls("Beds");
                    HideControls("Baths");
                    HideControls("PropertyStyle");
                    HideControls("WaterFront");
                    HideControls("WaterView");
                    HideControls("Schools");
                    HideControls("NewConstr");
                    HideControls("AdultCommunity");
                    HideControls("Pool");
                    HideControls("CulDeSac");
                    HideControls("Garage");
                    HideControls("Basement");
                    HideControls("EatInKitchen");
                    HideControls("CentralAir");
                    HideControls("CentralAirType");
                    HideControls("Pets");
                    HideControls("Furnished");
                    HideControls("Smoking");
                    HideControls("PrivateEntrance");
                    HideControls("WoodFloors");
                    HideControls("GasType");
                    HideControls("Heat");
                    HideControls("HeatType");

                    HideControls("RentalType");
                    HideControls("OpenHouses");
                    HideControls("HandicapAccess");
                    HideControls("DockingRights");
                    HideControls("BeachRights");
                    HideControls("Dogs");
                    HideControls("NoDogs");
                    HideControls("Cats");
                    HideControls("NoCats");
                    HideControls("NoRestrictions");
                    HideControls("PetsRestrictions");

                    // The foreclosure and short-sale rows appear only when both settings are true.
                    if (ShowForeclose && ShowShortSale)
                    {
                        ShowControls("IsForeclose");
                        ShowControls("IsShortSale");
                    }
                    else
                    {
                        HideControls("IsForeclose");
                        HideControls("IsShortSale");
                    }
                    // "On", in any case, shows the row. Any other value hides it.
                    if (ShowSaleOrRent.Equals("On", StringComparison.CurrentCultureIgnoreCase))
                        ShowControls("SaleOrRent");
                    else
                        HideControls("SaleOrRent");
                    // MultipleTownSearch follows EnableMultipleTownSearch in all three branches.
                    if (EnableMultipleTownSearch)
                        ShowControls("MultipleTownSearch");
                    else
                        HideControls("MultipleTownSearch");
                    ShowControls("SqFt");
                    ShowControls("TypeSale");
                    ShowControls("BusinessType");
                    ShowControls("ParkingSpaces");
                    break;
                // ForSale shows the residential feature rows and hides the commercial-only and
                // rental-only rows. Unlike Commercial, the SaleOrRent row is always hidden here.
                case "ForSale":
                    if (ShowForeclose && ShowShortSale)
                    {
                        ShowControls("IsForeclose");
                        ShowControls("IsShortSale");
                    }
                    else
                    {
                        HideControls("IsForeclose");
                        HideControls("IsShortSale");
                    }
                    if (EnableMultipleTownSearch)
                        ShowControls("MultipleTownSearch");
                    else
                        HideControls("MultipleTownSearch");
                    ShowControls("Beds");
                    ShowControls("Baths");
                    ShowControls("PropertyStyle");
                    ShowControls("WaterFront");
                    ShowControls("WaterView");
                    ShowControls("Schools");
                    ShowControls("NewConstr");
                    ShowControls("AdultCommunity");
                    ShowControls("Pool");
                    ShowControls("CulDeSac");
                    ShowControls("Garage");
                    ShowControls("Basement");
                    ShowControls("EatInKitchen");
                    ShowControls("CentralAir");
                    ShowControls("CentralAirType");
                    ShowControls("OpenHouses");
                    ShowControls("HandicapAccess");
                    ShowControls("DockingRights");
                    ShowControls("BeachRights");
                    ShowControls("Pets");
                    HideControls("RentalType");
                    HideControls("SaleOrRent");
                    HideControls("TypeSale");
                    HideControls("BusinessType");
                    HideControls("SqFt");
                    HideControls("ParkingSpaces");
                    HideControls("Furnished");
                    HideControls("Smoking");
                    HideControls("PrivateEntrance");
                    HideControls("WoodFloors");
                    HideControls("GasType");
                    HideControls("Heat");
                    HideControls("HeatType");
                    HideControls("Dogs");
                    HideControls("NoDogs");
                    HideControls("Cats");
                    HideControls("NoCats");
                    HideControls("NoRestrictions");
                    HideControls("PetsRestrictions");
                    break;
                // ForRent shows the residential rows plus rental details such as furnishing,
                // smoking, heating, gas and pet rules. It hides the sale and commercial rows.
                case "ForRent":
                    ShowControls("Beds");
                    ShowControls("Baths");
                    ShowControls("PropertyStyle");
                    ShowControls("WaterFront");
                    ShowControls("WaterView");
                    ShowControls("Schools");
                    ShowControls("RentalType");

                    ShowControls("Pets");

                    ShowControls("Furnished");
                    ShowControls("Smoking");
                    ShowControls("PrivateEntrance");
                    ShowControls("WoodFloors");
                    ShowControls("GasType");
                    ShowControls("Heat");
                    ShowControls("HeatType");
                    ShowControls("Pool");
                    ShowControls("HandicapAccess");
                    ShowControls("DockingRights");
                    ShowControls("BeachRights");
                    ShowControls("Dogs");
                    ShowControls("NoDogs");
                    ShowControls("Cats");
                    ShowControls("NoCats");
                    ShowControls("NoRestrictions");
                    ShowControls("PetsRestrictions");

                    // Rentals never show the foreclosure and short-sale rows, whatever the
                    // settings say.
                    HideControls("IsForeclose");
                    HideControls("IsShortSale");
                    HideControls("SaleOrRent");
                    HideControls("TypeSale");
                    HideControls("BusinessType");
                    HideControls("SqFt");
                    HideControls("ParkingSpaces");
                    HideControls("NewConstr");
                    HideControls("AdultCommunity");
                    HideControls("CulDeSac");
                    HideControls("Garage");
                    HideControls("Basement");
                    HideControls("EatInKitchen");
                    HideControls("CentralAir");
                    HideControls("CentralAirType");
                    HideControls("OpenHouses");
                    if (EnableMultipleTownSearch)
                        ShowControls("MultipleTownSearch");
                    else
                        HideControls("MultipleTownSearch");
                    break;

            }
        }
        /// <summary>
        /// Each ID must be an UpdatePanel if present, because the cast in UpdatePanel(string) is
        /// unchecked.
        /// </summary>
        protected void UpdatePanels()
        {
            // Each missing panel is skipped, so forms without, say, upSqFt still refresh the
            // others.
            UpdatePanel("upAdvancedAmenities");
            UpdatePanel("upAdvancedOptions");
            UpdatePanel("upProperty");
            UpdatePanel("upLocation");
            UpdatePanel("upSaleOrRent");
            UpdatePanel("upBeds");
            UpdatePanel("upBaths");
            UpdatePanel("upSqFt");
            UpdatePanel("upPropertySubTypes");
            UpdatePanel("upSearch");
        }

        /// <summary>
        /// Calling Update() needs the panel's UpdateMode set to Conditional. ASP.NET throws
        /// InvalidOperationException for a panel set to Always.
        /// </summary>
        private void UpdatePanel(string panelId)
        {
            var panel = FindControl(panelId);
            if (panel != null)
                ((System.Web.UI.UpdatePanel)panel).Update();
        }

        /// <summary>
        /// Dispatches on the control type to one of three lookup binders, and a missing ID is
        /// ignored. Each binder hides the matching li row when the lookup returns nothing.
        /// </summary>
        private void BindDropDownFromAux<T>(string resourceType, string ddlToBindTo) where T : Data.Entities.Aux
        {
            var control = FindControl(ddlToBindTo);
            if (control != null)
            {
                if (control is System.Web.UI.WebControls.DropDownList)
                    BindDropDownFromAux<T>(resourceType, (System.Web.UI.WebControls.DropDownList)control);
                if (control is System.Web.UI.WebControls.ListBox)
                    BindListBoxFromAux<T>(resourceType, (System.Web.UI.WebControls.ListBox)control);
                if (control is System.Web.UI.WebControls.RadioButtonList)
                    BindRadioButtonListFromAux<T>(resourceType, (System.Web.UI.WebControls.RadioButtonList)control);

            }
        }

        /// <summary>
        /// Items get text translated under resourceType from the Name and the lowercased Name as
        /// value. There is no prompt item, so no radio button is preselected.
        /// </summary>
        private void BindRadioButtonListFromAux<T>(string resourceType, System.Web.UI.WebControls.RadioButtonList ddlToBindTo) where T : Data.Entities.Aux
        {
            IEnumerable<T> lookupValues = (IEnumerable<T>)Aux.List<T>(null, RewriteUrlHelper.SiteID);
            // An empty lookup hides the row. The ID with "ddl" removed names it, for example
            // "ddlGasType" becomes "GasType" and then "liGasType".
            if (lookupValues.Count() == 0)
            {
                HideControls(ddlToBindTo.ID.Replace("ddl", ""));
            }
            else
            {
                ddlToBindTo.Items.Clear();
                ddlToBindTo.Items.AddRange(lookupValues.Select(l => new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString(resourceType, l.Name), l.Name)).ToArray());
                foreach (System.Web.UI.WebControls.ListItem li in ddlToBindTo.Items)
                {
                    li.Value = li.Value.ToLower();
                }
            }
        }
        /// <summary>
        /// ListBox variant with the same rules as the RadioButtonList one: translated text,
        /// lowercased value, no prompt, and the row hidden when the lookup is empty.
        /// </summary>
        private void BindListBoxFromAux<T>(string resourceType, System.Web.UI.WebControls.ListBox ddlToBindTo) where T : Data.Entities.Aux
        {
            IEnumerable<T> lookupValues = (IEnumerable<T>)Aux.List<T>(null, RewriteUrlHelper.SiteID);
            if (lookupValues.Count() == 0)
            {
                HideControls(ddlToBindTo.ID.Replace("ddl", ""));
            }
            else
            {
                ddlToBindTo.Items.Clear();
                ddlToBindTo.Items.AddRange(lookupValues.Select(l => new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString(resourceType, l.Name), l.Name)).ToArray());
                foreach (System.Web.UI.WebControls.ListItem li in ddlToBindTo.Items)
                {
                    li.Value = li.Value.ToLower();
                }
            }
        }
        /// <summary>
        /// DropDownList variant. It adds the school-district county filter and a leading
        /// PleaseSelect prompt.
        /// </summary>
        private void BindDropDownFromAux<T>(string resourceType, System.Web.UI.WebControls.DropDownList ddlToBindTo) where T : Data.Entities.Aux
        {
            var lookupValues = (IEnumerable<T>)ralmeVio.Data.Entities.Aux.List<T>(null, RewriteUrlHelper.SiteID);
            // School districts are limited to children of shared counties, meaning those with a
            // name and no MLS or site id whose name is one of this site's counties.
            if (resourceType == "SchoolDistrict")
            {
                // Collects the ids of counties that have a name and no MlsId or SiteId, and whose
                // name also appears among the counties listed for this site.
                var countiesDS = ralmeVio.Data.Entities.County.List<County>((Aux)null, null).Where(c => !String.IsNullOrEmpty(c.Name) && !c.MlsId.HasValue && !c.SiteId.HasValue && ralmeVio.Data.Entities.County.ListBySite<County>(RewriteUrlHelper.SiteID).Select(t => t.Name).ToList<String>().Contains(c.Name)).Select(c => c.Id).ToList<Int32>();
                // Keeps only the lookup rows whose ParentId is one of those county ids. Rows
                // without a parent are left out of the filtered set.
                var childLookupValueds = lookupValues.Where(l => l.ParentId != null && countiesDS.Select(cId => cId).Contains(l.ParentId.Value)).ToArray();
                // If that filter leaves nothing, the full lookup list is kept instead of hiding
                // the control.
                if (childLookupValueds.Count() > 0)
                    lookupValues = childLookupValueds;
            }
            // This count checks either the filtered array or the original lookup, depending on the
            // branch above.
            if (lookupValues.Count() == 0)
            {
                HideControls(ddlToBindTo.ID.Replace("ddl", ""));
            }
            else
            {
                ddlToBindTo.Items.Clear();
                ddlToBindTo.Items.AddRange(lookupValues.Select(l => new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString(resourceType, l.Name), l.Name)).ToArray());
                foreach (System.Web.UI.WebControls.ListItem li in ddlToBindTo.Items)
                {
                    li.Value = li.Value.ToLower();
                }

                // The prompt has an empty value and is inserted after lowercasing. The ListBox and
                // RadioButtonList variants get no prompt.
                ddlToBindTo.Items.Insert(0, new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Messages", "PleaseSelect"), ""));
            }
        }
        /// <summary>
        /// Only a DropDownList is handled on this MLS-aware path. Other control types and missing
        /// IDs are skipped.
        /// </summary>
        private void BindDropDownFromAuxWithMlsId<T>(string resourceType, string ddlToBindTo, int? mlsId) where T : Data.Entities.Aux
        {
            var control = FindControl(ddlToBindTo);
            if (control != null && control is System.Web.UI.WebControls.DropDownList)
            {
                BindDropDownFromAuxWithMlsId<T>(resourceType, (System.Web.UI.WebControls.DropDownList)control, mlsId);
            }
        }
        /// <summary>
        /// The lookup is narrowed by site and the given MLS id, and no shared-county filter is
        /// applied. An empty result hides the row named after the ID, as in the other lookup
        /// binders.
        /// </summary>
        private void BindDropDownFromAuxWithMlsId<T>(string resourceType, System.Web.UI.WebControls.DropDownList ddlToBindTo, int? mlsId) where T : Data.Entities.Aux
        {
            IEnumerable<T> lookupValues = (IEnumerable<T>)Aux.List<T>(null, RewriteUrlHelper.SiteID, mlsId);
            if (lookupValues.Count() == 0)
            {
                HideControls(ddlToBindTo.ID.Replace("ddl", ""));
            }
            else
            {
                ddlToBindTo.Items.Clear();
                // Values are lowercased inline. A null name is passed through as null.
                ddlToBindTo.Items.AddRange(lookupValues.Select(l => new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString(resourceType, l.Name), (l != null && l.Name != null) ? l.Name.ToLower() : l.Name)).ToArray());
                ddlToBindTo.Items.Insert(0, new System.Web.UI.WebControls.ListItem(syriVoResourceManager.GetString("Messages", "PleaseSelect"), ""));
            }
        }

        /// <summary>
        /// Server event for the county list. It rebuilds the towns with the same IDs BindFields
        /// uses, while ddlMultipleTowns is not rebound here.
        /// </summary>
        protected void ddlCounties_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindTowns("lbAllTowns", "ddlTowns", "ddlCounties");
        }

        /// <summary>
        /// Binds the whole form for one property type. Each binder finds its control by a fixed ID,
        /// so forms that contain only some of the fields still bind the ones present.
        /// </summary>
        protected void BindFields(string propertyType)
        {
            BindPrices("ddlPrices", propertyType);
            // Counties are bound before towns because the town lists read the county selection.
            BindCounties("ddlCounties");
            // If lbAllTowns is a ListBox, ddlTowns acts as its selected list in the two-list
            // picker. Otherwise ddlTowns alone is filled.
            BindTowns("lbAllTowns", "ddlTowns", "ddlCounties");
            // The multiple-town list is bound only when the feature is on and the control exists.
            if (EnableMultipleTownSearch)
            {
                var multyTownControl= FindControl("ddlMultipleTowns");
                if (multyTownControl!=null)
                    BindTowns("lbAllTowns", "ddlMultipleTowns", "ddlCounties");
            }
            
            BindAddedDate("rbAddedDate");
            // In town quick search the same label is used for both the minimum and the maximum.
            if (!IsTownQuichSearh)
            BindDualDL("ddlBaths", 0, 1, 10, syriVoResourceManager.GetString("Listing", "Max Baths"), syriVoResourceManager.GetString("Listing", "Min Baths"));
            else
                BindDualDL("ddlBaths", 0, 1, 10, syriVoResourceManager.GetString("Listing", "Baths"), syriVoResourceManager.GetString("Listing", "Baths"));
            if (!IsTownQuichSearh)
            BindDualDL("ddlBeds", 0, 1, 10, syriVoResourceManager.GetString("Listing", "Max Beds"), syriVoResourceManager.GetString("Listing", "Min Beds"));
            else
                BindDualDL("ddlBeds", 0, 1, 10, syriVoResourceManager.GetString("Listing", "Beds"), syriVoResourceManager.GetString("Listing", "Beds"));
            BindSQFT(this, "ddlSqFt");
            // Lookup lists bind through Aux types. An empty lookup hides its row, so no TypeSale
            // values means "ddlTypeSale" becomes "TypeSale" and liTypeSale is hidden.
            BindDropDownFromAux<SaleRent>("SaleOrRent", "ddlSaleOrRent");
            BindSortBy("ddlSortBy");
            BindSortDirection("ddlSortDirection");
            // Beds, baths and parking all use start 0, step 1 and 10 elements.
            BindDualDL("ddlParkingSpaces", 0, 1, 10, syriVoResourceManager.GetString("Listing", "Max Parking"), syriVoResourceManager.GetString("Listing", "Min Parking"));
            BindDropDownFromAux<TypeSale>("TypeSale", "ddlTypeSale");
            BindDropDownFromAux<BusinessType>("BusinessType", "ddlBusinessType");
            // Both style forms are tried, and only the IDs present in the markup get bound.
            BindPropertyStyle("lbAllPropertyStyles", "lbSelectedPropertyStyles");
            BindPropertyStyle("ddlMultiplePropertyStyles");

            BindDropDownFromAux<RentalType>("RentalType", "ddlRentalType");
            BindDropDownFromAux<CoolingType>("CoolingType", "ddlCentralAirType");
            BindDropDownFromAux<GasType>("GasType", "ddlGasType");
            BindDropDownFromAux<HeatingType>("HeatingType", "ddlHeatType");

            // School districts use the MLS-aware binder with the site's default MLS id. Only a
            // DropDownList is filled there, and the shared-county filter does not apply.
            BindDropDownFromAuxWithMlsId<SchoolDistrict>("SchoolDistrict", "ddlSchoolDistrict", RewriteUrlHelper.DefaultMLSID);
        }
        /// <summary>
        /// Visibility is toggled on the wrapper named "li" + id. A missing wrapper is ignored.
        /// </summary>
        private void HideControls(string controlId)
        { 
            HideControl("li"+controlId);
        
        }
        /// <summary>
        /// Counterpart of HideControls. For example, "Beds" makes liBeds visible.
        /// </summary>
        private void ShowControls(string controlId)
        {
            ShowControl("li" + controlId);
        }
        /// <summary>
        /// FindControl searches this control's naming container, so the li wrapper must be a server
        /// control within it to be found.
        /// </summary>
        private void HideControl(string controlId)
        {
            System.Web.UI.Control control = FindControl(controlId);
            if (control != null)
                control.Visible = false;

        }
        private void ShowControl(string controlId)
        {
            System.Web.UI.Control control = FindControl(controlId);
            if (control != null)
                control.Visible = true;
        }
    }
}
