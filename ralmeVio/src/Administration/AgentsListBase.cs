/*
 * Lists a site's agents in a paged repeater for the administration area and runs per-row and bulk
 * actions on them. BindData combines the module's view criteria, any default criteria, the search
 * box and the office filter into one expression string, asks Member.List for one page, binds the
 * repeater and then refreshes the bulk-action list. Each bound row gets its action dropdown filled
 * according to the logged user's rights. Selection state, sort order, search text and cached user
 * ids live in ViewState so they survive postbacks, while the first load seeds paging, sort and
 * search from the query string that the Edit link builds. Single and bulk delete each remove the
 * member in one data context and its linked CMS user in a second one, each under its own
 * transaction.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Linq;
using ralmeVio.CMS;
using ralmeVio.Components;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;
using System.Configuration;
using System.Data.Common;
using System.Data.Linq;
using ralmeVio.Data.DataContext;

namespace ralmeVio.Administration
{
    /// <summary>
    /// Derived controls supply the markup; every named control is looked up by ID at runtime, so a
    /// page that omits one gets null from the matching property.
    /// </summary>
    public abstract class AgentsListBase : AdministrationAgentsModule
    {
        /// <summary>
        /// Read only in Page_Init, so it must be set before Init for the featured header and item
        /// templates to be swapped in.
        /// </summary>
        public bool ShowInFeatured = false;
        /// <summary>
        /// Raised only after a single row checkbox changes, not by the check-all checkbox.
        /// </summary>
        public event EventHandler ItemSelection;
        public override PermissionLevel Role { get { return PermissionLevel.AgentRole; } }
        public virtual void OnItemSelectionChanged(EventArgs e)
        {
            if (ItemSelection != null) ItemSelection(this, e);
        }

        /// <summary>
        /// Created lazily in ViewState so the chosen MemberId strings persist across postbacks and
        /// across repeater pages.
        /// </summary>
        protected List<String> SelectedAgents
        {
            get
            {
                if (ViewState["SelectedAgents"] == null) ViewState["SelectedAgents"] = new List<String>();
                return (List<String>)ViewState["SelectedAgents"];
            }
            set { ViewState["SelectedAgents"] = value; }
        }
        /// <summary>
        /// Kept separately from SelectedAgents; AddSelected and RemoveSelected change both together
        /// so the count matches the list length.
        /// </summary>
        public int CountSelected
        {
            get
            {
                if (ViewState["CountSelected"] == null) ViewState["CountSelected"] = 0;
                return (int)ViewState["CountSelected"];
            }
            set { ViewState["CountSelected"] = value; }
        }
        /// <summary>
        /// Ignores the "-1" id and ids already in the list, so ticking the same row twice counts it
        /// once.
        /// </summary>
        protected void AddSelected(String agentId)
        {
            if (agentId.Equals("-1")) return;
            if (SelectedAgents.Exists(s => s.Equals(agentId))) return;
            SelectedAgents.Add(agentId);
            CountSelected += 1;
            litTotalMembersSelected.Text = CountSelected.ToString();
        }
        /// <summary>
        /// Ids not in the list are ignored; the count is clamped at zero and the label shows "no"
        /// instead of "0" when nothing is selected.
        /// </summary>
        protected void RemoveSelected(String agentId)
        {
            if (!SelectedAgents.Exists(s => s.Equals(agentId))) return;
            SelectedAgents.Remove(agentId);
            CountSelected -= 1;
            CountSelected = (CountSelected < 0) ? 0 : CountSelected;
            if (CountSelected > 0)
                litTotalMembersSelected.Text = CountSelected.ToString();
            else
                litTotalMembersSelected.Text = "no";
        }

        /// <summary>
        /// Touches only the rows on the current page; header, footer and separator items are
        /// skipped because they have no agent checkbox.
        /// </summary>
        protected void chkCheckAllOnPage_CheckedChanged(Object sender, EventArgs e)
        {
            foreach (RepeaterItem item in rptData.Items)
            {
                if (item.ItemType == ListItemType.Item || item.ItemType == ListItemType.AlternatingItem)
                {
                    CheckBox chkSelectAgent = (CheckBox)Helper.FindControlRecursive(item, "chkSelectAgent");
                    // Each row checkbox carries the agent id in its MemberId attribute, which
                    // becomes the key stored in SelectedAgents.
                    if (((CheckBox)sender).Checked)
                    {
                        chkSelectAgent.Checked = true;
                        AddSelected(chkSelectAgent.Attributes["MemberId"]);
                    }
                    else
                    {
                        chkSelectAgent.Checked = false;
                        RemoveSelected(chkSelectAgent.Attributes["MemberId"]);
                    }
                }
            }
        }
        protected void chkSelectAgent_CheckedChanged(Object sender, EventArgs e)
        {
            String agentId = ((CheckBox)sender).Attributes["MemberId"];
            if (((CheckBox)sender).Checked) AddSelected(agentId);
            else RemoveSelected(agentId);

            OnItemSelectionChanged(e);
        }
        /// <summary>
        /// The bulk dropdown is sought among the clicked button's siblings, so the button and
        /// dropdown must share a parent; only the "Delete" value leads to an action.
        /// </summary>
        protected void btnMembersBulkAction_Click(Object sender, CommandEventArgs e)
        {
            DropDownList ddlBulkAction = (DropDownList)Helper.FindControlRecursive(((Button)sender).Parent, "ddlBulkAction");
            if (ddlBulkAction != null)
            {
                switch (ddlBulkAction.SelectedValue)
                {
                    case "Delete":
                        template_Delete_Bulk(sender, e);
                        break;
                    case "Populate":
                        break;
                }
            }
        }
        /// <summary>
        /// Runs after every BindData; the dropdown is refilled only for administrators, and for
        /// anyone else it keeps whatever items the markup declared.
        /// </summary>
        private void CheckBulkRights()
        {
            DropDownList ddlBulkAction = (DropDownList)Helper.FindControlRecursive(Page, "ddlBulkAction");
            if (ddlBulkAction != null)
            {
                // Only Administrators can Bulk delete Profiles
                if (HasAccess(CMS.PermissionLevel.AdminRole))
                {
                    FillBulkActions(ddlBulkAction);
                }
            }
        }

        /// <summary>
        /// Each property searches the control tree on every access and returns null when the
        /// control is missing or of another type.
        /// </summary>
        private System.Web.UI.WebControls.DropDownList ddlOffices { get { return this.FindControl("ddlOffices") as DropDownList; } }
        private System.Web.UI.WebControls.TextBox txtSearchFor { get { return this.FindControl("txtSearchFor") as TextBox; } }
        private System.Web.UI.WebControls.Label litTotalMembersSelected { get { return this.FindControl("litTotalMembersSelected") as Label; } }
        private System.Web.UI.WebControls.LinkButton lnkSearch { get { return this.FindControl("lnkSearch") as LinkButton; } }
        private System.Web.UI.WebControls.DropDownList ddlSortby { get { return this.FindControl("ddlSortby") as DropDownList; } }
        private System.Web.UI.WebControls.DropDownList ddlActivityTypes { get { return this.FindControl("ddlActivityTypes") as DropDownList; } }
        private MultiTemplateRepeater rptData { get { return this.FindControl("rptData") as MultiTemplateRepeater; } }

        /// <summary>
        /// The button must be a sibling of the dropdown; the first entry with value "NONE" matches
        /// no case in btnMembersBulkAction_Click, so submitting it does nothing.
        /// </summary>
        private void FillBulkActions(System.Web.UI.WebControls.DropDownList ddlBulkAction)
        {
            Control ctrl = ddlBulkAction.Parent;
            Button btnMembersBulkAction = (Button)ctrl.FindControl("btnMembersBulkAction");

            ddlBulkAction.Items.Clear();
            ddlBulkAction.Items.Add(new ListItem("Choose Multiple Select Options...", "NONE"));
            if (HasAccess(CMS.PermissionLevel.AdminRole))
            {
                ddlBulkAction.Items.Add(new ListItem("Delete selected Agents", "Delete"));
            }
            else
            {
                ddlBulkAction.Visible = false;
                btnMembersBulkAction.Visible = false;
            }
        }
        /// <summary>
        /// Deletes every selected agent, each in its own transaction, then rebinds once. The first
        /// failure throws, which ends the loop; agents deleted before it stay committed and the
        /// catch logs the error and shows the failure alert.
        /// </summary>
        private void template_Delete_Bulk(object sender, CommandEventArgs e)
        {
            try
            {
                foreach (String agentId in SelectedAgents)
                {
                    // Ids that do not parse as integers are skipped without error.
                    int id = -1;
                    if (int.TryParse(agentId, out id))
                    {
                        using (calviNoDataContext db = new calviNoDataContext())
                        {
                            db.Connection.Open();
                            DbTransaction transaction = db.Connection.BeginTransaction();
                            db.Transaction = transaction;

                            // The linked user id is read before the member row is deleted; zero
                            // means no CMS user is attached and only the member is removed.
                            int userId = MemberUser.GetUserId(id, SiteId);
                            Boolean resMember = Member.DeleteForSiteId(id, SiteId, db);
                            Boolean res = true;
                            if (resMember)
                            {
                                if (userId != 0)
                                {
                                    using (CMS.Data.DataContext.DataCMSDataContext db2 = new CMS.Data.DataContext.DataCMSDataContext())
                                    {
                                        db2.Connection.Open();
                                        DbTransaction transaction2 = db2.Connection.BeginTransaction();
                                        db2.Transaction = transaction2;

                                        // Deleted user references are reassigned to
                                        // ReplaceDeletedUserIdWith as part of the CMS-side delete.
                                        res = CMS.Data.Entities.User.DeleteUser(userId, ReplaceDeletedUserIdWith, SiteId, db2);

                                        // The CMS transaction is committed or rolled back here,
                                        // before the member transaction is decided below.
                                        if (resMember && res && transaction2 != null) transaction2.Commit(); else transaction2.Rollback();
                                    }
                                }
                            }
                            // res stays true when no user was linked, so member-only deletes still
                            // commit.
                            if (resMember && res)
                            {
                                if (transaction != null) transaction.Commit();
                            }
                            else
                            {
                                if (transaction != null) transaction.Rollback();
                                throw new Exception("Delete Failed;");
                            }
                        }
                    }
                }
                // Rebinding reflects the removed rows; SelectedAgents and CountSelected are left
                // as they were.
                BindData();
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "DeletedOK", "<script>alert('Bulk delete operation was successful!');</script>");
            }
            catch (Exception ex)
            {
                ralmeVio.DataCore.ObjectDumper.Error("Bulk Delete Agents error: ", ex);
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "DeletedBAD", "<script>alert('Bulk delete operation did not complete successfully!');</script>");
            }
        }
        /// <summary>
        /// On the first request paging, search text and sort are taken from the query string, which
        /// the Edit link fills so returning from the editor restores the same view.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                rptData.PageSize = PageSize;
                rptData.CurrentPageIndex = PageIndex;

                txtSearchFor.SetValue(SearchForText);
                if (ddlSortby != null && ddlSortby.Items.FindByValue(SortItemsData) != null)
                {
                    ddlSortby.SelectedValue = SortItemsData;
                    SetOrderCriteria(SortItemsData);
                }
                // Cached in ViewState so CheckRights can tell if the logged user changed between
                // postbacks.
                LoggedUserID = AdministrationModule.LoggedUser.Id;
                MemberID = MemberUser.GetMemberId(AdministrationModule.LoggedUser.Id);
                // Starts the selection label at "no" to match the empty SelectedAgents list.
                if (litTotalMembersSelected != null) litTotalMembersSelected.Text = "no";
                BindOffices();
                BindData();
            }
        }

        /// <summary>
        /// With fewer than two offices the filter row is hidden and the dropdown stays unbound, so
        /// its SelectedValue is empty and BindData adds no office condition.
        /// </summary>
        private void BindOffices()
        {
            if (ddlOffices != null)
            {
                var offices = Data.Entities.Office.GetOffices(CMS.Data.Entities.Setting.SiteSettings(this.SiteId).Key("DefaultOffices"));
                if (offices.Count < 2)
                {
                    var filter = this.FindControl("trOfficeFilter");
                    if (filter != null) filter.Visible = false;
                    return;
                }
                ddlOffices.DataSource = offices.OrderBy(o => o.OfficeName);
                ddlOffices.DataTextField = "OfficeName";
                ddlOffices.DataValueField = "Id";
                ddlOffices.DataBind();
                // The empty value of "All Offices" is what BindData treats as no office filter.
                ddlOffices.Items.Insert(0, new ListItem("All Offices", ""));
                // Restores the office chosen before an Edit round trip.
                if (!string.IsNullOrEmpty(Request.QueryString["OfficeId"])) ddlOffices.SelectedValue = Request.QueryString["OfficeId"];
            }
        }

        /// <summary>
        /// Templates are replaced during Init so they are in place before the repeater creates its
        /// items.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            if (ShowInFeatured)
            {
                rptData.HeaderTemplate = this.Page.LoadTemplate("~/administration/Modules/ItemTemplates/AgentFeaturedHeaderTemplate.ascx");
                CheckBoxItemTemplate ht = new CheckBoxItemTemplate("~/administration/Modules/ItemTemplates/AgentFeaturedTemplate.ascx");
                ht.SelectItem += new EventHandler(template_SelectItem);
                rptData.ItemTemplate = ht;
            }
        }
        /// <summary>
        /// "Edit" redirects to the edit page with the current sort, search, paging and office
        /// appended so Page_Load can restore them; "Delete" runs template_Delete and stays on the
        /// page; any other value returns without redirecting.
        /// </summary>
        protected void btnAction_Click(object sender, CommandEventArgs e)
        {
            String page = String.Format("{0}?{1}", ListAgentsPage, Web.RewriteUrlHelper.GetSiteIdUrl(AdministrationModule.LoggedUser.SiteId));
            // The action button must sit directly inside the RepeaterItem so its parent holds the
            // row's ddlAction.
            RepeaterItem ri = ((Control)sender).Parent as RepeaterItem;
            DropDownList ddlActions = ri.FindControl("ddlAction") as DropDownList;
            switch (ddlActions.SelectedValue)
            {
                case "Edit":
                    page = String.Format("{0}?{1}&AgentId={2}&url={3}&SortItemsData={4}&SearchForText={5}&PageSize={6}&PageIndex={7}&OfficeId={8}",
                        EditAgentsPage, Web.RewriteUrlHelper.GetSiteIdUrl(AdministrationModule.LoggedUser.SiteId), e.CommandArgument,
                        ListAgentsPage, (ddlSortby != null) ? ddlSortby.SelectedValue : "", SearchForText, rptData.PageSize, rptData.CurrentPageIndex, ddlOffices.SelectedValue);
                    break;
                case "Delete":
                    template_Delete(sender, e);
                    return;
                default:
                    return;
            }
            ralmeVio.Web.ResponseRedirectUtils.ResponseRedirect(page, false);
        }
        /// <summary>
        /// Overload without a row data item, so delete dependency is checked through the hidden id
        /// field.
        /// </summary>
        private void FillActions(System.Web.UI.WebControls.DropDownList ddlActions, Boolean hasEdit)
        {
            FillActions(ddlActions, hasEdit, null);
        }
        /// <summary>
        /// Managers get an Edit entry and administrators a Delete entry; when hasEdit is false both
        /// the dropdown and its sibling btnAction are hidden.
        /// </summary>
        private void FillActions(System.Web.UI.WebControls.DropDownList ddlActions, Boolean hasEdit, Object dataItem)
        {
            Control ctrl = ddlActions.Parent;
            WebControl btnAction = ctrl.FindControl("btnAction") as WebControl;

            ddlActions.Items.Clear();
            if (hasEdit)
            {
                if (HasAccess(PermissionLevel.ManagerRole))
                    ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_EditListing", "EditProfile"), "Edit"));
                if (HasAccess(CMS.PermissionLevel.AdminRole))
                {
                    String dependendMsg = String.Empty;
                    Boolean hasDependend = false;
                    // Without a data item the agent id comes from the row's hidId field and
                    // listings are found by scanning Participant rows for that member id; with
                    // one, the precomputed HasListings value is read.
                    if (dataItem == null)
                    {
                        HiddenField hid = (HiddenField)Helper.FindControlRecursive(ctrl, "hidId");
                        if (hid != null)
                        {
                            int memberId = 0;
                            if (int.TryParse(hid.Value, out memberId))
                                hasDependend = Participant.All().Any(p => p.MemberId == memberId);
                        }
                    }
                    else
                    {
                        hasDependend = (bool)Data.Utils.GetValue(dataItem, "HasListings");
                    }
                    if (hasDependend)
                        dependendMsg = @"There are listings associated with this agent. Are you sure you want to delete?";

                    ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_EditListing", "DeleteAgent"), "Delete"));
                    // The client click handler asks for confirmation, with the extra listings
                    // warning when the agent has listings; returning false cancels the postback.
                    if (string.IsNullOrEmpty(dependendMsg))
                        btnAction.Attributes.Add("OnClick", "return CheckDelete(" + ddlActions.ClientID + ");");
                    else
                        btnAction.Attributes.Add("OnClick", "return CheckDeleteMsg(" + ddlActions.ClientID + ",'" + dependendMsg + "');");

                    btnAction.Attributes.Add("OnDelete", "DeleteSelectedAgent");
                }
            }
            else
            {
                ddlActions.Visible = false;
                btnAction.Visible = false;
            }
        }
        /// <summary>
        /// Chooses the row's actions: a logged user with no member record is treated as an
        /// administrator and gets the full set, otherwise the EditAgents expression is evaluated
        /// against the row's data item.
        /// </summary>
        private void CheckRights(Control sender, Object dataItem)
        {
            DropDownList ddlActions = sender.FindControl("ddlAction") as DropDownList;
            if (ddlActions != null)
            {
                // The cached MemberID is reloaded when a different user is logged in or none has
                // been found yet.
                if (LoggedUserID != AdministrationModule.LoggedUser.Id || MemberID == 0)
                    MemberID = MemberUser.GetMemberId(AdministrationModule.LoggedUser.Id);
                if (MemberID == 0)
                {
                    // Is Admin user
                    FillActions(ddlActions, true, dataItem);
                }
                else
                {
                    if (AdministrationAgentsModule.EditAgents.Evaluate(dataItem, dataItem.GetType()))
                        FillActions(ddlActions, true, dataItem);
                    else
                        FillActions(ddlActions, false, dataItem);
                }
            }
        }
        /// <summary>
        /// Templates whose root control implements IAgentRights decide their own row rights; other
        /// rows fall back to CheckRights.
        /// </summary>
        protected void rptData_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                if (e.Item.Controls[0] is IAgentRights)
                {
                    ((IAgentRights)e.Item.Controls[0]).CheckRights(e.Item.DataItem);
                }
                else
                {
                    CheckRights(e.Item, e.Item.DataItem);
                }
            }
        }
        /// <summary>
        /// Deletes one agent given by the command argument. Both the member and user deletes run as
        /// in the bulk path, but here any exception rolls back the member transaction, and the
        /// notification email is sent before commit, so an exception from sending rolls the member
        /// delete back while the CMS user delete has already been committed.
        /// </summary>
        private void template_Delete(object sender, CommandEventArgs e)
        {
            Boolean res = true;
            using (calviNoDataContext db = new Data.DataContext.calviNoDataContext())
            {
                db.Connection.Open();
                DbTransaction transaction = db.Connection.BeginTransaction();
                db.Transaction = transaction;

                try
                {
                    int id = -1;
                    // A non-numeric argument deletes nothing yet still rebinds and shows the
                    // success alert.
                    if (int.TryParse(e.CommandArgument.ToString(), out id))
                    {
                        int userId = MemberUser.GetUserId(id, SiteId);
                        Boolean resMember = Member.DeleteForSiteId(id, SiteId, db);
                        if (resMember)
                        {
                            if (userId != 0)
                            {
                                using (CMS.Data.DataContext.DataCMSDataContext db2 = new CMS.Data.DataContext.DataCMSDataContext())
                                {
                                    db2.Connection.Open();
                                    DbTransaction transaction2 = db2.Connection.BeginTransaction();
                                    db2.Transaction = transaction2;

                                    res = CMS.Data.Entities.User.DeleteUser(userId, ReplaceDeletedUserIdWith, SiteId, db2);

                                    if (resMember && res && transaction2 != null) transaction2.Commit(); else transaction2.Rollback();
                                }
                            }
                        }
                        if (resMember && res)
                        {
                            // Super administrators delete silently; everyone else triggers a
                            // notification email with the deleted agent's id and name and who
                            // deleted it.
                            if (!AdministrationModule.LoggedUser.IsInRole(ralmeVio.CMS.PermissionLevel.SuperAdminRole))
                            {
                                var m = Member.GetByMemberId(id);
                                var msg = string.Format(
                                                        @"An agent has been deleted! 
                                                            <br /> Date: {0} 
                                                            <br /> Deleted Agent Id: {1}
                                                            <br /> Deleted Agent Name: {2}
                                                            <br /> Deleted By Agent: {3} 
                                                            <br /> Deleted By UserID: {4}"
                                                        , DateTime.Now
                                                        , id
                                                        , m.Person.FullName
                                                        , AdministrationModule.LoggedUser.FullName
                                                        , AdministrationModule.LoggedUser.UserId);

                                string url = string.Format(@"{0}", CMS.Data.Entities.Site.GetSiteById(SiteId).HomeUrl);
                                string emailbody = EmailUtilities.EmailMainHtml(url, msg);

                                string sub = string.Format(@"Agent Deleted - {0}", m.Person.FullName);
                                // Falls back to the GlobalEmailBcc app setting when the site has
                                // no SendEmailTo value, so the message then goes to the same
                                // address as its bcc.
                                string toEmail = CMS.Data.Entities.Setting.SelSettingBySiteIdSettingsKey(SiteId, "SendEmailTo").Value;
                                string bcc = ConfigurationManager.AppSettings["GlobalEmailBcc"];

                                if (string.IsNullOrEmpty(toEmail)) toEmail = ConfigurationManager.AppSettings["GlobalEmailBcc"];
                                // An empty HTML wrapper result falls back to the plain message
                                // text.
                                if (string.IsNullOrEmpty(emailbody)) emailbody = msg;
                                EmailUtilities.SendEmail(toEmail, bcc, sub, emailbody);
                            }
                            if (transaction != null) transaction.Commit();
                        }
                        else
                            throw new Exception("Delete Failed;");
                    }
                    BindData();
                    Page.ClientScript.RegisterClientScriptBlock(GetType(), "DeletedOK", "<script>alert('" + syriVoResourceManager.GetString("Admin_Contacts", "AgentDeletedSuccesfully") + "');</script>");
                }
                catch (Exception ex)
                {
                    if (transaction != null) transaction.Rollback();
                    ralmeVio.DataCore.ObjectDumper.Error("Delete Agent error: ", ex);
                    Page.ClientScript.RegisterClientScriptBlock(GetType(), "DeletedOK", "<script>alert('" + syriVoResourceManager.GetString("Admin_Contacts", "AgentNotDeleted") + "');</script>");
                }
            }
        }
        private void template_SelectItem(object sender, EventArgs e)
        {
            Page.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "alertkey", "alert('lala');", true);
        }
        /// <summary>
        /// The repeater has already changed its page index, so rebinding fetches the new page with
        /// the same filters.
        /// </summary>
        protected void rptData_OnPageIndexChanged(object sender, PagingRepeaterPageChangedEventArgs e)
        {
            BindData();
        }
        /// <summary>
        /// The pager is reset before binding so new results start at page one; BindData reads the
        /// text box directly, and the stored SearchForText is used later by the Edit link.
        /// </summary>
        protected void lnkSearch_Click(object sender, EventArgs e)
        {
            ResetPager();
            BindData();
            SearchForText = txtSearchFor.GetValue<string>();
        }
        /// <summary>
        /// An empty sort value keeps the current ordering and does not rebind.
        /// </summary>
        protected void ddlSortby_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(ddlSortby.SelectedValue)) return;
            SetOrderCriteria(ddlSortby.SelectedValue);
            BindData();
        }
        /// <summary>
        /// Sort values have the form field_direction, split at the first underscore; for example
        /// "Name_DESC" gives criteria "Name" and Descending. The selected value must contain an
        /// underscore, and a direction other than ASC or DESC leaves OrderDir unchanged.
        /// </summary>
        protected void SetOrderCriteria(String order)
        {
            if (string.IsNullOrEmpty(order))
            {
                OrderByCriteria = string.Empty;
                return;
            }
            String oByCriteria = ddlSortby.SelectedValue.Substring(0, ddlSortby.SelectedValue.IndexOf("_"));
            String oDirection = ddlSortby.SelectedValue.Substring(ddlSortby.SelectedValue.IndexOf("_") + 1);
            OrderByCriteria = oByCriteria;
            switch (oDirection)
            {
                case "ASC":
                    OrderDir = ralmeVio.DataCore.OrderDirection.Ascending;
                    break;
                case "DESC":
                    OrderDir = ralmeVio.DataCore.OrderDirection.Descending;
                    break;
            }
        }
        /// <summary>
        /// Clears the stored search criteria, default criteria and search text, then shows page one
        /// of the unfiltered list.
        /// </summary>
        protected void lnkClearSearch_Click(object sender, EventArgs e)
        {
            this.SearchCriteria.Clear();
            DefaultCriteria = null;
            txtSearchFor.Text = string.Empty;
            SearchForText = string.Empty;
            ResetPager();
            BindData();
        }
        /// <summary>
        /// Builds the filter expression in which each term is field@operator@value and terms are
        /// joined with And or Or inside parentheses.
        /// </summary>
        private void BindData()
        {
            // With ViewAgents "V" and DefaultCriteria "D" this gives "(VAndD)"; with only one of
            // them that one alone, and with neither an empty string.
            String lessCriteria = DefaultCriteria;
            String cc1 = AdministrationAgentsModule.ViewAgents;
            String expSearch = String.Empty;
            if (!string.IsNullOrEmpty(lessCriteria))
            {
                if (!string.IsNullOrEmpty(cc1))
                    lessCriteria = String.Format("({0}And{1})", cc1, lessCriteria);
                else
                    lessCriteria = String.Format("{0}", lessCriteria);
            }
            else
                lessCriteria = String.Format("{0}", cc1);

            if (!string.IsNullOrEmpty(txtSearchFor.GetValue<string>().Trim()))
            {
                // Removing "@" keeps the search text from adding separators to its terms.
                string searchText = txtSearchFor.GetValue<string>().Trim().Replace("@", "");
                // For "ann" the result nests as "((((FirstName term)Or(LastName term))Or(Email
                // term))Or(Phone term))", each term being like field@Like@ann.
                expSearch = String.Format("(Member.Person.FirstName@Like@{0})", searchText);
                expSearch = String.Format("({0}Or(Member.Person.LastName@Like@{1}))", expSearch, searchText);
                expSearch = String.Format("({0}Or(Member.Email@Like@{1}))", expSearch, searchText);
                expSearch = String.Format("({0}Or(Member.Phone@Like@{1}))", expSearch, searchText);
            }
            // An office id is combined with And, so searching "ann" in office 5 matches agents of
            // office 5 whose name, email or phone is like "ann".
            if (ddlOffices != null)
            {
                if (ddlOffices.SelectedValue != "")
                {
                    if (!string.IsNullOrEmpty(expSearch))
                        expSearch = string.Format("({0}And(Member.OfficeId@Equal@{1}))", expSearch, ddlOffices.SelectedValue);
                    else
                        expSearch = string.Format("(Member.OfficeId@Equal@{0})", ddlOffices.SelectedValue);
                }
            }

            // The permission and default criteria are always kept and the search part is added
            // with And, so searching can only narrow what the user may view.
            if (!string.IsNullOrEmpty(expSearch) && !string.IsNullOrEmpty(lessCriteria)) lessCriteria = String.Format("({0}And{1})", lessCriteria, expSearch);
            else if (!string.IsNullOrEmpty(expSearch) && string.IsNullOrEmpty(lessCriteria))
                lessCriteria = expSearch;

            var ds = GetDataSource(lessCriteria);
            rptData.DataSource = ds;
            rptData.DataBind();
            // Bulk actions are refilled after every bind, so rights stay reflected after searches
            // and deletes.
            CheckBulkRights();
        }
        /// <summary>
        /// Derived lists can override this to fetch from another source; the repeater's current
        /// page index and page size give the page to load.
        /// </summary>
        protected virtual CustomDataSource GetDataSource(String searchExpression)
        {
            CustomDataSource ds = Member.List(SearchCriteria, searchExpression, OrderBy, rptData.CurrentPageIndex, rptData.PageSize, SiteId);
            return ds;
        }
        /// <summary>
        /// An explicit sort yields one ordering; without one agents are ordered by first name, then
        /// title weight, then per-site weight, all ascending.
        /// </summary>
        protected List<OrderByStruct> OrderBy
        {
            get
            {
                if (!string.IsNullOrEmpty(OrderByCriteria))
                {
                    List<OrderByStruct> ok = new List<OrderByStruct> { new OrderByStruct(OrderByCriteria, OrderDir) };
                    return ok;
                }
                else
                {
                    List<OrderByStruct> ok = new List<OrderByStruct> { 
                new OrderByStruct("Member.Person.FirstName", ralmeVio.DataCore.OrderDirection.Ascending),
                new OrderByStruct("Member.Title.Weight", ralmeVio.DataCore.OrderDirection.Ascending),
                new OrderByStruct("MemberSite.Weight", ralmeVio.DataCore.OrderDirection.Ascending)};
                    return ok;
                }
            }
        }
        private void ResetPager()
        {
            rptData.CurrentPageIndex = 0;
        }

        /// <summary>
        /// Stored as an object in ViewState and parsed back; a missing or unparseable value gives
        /// 0, which CheckRights treats as an administrator.
        /// </summary>
        protected int MemberID
        {
            get
            {
                int memberId = 0;
                if (ViewState["MemberID"] != null)
                    if (Int32.TryParse(ViewState["MemberID"].ToString(), out memberId)) return memberId;
                return memberId;
            }
            set { ViewState["MemberID"] = value; }
        }
        /// <summary>
        /// Zero when missing or unparseable, which differs from any real user id and so forces
        /// CheckRights to reload MemberID.
        /// </summary>
        protected int LoggedUserID
        {
            get
            {
                int loggedUserId = 0;
                if (ViewState["LoggedUserID"] != null)
                    if (Int32.TryParse(ViewState["LoggedUserID"].ToString(), out loggedUserId)) return loggedUserId;
                return loggedUserId;
            }
            set { ViewState["LoggedUserID"] = value; }
        }
        protected String OrderByCriteria
        {
            get
            {
                if (ViewState["OrderByCriteria"] != null)
                    return (String)ViewState["OrderByCriteria"];
                return string.Empty;
            }
            set { ViewState["OrderByCriteria"] = value; }
        }
        /// <summary>
        /// Defaults to ascending when no direction was stored.
        /// </summary>
        protected ralmeVio.DataCore.OrderDirection OrderDir
        {
            get
            {
                if (ViewState["OrderDir"] != null)
                    return (ralmeVio.DataCore.OrderDirection)ViewState["OrderDir"];
                return ralmeVio.DataCore.OrderDirection.Ascending;
            }
            set { ViewState["OrderDir"] = value; }
        }

        /// <summary>
        /// Read only from the query string, so it applies on the first load after returning from
        /// the edit page.
        /// </summary>
        protected String SortItemsData
        {
            get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["SortItemsData"]))
                {
                    return Request.QueryString["SortItemsData"];
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// ViewState takes precedence once set; before that the query string value is used, and "@"
        /// is removed on both read and write.
        /// </summary>
        protected String SearchForText
        {
            get
            {
                if (ViewState["SearchForText"] == null)
                {
                    if (!string.IsNullOrEmpty(Request.QueryString["SearchForText"]))
                    {
                        return Request.QueryString["SearchForText"].Replace("@", "");
                    }
                    return string.Empty;
                }
                return ViewState["SearchForText"].ToString();
            }
            set { ViewState["SearchForText"] = !string.IsNullOrEmpty(value) ? value.Replace("@", "") : value; }
        }
        /// <summary>
        /// A missing, unparseable or non-positive query value falls back to the repeater's own page
        /// size, e.g. "0" or "abc" both give the markup's size.
        /// </summary>
        protected int PageSize
        {
            get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["PageSize"]))
                {
                    int pageSize = 0;
                    Int32.TryParse(Request.QueryString["PageSize"].ToString(), out pageSize);
                    if (pageSize > 0) return pageSize;
                    return rptData.PageSize;
                }
                return rptData.PageSize;
            }
        }
        /// <summary>
        /// An unparseable value becomes 0 through TryParse and so selects the first page; a
        /// negative value keeps the repeater's current index.
        /// </summary>
        protected int PageIndex
        {
            get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["PageIndex"]))
                {
                    int pageIndex = 0;
                    Int32.TryParse(Request.QueryString["PageIndex"].ToString(), out pageIndex);
                    if (pageIndex >= 0) return pageIndex;
                    return rptData.CurrentPageIndex;
                }
                return rptData.CurrentPageIndex;
            }
        }
    }
}
