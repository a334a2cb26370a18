/*
 * Base class for contact search pages. It fills the filter drop-downs: property type with
 * dependent price ranges, contact group, county and town, activity and contact types, and agents.
 * It also keeps a bulk selection of contact ids in view state. Row and select-all checkboxes
 * change that selection through AddSelected and RemoveSelected, which act only while
 * SelectFromClick is true, so each handler raises the flag around its call and clears it
 * afterwards. The selection count is written to a label and a hidden field found anywhere on the
 * page, and the bulk action chosen in a drop-down runs over every selected id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.Components;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;

namespace ralmeVio.Administration
{
    public abstract class AdministrationContactsSearch : AdministrationContactsModule
    {
        public string DefaultBulkAction
        {
            get
            {
                // Empty until set; kept in view state so it lasts across postbacks.
                if (this.ViewState["DefaultBulkAction"] == null) this.ViewState["DefaultBulkAction"] = "";
                return (string)this.ViewState["DefaultBulkAction"];
            }
            set { this.ViewState["DefaultBulkAction"] = value; }
        }

        public List<string> SelectedContactsForBulkAction
        {
            get
            {
                // The list is created and stored on first read, so items that callers add to the
                // returned list stay in view state.
                if (this.ViewState["SelectedContactsForBulkAction"] == null) this.ViewState["SelectedContactsForBulkAction"] = new List<string>();
                return (List<string>)this.ViewState["SelectedContactsForBulkAction"];
            }
            set { this.ViewState["SelectedContactsForBulkAction"] = value; }
        }

        private Label litTotalContactsSelected
        {
            // Found by a recursive search of the whole page on every access; null when the page
            // has no such label.
            get { return Helper.FindControlRecursive(this.Page, "litTotalContactsSelected") as Label; }
        }

        private HiddenField hidBulkSelectedTotal
        {
            get { return Helper.FindControlRecursive(this.Page, "hidBulkSelectedTotal") as HiddenField; }
        }

        public bool SelectFromClick
        {
            get
            {
                // Defaults to false, and in that state AddSelected and RemoveSelected do nothing.
                if (this.ViewState["SelectFromClick"] == null) this.ViewState["SelectFromClick"] = false;
                return (bool)this.ViewState["SelectFromClick"];
            }
            set { this.ViewState["SelectFromClick"] = value; }
        }

        public void AddSelected(string contactId)
        {
            // The id "-1" is never stored.
            if (contactId.Equals("-1")) return;
            // Duplicates are ignored, and nothing happens unless a handler has raised
            // SelectFromClick.
            if (!SelectedContactsForBulkAction.Exists(s => s.Equals(contactId)) && SelectFromClick)
            {
                SelectedContactsForBulkAction.Add(contactId);
                // The label and the hidden field both receive the new total, for example "3" after
                // the third distinct id.
                if (litTotalContactsSelected != null) litTotalContactsSelected.Text = SelectedContactsForBulkAction.Count.ToString();
                if (hidBulkSelectedTotal != null) hidBulkSelectedTotal.Value = SelectedContactsForBulkAction.Count.ToString();
            }
        }

        public void RemoveSelected(string contactId)
        {
            if (SelectedContactsForBulkAction.Exists(s => s.Equals(contactId)) && SelectFromClick)
            {
                SelectedContactsForBulkAction.Remove(contactId);
                // Removing the last id shows "no" in the label, while the hidden field holds "0".
                if (litTotalContactsSelected != null) litTotalContactsSelected.Text = SelectedContactsForBulkAction.Count > 0 ? SelectedContactsForBulkAction.Count.ToString() : "no";
                if (hidBulkSelectedTotal != null) hidBulkSelectedTotal.Value = SelectedContactsForBulkAction.Count.ToString();
            }
        }

        protected void CheckBulkRights()
        {
            // Check if user has global rights for the access
            DropDownList ddlBulkAction = (DropDownList)Helper.FindControlRecursive(this.Page, "ddlBulkAction");
            // Without global delete rights, or without such a drop-down, the actions are not
            // filled, and the drop-down keeps whatever it already held.
            if (ddlBulkAction != null && HasAccess(PermissionLevel.Global | PermissionLevel.Delete))
            {
                FillBulkActions(ddlBulkAction);
            }
        }

        public void BulkSendAccountDetails()
        {
            foreach (string contactId in this.SelectedContactsForBulkAction)
            {
                // Each stored id is parsed back to an int; ids with no matching contact are
                // skipped.
                ralmeVio.Data.Entities.Contact contact = ralmeVio.Data.Entities.Contact.GetContactById(int.Parse(contactId));
                if (contact != null)
                {
                    // Contacts without an account go through SaveBuyersAccount; those with one go
                    // through SendAccountDetails_AddActivity.
                    if (!ralmeVio.Web.ContactBase.HasMyAccount(contact))
                        ralmeVio.Web.ContactBase.SaveBuyersAccount(contact, this.SiteId, LoggedUser.Id);
                    else
                        ralmeVio.Web.ContactBase.SendAccountDetails_AddActivity(contact, this.SiteId, LoggedUser.Id);
                }
            }
        }

        /// <summary>
        /// Overridable. The option values must match the cases in lnkContactsBulkAction_Click,
        /// where "NONE" matches no case and so does nothing.
        /// </summary>
        protected virtual void FillBulkActions(DropDownList ddlBulkAction)
        {
            ddlBulkAction.Items.Clear();
            ddlBulkAction.Items.Add(new ListItem("Choose Multiple Select Options...", "NONE"));
            ddlBulkAction.Items.Add(new ListItem("Email Account Details", "BulkSendAccountDetails"));
        }

        protected void lnkContactsBulkAction_Click(object sender, EventArgs e)
        {
            // find a dropdown with bulk action to do
            DropDownList ddlBulkAction = (DropDownList)Helper.FindControlRecursive(((Button)sender).Parent, "ddlBulkAction");
            if (ddlBulkAction != null)
            {
                // Only "BulkSendAccountDetails" is handled; any other value is ignored.
                switch (ddlBulkAction.SelectedValue)
                {
                    case "BulkSendAccountDetails": BulkSendAccountDetails(); break;
                }
            }
        }
        protected void cbContacts_CheckedChanged(object sender, EventArgs e)
        {
            // The id comes from a custom "ContactId" attribute set on each row checkbox.
            string contactId = ((CheckBox)sender).Attributes["ContactId"];
            if (((CheckBox)sender).Checked)
            {
                // The flag is raised only for this one call, so the add counts as a user click,
                // and is then reset.
                SelectFromClick = true;
                AddSelected(contactId);
                SelectFromClick = false;
            }
            else
            {
                SelectFromClick = true;
                RemoveSelected(contactId);
                SelectFromClick = false;
            }

            // Refreshes the "up1" update panel, when there is one, so the new count is shown.
            UpdatePanel up1 = this.FindControl("up1") as UpdatePanel;
            if (up1 != null) up1.Update();
        }

        protected void cbContactsAll_CheckedChanged(object sender, EventArgs e)
        {
            // update all selection
            MultiTemplateRepeater rptData = this.FindControl("rptData") as MultiTemplateRepeater;
            foreach (RepeaterItem rpt in rptData.Items)
            {
                // Header, footer and separator rows have no contact checkbox and are skipped.
                if (rpt.ItemType == ListItemType.Item || rpt.ItemType == ListItemType.AlternatingItem || rpt.ItemType == ListItemType.SelectedItem)
                {
                    // check other checkboxes from every row
                    Control cbContacts = rpt.FindControl("cbContacts");
                    string contactId = ((CheckBox)cbContacts).Attributes["ContactId"];

                    // Rows whose checkbox has no ContactId attribute are left as they are.
                    if (!string.IsNullOrEmpty(contactId))
                    {
                        if (((CheckBox)sender).Checked)
                        {
                            // Ids that are already selected are not added again, but the row
                            // checkbox is still ticked.
                            if (SelectedContactsForBulkAction.IndexOf(contactId) < 0)
                            {
                                SelectFromClick = true;
                                AddSelected(contactId);
                                SelectFromClick = false;
                            }
                            ((CheckBox)cbContacts).Checked = true;
                        }
                        else
                        {
                            // Unticking removes only the ids of rows now in the repeater; ids
                            // selected while other rows were bound stay in the selection.
                            SelectFromClick = true;
                            RemoveSelected(contactId);
                            SelectFromClick = false;
                            ((CheckBox)cbContacts).Checked = false;
                        }
                    }
                }
            }
            UpdatePanel up1 = this.FindControl("up1") as UpdatePanel;
            if (up1 != null) up1.Update();
        }

        protected virtual void BindPropertyTypes(DropDownList ddlType, DropDownList ddlMinPrice, DropDownList ddlMaxPrice)
        {
            ddlType.DataSource = ralmeVio.Data.Entities.PropertyType.List(null);
            ddlType.DataTextField = "Name";
            // Values are type names, and BindPrices tests the selected name.
            ddlType.DataValueField = "Name";
            ddlType.DataBind();
            ddlType.Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Listing", "All_Property_Types"), ""));
            ddlType.SelectedIndex = 0;
            // Right after binding, the "All" item with an empty value is selected, so BindPrices
            // takes its default branch and lists the sale price range.
            BindPrices(ddlMinPrice, ddlMaxPrice, ddlType);
        }
        protected virtual void BindContactGroup(DropDownList ddlContactGroup)
        {
            // restriction on agents, show only own groups
            if (LoggedUser.IsInRole(PermissionLevel.Management))
                ddlContactGroup.DataSource = Data.Entities.ContactGroup.List(CurrentSite.Id, null);
            else
                ddlContactGroup.DataSource = Data.Entities.ContactGroup.List(CurrentSite.Id, LoggedMemberSite);
            ddlContactGroup.DataTextField = "Name";
            ddlContactGroup.DataValueField = "Id";
            ddlContactGroup.DataBind();
            ddlContactGroup.Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "All"), "0"));
            ddlContactGroup.SelectedIndex = 0;
        }
        protected virtual void BindCounties(DropDownList ddlArea)
        {
            ddlArea.DataSource = Aux.List<Data.Entities.County>(null, CurrentSite.Id);
            ddlArea.DataTextField = "Name";
            // County names serve as values, and BindTowns looks the county up by that name.
            ddlArea.DataValueField = "Name";
            ddlArea.DataBind();
            ddlArea.Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "All Counties"), ""));
            ddlArea.SelectedIndex = 0;
        }
        protected virtual void BindTowns(DropDownList ddlTown, DropDownList ddlArea)
        {
            // Index 0 is the "All Counties" item, which lists every town on the site.
            if (ddlArea.SelectedIndex != 0)
                ddlTown.DataSource = Aux.List<ralmeVio.Data.Entities.City>(Aux.GetEntityByName<ralmeVio.Data.Entities.County>(ddlArea.SelectedValue), CurrentSite.Id);
            else
                ddlTown.DataSource = Aux.List<ralmeVio.Data.Entities.City>(null, CurrentSite.Id);
            ddlTown.DataTextField = "Name";
            ddlTown.DataValueField = "Name";
            ddlTown.DataBind();
            ddlTown.Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "All Towns"), ""));
            ddlTown.SelectedIndex = 0;
        }
        protected void LoadActivityTypes(DropDownList ddlActivityTypes)
        {
            ddlActivityTypes.Items.Clear();
            ddlActivityTypes.Items.AddRange(EnumToList.ListContactActivityType());
            // The placeholder goes in at index 0, after the enum items are added, with an empty
            // value.
            ddlActivityTypes.Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "All"), ""));
        }
        protected void LoadContactTypes(DropDownList ddlContactType)
        {
            ddlContactType.Items.Clear();
            ddlContactType.Items.AddRange(EnumToList.ListContactType());
            ddlContactType.Items.Insert(0, new ListItem(syriVoResourceManager.GetString("ContactType", "Any"), ""));
        }
        protected void LoadAgents(DropDownList ddlAgents)
        {
            int managingAgentID = 0;
            // A missing or non-numeric ManagingAgentId leaves 0, which means no agent is
            // preselected.
            int.TryParse(Request.QueryString["ManagingAgentId"], out managingAgentID);
            if (ddlAgents != null)
            {
                List<OrderByStruct> orderBy = new List<OrderByStruct>();
                orderBy.Add(new OrderByStruct("Member.Person.FirstName", OrderDirection.Asc));

                // The list is narrowed with the ViewAgents criteria for the logged user and
                // ordered by first name.
                ddlAgents.DataSource = Data.Entities.MemberSite.ListMemberNamesAndId(null, AdministrationAgentsModule.ViewAgents, orderBy, SiteId, false);
                ddlAgents.DataTextField = "Name";
                ddlAgents.DataValueField = "Id";
                ddlAgents.DataBind();
                ddlAgents.Items.Insert(0, new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "All"), "0"));
                // An agent in the query string that is not in the filtered list is ignored.
                if (managingAgentID != 0 && ddlAgents.Items.FindByValue(managingAgentID.ToString()) != null) ddlAgents.SelectedValue = managingAgentID.ToString();

            }
        }
        protected void BindPrices(DropDownList ddlMinPrice, DropDownList ddlMaxPrice, DropDownList ddlType)
        {
            ddlMinPrice.Items.Clear();
            ddlMaxPrice.Items.Clear();
            // The value "0" means no limit in both lists, and both lists are reset to it at the
            // end.
            ddlMinPrice.Items.Add(new ListItem("Min Price", "0"));
            ddlMaxPrice.Items.Add(new ListItem("Max Price", "0"));
            // The comparison ignores case, so "ForRent" and "forrent" both take this branch.
            if (ddlType.SelectedValue.ToLower() == "forrent")
            {
                // Six values of 250 up to 1,500, then seventeen values in steps of 500 from 2,000
                // to 10,000.
                for (int i = 250; i <= 1500; i += 250)
                {
                    // "#,#" inserts the current culture's group separator, so under an English
                    // culture 1500 is shown as "1,500" while the value stays "1500".
                    ddlMinPrice.Items.Add(new ListItem(i.ToString("#,#"), i.ToString()));
                    ddlMaxPrice.Items.Add(new ListItem(i.ToString("#,#"), i.ToString()));
                }
                // from 2000 to 10000
                for (int i = 2000; i <= 10000; i += 500)
                {
                    ddlMinPrice.Items.Add(new ListItem(i.ToString("#,#"), i.ToString()));
                    ddlMaxPrice.Items.Add(new ListItem(i.ToString("#,#"), i.ToString()));
                }
            }
            else if (ddlType.SelectedValue.ToLower() == "commercial")
            {
                // Twenty values from 50,000 to 1,000,000.
                for (int i = 50000; i <= 1000000; i += 50000)
                {
                    ddlMinPrice.Items.Add(new ListItem(i.ToString("#,#"), i.ToString()));
                    ddlMaxPrice.Items.Add(new ListItem(i.ToString("#,#"), i.ToString()));
                }
            }
            else
            {
                // Any other type, including the empty "All" value, gets 100,000 to 1,000,000 in
                // steps of 50,000, then 1,000,000 to 3,000,000 in steps of 100,000, then three
                // fixed top values.
                for (int i = 100000; i <= 1000000; i += 50000)
                {
                    ddlMinPrice.Items.Add(new ListItem(i.ToString("#,#"), i.ToString()));
                    ddlMaxPrice.Items.Add(new ListItem(i.ToString("#,#"), i.ToString()));
                }
                // from 1000000 to 3000000
                for (int i = 1000000; i <= 3000000; i += 100000)
                {
                    ddlMinPrice.Items.Add(new ListItem(i.ToString("#,#"), i.ToString()));
                    ddlMaxPrice.Items.Add(new ListItem(i.ToString("#,#"), i.ToString()));
                }
                // These fixed labels do not depend on culture, unlike the "#,#" ones.
                ddlMinPrice.Items.Add(new ListItem("5,000,000", "5000000"));
                ddlMinPrice.Items.Add(new ListItem("10,000,000", "10000000"));
                ddlMinPrice.Items.Add(new ListItem("50,000,000", "50000000"));
                ddlMaxPrice.Items.Add(new ListItem("5,000,000", "5000000"));
                ddlMaxPrice.Items.Add(new ListItem("10,000,000", "10000000"));
                ddlMaxPrice.Items.Add(new ListItem("50,000,000", "50000000"));
            }
            // Selecting "0" works because both lists always start with the "0" placeholder.
            ddlMinPrice.SelectedValue = "0";
            ddlMaxPrice.SelectedValue = "0";
        }

        public static List<KeyValuePair<string, string>> Prices(string propertyType)
        {
            // Keys are culture-formatted labels and values are plain numbers; no placeholder entry
            // is added.
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            // Matching is case-sensitive. "ForRent" and "ForSale" get their own ranges, and any
            // other value, "forrent" or "Commercial" included, gets the 50,000 to 1,000,000 range
            // that BindPrices uses for commercial.
            switch (propertyType)
            {
                case "ForRent":
                    for (int i = 250; i <= 1500; i += 250)
                    {
                        list.Add(new KeyValuePair<string, string>(i.ToString("#,#"), i.ToString()));
                    }
                    // from 2000 to 10000
                    for (int i = 2000; i <= 10000; i += 500)
                    {
                        list.Add(new KeyValuePair<string, string>(i.ToString("#,#"), i.ToString()));
                    }
                    break;
                case "ForSale":
                    for (int i = 100000; i <= 1000000; i += 50000)
                    {
                        list.Add(new KeyValuePair<string, string>(i.ToString("#,#"), i.ToString()));
                    }
                    // from 1000000 to 3000000
                    for (int i = 1000000; i <= 3000000; i += 100000)
                    {
                        list.Add(new KeyValuePair<string, string>(i.ToString("#,#"), i.ToString()));
                    }
                    list.Add(new KeyValuePair<string, string>("5,000,000", "5000000"));
                    list.Add(new KeyValuePair<string, string>("10,000,000", "10000000"));
                    list.Add(new KeyValuePair<string, string>("50,000,000", "50000000"));
                    break;
                default:
                    for (int i = 50000; i <= 1000000; i += 50000)
                    {
                        list.Add(new KeyValuePair<string, string>(i.ToString("#,#"), i.ToString()));
                    }
                    break;
            }
            return list;
        }

    }
}
