/*
 * Provides an abstract admin contact list: it turns search, contact type, activity type and agent
 * filters into a criteria string and binds a paged repeater from Contact.AdminList. Filter state
 * and the multi-selection (selected contact ids plus a separate running count) are kept in
 * ViewState so they survive postbacks. Row action buttons redirect or open a window for the chosen
 * action, and the bulk action deletes the selected contacts when the user holds Delete permission.
 * Export reruns the same criteria building without paging and streams an HTML table as an Excel
 * download. Child controls are looked up by id on each access, so the derived markup must supply
 * them with the expected ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ralmeVio.Components;
using ralmeVio.DataCore;
using ralmeVio.Data.Entities;
using System.Text;
using System.Web.Services;
using System.Data.SqlClient;
using ralmeVio.Web;
using ralmeVio.CMS;
using log4net;

namespace ralmeVio.Administration
{
    /// <summary>
    /// Base for the contacts list control. Derived classes provide the markup, and this class wires
    /// the filtering, paging, selection, row actions and export around it.
    /// </summary>
    public abstract class ContactsListBase : AdministrationContactsModule
    {
        /// <summary>
        /// Caches the parsed agent filter for the current request only. The field is not in
        /// ViewState, so each postback parses it again from ddlAgents.
        /// </summary>
        private int _managingAgentId;

        /// <summary>
        /// Raised only after a single row checkbox changes. The check-all handler updates the
        /// selection without raising it.
        /// </summary>
        public event EventHandler ItemSelection;
        public virtual void OnItemSelectionChanged(EventArgs e)
        {
            if (ItemSelection != null)
            {
                ItemSelection(this, e);
            }
        }

        /// <summary>
        /// Looked up by id each time, so it is null when the markup has no such Label. Every writer
        /// checks for null first.
        /// </summary>
        private Label litTotalContactsSelected { get { return this.FindControl("litTotalContactsSelected") as Label; } }

        #region Multiple Selection
        /// <summary>
        /// Contact ids kept as strings in ViewState. The list is created on first read, so callers
        /// never get null unless a caller assigns null through the setter.
        /// </summary>
        protected List<string> SelectedContacts
        {
            get
            {
                if (ViewState["SelectedContacts"] == null)
                    ViewState["SelectedContacts"] = new List<string>();
                return (List<string>)ViewState["SelectedContacts"];
            }
            set { ViewState["SelectedContacts"] = value; }
        }

        /// <summary>
        /// Kept separately from SelectedContacts.Count. AddSelected and RemoveSelected change both
        /// together, so they stay equal only while all changes go through those two methods.
        /// </summary>
        public int CountSelected
        {
            get
            {
                if (ViewState["CountSelected"] == null)
                    ViewState["CountSelected"] = 0;
                return (int)ViewState["CountSelected"];
            }
            set { ViewState["CountSelected"] = value; }
        }

        /// <summary>
        /// Adds a contact id and increases the count. "-1" is ignored, and an id already present is
        /// ignored, so adding the same id twice counts it once.
        /// </summary>
        protected void AddSelected(string contactId)
        {
            if (contactId.Equals("-1")) return;

            if (SelectedContacts.Exists(s => s.Equals(contactId))) return; // dejá vù este added  -> ignore.

            SelectedContacts.Add(contactId);
            CountSelected += 1;

            // The label shows the new count. For example, after adding ids "5" and "8" it reads
            // "2".
            if (litTotalContactsSelected != null) litTotalContactsSelected.Text = CountSelected.ToString();
        }

        /// <summary>
        /// Removes a contact id and decreases the count. It does nothing for an id that is not in
        /// the list, so the count is not decremented twice.
        /// </summary>
        protected void RemoveSelected(string contactId)
        {
            if (!SelectedContacts.Exists(s => s.Equals(contactId))) return;

            SelectedContacts.Remove(contactId);
            CountSelected -= 1;
            // Clamps the count at zero so it never goes negative, even if the count and the list
            // have drifted apart.
            CountSelected = CountSelected < 0 ? 0 : CountSelected;

            if (litTotalContactsSelected != null)
            {
                // When the count falls to zero the label shows the word "no", matching the initial
                // text set in Page_Load.
                if (CountSelected > 0)
                    litTotalContactsSelected.Text = CountSelected.ToString();
                else
                    litTotalContactsSelected.Text = "no";
            }
        }

        /// <summary>
        /// Checks or unchecks every row checkbox on the current repeater page only, and adds or
        /// removes each row's ContactId. Selections made on other pages are left as they are.
        /// </summary>
        protected void chkCheckAllOnPage_CheckedChanged(object sender, EventArgs e)
        {
            foreach (RepeaterItem item in rptData.Items)
            {
                // Skips the header, footer and separator items, which do not contain a row
                // checkbox.
                if (item.ItemType == ListItemType.Item || item.ItemType == ListItemType.AlternatingItem)
                {
                    CheckBox chkSelectContact = (CheckBox)Helper.FindControlRecursive(item, "chkSelectContact");
                    if (((CheckBox)sender).Checked)
                    {
                        chkSelectContact.Checked = true;
                        AddSelected(chkSelectContact.Attributes["ContactId"]);
                    }
                    else
                    {
                        chkSelectContact.Checked = false;
                        RemoveSelected(chkSelectContact.Attributes["ContactId"]);
                    }
                }
            }
        }

        /// <summary>
        /// The contact id comes from the checkbox's custom "ContactId" attribute rather than its
        /// value. The markup is expected to set that attribute on each row.
        /// </summary>
        protected void chkSelectContact_CheckedChanged(object sender, EventArgs e)
        {
            string chkValue = ((CheckBox)sender).Attributes["ContactId"];
            if (((CheckBox)sender).Checked)
                AddSelected(chkValue);
            else
                RemoveSelected(chkValue);

            OnItemSelectionChanged(e);
        }

        /// <summary>
        /// The dropdown is searched under the button's parent, so the two controls must share a
        /// container. "Populate" and the "NONE" placeholder do nothing.
        /// </summary>
        protected void btnContactsBulkAction_Click(object sender, CommandEventArgs e)
        {
            DropDownList ddlBulkAction = (DropDownList)Helper.FindControlRecursive(((Button)sender).Parent, "ddlBulkAction");
            if (ddlBulkAction != null)
            {
                switch (ddlBulkAction.SelectedValue)
                {
                    case "BulkDelete":
                        this.template_Delete_Bulk(sender, e);
                        break;
                    case "Populate":
                        break;
                }
            }
        }

        /// <summary>
        /// Searches the whole page for the bulk dropdown and fills it only for users with Delete
        /// access. Otherwise the dropdown keeps whatever items the markup gave it.
        /// </summary>
        private void CheckBulkRights()
        {
            DropDownList ddlBulkAction = (DropDownList)Helper.FindControlRecursive(this.Page, "ddlBulkAction");
            if (ddlBulkAction != null)
                if (HasAccess(PermissionLevel.Delete))
                {
                    FillBulkActions(ddlBulkAction);
                }
        }

        /// <summary>
        /// Rebuilds the list each time it is called, with "NONE" as the first placeholder item.
        /// btnContactsBulkAction must sit in the same container as the dropdown.
        /// </summary>
        private void FillBulkActions(DropDownList ddlBulkAction)
        {
            Control container = ddlBulkAction.Parent;
            Button btnContactsBulkAction = (Button)container.FindControl("btnContactsBulkAction");

            ddlBulkAction.Items.Clear();
            ddlBulkAction.Items.Add(new ListItem("Choose Multiple Select Options...", "NONE"));

            if (HasAccess(PermissionLevel.Delete))
            {
                ddlBulkAction.Items.Add(new ListItem("Delete selected Contacts", "BulkDelete"));
            }
            else
            {
                ddlBulkAction.Visible = false;
                btnContactsBulkAction.Visible = false;
            }
        }

        /// <summary>
        /// Deletes every selected contact whose id parses as an int. Alerts are suppressed for each
        /// contact, and one summary alert is registered at the end.
        /// </summary>
        private void template_Delete_Bulk(object sender, CommandEventArgs e)
        {
            try
            {
                // Takes a copy first because RemoveSelected changes SelectedContacts inside the
                // loop. Enumerating the live List while it changes would throw
                // InvalidOperationException.
                List<string> SelectedItems = SelectedContacts.ToList();
                if (HasAccess(PermissionLevel.Delete))
                {
                    foreach (string s in SelectedItems)
                    {
                        int contactID = -1;
                        if (int.TryParse(s, out contactID))
                        {
                            // The id is dropped from the selection before the delete runs, so it
                            // leaves the selection even if that contact's delete does not succeed.
                            RemoveSelected(contactID.ToString());
                            DeleteContact(contactID, false);
                        }
                    }

                    // DeleteContact already rebinds after each successful delete. This final bind
                    // also covers the case where no delete succeeded.
                    BindData();
                    this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "DeletedOK", "<script>alert('Bulk delete operation was successful!');</script>");
                }
                else
                {
                    this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "DeletedBAD", "<script>alert('You do not have the required credentials to delete contacts!');</script>");
                }
            }
            catch (Exception ex)
            {
                // Any exception from the loop or the rebind is logged, and a failure alert is
                // shown instead of the page erroring.
                DataCore.ObjectDumper.Error("Bulk Delete Contacts error: ", ex);
                this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "DeletedBAD", "<script>alert('Bulk delete operation did not complete successfully!');</script>");
            }
        }
        #endregion

        /// <summary>
        /// Fixed at Add for this module, independent of the current user.
        /// </summary>
        public override PermissionLevel Role
        {
            get
            {
                return PermissionLevel.Add;
            }
        }

        /// <summary>
        /// Seeded from the SearchFor query string on first read, after which the ViewState value
        /// wins. While the query string is also absent, ViewState stays null and the query string
        /// is read again on each access.
        /// </summary>
        private string SearchFor
        {
            get
            {
                if (ViewState["SearchFor"] == null)
                    ViewState["SearchFor"] = Request.QueryString["SearchFor"];
                return (string)ViewState["SearchFor"];
            }
            set { ViewState["SearchFor"] = value; }
        }
        /// <summary>
        /// Same seeding as SearchFor. A value that is not one of the known field names is reset to
        /// "" by ValidateSearch before it is used.
        /// </summary>
        private string SearchIn
        {
            get
            {
                if (ViewState["SearchIn"] == null)
                    ViewState["SearchIn"] = Request.QueryString["SearchIn"];
                return (string)ViewState["SearchIn"];
            }
            set { ViewState["SearchIn"] = value; }
        }

        /// <summary>
        /// Query string seeded like the search properties. There is no setter call in this class,
        /// so the value comes only from the URL of the first request.
        /// </summary>
        private string ContactType
        {
            get
            {
                if (ViewState["ContactType"] == null)
                    ViewState["ContactType"] = Request.QueryString["ContactType"];
                return (string)ViewState["ContactType"];
            }
            set { ViewState["ContactType"] = value; }
        }

        /// <summary>
        /// Reads ddlAgents once per request and caches the result. A blank selection fails to parse
        /// and leaves 0, meaning no agent filter, and then the dropdown is read again on the next
        /// access.
        /// </summary>
        private int ManagingAgentId
        {
            get
            {
                if (_managingAgentId == 0 && ddlAgents != null)
                    int.TryParse(ddlAgents.SelectedValue, out _managingAgentId);

                return _managingAgentId;
            }
        }

        /// <summary>
        /// Each accessor calls FindControl on every use and returns null when the control is
        /// missing or of another type.
        /// </summary>
        private TextBox txtSearchFor { get { return this.FindControl("txtSearchFor") as TextBox; } }
        private LinkButton lnkSearch { get { return this.FindControl("lnkSearch") as LinkButton; } }
        private DropDownList ddlSearchBy { get { return this.FindControl("ddlSearchBy") as DropDownList; } }
        private DropDownList ddlActivityTypes { get { return this.FindControl("ddlActivityTypes") as DropDownList; } }
        private DropDownList ddlAgents { get { return this.FindControl("ddlAgents") as DropDownList; } }
        private MultiTemplateRepeater rptData { get { return this.FindControl("rptData") as MultiTemplateRepeater; } }

        /// <summary>
        /// On the first request it fills the dropdowns, sets the selection label to "no" and binds.
        /// On postbacks the controls restore from ViewState, and the event handlers decide when to
        /// rebind.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadSearchBY();
                LoadActivityTypes();
                LoadAgents();


                if (litTotalContactsSelected != null)
                    litTotalContactsSelected.Text = "no";

                BindData();
            }

            // Runs on every request so that pressing Enter in the search box triggers lnkSearch.
            DefaultButton.SetDefault(this.Page, txtSearchFor, lnkSearch);
        }

        /// <summary>
        /// The item values (Name, FirstName, LastName, Email) are the exact cases handled in
        /// BindData, Export and ValidateSearch. Adding a field here needs a matching case in all
        /// three.
        /// </summary>
        private void LoadSearchBY()
        {
            ddlSearchBy.Items.Clear();
            ddlSearchBy.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "SearchInName"), "Name"));
            ddlSearchBy.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "FirstName"), "FirstName"));
            ddlSearchBy.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "LastName"), "LastName"));
            ddlSearchBy.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "Email"), "Email"));
        }

        private void LoadActivityTypes()
        {
            ddlActivityTypes.Items.Clear();
            ddlActivityTypes.Items.AddRange(ralmeVio.Web.EnumToList.ListContactActivityType());
            // The blank first entry gives an empty SelectedValue, which is passed to AdminList
            // when no activity type is chosen.
            ddlActivityTypes.Items.Insert(0, new ListItem("", ""));
        }

        /// <summary>
        /// Binds the agent names and ids, then inserts a blank first entry. A numeric
        /// ManagingAgentId in the query string preselects that agent; a missing or non-numeric
        /// value parses to 0 and nothing is preselected.
        /// </summary>
        private void LoadAgents()
        {
            int agentFilterId = 0;
            int.TryParse(Request.QueryString["ManagingAgentId"], out agentFilterId);
            if (ddlAgents != null)
            {
                ddlAgents.DataSource = MemberSite.ListMemberNamesAndId((List<Criteria>)null, AdministrationAgentsModule.ViewAgents, new List<OrderByStruct> { new OrderByStruct("Member.Person.FirstName", OrderDirection.Ascending) }, SiteId, false);
                ddlAgents.DataTextField = "Name";
                ddlAgents.DataValueField = "Id";
                ddlAgents.DataBind();

                ddlAgents.Items.Insert(0, new ListItem("", ""));

                if (agentFilterId != 0)
                    ddlAgents.SelectedValue = agentFilterId.ToString();
            }
        }

        /// <summary>
        /// Builds the filter and binds the current page. The search field gives a criteria string,
        /// a contact type clause is appended, and the result is wrapped with the module's
        /// ContactsCriteria before Contact.AdminList is called.
        /// </summary>
        private void BindData()
        {
            // Must run before the switch so that an unknown SearchIn from the URL falls into the
            // default case and clears the search criteria.
            ValidateSearch();

            switch (SearchIn)
            {
                case "Name":
                    // For example, SearchFor "ann" gives
                    // ((Person.FirstName@Like@ann)Or(Person.LastName@Like@ann)).
                    DefaultCriteria = string.Format("((Person.FirstName@Like@{0})Or(Person.LastName@Like@{0}))", SearchFor);
                    break;
                case "FirstName":
                    DefaultCriteria = string.Format("(Person.FirstName@Like@{0})", SearchFor);
                    break;
                case "LastName":
                    DefaultCriteria = string.Format("(Person.LastName@Like@{0})", SearchFor);
                    break;
                case "Email":
                    // Email is the one field that goes into the structured SearchCriteria list
                    // instead of the criteria string, so DefaultCriteria is left as it was.
                    SearchCriteria.Add(new Criteria { Key = "Contact.Email", Operand = Operand.Like, Value = SearchFor });
                    break;
                default:
                    DefaultCriteria = string.Empty;
                    break;
            }

            if (!string.IsNullOrEmpty(ContactType))
            {
                // With no search criteria and ContactType "2" the result is (ContactType@Equal@2).
                // After a name search it becomes the name clause followed by " And
                // (ContactType@Equal@2)".
                DefaultCriteria += (DefaultCriteria == "" ? "" : " And ") + string.Format("(ContactType@Equal@{0})", ContactType);
            }

            string criteria = DefaultCriteria;

            string r_contactsCriteria = ContactsCriteria;
            if (!string.IsNullOrEmpty(r_contactsCriteria))
            {
                // Both parts are joined with no spaces. For example, module criteria A and filter
                // B give (AAndB). When the filter is empty the module criteria is used alone.
                if (!string.IsNullOrEmpty(criteria)) criteria = string.Format("({0}And{1})", r_contactsCriteria, criteria);
                else criteria = r_contactsCriteria;
            }

            // Newest activity first. Page index and page size come from the repeater so that only
            // the current page is fetched.
            List<OrderByStruct> orderBy = new List<OrderByStruct> { new OrderByStruct("LastActivity", OrderDirection.Descending) };

            CustomDataSource customDataSource = Contact.AdminList(SearchCriteria, criteria, orderBy, rptData.CurrentPageIndex, rptData.PageSize, SiteId, ddlActivityTypes.SelectedValue, ManagingAgentId);
            rptData.DataSource = customDataSource;
            rptData.DataBind();

            // Runs after every bind, so the bulk dropdown is refilled each time the data changes.
            CheckBulkRights();
        }

        /// <summary>
        /// The repeater has already moved to the new page index, and rebinding fetches that page
        /// with the same filters.
        /// </summary>
        protected void rptData_OnPageIndexChanged(object sender, PagingRepeaterPageChangedEventArgs e)
        {
            BindData();
        }

        /// <summary>
        /// Builds per-row menu entries whose values are target page URLs or slash paths carrying
        /// the contact id, each shown only above a permission level. Viewing, editing and email
        /// entries need Administrator; print, scheduling and notifications need only Add; delete
        /// needs Delete.
        /// </summary>
        protected virtual void FillActions(DropDownList ddlActions, string contactId, string emailAddress)
        {
            ddlActions.Items.Clear();
            if (HasAccess(PermissionLevel.Administrator)) ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "ViewActivities"), "ContactActivities.aspx?ContactId=" + contactId));
            if (HasAccess(PermissionLevel.Administrator)) ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "EditProfile"), "ContactEdit.aspx?ContactId=" + contactId));
            if (HasAccess(PermissionLevel.Administrator)) ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "Send Email"), "EmailTools.aspx?SendTo=" + emailAddress));
            if (HasAccess(PermissionLevel.Add)) ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "PrintContact"), "ContactDetailsPrint.aspx?ContactId=" + contactId));
            if (HasAccess(PermissionLevel.Administrator)) ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "SavedSearches"), "SavedSearches.aspx?ContactId=" + contactId));
            if (HasAccess(PermissionLevel.Administrator)) ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "SavedListings"), "SavedListings.aspx?ContactId=" + contactId));
            if (HasAccess(PermissionLevel.Administrator)) ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "SentEmails"), "SentEmails.aspx?ContactId=" + contactId));
            if (HasAccess(PermissionLevel.Add)) ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "ScheduleApp"), "AppointmentEdit.aspx?ContactId=" + contactId));
            if (HasAccess(PermissionLevel.Delete)) ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "DeleteContact"), "DeleteContact/ContactId=" + contactId));
            if (HasAccess(PermissionLevel.Add)) ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "ViewNotifications"), "ContactNotifications.aspx?ContactId=" + contactId));
            if (HasAccess(PermissionLevel.Administrator)) ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "Add/Edit Group"), "AddEditGroup/ContactId=" + contactId));
        }

        protected void rptData_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType.Equals(ListItemType.Item) || e.Item.ItemType.Equals(ListItemType.AlternatingItem))
            {
            }
        }

        /// <summary>
        /// Empties the structured criteria and the stored search. Because SearchIn becomes "",
        /// BindData takes the default case and drops the name clause.
        /// </summary>
        protected void lnkClearSearch_Click(object sender, EventArgs e)
        {
            SearchCriteria.Clear();

            DefaultCriteria = null;
            SearchIn = "";
            SearchFor = "";

            txtSearchFor.Text = string.Empty;
            ddlSearchBy.SelectedIndex = -1;

            BindData();
        }

        /// <summary>
        /// An empty search box is ignored. A new search returns to page 0 so results start from the
        /// first page instead of an index that may no longer exist.
        /// </summary>
        protected void lnkSearch_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtSearchFor.Text))
            {
                SearchFor = txtSearchFor.Text;
                SearchIn = ddlSearchBy.SelectedValue;
                rptData.CurrentPageIndex = 0;
                BindData();
            }
        }

        /// <summary>
        /// Keeps only the four known field names. Anything else, such as a stray SearchIn query
        /// value, becomes "" so no search clause is built.
        /// </summary>
        private void ValidateSearch()
        {
            switch (SearchIn)
            {
                case "Name":
                    break;
                case "FirstName":
                    break;
                case "LastName":
                    break;
                case "Email":
                    break;
                default:
                    SearchIn = "";
                    break;
            }
        }

        /// <summary>
        /// Runs the action picked in the row's ddlAction for the contact id carried in
        /// CommandArgument. The button must be a direct child of its RepeaterItem, because the row
        /// is taken from sender.Parent.
        /// </summary>
        protected void btnAction_Click(object sender, CommandEventArgs e)
        {
            string action = string.Format("Contacts.aspx?SiteId={0}", SiteId);

            RepeaterItem item = ((Control)sender).Parent as RepeaterItem;
            DropDownList ddlActions = (DropDownList)item.FindControl("ddlAction");
            Button btnAction = (Button)item.FindControl("btnAction");

            // These case values are compared with the selected value of ddlAction in the row
            // markup. An unmatched value does nothing.
            switch (ddlActions.SelectedValue)
            {
                case "Activities":
                    action = string.Format("ContactActivities.aspx?SiteId={0}&ContactId={1}", SiteId, e.CommandArgument);
                    // Records a visit for the contact before leaving the page. UpdateVisitDate
                    // uses int.Parse, so a non-numeric CommandArgument throws here.
                    UpdateVisitDate(e.CommandArgument.ToString());
                    ResponseRedirectUtils.ResponseRedirect(action, false);
                    break;
                case "Edit":
                    action = string.Format("ContactEdit.aspx?SiteId={0}&ContactId={1}", SiteId, e.CommandArgument);
                    UpdateVisitDate(e.CommandArgument.ToString());
                    ResponseRedirectUtils.ResponseRedirect(action, false);
                    break;
                case "PrintContact":
                    action = string.Format("ContactDetailsPrint.aspx?ContactId={0}", e.CommandArgument);
                    UpdateVisitDate(e.CommandArgument.ToString());
                    // Printing opens the details page in a new browser window through a registered
                    // script, so the list page stays where it is.
                    this.Page.ClientScript.RegisterClientScriptBlock(this.Page.GetType(), "printcontactdetails", "window.open('" + action + "')", true);
                    break;
                case "SavedSearches":
                    action = string.Format("SavedSearches.aspx?SiteId={0}&ContactId={1}", SiteId, e.CommandArgument);
                    UpdateVisitDate(e.CommandArgument.ToString());
                    ResponseRedirectUtils.ResponseRedirect(action, false);
                    break;
                case "SavedListings":
                    action = string.Format("SavedListings.aspx?SiteId={0}&ContactId={1}", SiteId, e.CommandArgument);
                    UpdateVisitDate(e.CommandArgument.ToString());
                    ResponseRedirectUtils.ResponseRedirect(action, false);
                    break;
                case "SentEmails":
                    action = string.Format("SentEmails.aspx?SiteId={0}&ContactId={1}", SiteId, e.CommandArgument);
                    UpdateVisitDate(e.CommandArgument.ToString());
                    ResponseRedirectUtils.ResponseRedirect(action, false);
                    break;
                case "SendEmail":
                    int contactId = 0;
                    // A non-numeric id skips the action silently. Otherwise the contact is loaded
                    // so its email address can be put in the SendTo query value.
                    if (int.TryParse(e.CommandArgument.ToString(), out contactId))
                    {
                        Contact recipint = Contact.GetContactById(contactId);
                        action = string.Format("EmailTools.aspx?SendTo={0}", recipint.ContactEmail.Email.EmailAddres);
                        UpdateVisitDate(e.CommandArgument.ToString());
                        ResponseRedirectUtils.ResponseRedirect(action, false);
                    }
                    break;

                case "ScheduleAppointment":
                    action = string.Format("AppointmentEdit.aspx?ContactId={0}", e.CommandArgument);
                    UpdateVisitDate(e.CommandArgument.ToString());
                    ResponseRedirectUtils.ResponseRedirect(action, false);
                    break;

                case "DeleteContact":

                    // Permission is checked again on the server, so a Delete entry in the row menu
                    // alone is not enough to remove a contact.
                    if (HasAccess(PermissionLevel.Delete))
                        DeleteContact(int.Parse(e.CommandArgument.ToString()));
                    else
                        ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "DeleteBAD", "alert('You do not have the required credentials to delete contacts!');", true);
                    break;

                case "ViewNotifications":
                    action = string.Format("ContactNotifications.aspx?ContactId={0}", e.CommandArgument);
                    UpdateVisitDate(e.CommandArgument.ToString());
                    ResponseRedirectUtils.ResponseRedirect(action, false);
                    break;
            }
        }

        /// <summary>
        /// Repeats BindData's criteria building but fetches every matching row through
        /// Contact.ListForImport. Paging, the activity type filter and the agent filter are not
        /// applied.
        /// </summary>
        private void Export()
        {
            ValidateSearch();

            switch (SearchIn)
            {
                case "Name":
                    DefaultCriteria = string.Format("((Person.FirstName@Like@{0})Or(Person.LastName@Like@{0}))", SearchFor);
                    break;
                case "FirstName":
                    DefaultCriteria = string.Format("(Person.FirstName@Like@{0})", SearchFor);
                    break;
                case "LastName":
                    DefaultCriteria = string.Format("(Person.LastName@Like@{0})", SearchFor);
                    break;
                case "Email":
                    SearchCriteria.Add(new Criteria { Key = "Contact.Email", Operand = Operand.Like, Value = SearchFor });
                    break;
                default:
                    DefaultCriteria = string.Empty;
                    break;
            }

            if (!string.IsNullOrEmpty(ContactType))
            {
                DefaultCriteria += (DefaultCriteria == "" ? "" : " And ") + string.Format("(ContactType@Equal@{0})", ContactType);
            }

            string criteria = DefaultCriteria;

            string r_contactsCriteria = ContactsCriteria;
            if (!string.IsNullOrEmpty(r_contactsCriteria))
            {
                if (!string.IsNullOrEmpty(criteria)) criteria = string.Format("({0}And{1})", r_contactsCriteria, criteria);
                else criteria = r_contactsCriteria;
            }

            List<OrderByStruct> orderBy = new List<OrderByStruct> { new OrderByStruct("LastActivity", OrderDirection.Descending) };

            // The list is passed in import layout, so the downloaded file has the same columns as
            // FormatExportImportFormat writes.
            System.Collections.IList dataSource = Contact.ListForImport(SearchCriteria, criteria, orderBy, SiteId);

            FormatExportImportFormat(dataSource);
        }

        /// <summary>
        /// Writes the display columns as an HTML table that Excel opens. Each null value becomes "
        /// - " so every row keeps the same number of cells.
        /// </summary>
        private void FormatExport(System.Collections.IList dataSource)
        {
            string template = "<td>{0}</td>";
            StringBuilder sb = new StringBuilder();
            sb.Append("<table>");
            sb.Append("<tr>");

            sb.Append(string.Format(template, "<b>Email</b>"));
            sb.Append(string.Format(template, "<b>Name</b>"));
            sb.Append(string.Format(template, "<b>Phone</b>"));
            sb.Append(string.Format(template, "<b>Last Activity (of #)</b>"));
            sb.Append(string.Format(template, "<b>Last Activity Date</b>"));
            sb.Append(string.Format(template, "<b>Managing Agent</b>"));
            sb.Append(string.Format(template, "<b>Address</b>"));
            sb.Append(string.Format(template, "<b>Notes</b>"));

            sb.Append("</tr>");

            foreach (var item in dataSource)
            {
                sb.Append("<tr>");
                if (Data.Utils.GetValue(item, "ContactEmail") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "ContactEmail").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                if (Data.Utils.GetValue(item, "ContactFullName") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "ContactFullName").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                string allPhones = string.Empty;
                // Collects the phones from the item's AllPhones property and joins them with <br/>
                // so they stack in one cell. Entries with no phone or an empty local number are
                // skipped.
                foreach (PersonPhone extraPhone in item.GetType().GetProperty("AllPhones").AsIEnumerable())
                {
                    if (extraPhone.Phone != null)
                        if (!string.IsNullOrEmpty(extraPhone.Phone.LocalNumber))
                            allPhones = allPhones + extraPhone.Phone.LocalNumber + "<br/>";
                }

                sb.Append(string.Format(template, allPhones));

                // Shows the localized activity name followed by the activity count in parentheses.
                // For example, a name with three activities appears as Name(3).
                if (Data.Utils.GetValue(item, "LastActivityName") != null)
                    sb.Append(string.Format(template, syriVoResourceManager.GetContactActivityString(Data.Utils.GetValue(item, "LastActivityName").ToString()) + "(" + Data.Utils.GetValue(item, "ActivityCount").ToString() + ")"));
                else
                    sb.Append(string.Format(template, " - "));

                if (Data.Utils.GetValue(item, "LastActivityDate") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "LastActivityDate").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                if (Data.Utils.GetValue(item, "ManagingAgent") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "ManagingAgent").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                if (Data.Utils.GetValue(item, "ContactAddress") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "ContactAddress").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                if (Data.Utils.GetValue(item, "ContactNotes") != null) sb.Append(string.Format(template, Data.Utils.GetValue(item, "ContactNotes").ToString()));
                else sb.Append(string.Format(template, " - "));

                sb.Append("</tr>");
            }

            sb.Append("</table>");

            // Clears anything already buffered, both body and headers, so the download holds only
            // the table.
            Response.Clear();
            Response.ClearContent();
            Response.ClearHeaders();
            Response.ContentEncoding = System.Text.Encoding.UTF8;
            Response.ContentType = "application/vnd.ms-excel";
            // The attachment disposition makes the browser save the response as ContactsList.xls
            // instead of showing it.
            Response.AddHeader("content-disposition", "attachment;filename=ContactsList.xls");
            Response.Write(sb.ToString());
            // Response.End stops the request, so no page markup is rendered after the table. In
            // ASP.NET this is done by raising ThreadAbortException.
            Response.End();
        }

        /// <summary>
        /// Same output mechanism as FormatExport, but with nine columns: name parts, email, title,
        /// address parts and groups, with " - " in place of each null.
        /// </summary>
        private void FormatExportImportFormat(System.Collections.IList dataSource)
        {
            string template = "<td>{0}</td>";
            StringBuilder sb = new StringBuilder();
            sb.Append("<table>");
            sb.Append("<tr>");

            sb.Append(string.Format(template, "<b>First Name</b>"));
            sb.Append(string.Format(template, "<b>Last Name</b>"));
            sb.Append(string.Format(template, "<b>Email</b>"));
            sb.Append(string.Format(template, "<b>Title</b>"));
            sb.Append(string.Format(template, "<b>Address</b>"));
            sb.Append(string.Format(template, "<b>City</b>"));
            sb.Append(string.Format(template, "<b>State</b>"));
            sb.Append(string.Format(template, "<b>Zip</b>"));
            sb.Append(string.Format(template, "<b>Group</b>"));
            sb.Append("</tr>");

            foreach (var item in dataSource)
            {
                sb.Append("<tr>");

                if (Data.Utils.GetValue(item, "ContactFirstName") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "ContactFirstName").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                if (Data.Utils.GetValue(item, "ContactLastName") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "ContactLastName").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                if (Data.Utils.GetValue(item, "ContactEmail") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "ContactEmail").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                if (Data.Utils.GetValue(item, "ContactPersonalTitle") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "ContactPersonalTitle").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                if (Data.Utils.GetValue(item, "StreetName") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "StreetName").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                if (Data.Utils.GetValue(item, "City") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "City").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                if (Data.Utils.GetValue(item, "State") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "State").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                if (Data.Utils.GetValue(item, "Zip") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "Zip").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                // The group text is read through the dotted path Contact.GroupsString rather than
                // a flat field name.
                if (Data.Utils.GetValue(item, "Contact.GroupsString") != null)
                    sb.Append(string.Format(template, Data.Utils.GetValue(item, "Contact.GroupsString").ToString()));
                else
                    sb.Append(string.Format(template, " - "));

                sb.Append("</tr>");
            }

            sb.Append("</table>");

            Response.Clear();
            Response.ClearContent();
            Response.ClearHeaders();
            Response.ContentEncoding = System.Text.Encoding.UTF8;
            Response.ContentType = "application/vnd.ms-excel";
            Response.AddHeader("content-disposition", "attachment;filename=ContactsList.xls");
            Response.Write(sb.ToString());
            Response.End();
        }

        protected void lnkExport_Click(object sender, EventArgs e)
        {
            Export();
        }

        /// <summary>
        /// Expects a numeric id string. int.Parse throws FormatException otherwise.
        /// </summary>
        private void UpdateVisitDate(string contactToUpdateId)
        {
            Data.Entities.Contact.UpdateVisitDate(int.Parse(contactToUpdateId));
        }

        /// <summary>
        /// Single-contact delete that shows a success or failure alert.
        /// </summary>
        private void DeleteContact(int contactId)
        {
            DeleteContact(contactId, true);
        }

        /// <summary>
        /// A return value of exactly 1 from Contact.Delete counts as success and triggers a rebind
        /// so the row disappears. Any other value is treated as failure, and alerts appear only
        /// when showAlert is true.
        /// </summary>
        private void DeleteContact(int contactId, bool showAlert)
        {
            if (Data.Entities.Contact.Delete(contactId) == 1)
            {
                if (showAlert)
                    ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "DeleteOK", "alert('Contact removed succesfully!');", true);
                BindData();
            }
            else
                if (showAlert)
                    ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "DeleteBAD", "alert('Contact not removed!');", true);
        }

        /// <summary>
        /// A new activity filter can change the number of pages, so the list returns to page 0
        /// before rebinding.
        /// </summary>
        protected void ddlActivityTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            rptData.CurrentPageIndex = 0;
            BindData();
        }

        /// <summary>
        /// Resets to page 0 for the same reason. The new agent is picked up because ManagingAgentId
        /// is parsed again on this postback.
        /// </summary>
        protected void ddlAgents_SelectedIndexChanged(object sender, EventArgs e)
        {
            rptData.CurrentPageIndex = 0;
            BindData();
        }
    }
}
