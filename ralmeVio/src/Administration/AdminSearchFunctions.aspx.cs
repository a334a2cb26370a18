/*
 * Fills and toggles the controls of an admin listing-search form, drawing on site settings, lookup
 * lists and the query string, and serves as an abstract base for admin modules. Most binders come
 * in pairs: one takes a control ID, looks it up with FindControl and skips a missing control, then
 * forwards to one that takes the control itself. BindFields rebinds the price range on every call
 * but binds all other lists only on the first request. UpdateShowHide calls BindFields, then shows
 * or hides groups of controls by ID prefix for the chosen property type and refreshes two update
 * panels. ChangePropertyType runs that chain when the selected type changes, and filters such as
 * TownsUsed live in ViewState so they persist across postbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.Web;
using ralmeVio.CMS;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.Components;
using System.Text.RegularExpressions;

namespace ralmeVio.Administration
{
    /// <summary>
    /// Subclasses supply the markup whose control IDs the binders look up by fixed names such as
    /// ddlPrices, ddlCounties and lbAllTowns. Most lookups tolerate a missing control by testing
    /// the FindControl result for null before binding.
    /// </summary>
    public abstract class AdminSearchFunctions : AdministrationModule
    {
        /// <summary>
        /// Property-type name that selects the rental price steps in BindPrices and the rental
        /// branch of UpdateShowHide. It also forms the site-setting key "ForRentPrices".
        /// </summary>
        public const string PTYPE_RENTAL = "ForRent";
        /// <summary>
        /// Restricts the module to users holding the AdminModuleUsers permission level.
        /// </summary>
        public override ralmeVio.CMS.PermissionLevel Role
        {
            get
            {
                return ralmeVio.CMS.PermissionLevel.AdminModuleUsers;
            }
        }

        /// <summary>
        /// Filter handed to PropertyType.List through PropertTypes. It is kept in ViewState so it
        /// survives postbacks, and it reads as null until something assigns it.
        /// </summary>
        public string PropertyTypesUsed
        {
            get
            {
                if (ViewState["PropertyTypesUsed"] != null)
                    return (string)ViewState["PropertyTypesUsed"];
                else
                    return null;
            }
            set
            {
                ViewState["PropertyTypesUsed"] = value;

            }
        }

        /// <summary>
        /// Stored in ViewState like the other filters. Reading it before any assignment yields
        /// null.
        /// </summary>
        public string DefaultValues
        {
            get
            {
                if (ViewState["DefaultValues"] != null)
                    return (string)ViewState["DefaultValues"];
                else
                    return null;
            }
            set
            {
                ViewState["DefaultValues"] = value;

            }
        }

        /// <summary>
        /// Decides whether foreclosure filters apply. A non-empty site setting "ShowForeclose"
        /// wins: "True" or "false" parse case-insensitively, and other text such as "yes" leaves
        /// the result false because TryParse fails. Only when that setting is empty does it fall
        /// back to the MLS system whose Id equals the site's "MlsId" setting, using its
        /// HasForecloseShortSale flag and reading null as false. An unparsable MlsId, or no system
        /// with that Id, also gives false.
        /// </summary>
        public bool ShowForeclose
        {
            get
            {
                string forClose = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("ShowForeclose");

                bool factClose = false;
                if (!string.IsNullOrEmpty(forClose))
                {
                    bool.TryParse(forClose, out factClose);
                }
                else
                {
                    string mlsId = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID, "MlsId");
                    int id = -1;
                    if (int.TryParse(mlsId, out id))
                    {
                        MlsSystem globalMlsSysytem = MlsSystem.List().Where(m => m.Id == id).FirstOrDefault();
                        if (globalMlsSysytem != null)
                        {
                            factClose = globalMlsSysytem.HasForecloseShortSale.HasValue ? globalMlsSysytem.HasForecloseShortSale.Value : false;
                        }
                    }
                }
                return factClose;
            }
            set
            {
                ViewState["ShowForeclose"] = value;
            }
        }

        /// <summary>
        /// Same rule as ShowForeclose, but keyed on the "ShowShortSale" setting. The MLS fallback
        /// reads the same HasForecloseShortSale flag, so when both settings are empty the two
        /// properties return the same value.
        /// </summary>
        public bool ShowShortSale
        {
            get
            {
                string shortSale = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("ShowShortSale");

                bool factShort = false;
                if (!string.IsNullOrEmpty(shortSale))
                    bool.TryParse(shortSale, out factShort);
                else
                {
                    string mlsId = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID, "MlsId");
                    int id = -1;
                    if (int.TryParse(mlsId, out id))
                    {
                        MlsSystem globalMlsSysytem = MlsSystem.List().Where(m => m.Id == id).FirstOrDefault();
                        if (globalMlsSysytem != null)
                        {
                            factShort = globalMlsSysytem.HasForecloseShortSale.HasValue ? globalMlsSysytem.HasForecloseShortSale.Value : false;
                        }
                    }
                }

                return factShort;
            }
            set
            {
                ViewState["ShowShortSale"] = value;
            }
        }

        /// <summary>
        /// Style filter handed to Aux.List&lt;PropertyStyle&gt; in BindPropertyStyle. It is held in
        /// ViewState and is null until set.
        /// </summary>
        public string PropertyStyleUsed
        {
            get
            {
                if (ViewState["PropertyStyleUsed"] != null)
                    return (string)ViewState["PropertyStyleUsed"];
                else
                    return null;
            }
            set
            {
                ViewState["PropertyStyleUsed"] = value;
            }
        }

        /// <summary>
        /// Static entry point for callers outside the module. It looks the control up under the
        /// given parent and binds only when the control is a DualDropDown; otherwise it does
        /// nothing.
        /// </summary>
        public static void BindPrices(Control parent, string aspControlId, string propertyType)
        {
            Control aspControl = parent.FindControl(aspControlId);
            if (aspControl != null && aspControl is DualDropDown)
                BindPrices((DualDropDown)aspControl, propertyType);
        }

        /// <summary>
        /// The price values come from the site setting named after the property type, for example
        /// "ForSalePrices" or "ForRentPrices". The text format groups digits, so 1500000 shows as
        /// 1,500,000. Rentals use a step of 500 and every other type a step of 50000, both starting
        /// at 0 with 20 elements and a localized "no limit" top entry.
        /// </summary>
        public static void BindPrices(DualDropDown aspControl, string propertyType)
        {
            aspControl.ListOfElements = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID).Key(String.Format("{0}Prices", propertyType));
            aspControl.ElementTextFormat = "{0:###,###,###,###}";

            // The match is exact and case-sensitive, so "forrent" or "Commercial" take the default
            // 50000 step.
            switch (propertyType)
            {
                case PTYPE_RENTAL:
                    BindDualDL(aspControl, 0, 500, 20, syriVoResourceManager.GetString("Listing", "No_Limit"));
                    break;
                default:
                    BindDualDL(aspControl, 0, 50000, 20, syriVoResourceManager.GetString("Listing", "No_Limit"));
                    break;
            }
        }

        /// <summary>
        /// Copies the four range settings onto the control, then rebuilds its child controls.
        /// RecreateControls runs last so the rebuilt lists see all the new values together.
        /// </summary>
        public static void BindDualDL(DualDropDown control, int startValue, int iteration, int elements, String maxValue)
        {
            control.StartValue = startValue;
            control.Iteration = iteration;
            control.Elements = elements;
            control.MaxValue = maxValue;
            control.RecreateControls();
        }

        /// <summary>
        /// Instance shortcut that searches this module's own naming container.
        /// </summary>
        protected void BindPrices(string aspControlId, string propertyType)
        {
            BindPrices(this, aspControlId, propertyType);
        }


        /// <summary>
        /// Ignores IDs that do not resolve to a DualDropDown, so BindFields can name range controls
        /// that a given form lacks.
        /// </summary>
        protected void BindDualDL(string aspControlId, int startValue, int iteration, int elements, string maxValue)
        {
            Control aspControl = FindControl(aspControlId);

            if (aspControl != null && aspControl is DualDropDown)
                BindDualDL((DualDropDown)aspControl, startValue, iteration, elements, maxValue);
        }

        /// <summary>
        /// Forwards to the control overload only when the ID resolves.
        /// </summary>
        protected void BindAddedDate(string aspControlId)
        {
            Control aspControl = FindControl(aspControlId);
            if (aspControl != null)
                BindAddedDate(aspControl);
        }

        /// <summary>
        /// Only a RadioButtonList is filled; other control types are left untouched. Each option's
        /// value is a cutoff date formatted MM-dd-yyyy, taken one, seven and thirty days before the
        /// server's current local time, so the values change from day to day. The last option
        /// carries an empty value, meaning no date limit, and it is preselected.
        /// </summary>
        protected void BindAddedDate(Control aspControl)
        {
            if (aspControl is RadioButtonList)
            {
                ((RadioButtonList)aspControl).Items.Clear();
                ((RadioButtonList)aspControl).Items.Add(new ListItem(syriVoResourceManager.GetString("Listing", "Day"), DateTime.Now.AddDays(-1).ToString("MM-dd-yyyy")));
                ((RadioButtonList)aspControl).Items.Add(new ListItem(syriVoResourceManager.GetString("Listing", "Week"), DateTime.Now.AddDays(-7).ToString("MM-dd-yyyy")));
                ((RadioButtonList)aspControl).Items.Add(new ListItem(syriVoResourceManager.GetString("Listing", "Month"), DateTime.Now.AddDays(-30).ToString("MM-dd-yyyy")));
                ((RadioButtonList)aspControl).Items.Add(new ListItem(syriVoResourceManager.GetString("Listing", "All"), ""));
                ((RadioButtonList)aspControl).SelectedValue = "";
            }
        }

        /// <summary>
        /// Forwards to the control overload only when the ID resolves.
        /// </summary>
        protected void BindSortBy(string aspControlId)
        {
            Control aspControl = FindControl(aspControlId);
            if (aspControl != null)
                BindSortBy(aspControl);
        }

        /// <summary>
        /// Returns the first capture group of a match, or an empty string when either argument is
        /// empty or the pattern does not match. Replace swaps the whole match for group 1, so this
        /// acts as an extractor when the pattern spans the string: "ListingPricingListPrice_Desc"
        /// with "(.*)_.*" gives "ListingPricingListPrice", and with ".*_(.*)" gives "Desc". Both
        /// greedy patterns split at the last underscore, so "A_B_C" yields "A_B" and "C".
        /// </summary>
        private static string GetPattern(string content, string pattern)
        {
            if (!string.IsNullOrEmpty(content) && !string.IsNullOrEmpty(pattern))
            {
                Regex reg = new Regex(pattern);
                if (reg.IsMatch(content))
                    return reg.Replace(content, "$1");
            }
            return string.Empty;
        }

        /// <summary>
        /// The three sort keys are listing field names. The part of the "orderby" query value
        /// before its last underscore preselects one: orderby=AuxCity_Asc selects the Location
        /// entry and expands the surrounding container. With no underscore, the list keeps its
        /// first item, Price. The extracted text must equal one of the three item values, because
        /// DropDownList rejects a SelectedValue that matches no item.
        /// </summary>
        protected void BindSortBy(Control aspControl)
        {
            if (aspControl is DropDownList)
            {
                ((DropDownList)aspControl).Items.Clear();
                ((DropDownList)aspControl).Items.Add(new ListItem(syriVoResourceManager.GetString("Listing", "Price"), "ListingPricingListPrice"));
                ((DropDownList)aspControl).Items.Add(new ListItem(syriVoResourceManager.GetString("Listing", "Location"), "AuxCity"));
                ((DropDownList)aspControl).Items.Add(new ListItem(syriVoResourceManager.GetString("Listing", "Date"), "ListingLastModifiedDate"));
                if (GetPattern(Request.QueryString["orderby"], "(.*)_.*") != string.Empty)
                {
                    ((DropDownList)aspControl).SelectedValue = GetPattern(Request.QueryString["orderby"], "(.*)_.*");
                    UrlFunctions.ExpandContainer(aspControl);
                }
            }
        }

        /// <summary>
        /// Forwards to the control overload only when the ID resolves.
        /// </summary>
        protected void BindSortDirection(string aspControlId)
        {
            Control aspControl = FindControl(aspControlId);
            if (aspControl != null)
                BindSortDirection(aspControl);
        }

        /// <summary>
        /// Offers Asc and Desc. The text after the last underscore in "orderby" picks one of them
        /// and expands the container; without an underscore, Asc is selected. That suffix must
        /// equal one of the two item values to be accepted as the selection.
        /// </summary>
        protected void BindSortDirection(Control aspControl)
        {
            if (aspControl is DropDownList)
            {
                ((DropDownList)aspControl).Items.Clear();
                ((DropDownList)aspControl).Items.Add(new ListItem(syriVoResourceManager.GetString("Listing", "Ascending"), "Asc"));
                ((DropDownList)aspControl).Items.Add(new ListItem(syriVoResourceManager.GetString("Listing", "Descending"), "Desc"));
                if (GetPattern(Request.QueryString["orderby"], ".*_(.*)") != string.Empty)
                {
                    ((DropDownList)aspControl).SelectedValue = GetPattern(Request.QueryString["orderby"], ".*_(.*)");
                    UrlFunctions.ExpandContainer(aspControl);
                }
                else
                {
                    ((DropDownList)aspControl).SelectedValue = "Asc";
                }
            }
        }

        /// <summary>
        /// Forwards to the control overload only when the ID resolves.
        /// </summary>
        protected void BindCounties(string aspControlId)
        {
            Control aspControl = FindControl(aspControlId);
            if (aspControl != null)
            {
                BindCounties(aspControl);
            }
        }
        /// <summary>
        /// Lists every county for the current site, using the name as both text and value, then
        /// puts an "all counties" entry with an empty value first. The cast after binding requires
        /// a DropDownList, although BindData itself would accept any ListControl.
        /// </summary>
        public static void BindCounties(Control aspControl)
        {
            BindData(aspControl,
                Aux.List<County>(null, RewriteUrlHelper.SiteID),
                "Name", "Name");
            ((DropDownList)aspControl).Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Listing", "All_Counties"), ""));
        }

        /// <summary>
        /// Forwards to the state-limited overload only when the ID resolves.
        /// </summary>
        protected void BindCounties(string aspControlId, int StateId)
        {
            Control aspControl = FindControl(aspControlId);
            if (aspControl != null)
                BindCounties(aspControl, StateId);
        }
        /// <summary>
        /// Variant limited to one state's counties. It queries by StateId alone, without the site
        /// ID, and also requires a DropDownList for the inserted "all counties" entry.
        /// </summary>
        protected void BindCounties(Control aspControl, int StateId)
        {
            BindData(aspControl,
                Aux.List<County>(StateId),
                "Name", "Name");
            ((DropDownList)aspControl).Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Listing", "All_Counties"), ""));
        }

        /// <summary>
        /// Chooses the layout by the type of the first control. When it is a ListBox, the form has
        /// an all-towns list plus a selected-towns list; otherwise the second ID is treated as a
        /// single drop-down of towns and the first is ignored.
        /// </summary>
        protected void BindTowns(string allTownsId, string selectedTownsId, string aspCountyId)
        {
            Control allTowns = FindControl(allTownsId);
            Control SelectedTowns = FindControl(selectedTownsId);
            Control aspCounty = FindControl(aspCountyId);

            if (allTowns is ListBox)
                BindTowns(allTowns, SelectedTowns, aspCounty);
            else
                BindTowns(SelectedTowns, aspCounty);
        }

        /// <summary>
        /// Town filter passed to Aux.List&lt;City&gt; only by the two-list layout. It is held in
        /// ViewState and is null until set.
        /// </summary>
        public string TownsUsed
        {
            get
            {
                if (ViewState["TownsUsed"] != null)
                    return (string)ViewState["TownsUsed"];
                else
                    return null;
            }
            set
            {
                ViewState["TownsUsed"] = value;
            }
        }
        /// <summary>
        /// When the county control is a DropDownList with a non-empty selection, towns come from
        /// that county, found by name within the site; otherwise they come from the whole site.
        /// Both paths apply TownsUsed and the page ID, project to names and drop duplicates.
        /// Deduplication works because anonymous types compare by property values, so two cities
        /// with the same name appear once. Both list controls must be ListBoxes, since they are
        /// cast without checks.
        /// </summary>
        public void BindTowns(Control allTowns, Control SelectedTowns, Control aspCounty)
        {
            IList Towns = null;

            if (aspCounty != null && aspCounty is DropDownList)
                if (((DropDownList)aspCounty).SelectedValue != string.Empty)
                    Towns = Aux.List<City>((Aux)Aux.GetEntityByName<County>(((DropDownList)aspCounty).SelectedValue, RewriteUrlHelper.SiteID), RewriteUrlHelper.SiteID, TownsUsed, RewriteUrlHelper.PageID).Select(c => new { Name = c.Name }).Distinct().ToList();

                else
                    Towns = Aux.List<City>(null, RewriteUrlHelper.SiteID, TownsUsed, RewriteUrlHelper.PageID).Select(c => new { Name = c.Name }).Distinct().ToList();
            else
                Towns = Aux.List<City>(null, RewriteUrlHelper.SiteID, TownsUsed, RewriteUrlHelper.PageID).Select(c => new { Name = c.Name }).Distinct().ToList();

            BindData(allTowns,
                Towns,
                "Name", "Name");

            // When no towns exist, an "all towns" entry keeps the list non-empty. A blank first
            // item is then inserted and selected, so the list opens with nothing chosen.
            if (((ListBox)allTowns).Items.Count == 0)
                ((ListBox)allTowns).Items.Add(new ListItem(syriVoResourceManager.GetString("Listing", "All_Towns"), ""));

            ((ListBox)allTowns).Items.Insert(0, new ListItem("", ""));
            ((ListBox)allTowns).SelectedIndex = 0;

            ((ListBox)SelectedTowns).Items.Clear();
            ((ListBox)SelectedTowns).Items.Add(new ListItem(syriVoResourceManager.GetString("Listing", "All_Towns"), ""));
        }

        /// <summary>
        /// Single drop-down variant. It uses the same county rule and name deduplication as the
        /// two-list version, but without TownsUsed or the page ID. The "all towns" entry is added
        /// only when the target is a DropDownList, and BindData ignores a null or non-list target.
        /// </summary>
        protected void BindTowns(Control dlTowns, Control aspCounty)
        {
            if (aspCounty != null && aspCounty is DropDownList)
                if (((DropDownList)aspCounty).SelectedValue != string.Empty)
                    BindData(dlTowns,
                        Aux.List<City>((Aux)Aux.GetEntityByName<County>(((DropDownList)aspCounty).SelectedValue, RewriteUrlHelper.SiteID), RewriteUrlHelper.SiteID)
                        .Select(c => new { Name = c.Name }).Distinct(),
                        "Name", "Name");
                else
                    BindData(dlTowns,
                        Aux.List<City>(null, RewriteUrlHelper.SiteID)
                        .Select(c => new { Name = c.Name }).Distinct(),
                        "Name", "Name");
            else
                BindData(dlTowns,
                    Aux.List<City>(null, RewriteUrlHelper.SiteID)
                    .Select(c => new { Name = c.Name }).Distinct(),
                    "Name", "Name");

            if (dlTowns != null && dlTowns is DropDownList)
                ((DropDownList)dlTowns).Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Listing", "All_Towns"), ""));
        }

        /// <summary>
        /// Prefills the fixed "txtZip" box from the AuxZip query value. An absent key leaves the
        /// box empty.
        /// </summary>
        protected void BindZipCode()
        {
            string txtZipID = "txtZip";
            Control txtZip = FindControl(txtZipID);

            if (txtZip != null && txtZip is TextBox)
            {
                ((TextBox)txtZip).Text = Request.QueryString["AuxZip"];
            }
        }

        /// <summary>
        /// Prefills the fixed "txtOther" box from the OtherRemarks query value, in the same way as
        /// BindZipCode.
        /// </summary>
        protected void BindKeywords()
        {
            string txtKeywordsID = "txtOther";
            Control txtOther = FindControl(txtKeywordsID);

            if (txtOther != null && txtOther is TextBox)
            {
                ((TextBox)txtOther).Text = Request.QueryString["OtherRemarks"];
            }
        }

        /// <summary>
        /// There is no null check here: if the ID is missing, BindData receives null and binds
        /// nothing. The styles are filtered by PropertyStyleUsed and the page ID, with the name
        /// used as both text and value.
        /// </summary>
        protected void BindPropertyStyle(string selectedPropertyStyleId)
        {
            Control selectedPropertyStyle = FindControl(selectedPropertyStyleId);

            BindData(selectedPropertyStyle,
                     Aux.List<PropertyStyle>(null, RewriteUrlHelper.SiteID, PropertyStyleUsed, RewriteUrlHelper.PageID),
              "Name", "Name");
        }

        /// <summary>
        /// Forwards to the virtual control overload only when the ID resolves.
        /// </summary>
        protected void BindPropertyTypes(string aspControlId)
        {
            Control aspControl = FindControl(aspControlId);
            if (aspControl != null)
                BindPropertyTypes(aspControl);
        }

        /// <summary>
        /// Rebuilt from PropertyTypesUsed on every read, so a change to that filter takes effect at
        /// the next bind.
        /// </summary>
        protected List<PropertyType> PropertTypes
        {
            get
            {
                List<PropertyType> propertyTypes = PropertyType.List(PropertyTypesUsed);
                return propertyTypes;
            }
        }

        /// <summary>
        /// Virtual so subclasses can bind property types differently; ChangePropertyType calls it
        /// with a repeater. For list controls, the item text bound from the name is replaced by its
        /// localized form while the value keeps the raw name. An "all property types" entry with an
        /// empty value is then put first and selected.
        /// </summary>
        protected virtual void BindPropertyTypes(Control aspControl)
        {
            BindData(aspControl, PropertTypes, "Name", "Name");
            if (aspControl is ListControl)
            {
                foreach (ListItem item in ((ListControl)aspControl).Items)
                    item.Text = syriVoResourceManager.GetPropertyTypeString(item.Text);
                ((ListControl)aspControl).Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Listing", "All_Property_Types"), ""));
                ((ListControl)aspControl).SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Binds with an empty type name, which leaves a list control holding only the "all" entry.
        /// </summary>
        protected void BindPropertySubTypes(string aspControlId)
{
BindPropertySubTypes(aspControlId, string.Empty);
}

        protected void BindPropertySubTypes(string aspControlId, string propertyTypeName)
        {
            Control aspControl = FindControl(aspControlId);
            if (aspControl != null)
                BindPropertySubTypes(aspControl, propertyTypeName);
        }

        /// <summary>
        /// Collects MLS IDs from the comma-separated "SiteMultipleMlsSystems" setting and skips
        /// entries that are not integers. For example, "3, x,7" gives 3 and 7, because TryParse
        /// allows surrounding spaces. If no IDs remain, the site's default MLS is used.
        /// </summary>
        protected void BindPropertySubTypes(Control aspControl, string propertyTypeName)
        {
            List<int> mlsIds = new List<int>();
            string mlsValues = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("SiteMultipleMlsSystems");
            if (!string.IsNullOrEmpty(mlsValues))
            {
                foreach (string sMlsId in mlsValues.Split(','))
                {
                    int iMlsId;
                    if (int.TryParse(sMlsId, out iMlsId))
                        mlsIds.Add(iMlsId);
                }
            }
            if (mlsIds.Count == 0)
                mlsIds.Add(RewriteUrlHelper.DefaultMLSID);

            // A non-empty type name binds that type's subtypes for the site and the collected MLS
            // systems. An empty name only clears a list control and queries nothing.
            if (propertyTypeName != string.Empty)
                BindData(aspControl, PropertyTypeSubtype.List(propertyTypeName, RewriteUrlHelper.SiteID, null, mlsIds), "Name", "Name");
            else
            {
                if (aspControl is ListControl)
                    ((ListControl)aspControl).Items.Clear();
            }
            // The text is localized from the original value before the value is lowercased, so the
            // lookup sees the stored casing while the submitted value is lower case. An "all"
            // entry with an empty value is then put first and selected.
            if (aspControl is ListControl)
            {
                foreach (ListItem item in ((ListControl)aspControl).Items)
                {
                    item.Text = syriVoResourceManager.GetPropertyTypeString(item.Value);
                    item.Value = item.Value.ToLower();
                }
                ((ListControl)aspControl).Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Listing", "All_Property_Types"), ""));
                ((ListControl)aspControl).SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Binds only when the ID resolves to a DropDownList.
        /// </summary>
        private void BindAgent(string ddlToBindTo)
        {
            Control aspControl = FindControl(ddlToBindTo);
            if (aspControl != null && aspControl is DropDownList)
            {
                BindAgent((DropDownList)aspControl);
            }
        }

        /// <summary>
        /// Lists the site's members that are not offices, ordered by Weight and then by full name.
        /// Each entry shows the name and submits the agent ID. The blank first entry leaves the
        /// agent filter unset by default.
        /// </summary>
        private void BindAgent(DropDownList ddlToBindTo)
        {
            var contactAgents = MemberSite.SiteMembers(SiteId)
                .Where(ms => !ms.IsOffice)
                .OrderBy(ms => ms.Weight)
                .ThenBy(ms => ms.FullName);

            ddlToBindTo.Items.Clear();
            ddlToBindTo.Items.AddRange(
                contactAgents.Select(l => new ListItem(l.FullName, l.AgentId.ToString())).ToArray());
            ddlToBindTo.Items.Insert(0, new ListItem("", ""));
        }

        /// <summary>
        /// Forwards to the control overload only when the ID resolves.
        /// </summary>
        protected void BindSchools(string aspControlId)
        {
            Control aspControl = FindControl(aspControlId);
            if (aspControl != null)
                BindSchools(aspControl);
        }

        /// <summary>
        /// Binds communities, showing CommunityName and submitting Id. No "all" entry is added.
        /// </summary>
        protected void BindSchools(Control aspControl)
        {
            BindData(aspControl, ralmeVio.Data.Entities.Community.List<ralmeVio.Data.Entities.Community>(), "CommunityName", "Id");
        }
        /// <summary>
        /// Binds any list control, Repeater or RepeaterSelectedItem, and ignores other types,
        /// including null. List controls are cleared before binding, so earlier items such as
        /// inserted placeholders do not remain. For a RepeaterSelectedItem still without a
        /// selection after binding, the value of its first item becomes the selection. Callers that
        /// want a different choice set SelectedValue before binding, as ChangePropertyType does.
        /// </summary>
        public static void BindData(Control control, object dataSource, string dataTextValue, string dataValueField)
        {
            if (control is ListControl)
            {
                ((ListControl)control).Items.Clear();
                ((ListControl)control).DataSource = dataSource;
                ((ListControl)control).DataTextField = dataTextValue;
                ((ListControl)control).DataValueField = dataValueField;
                ((ListControl)control).DataBind();
            }
            if (control is Repeater)
            {
                ((Repeater)control).DataSource = dataSource;
                ((Repeater)control).DataBind();
            }
            if (control is RepeaterSelectedItem)
            {
                ((Repeater)(RepeaterSelectedItem)control).DataSource = dataSource;
                ((RepeaterSelectedItem)control).DataBind();
                if (((RepeaterSelectedItem)control).SelectedValue == null)
                    ((RepeaterSelectedItem)control).SelectedValue = UrlFunctions.GetRepeaterItemValue((RepeaterSelectedItem)control, 0);
            }
        }

        /// <summary>
        /// Acts only when the ID resolves to a RepeaterSelectedItem.
        /// </summary>
        public void ChangePropertyType(string aspControl, object value)
        {
            Control aspRepeater = FindControl(aspControl);
            if (aspRepeater != null && aspRepeater is RepeaterSelectedItem)
            {
                ChangePropertyType(aspRepeater, value);
            }
        }

        /// <summary>
        /// Marks the chosen type in the repeater first, by index and by value, so the rebind in
        /// BindPropertyTypes keeps it instead of falling back to the first item. The
        /// "ddlPropertySubTypes" list is then rebound for that type, and UpdateShowHide switches
        /// the form's fields. The value must not be null, since its ToString is used, and the
        /// control must be a RepeaterSelectedItem because it is cast without a check.
        /// </summary>
        public void ChangePropertyType(Control aspControl, object value)
        {
            ((RepeaterSelectedItem)aspControl).SelectedIndex = UrlFunctions.GetRepeaterSelectedindex((RepeaterSelectedItem)aspControl, value);
            ((RepeaterSelectedItem)aspControl).SelectedValue = value;
            BindPropertyTypes((RepeaterSelectedItem)aspControl);
            BindPropertySubTypes("ddlPropertySubTypes", value.ToString());
            UpdateShowHide(value.ToString());
        }

        /// <summary>
        /// Matches the trimmed type name exactly and case-sensitively against "Commercial",
        /// "ForSale" and the rental name; anything else is bound as "ForSale". Every branch binds
        /// fields first, then shows or hides groups. Hiding also clears each hidden control's
        /// value, so a hidden filter keeps nothing from an earlier type. The foreclosure and
        /// short-sale row appears only when both ShowForeclose and ShowShortSale are true, and
        /// never for rentals.
        /// </summary>
        protected void UpdateShowHide(string propertyType)
        {
            switch (propertyType.Trim())
            {
                // Commercial hides residential and rental amenities, and shows square footage,
                // parking and the sale-or-rent, sale-type and business-type selectors.
                case "Commercial":
                    BindFields(propertyType);
                    HideControls("Beds");
                    HideControls("Baths");
                    HideControls("PropertyStyle");
                    HideControls("Style");
                    HideControls("WaterFront");
                    HideControls("WaterFrontDesc");
                    HideControls("WaterView");
                    HideControls("Schools");
                    HideControls("NewConstr");
                    HideControls("NewConstruction");
                    HideControls("AdultCommunity");
                    HideControls("Pool");
                    HideControls("CulDeSac");
                    HideControls("Garage");
                    HideControls("GarageType");
                    HideControls("Basement");
                    HideControls("EatInKitchen");
                    HideControls("CentralAir");
                    HideControls("AC");
                    HideControls("CentralAirType");
                    HideControls("Furnished");
                    HideControls("Smoking");
                    HideControls("PrivateEntrance");
                    HideControls("WoodFloors");
                    HideControls("GasType");
                    HideControls("Heat");
                    HideControls("HeatType");
                    HideControls("RentalType");
                    HideControls("Pets");
                    HideControls("Dogs");
                    HideControls("NoDogs");
                    HideControls("Cats");
                    HideControls("NoCats");
                    HideControls("NoRestrictions");
                    HideControls("PetsRestrictions");
                    HideControl("pnlLocationFeatures");
                    HideControls("StyleLabel");
                    HideControls("NumFam");
                    HideControls("NumFamLabel");
                    HideControls("DetAtt");
                    HideControls("LayoutTab");
                    HideControl("trAppliances");
                    HideControl("trAppliancesLabel");
                    HideControls("Fireplace");
                    HideControls("SchoolDistrict");

                    if (ShowForeclose && ShowShortSale)
                        ShowControl("trForecloseShortSale");
                    else
                        HideControl("trForecloseShortSale");
                    ShowControls("SqFt");
                    ShowControl("trBusiness");
                    ShowControl("trSaleOrRent");
                    ShowControl("ddlSaleOrRent");
                    ShowControl("ddlTypeSale");
                    ShowControl("ddlBusinessType");
                    ShowControls("ParkingSpaces");
                    break;

                // Sale listings show residential amenities and hide the commercial selectors and
                // the rental-only and pet controls.
                case "ForSale":
                    BindFields(propertyType);
                    ShowControls("Beds");
                    ShowControls("Baths");
                    ShowControls("PropertyStyle");
                    ShowControls("Style");
                    ShowControls("WaterFront");
                    ShowControls("WaterFrontDesc");
                    ShowControls("WaterView");
                    ShowControls("Schools");
                    ShowControls("NewConstr");
                    ShowControls("NewConstruction");
                    ShowControls("AdultCommunity");
                    ShowControls("Pool");
                    ShowControls("CulDeSac");
                    ShowControls("Garage");
                    ShowControls("GarageType");
                    ShowControls("Basement");
                    ShowControls("EatInKitchen");
                    ShowControls("CentralAir");
                    ShowControls("AC");
                    ShowControls("CentralAirType");
                    ShowControl("pnlLocationFeatures");
                    ShowControls("StyleLabel");
                    ShowControls("NumFam");
                    ShowControls("NumFamLabel");
                    ShowControls("DetAtt");
                    ShowControls("LayoutTab");
                    ShowControl("trAppliances");
                    ShowControl("trAppliancesLabel");
                    ShowControls("Fireplace");
                    ShowControls("SchoolDistrict");

                    if (ShowForeclose && ShowShortSale)
                        ShowControl("trForecloseShortSale");
                    else
                        HideControl("trForecloseShortSale");
                    HideControl("trSaleOrRent");
                    HideControl("ddlSaleOrRent");
                    HideControl("trBusiness");
                    HideControl("ddlTypeSale");
                    HideControl("ddlBusinessType");
                    HideControls("RentalType");
                    HideControls("SqFt");
                    HideControls("ParkingSpaces");
                    HideControls("Furnished");
                    HideControls("Smoking");
                    HideControls("PrivateEntrance");
                    HideControls("WoodFloors");
                    HideControls("GasType");
                    HideControls("Heat");
                    HideControls("HeatType");
                    HideControls("Pets");
                    HideControls("Dogs");
                    HideControls("NoDogs");
                    HideControls("Cats");
                    HideControls("NoCats");
                    HideControls("NoRestrictions");
                    HideControls("PetsRestrictions");
                    HideControls("Sqft");
                    break;
                // Rentals show rental details such as furnishing, smoking, heating and pets. They
                // hide the construction, garage, basement and cooling groups, and always hide the
                // foreclosure row.
                case PTYPE_RENTAL:
                    BindFields(propertyType);
                    ShowControls("Beds");
                    ShowControls("Baths");
                    ShowControls("PropertyStyle");
                    ShowControls("Style");
                    ShowControls("WaterFront");
                    ShowControls("WaterFrontDesc");
                    ShowControls("WaterView");
                    ShowControls("Schools");
                    ShowControls("RentalType");
                    ShowControls("Furnished");
                    ShowControls("Smoking");
                    ShowControls("PrivateEntrance");
                    ShowControls("WoodFloors");
                    ShowControls("GasType");
                    ShowControls("Heat");
                    ShowControls("HeatType");
                    ShowControls("Pool");
                    ShowControls("Pets");
                    ShowControls("Dogs");
                    ShowControls("NoDogs");
                    ShowControls("Cats");
                    ShowControls("NoCats");
                    ShowControls("NoRestrictions");
                    ShowControls("PetsRestrictions");
                    ShowControl("pnlLocationFeatures");
                    ShowControls("StyleLabel");
                    ShowControls("NumFam");
                    ShowControls("NumFamLabel");
                    ShowControls("DetAtt");
                    ShowControls("LayoutTab");
                    ShowControl("trAppliances");
                    ShowControl("trAppliancesLabel");
                    ShowControls("Fireplace");
                    ShowControls("SchoolDistrict");
                    HideControl("trSaleOrRent");
                    HideControl("ddlSaleOrRent");
                    HideControl("trBusiness");
                    HideControl("ddlTypeSale");
                    HideControl("ddlBusinessType");
                    HideControls("SqFt");
                    HideControls("ParkingSpaces");
                    HideControls("NewConstr");
                    HideControls("NewConstruction");
                    HideControls("AdultCommunity");
                    HideControls("CulDeSac");
                    HideControls("Garage");
                    HideControls("GarageType");
                    HideControls("Basement");
                    HideControls("EatInKitchen");
                    HideControls("CentralAir");
                    HideControls("AC");
                    HideControls("CentralAirType");
                    HideControl("trForecloseShortSale");
                    HideControls("SqFt");
                    break;
                // Unknown or empty types use the sale price steps and a layout close to ForSale,
                // except that the pet controls stay visible.
                default:
                    BindFields("ForSale");
                    ShowControls("PropertyStyle");
                    ShowControls("Style");
                    ShowControls("Beds");
                    ShowControls("Baths");
                    ShowControls("WaterFront");
                    ShowControls("WaterFrontDesc");
                    ShowControls("WaterView");
                    ShowControls("Schools");
                    ShowControls("NewConstr");
                    ShowControls("NewConstruction");
                    ShowControls("AdultCommunity");
                    ShowControls("Pool");
                    ShowControls("CulDeSac");
                    ShowControls("Garage");
                    ShowControls("GarageType");
                    ShowControls("Basement");
                    ShowControls("EatInKitchen");
                    ShowControls("CentralAir");
                    ShowControls("AC");
                    ShowControls("CentralAirType");
                    ShowControls("Pets");
                    ShowControls("Dogs");
                    ShowControls("NoDogs");
                    ShowControls("Cats");
                    ShowControls("NoCats");
                    ShowControls("NoRestrictions");
                    ShowControls("PetsRestrictions");
                    ShowControl("pnlLocationFeatures");
                    ShowControls("StyleLabel");
                    ShowControls("NumFam");
                    ShowControls("NumFamLabel");
                    ShowControls("DetAtt");
                    ShowControls("LayoutTab");
                    ShowControl("trAppliances");
                    ShowControl("trAppliancesLabel");
                    ShowControls("Fireplace");
                    ShowControls("SchoolDistrict");

                    if (ShowForeclose && ShowShortSale)
                        ShowControl("trForecloseShortSale");
                    else
                        HideControl("trForecloseShortSale");
                    HideControl("trSaleOrRent");
                    HideControl("ddlSaleOrRent");
                    HideControls("RentalType");
                    HideControl("trBusiness");
                    HideControl("ddlTypeSale");
                    HideControl("ddlBusinessType");
                    HideControls("SqFt");
                    HideControls("ParkingSpaces");
                    HideControls("Furnished");
                    HideControls("Smoking");
                    HideControls("PrivateEntrance");
                    HideControls("WoodFloors");
                    HideControls("GasType");
                    HideControls("Heat");
                    HideControls("HeatType");
                    break;
            }
            // Both panels are refreshed after the visibility changes, so a partial postback
            // renders the new layout.
            UpdatePanel("upAdvancedAmenities");
            UpdatePanel("upProperty");
        }

        /// <summary>
        /// A control found under this ID must be an UpdatePanel, because it is cast without a
        /// check; an absent panel is skipped.
        /// </summary>
        private void UpdatePanel(string panelId)
        {
            Control ctl = this.FindControl(panelId);
            if (ctl != null)
                ((UpdatePanel)ctl).Update();
        }

        /// <summary>
        /// Dispatches by control type to the drop-down, list-box or radio-list binder. The three
        /// types are separate subclasses of ListControl, so at most one branch runs, and other
        /// types are ignored.
        /// </summary>
        private void BindDropDownFromAux<T>(string resourceType, string ddlToBindTo)
            where T : Aux
        {
            Control aspControl = FindControl(ddlToBindTo);
            if (aspControl != null)
            {
                if (aspControl is DropDownList)
                    BindDropDownFromAux<T>(resourceType, (DropDownList)aspControl);
                if (aspControl is ListBox)
                    BindListBoxFromAux<T>(resourceType, (ListBox)aspControl);
                if (aspControl is RadioButtonList)
                    BindRadioButtonListFromAux<T>(resourceType, (RadioButtonList)aspControl);
            }
        }

        /// <summary>
        /// Binds only when the ID resolves to a DropDownList.
        /// </summary>
        private void BindDropDownFromAuxWithMlsId<T>(string resourceType, string ddlToBindTo, int? mlsId) where T : Aux
        {
            Control aspControl = FindControl(ddlToBindTo);
            if (aspControl != null
                && aspControl is DropDownList)
            {
                BindDropDownFromAuxWithMlsId<T>(resourceType, (DropDownList)aspControl, mlsId);
            }
        }

        /// <summary>
        /// Works like BindDropDownFromAux, but the lookup is also narrowed to the given MLS system.
        /// An empty result hides the whole group, whose stem is the ID with "ddl" removed:
        /// "ddlSchoolDistrict" hides liSchoolDistrict, lblSchoolDistrict, trSchoolDistrict and the
        /// rest. Otherwise each entry's name serves as the value and as the resource key for its
        /// localized text under resourceType. A "please select" entry with an empty value is put
        /// first.
        /// </summary>
        private void BindDropDownFromAuxWithMlsId<T>(string resourceType, DropDownList ddlToBindTo, int? mlsId) where T : Aux
        {
            var context = Aux.List<T>(null, RewriteUrlHelper.SiteID, mlsId);

            if (context.Count() == 0)
            {
                HideControls(ddlToBindTo.ID.Replace("ddl", ""));
            }
            else
            {
                ddlToBindTo.Items.Clear();
                ddlToBindTo.Items.AddRange(
                    context.Select(l =>
                                        new ListItem(
                                            syriVoResourceManager.GetString(resourceType, l.Name),
                                            l.Name)
                    ).ToArray());
                ddlToBindTo.Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Messages", "PleaseSelect"), ""));
            }
        }

        /// <summary>
        /// Applies the same binding to all entries of T for the site, without an MLS filter. An
        /// empty lookup hides the control's group instead of showing an empty list.
        /// </summary>
        private void BindDropDownFromAux<T>(string resourceType, DropDownList ddlToBindTo)
            where T : Aux
        {
            var context = Aux.List<T>(null, RewriteUrlHelper.SiteID);

            if (context.Count() == 0)
            {
                HideControls(ddlToBindTo.ID.Replace("ddl", ""));
            }
            else
            {
                ddlToBindTo.Items.Clear();
                ddlToBindTo.Items.AddRange(
                       context.Select(l =>
                            new ListItem(
                                syriVoResourceManager.GetString(resourceType, l.Name),
                                l.Name)
                        ).ToArray());
                ddlToBindTo.Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Messages", "PleaseSelect"), ""));
            }
        }

        /// <summary>
        /// Radio-list form with no "please select" entry. Values are lowercased after the text is
        /// localized from the original name, so an entry named "Inground" submits "inground". An
        /// empty lookup hides the group by stripping "ddl" from this list's ID.
        /// </summary>
        private void BindRadioButtonListFromAux<T>(string resourceType, RadioButtonList ddlToBindTo)
            where T : Aux
        {
            var context = Aux.List<T>(null, RewriteUrlHelper.SiteID);

            if (context.Count() == 0)
            {
                HideControls(ddlToBindTo.ID.Replace("ddl", ""));
            }
            else
            {
                ddlToBindTo.Items.Clear();
                ddlToBindTo.Items.AddRange(
                       context.Select(l =>
                            new ListItem(
                                syriVoResourceManager.GetString(resourceType, l.Name),
                                l.Name)
                        ).ToArray());
                foreach (ListItem item in ddlToBindTo.Items)
                {
                    item.Value = item.Value.ToLower();
                }
            }
        }

        /// <summary>
        /// List-box form. Like the radio-list binder, it lowercases values after localizing the
        /// text and adds no placeholder.
        /// </summary>
        private void BindListBoxFromAux<T>(string resourceType, ListBox ddlToBindTo)
            where T : Aux
        {
            var context = Aux.List<T>(null, RewriteUrlHelper.SiteID);

            if (context.Count() == 0)
            {
                HideControls(ddlToBindTo.ID.Replace("ddl", ""));
            }
            else
            {
                ddlToBindTo.Items.Clear();
                ddlToBindTo.Items.AddRange(
                       context.Select(l =>
                            new ListItem(
                                syriVoResourceManager.GetString(resourceType, l.Name),
                                l.Name)
                        ).ToArray());
                foreach (ListItem item in ddlToBindTo.Items)
                {
                    item.Value = item.Value.ToLower();
                }
            }
        }

        /// <summary>
        /// Binds only when the ID resolves to a DropDownList.
        /// </summary>
        private void BindYesNo(string ddlToBindTo)
        {
            Control aspControl = FindControl(ddlToBindTo);
            if (aspControl != null && aspControl is DropDownList)
            {
                BindYesNo((DropDownList)aspControl);
            }
        }

        /// <summary>
        /// Fixed three entries: an empty "please select" value first, then "Yes" and "No" as
        /// submitted values with localized text.
        /// </summary>
        private void BindYesNo(DropDownList ddlToBindTo)
        {
            ddlToBindTo.Items.Clear();
            ddlToBindTo.Items.Add(new ListItem(syriVoResourceManager.GetString("Messages", "PleaseSelect"), ""));
            ddlToBindTo.Items.Add(new ListItem(syriVoResourceManager.GetString("YesNo", "Yes"), "Yes"));
            ddlToBindTo.Items.Add(new ListItem(syriVoResourceManager.GetString("YesNo", "No"), "No"));
        }

        /// <summary>
        /// Forwards to the static control overload only when the ID resolves.
        /// </summary>
        protected void BindAvailability(string aspControlId)
        {
            Control aspControl = FindControl(aspControlId);
            if (aspControl != null)
                BindAvailability(aspControl);
        }

        /// <summary>
        /// Fills the list from the ListingStatus enum through Helper.BindEnum, then localizes each
        /// text. The "SubStatusEmpty" entry is matched on its raw text before translation and
        /// removed after the loop, because removing from the collection while foreach walks it
        /// would throw. Unlike BindListingType, no "all" entry is added.
        /// </summary>
        protected static void BindAvailability(Control aspControl)
        {
            if (aspControl is ListControl)
            {
                Helper.BindEnum((ListControl)aspControl, typeof(ListingStatus));
                ListItem removeItem = null;
                foreach (ListItem item in ((ListControl)aspControl).Items)
                {
                    if (item.Text == "SubStatusEmpty")
                        removeItem = item;
                    item.Text = syriVoResourceManager.GetAdminListingString(item.Text);
                }
                if (removeItem != null)
                {
                    ((ListControl)aspControl).Items.Remove(removeItem);
                }
            }
        }

        /// <summary>
        /// Forwards to the static control overload only when the ID resolves.
        /// </summary>
        protected void BindListingType(string aspControlId)
        {
            Control aspControl = FindControl(aspControlId);
            if (aspControl != null)
                BindListingType(aspControl);
        }

        /// <summary>
        /// Fills the list from the ListingType enum and localizes each text. An "all listings"
        /// entry with an empty value is then put first and selected.
        /// </summary>
        protected static void BindListingType(Control aspControl)
        {
            if (aspControl is ListControl)
            {
                Helper.BindEnum((ListControl)aspControl, typeof(ListingType));
                foreach (ListItem item in ((ListControl)aspControl).Items)
                    item.Text = syriVoResourceManager.GetAdminListingString(item.Text);
                ((ListControl)aspControl).Items.Insert(0, new ListItem(syriVoResourceManager.GetString("AdminListing", "AllListings"), ""));
                ((ListControl)aspControl).SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The price range is rebound on every call, including postbacks, because its steps depend
        /// on the property type. Every other list is bound only on the first request, so selections
        /// restored on postback are not wiped by a rebind. Counties are bound before towns because
        /// BindTowns reads the county list's selection.
        /// </summary>
        protected void BindFields(string propertyType)
        {
            BindPrices("ddlPrices", propertyType);

            if (!Page.IsPostBack)
            {
                this.BindCounties("ddlCounties");
                BindTowns("lbAllTowns", "ddlTowns", "ddlCounties");

                BindPropertyStyle("ddlPropertyStyles");

                BindAddedDate("rbAddedDate");

                // Baths and beds use step 1 with 10 elements, and square footage uses step 1000
                // with 20. All three start at 0 and end with a "no limit" entry.
                BindDualDL("ddlBaths", 0, 1, 10, syriVoResourceManager.GetString("Listing", "No_Limit"));
                BindDualDL("ddlBeds", 0, 1, 10, syriVoResourceManager.GetString("Listing", "No_Limit"));
                BindDualDL("ddlSqFt", 0, 1000, 20, syriVoResourceManager.GetString("Listing", "No_Limit"));

                // The sort controls take their initial selection from the "orderby" query value.
                BindSortBy("ddlSortBy");
                BindSortDirection("ddlSortDirection");

                BindDualDL("ddlParkingSpaces", 0, 1, 10, syriVoResourceManager.GetString("Listing", "No_Limit"));

                this.BindAvailability("ddlAvailability");
                this.BindListingType("ddlListingType");

                BindAgent("ddlAgents");

                // Each Aux binder localizes entries under the given resource type, and it hides
                // the matching field group when the lookup for the site is empty.
                BindDropDownFromAux<SaleRent>("SaleOrRent", "ddlSaleOrRent");
                BindDropDownFromAux<TypeSale>("TypeSale", "ddlTypeSale");
                BindDropDownFromAux<BusinessType>("BusinessType", "ddlBusinessType");
                BindDropDownFromAux<PropertyStyle>("PropertyStyle", "ddlPropertyStyle");
                BindDropDownFromAux<BasementType>("BasementType", "ddlBasement");
                BindDropDownFromAux<PoolType>("PoolType", "ddlPool");

                BindDropDownFromAux<County>("YesNo", "ddlRegion");
                BindDropDownFromAux<RentalType>("RentalType", "ddlRentalType");
                BindDropDownFromAux<CoolingType>("CoolingType", "ddlCentralAirType");
                BindDropDownFromAux<GasType>("GasType", "ddlGasType");
                BindDropDownFromAux<HeatingType>("HeatingType", "ddlHeat");

                BindDropDownFromAux<SchoolDistrict>("SchoolDistrict", "ddlSchools");

                BindDropDownFromAux<Carpet>("Carpet", "ddlCarpet");

                BindDropDownFromAux<StreetSfx>("StreetSfx", "ddlStreetSfx");
                BindDropDownFromAux<StreetDir>("StreetDir", "ddlStreetDir");

                BindDropDownFromAux<Zoning>("YesNo", "ddlZoning");

                // Only this school-district list is narrowed to the site's default MLS system.
                BindDropDownFromAuxWithMlsId<SchoolDistrict>("SchoolDistrict", "ddlSchoolDistrict", RewriteUrlHelper.DefaultMLSID);

                BindDropDownFromAux<PropertyStyle>("PropertyStyle", "ddlStyle");
                BindDropDownFromAux<NrOfFamilies>("YesNo", "ddlNrOfFamilies");

                BindDropDownFromAux<DetAtt>("DetAtt", "ddlDetAtt");
                BindYesNo("ddlAlsoForRent");
                BindYesNo("ddlBulkhead");
                BindDropDownFromAux<OpenPrivateOrCMA>("OpenPrivateOrCMA", "ddlOpenPrivateOrCMA");
                BindDropDownFromAux<DiningRoom>("DiningRoom", "ddlDiningRoom");
                BindYesNo("ddlDenFamilyRoom");
                BindYesNo("ddlOffice");
                BindYesNo("ddlAttic");
                BindDropDownFromAux<BasementType>("BasementType", "ddlBasement");
                BindDropDownFromAux<FinishedBsmt>("FinishedBsmt", "ddlFinishedBsmt");
                BindDropDownFromAux<GarageType>("DetAtt", "ddlGarageType");
                BindDropDownFromAux<Driveway>("Driveway", "ddlDriveway");
                BindYesNo("ddlDeck");
                BindYesNo("ddlPatio");
                BindYesNo("ddlPorch");
                BindYesNo("ddlIngroundSprinklers");
                BindDropDownFromAux<PoolType>("PoolType", "ddlPool");
                BindYesNo("ddlTennisCourt");
                BindYesNo("ddlWWCarpet");
                BindYesNo("ddlSkylight");
                BindYesNo("ddlForeclosure");
                BindYesNo("ddlSepHotWaterHeater");
                BindDropDownFromAux<HeatingTypeFuel>("HeatingTypeFuel", "ddlFuel");
                BindDropDownFromAux<CoolingType>("CoolingType", "ddlAC");
                BindDropDownFromAux<Water>("Water", "ddlWater");
                BindDropDownFromAux<Sewer>("Sewer", "ddlSewer");
            }
        }

        /// <summary>
        /// Hides and clears every control of a field group, built from one stem with the prefixes
        /// li, lbl, ddl, tr, sc and chk. For example, "Beds" reaches liBeds, lblBeds, ddlBeds,
        /// trBeds, scBeds and chkBeds. IDs that do not exist are skipped.
        /// </summary>
        private void HideControls(string controlId)
        {
            HideControl("li" + controlId);
            HideControl("lbl" + controlId);
            HideControl("ddl" + controlId);
            HideControl("tr" + controlId);
            HideControl("sc" + controlId);
            HideControl("chk" + controlId);
        }

        /// <summary>
        /// Shows the same six prefixed IDs. Values cleared by an earlier hide are not restored.
        /// </summary>
        private void ShowControls(string controlId)
        {
            ShowControl("li" + controlId);
            ShowControl("lbl" + controlId);
            ShowControl("ddl" + controlId);
            ShowControl("tr" + controlId);
            ShowControl("sc" + controlId);
            ShowControl("chk" + controlId);
        }

        /// <summary>
        /// Sets the control invisible, then clears its value by type. List controls lose their
        /// selection, text boxes are emptied, and check boxes are unchecked, which also covers
        /// radio buttons since they derive from CheckBox. The dual range controls use their own
        /// clear methods.
        /// </summary>
        private void HideControl(string controlId)
        {
            Control aspControl = this.FindControl(controlId);
            if (aspControl != null)
            {
                aspControl.Visible = false;
                if (aspControl is ListControl)
                    ((ListControl)aspControl).ClearSelection();
                else if (aspControl is TextBox)
                    ((TextBox)aspControl).Text = "";
                else if (aspControl is CheckBox)
                    ((CheckBox)aspControl).Checked = false;
                else if (aspControl is DualDropDown)
                    ((DualDropDown)aspControl).ClearSelected();
                else if (aspControl is DualPrice)
                    ((DualPrice)aspControl).ClearValues();
                else if (aspControl is DualDates)
                    ((DualDates)aspControl).ClearValues();
            }
        }
        /// <summary>
        /// Makes the control visible. It renders only if its parent containers are visible as well.
        /// </summary>
        private void ShowControl(string controlId)
        {
            Control aspControl = this.FindControl(controlId);
            if (aspControl != null)
                aspControl.Visible = true;
        }
    }

}
