/*
 * Fills the listing editor's form controls and edits a building's rooms. Lists are filled from Aux
 * lookup entities, yes/no choices, enums, site agents, offices and property subtypes. Most
 * string-id methods find the control with FindControl, check its type and pass it to a private
 * overload that takes the typed control; they do nothing when the control is missing or of another
 * type. Displayed text comes from syriVoResourceManager, keyed by a resource type and the entity
 * name. The room helpers resolve a room type name to an Aux BuildingCategory entity and match
 * rooms on its Id.
 */
namespace ralmeVio.Administration
{
    using ralmeVio.CMS;
    using ralmeVio.CMS.Data.Entities;
    using ralmeVio.Components;
    using ralmeVio.Data;
    using ralmeVio.Data.Entities;
    using ralmeVio.Files;
    using ralmeVio.Web;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public partial class EditListings : AdministrationEditListings
    {
        /// <summary>
        /// True only when the site has an "OverrideMLSId" setting whose value bool.TryParse accepts
        /// as true, such as "True" or "true". A missing setting or a value like "1" or "yes" gives
        /// false. The setting is fetched again on every read; nothing is cached here.
        /// </summary>
        protected bool OverrideOfficeMLSId
        {
            get
            {
                var overrideSetting = Setting.SelSettingBySiteIdSettingsKey(this.SiteId, "OverrideMLSId");

                if (overrideSetting != null)
                {
                    bool overrideValue;
                    if (bool.TryParse(overrideSetting.Value, out overrideValue))
                        return overrideValue;
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Counts the building's rooms whose CategoryId matches the BuildingCategory entity named
        /// roomType. A null or empty roomType counts every room; the lookup on the next line still
        /// runs, but its result is then unused.
        /// </summary>
        private int RoomCount(Building b, string roomType)
        {
            var auxRoomType = Aux.GetEntityByName<Aux>(roomType, AuxType.BuildingCategory);
            if (!String.IsNullOrEmpty(roomType))
                return b.Rooms.Select(r => r).Where(r => r.CategoryId.Equals(auxRoomType.Id)).Count();
            else
                return b.Rooms.Select(r => r).Count();
        }

        /// <summary>
        /// Appends roomsToAdd new rooms that share one category and description; zero or a negative
        /// count adds nothing.
        /// </summary>
        private void AddRoom(Building b, string roomType, string roomDescription, int roomsToAdd)
        {
            var auxRoomType = Aux.GetEntityByName<Aux>(roomType, AuxType.BuildingCategory);

            for (int i = 0; i < roomsToAdd; i++)
            {
                b.Rooms.Add(new Room() { CategoryId = auxRoomType.Id, Description = roomDescription });
            }
        }

        private void ChangeRoomDescription(Building b, string roomType, string roomDescription)
        {
            var auxRoomType = Aux.GetEntityByName<Aux>(roomType, AuxType.BuildingCategory);
            // Take(1) before Single means several matching rooms are allowed and the first one is
            // edited. No matching room makes Single throw InvalidOperationException.
            Room r = b.Rooms.Select(ro => ro).Where(ro => ro.CategoryId.Equals(auxRoomType.Id)).Take(1).Single();
            r.Description = roomDescription;
        }

        /// <summary>
        /// Removes up to roomsToRemove rooms of the named category, or rooms of any category when
        /// roomType is empty. For example, with 3 bedrooms and a request to remove 5, three are
        /// removed and the last two passes find none and skip.
        /// </summary>
        private void RemoveRoom(Building b, string roomType, int roomsToRemove)
        {
            if (!String.IsNullOrEmpty(roomType))
            {
                var auxRoomType = Aux.GetEntityByName<Aux>(roomType, AuxType.BuildingCategory);
                for (int i = 0; i < roomsToRemove; i++)
                {
                    // The count is checked again on each pass so First, which throws on an empty
                    // sequence, only runs when a matching room remains.
                    if (RoomCount(b, roomType) > 0)
                    {
                        Room r = b.Rooms.Select(ro => ro).Where(ro => ro.CategoryId.Equals(auxRoomType.Id)).First();
                        if (r != null)
                            if (r != null)
                            {
                                // Each room is taken out of the building's collection and also
                                // passed to Room.Remove.
                                b.Rooms.Remove(r);
                                Room.Remove(r);
                            }
                    }
                }
            }
            else
            {
                for (int i = 0; i < roomsToRemove; i++)
                {
                    if (b.Rooms.Count() > 0)
                    {
                        Room r = b.Rooms.Select(ro => ro).First();
                        if (r != null)
                            if (r != null)
                            {
                                b.Rooms.Remove(r);
                                Room.Remove(r);
                            }
                    }
                }
            }
        }

        protected void SetControlValue<T>(string controlId, T value)
        {
            // The page is the container Extensions.SetValue searches for controlId.
            Extensions.SetValue<T>(controlId, this, value);
        }

        protected void SetControlValueEnable<TEntity, T>(string controlId, TEntity item, string property, bool enabled)
        {
            // An empty format selects the conversion branch of the overload below.
            SetControlValueEnable<TEntity, T>(controlId, item, property, string.Empty, enabled);
        }

        protected void SetControlValueEnable<TEntity, T>(string controlId, TEntity item, string property, string format, bool enabled)
        {
            // With no format, the property value's string form is converted to T. With a format,
            // string.Format makes a string, which is always set as a string whatever T is.
            object value = item.GetValue(property);

            if (string.IsNullOrEmpty(format))
                Extensions.SetValue<T>(controlId, this, Extensions.Convert<T>(value.ToString()), enabled);
            else
                Extensions.SetValue<string>(controlId, this, string.Format(format, value), enabled);
        }

        protected T GetControlValue<T>(string controlId)
        {
            Control ct = this.FindControl(controlId);
            // A missing control gives default(T), for example 0 for int or null for string, so
            // callers cannot tell "not found" from a real default value.
            if (ct != null)
                return ct.GetValue<T>();
            else
                return default(T);
        }

        /// <summary>
        /// Fills the drop-down with the distinct ShortName of each item's parent region, used as
        /// both text and value. One state is selected outright; more than one makes the sibling
        /// "trState" row visible. For example, items with parents A, A and B give ["A","B"], a
        /// count of 2, and the row is shown. With no states the list is emptied and the row is left
        /// as it was.
        /// </summary>
        public void BindStateFromAux<T>(string resourceType, string ddlToBindTo) where T : Aux
        {
            int stateCount = 0;
            Control c = this.FindControl(ddlToBindTo);
            if ((c != null) && (c is DropDownList))
            {
                var states = Aux.List<T>(null, SiteId);

                var statesList = new List<string>();

                foreach (var v in states)
                {
                    if (v != null)
                        if (v != null)
                            if (v.ParentId != null)
                            {
                                // Items without a ParentId are skipped, as are regions that are
                                // null or lack a ShortName. Contains keeps the first-seen order
                                // and drops duplicates.
                                var region = Aux.GetEntityById((int)v.ParentId);
                                if ((region != null) && (!String.IsNullOrEmpty(region.ShortName)))
                                    if (!statesList.Contains(region.ShortName))
                                        statesList.Add(region.ShortName);
                            }
                }

                stateCount = statesList.Count;

                ((DropDownList)c).Items.Clear();
                ((DropDownList)c).Items.AddRange(statesList.Select((l) => new System.Web.UI.WebControls.ListItem(l.ToString(), l.ToString())).ToArray());

                if (stateCount == 1)
                    ((DropDownList)c).SelectedIndex = 0;

                if (stateCount > 1)
                {
                    // The row is searched for from the drop-down's parent, not from the page.
                    Control t = ((DropDownList)c).Parent.FindControl("trState");
                    if (t != null)
                        t.Visible = true;
                }
            }
        }

        /// <summary>
        /// A DropDownList gets a leading blank item, but a ListBox does not.
        /// </summary>
        public void BindDropDownFromAux<T>(string resourceType, string ddlToBindTo) where T : Aux
        {
            Control c = this.FindControl(ddlToBindTo);
            if ((c != null) && (c is DropDownList))
                BindDropDownFromAux<T>(resourceType, (DropDownList)c);
            if ((c != null) && (c is ListBox))
                BindListBoxFromAux<T>(resourceType, (ListBox)c);
        }

        /// <summary>
        /// Unlike the other overloads, this one reads the site id from RewriteUrlHelper.SiteID
        /// instead of the page's SiteId, and it adds no blank item.
        /// </summary>
        private void BindListBoxFromAux<T>(string resourceType, ListBox ddlToBindTo) where T : Aux
        {
            var names = Aux.List<T>(null, RewriteUrlHelper.SiteID);

            ddlToBindTo.Items.Clear();
            ddlToBindTo.Items.AddRange(names.Select((l) => new System.Web.UI.WebControls.ListItem(
                syriVoResourceManager.GetString(resourceType, l.Name),
                l.Name)).ToArray());
            foreach (ListItem li in ddlToBindTo.Items)
            {
                li.Value = li.Value;
            }
        }

        /// <summary>
        /// Text is localized while the value stays the raw Aux name, so a posted value can be
        /// matched against entity names. The blank first item keeps anything from being selected by
        /// default.
        /// </summary>
        private void BindDropDownFromAux<T>(string resourceType, DropDownList ddlToBindTo) where T : Aux
        {
            var names = Aux.List<T>(null, SiteId);

            ddlToBindTo.Items.Clear();
            ddlToBindTo.Items.AddRange(names.Select((l) => new System.Web.UI.WebControls.ListItem(
                syriVoResourceManager.GetString(resourceType, l.Name),
                l.Name)).ToArray());
            ddlToBindTo.Items.Insert(0, new ListItem("", ""));
        }

        public void BindDropDownFromAux<T>(string resourceType, string ddlToBindTo, int parentId) where T : Aux
        {
            Control c = this.FindControl(ddlToBindTo);
            if ((c != null) && (c is DropDownList))
            {
                BindDropDownFromAux<T>(resourceType, (DropDownList)c, parentId);
            }
        }

        /// <summary>
        /// Filtered by parent only. Text and value are both the localized string, so a posted value
        /// is display text, not the Aux name.
        /// </summary>
        private void BindDropDownFromAux<T>(string resourceType, DropDownList ddlToBindTo, int parentId) where T : Aux
        {
            var names = Aux.List<T>(parentId);

            ddlToBindTo.Items.Clear();
            ddlToBindTo.Items.AddRange(names.Select((l) => new System.Web.UI.WebControls.ListItem(
                syriVoResourceManager.GetString(resourceType, l.Name),
                syriVoResourceManager.GetString(resourceType, l.Name))).ToArray());
            ddlToBindTo.Items.Insert(0, new ListItem("", ""));
        }

        /// <summary>
        /// Same as the parent overload, but filtered by an explicit site id as well.
        /// </summary>
        private void BindDropDownFromAux<T>(string resourceType, DropDownList ddlToBindTo, int parentId, int siteId) where T : Aux
        {
            var names = Aux.List<T>(parentId, siteId);

            ddlToBindTo.Items.Clear();
            ddlToBindTo.Items.AddRange(names.Select((l) => new System.Web.UI.WebControls.ListItem(
                syriVoResourceManager.GetString(resourceType, l.Name),
                syriVoResourceManager.GetString(resourceType, l.Name))).ToArray());
            ddlToBindTo.Items.Insert(0, new ListItem("", ""));
        }

        public void BindCheckboxListFromAux<T>(string resourceType, string chkToBindTo) where T : Aux
        {
            Control c = this.FindControl(chkToBindTo);
            if ((c != null) && (c is CheckBoxList))
            {
                BindCheckboxListFromAux<T>(resourceType, (CheckBoxList)c);
            }
        }

        private void BindCheckboxListFromAux<T>(string resourceType, CheckBoxList chkToBindTo) where T : Aux
        {
            var names = Aux.List<T>(null, SiteId);

            chkToBindTo.Items.Clear();
            // DataSource is bound with no DataTextField or DataValueField set, so ASP.NET gives
            // each item the bound ListItem's ToString as both text and value. That is its
            // localized text.
            chkToBindTo.DataSource = names.Select((l) => new System.Web.UI.WebControls.ListItem(
                syriVoResourceManager.GetString(resourceType, l.Name),
                l.Name)).ToArray();
            chkToBindTo.DataBind();
        }

        public void BindRadioButtonListFromAux<T>(string resourceType, string chkToBindTo, int parentId) where T : Aux
        {
            Control c = this.FindControl(chkToBindTo);
            if ((c != null) && (c is RadioButtonList))
            {
                BindRadioButtonListFromAux<T>(resourceType, (RadioButtonList)c, parentId);
            }
        }

        /// <summary>
        /// Lists the children of parentId. Text is localized and the value is the Aux name.
        /// </summary>
        private void BindRadioButtonListFromAux<T>(string resourceType, RadioButtonList chkToBindTo, int parentId) where T : Aux
        {
            var names = Aux.List<T>(parentId);

            chkToBindTo.Items.Clear();
            chkToBindTo.Items.AddRange(names.Select((l) => new System.Web.UI.WebControls.ListItem(
                syriVoResourceManager.GetString(resourceType, l.Name),
                l.Name)).ToArray());
            // Adds roughly one column per ten items, using integer division: 25 items give 2
            // columns and 39 give 3. With ten or fewer items RepeatColumns is left unchanged.
            if (names.Count() > 10)
                chkToBindTo.RepeatColumns = (names.Count() / 10);
        }

        private void BindYesNo(string ddlToBindTo)
        {
            Control c = this.FindControl(ddlToBindTo);
            if ((c != null) && (c is DropDownList))
            {
                EditListings.BindYesNo((DropDownList)c);
            }
        }

        /// <summary>
        /// The values stay "Yes" and "No" in every language; only the text is localized. The blank
        /// first item means no answer.
        /// </summary>
        private static void BindYesNo(DropDownList ddlToBindTo)
        {
            ddlToBindTo.Items.Clear();
            ddlToBindTo.Items.Add(new ListItem("", ""));
            ddlToBindTo.Items.Add(new ListItem(syriVoResourceManager.GetString("YesNo", "Yes"), "Yes"));
            ddlToBindTo.Items.Add(new ListItem(syriVoResourceManager.GetString("YesNo", "No"), "No"));
        }

        private void BindYes(string ddlToBindTo)
        {
            Control c = this.FindControl(ddlToBindTo);
            if ((c != null) && (c is DropDownList))
            {
                EditListings.BindYes((DropDownList)c);
            }
        }

        /// <summary>
        /// Like BindYesNo but without a "No" entry, so the choices are blank or Yes.
        /// </summary>
        private static void BindYes(DropDownList ddlToBindTo)
        {
            ddlToBindTo.Items.Clear();
            ddlToBindTo.Items.Add(new ListItem("", ""));
            ddlToBindTo.Items.Add(new ListItem(syriVoResourceManager.GetString("YesNo", "Yes"), "Yes"));
        }

        private void BindPropertySubType(string control)
        {
            Control c = this.FindControl(control);
            if ((c != null) && (c is DropDownList))
                BindPropertySubType((DropDownList)c);
        }

        /// <summary>
        /// Fills property subtypes for the site and its MLS systems, with the subtype Id as each
        /// value and localized text.
        /// </summary>
        private void BindPropertySubType(DropDownList control)
        {
            List<int> MlsIDs = new List<int>();

            string siteMls = Setting.SiteSettings(Web.RewriteUrlHelper.SiteID).Key("SiteMultipleMlsSystems");
            IList<PropertySubType> prop;

            //Se uk mls idt e siteit ne settings, nese jo ma i njejt si default, nese ka shton secilin per ni listing
            if (!string.IsNullOrEmpty(siteMls))
            {
                // Parts that fail int.TryParse are skipped. For example, "3,abc,7" gives [3,7],
                // while "abc" gives nothing and the default MLS id is used.
                string[] SiteMlsIDs = siteMls.Split(',');

                foreach (string id in SiteMlsIDs)
                {
                    int mlsId;
                    if (int.TryParse(id, out mlsId))
                        MlsIDs.Add(mlsId);
                }
            }

            if (MlsIDs.Count == 0)
                MlsIDs.Add(Web.RewriteUrlHelper.DefaultMLSID);

            // A new listing (Id 0) has no stored property, so the type comes from the
            // rblListingType query value when present, or else from the current PropType.
            // int.Parse throws when that value is not a number.
            if (CurrentListing.Id.Equals(0))
            {
                //ne rast se ska row ID per listingun
                if (!string.IsNullOrEmpty(Request.QueryString["rblListingType"]))
                    PropType = int.Parse(Request.QueryString["rblListingType"]);

                var pt = Data.Entities.PropertyType.GetByPropertyTypeId(PropType);
                prop = Data.Entities.PropertyTypeSubtype.List(pt.Name, Web.RewriteUrlHelper.SiteID, null, MlsIDs);
            }
            else
            {
                prop = Data.Entities.PropertyTypeSubtype.List(CurrentListing.Property.PropertyType.Name, Web.RewriteUrlHelper.SiteID, null, MlsIDs);
            }

            control.DataTextField = "Name";
            control.DataValueField = "Id";
            control.DataSource = prop;
            control.DataBind();
            // Localizing runs after DataBind because binding sets item text to the raw Name.
            // Localizing changes only the text; values remain subtype Ids.
            foreach (ListItem item in control.Items)
                item.Text = syriVoResourceManager.GetPropertyTypeString(item.Text);
            // The prompt has an empty value, so an empty posted value means no subtype was chosen.
            control.Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Listing", "Please_select"), string.Empty));
        }

        private void BindEnum(string ddlToBindTo, Type enumType)
        {
            Control c = this.FindControl(ddlToBindTo);
            if ((c != null) && (c is DropDownList))
            {
                EditListings.BindEnum((DropDownList)c, enumType);
            }
        }

        private static void BindEnum(DropDownList ddlToBindTo, Type enumType)
        {
            // Each EnumToList entry becomes an item whose text is its Value and whose value is its
            // Key.
            ddlToBindTo.DataSource = enumType.EnumToList();
            ddlToBindTo.DataTextField = "Value";
            ddlToBindTo.DataValueField = "Key";
            ddlToBindTo.DataBind();
        }

        private void InsertItemToDropDown(string ddlToBindTo, int index, ListItem item)
        {
            Control c = this.FindControl(ddlToBindTo);
            if ((c != null) && (c is DropDownList))
            {
                ((DropDownList)c).Items.Insert(index, item);
            }
        }

        private void BindAgent(string ddlToBindTo)
        {
            Control c = this.FindControl(ddlToBindTo);
            if ((c != null) && (c is DropDownList))
            {
                BindAgent((DropDownList)c);
            }
        }

        private void BindAgent(DropDownList ddlToBindTo)
        {
            // Lists the site's members who are not offices, ordered by Weight and then by
            // FullName. The value is the AgentId and a blank first item is added.
            var members = MemberSite.SiteMembers(SiteId).Where(ms => !ms.IsOffice).OrderBy(ms => ms.Weight).ThenBy(ms => ms.FullName);

            ddlToBindTo.Items.Clear();
            ddlToBindTo.Items.AddRange(members.Select((l) => new System.Web.UI.WebControls.ListItem(l.FullName, l.AgentId.ToString())).ToArray());
            ddlToBindTo.Items.Insert(0, new ListItem("", ""));
        }

        private void BindOffice(string ddlToBindTo)
        {
            Control c = this.FindControl(ddlToBindTo);
            if ((c != null) && (c is DropDownList))
            {
                BindOffice((DropDownList)c);
            }
        }

        private void BindOffice(DropDownList ddlToBindTo)
        {
            // Offices come from the site's "DefaultOffices" setting.
            var offices = Office.GetOffices(Setting.SiteSettings(SiteId).Key("DefaultOffices"));
            if (offices != null)
            {
                ddlToBindTo.Items.Clear();
                ddlToBindTo.Items.AddRange(offices.Select((l) => new System.Web.UI.WebControls.ListItem(l.OfficeName, l.Id.ToString())).ToArray());
            }

            // With no offices the control is hidden and disabled. When offices is null its
            // existing items are also left in place.
            if (offices == null || offices.Count < 1)
            {
                ddlToBindTo.Enabled = false;
                ddlToBindTo.Visible = false;
            }

            // Agent sites always hide the office choice, whatever offices were found.
            if (Setting.SiteSettings(SiteId).Key("IsAgentSite") == "1")
            {
                ddlToBindTo.Enabled = false;
                ddlToBindTo.Visible = false;
            }
        }

        private void BindDateNow(string ct)
        {
            Control c = this.FindControl(ct);
            if ((c != null) && (c is DateBox))
            {
                BindDate((DateBox)c);
            }
        }

        /// <summary>
        /// Writes today's date in the current culture's short date pattern ("d"). The control is
        /// found again by its ID through SetControlValue.
        /// </summary>
        private void BindDate(DateBox ct)
        {
            DateTime now = DateTime.Now;

            this.SetControlValue<string>(ct.ID, now.ToString("d"));
        }

        private void RemoveSingleFamilyinMultifamily()
        {
            Control c = this.FindControl("ddlNrOfFamilies");
            if ((c != null) && (c is DropDownList))
            {
                EditListings.RemoveSingleFamilyinMulti((DropDownList)c);
            }
        }

        private static void RemoveSingleFamilyinMulti(DropDownList ct)
        {
            // Items.Remove matches by equality, so only an item whose text and value are both "1"
            // is removed.
            ct.Items.Remove(new ListItem("1", "1"));
        }

        /// <summary>
        /// Each submit handler below reopens its own tab in the browser after the postback.
        /// </summary>
        protected void lp_OnSubmit(object sender, EventArgs e)
        {
            ShowTab("Photos");
        }

        protected void lf_OnSubmit(object sender, EventArgs e)
        {
            ShowTab("Files");
        }

        protected void lfp_OnSubmit(object sender, EventArgs e)
        {
            ShowTab("Floorplans");
        }

        protected void lpw_OnSubmit(object sender, EventArgs e)
        {
            ShowTab("PropertyWebsite");
        }

        private void ShowTab(string tabId)
        {
            // The script text also serves as the registration key. Asking for the same tab twice
            // in one request emits it once, while different tabs each get their own call. The
            // final true makes ASP.NET wrap the script in script tags.
            this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page),
                                                            string.Format("ShowListingScreen('{0}');", tabId),
                                                            string.Format("ShowListingScreen('{0}');", tabId), true);
        }
    }
}
