/*
 * Code-behind for an abstract administration user control that lists one contact's activities in a
 * paged repeater. It supports sorting, per-row actions, status-change and add-notes popups, adding
 * a new activity, and bulk deletion of checked rows. BindData is the central step: it applies the
 * activity-type filter and sort settings, asks ContactActivity.List for the current page, toggles
 * the empty-results panel, binds the status list and refills the bulk actions. Checked row ids are
 * kept in ViewState, as a list of strings plus a separate counter, and are changed only through
 * AddSelected and RemoveSelected. Sort changes and row actions redirect to a rebuilt URL, while
 * the popups and bulk delete rebind in place.
 */
using ralmeVio.CMS;
using ralmeVio.Components;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ralmeVio.Administration
{
    public abstract class ContactActivities : AdministrationContactsModule
    {
        /// <summary>
        /// Raised only when a single row checkbox changes; check-all and bulk delete change the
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
        /// Looked up on every access and null when the markup has no such label, so each caller
        /// checks for null before writing the count.
        /// </summary>
        private Label litTotalActivitiesSelected => FindControl("litTotalActivitiesSelected") as Label;

        /// <summary>
        /// The list is created lazily and stored by reference in ViewState, so Add and Remove on
        /// the returned list persist across postbacks without calling the setter.
        /// </summary>
        protected List<string> SelectedActivities
        {
            get
            {
                if (ViewState["SelectedActivities"] == null)
                    ViewState["SelectedActivities"] = new List<string>();

                return (List<string>)ViewState["SelectedActivities"];
            }
            set
            {
                ViewState["SelectedActivities"] = value;
            }
        }

        /// <summary>
        /// Kept in step with SelectedActivities by AddSelected and RemoveSelected, which skip
        /// duplicate and absent ids so the counter does not drift from the list size.
        /// </summary>
        public int CountSelected
        {
            get
            {
                if (ViewState["CountSelected"] == null)
                    ViewState["CountSelected"] = 0;

                return (int)ViewState["CountSelected"];
            }
            set
            {
                ViewState["CountSelected"] = value;
            }
        }

        /// <summary>
        /// An id of "-1" is never recorded. Adding "5" twice leaves one entry and a count of 1, and
        /// the label then shows 1.
        /// </summary>
        protected void AddSelected(string activityId)
        {
            if (activityId.Equals("-1")) return;
            if (SelectedActivities.Exists(s => s.Equals(activityId))) return;//dont add duplicates

            SelectedActivities.Add(activityId);
            CountSelected += 1;

            if (litTotalActivitiesSelected != null)
                litTotalActivitiesSelected.Text = CountSelected.ToString();
        }

        /// <summary>
        /// Ids that are not in the list are ignored. The count is clamped at zero, and at zero the
        /// label shows "no", the same text Page_Load sets on the first request.
        /// </summary>
        protected void RemoveSelected(string activityId)
        {
            if (!SelectedActivities.Exists(s => s.Equals(activityId))) return;

            SelectedActivities.Remove(activityId);
            CountSelected -= 1;
            CountSelected = CountSelected < 0 ? 0 : CountSelected;

            if (litTotalActivitiesSelected != null)
            {
                if (CountSelected > 0)
                    litTotalActivitiesSelected.Text = CountSelected.ToString();
                else
                    litTotalActivitiesSelected.Text = "no";
            }
        }

        /// <summary>
        /// Only data rows are visited, because header and footer items hold no row checkbox.
        /// Unchecking removes just the ids shown on this page; ids checked on other pages stay
        /// selected.
        /// </summary>
        protected void chkCheckAllOnPage_CheckedChanged(object sender, EventArgs e)
        {
            //if the user checks/unchecks the "Check All" checkbox then we associate the chkSelectActivity checkboxes with the global chkCheckAllOnPage
            foreach (RepeaterItem item in rptData.Items)
            {
                if (item.ItemType == ListItemType.Item || item.ItemType == ListItemType.AlternatingItem)
                {
                    CheckBox chkBox = (CheckBox)Helper.FindControlRecursive(item, "chkSelectActivity");

                    if (((CheckBox)sender).Checked)
                    {
                        chkBox.Checked = true;
                        AddSelected(chkBox.Attributes["ActivityId"]);
                    }
                    else
                    {
                        chkBox.Checked = false;
                        RemoveSelected(chkBox.Attributes["ActivityId"]);
                    }
                }
            }
        }

        protected void chkSelectActivity_CheckedChanged(object sender, EventArgs e)
        {
            // Row checkboxes carry their activity id in an "ActivityId" attribute, which is what
            // the selection list stores.
            string activityId = ((CheckBox)sender).Attributes["ActivityId"];

            if (((CheckBox)sender).Checked)
                AddSelected(activityId);
            else
                RemoveSelected(activityId);

            OnItemSelectionChanged(e);
        }

        protected void btnActivitiesBulkAction_Click(object sender, CommandEventArgs e)
        {
            // The dropdown is searched for under the button's parent, so it must share a container
            // with the button. "Populate" and the "NONE" placeholder fall through and do nothing.
            var ddlBulkAction = (DropDownList)Helper.FindControlRecursive(((Button)sender).Parent, "ddlBulkAction");

            if (ddlBulkAction != null)
            {
                switch (ddlBulkAction.SelectedValue)
                {
                    case "BulkDelete":
                        template_Delete_Bulk(sender, e);
                        break;

                    case "Populate":
                        break;
                }
            }
        }

        private void CheckBulkRights()
        {
            // The dropdown is searched for across the whole page, and its options are filled only
            // for users with ManageActivities rights.
            DropDownList ddlBulkAction = (DropDownList)Helper.FindControlRecursive(Page, "ddlBulkAction");

            if (ddlBulkAction != null)
            {
                if (HasAccess(PermissionLevel.ManageActivities))
                {
                    FillBulkActions(ddlBulkAction);
                }
            }
        }

        private void FillBulkActions(DropDownList ddlBulkAction)
        {
            Control p = ddlBulkAction.Parent;
            Button btnActivitiesBulkAction = (Button)p.FindControl("btnActivitiesBulkAction");

            // Items are cleared first because this runs on every BindData; the "NONE" placeholder
            // stays first so no action is chosen by default.
            ddlBulkAction.Items.Clear();
            ddlBulkAction.Items.Add(new ListItem("Choose Multiple Select Options...", "NONE"));

            if (HasAccess(PermissionLevel.ManageActivities))
            {
                ddlBulkAction.Items.Add(new ListItem("Delete selected Activities", "BulkDelete"));
            }
            else
            {
                ddlBulkAction.Visible = false;
                btnActivitiesBulkAction.Visible = false;
            }
        }

        private void template_Delete_Bulk(object sender, CommandEventArgs e)
        {
            try
            {
                // ToList takes a copy because RemoveSelected removes entries from
                // SelectedActivities inside the loop, and changing a list while foreach enumerates
                // it throws.
                List<string> _targetSettings = SelectedActivities.ToList();

                if (HasAccess(PermissionLevel.ManageActivities))
                {
                    foreach (string item in _targetSettings)
                    {
                        int number = -1;
                        // Ids that are not integers are skipped. The rest are removed from the
                        // selection before the row is deleted.
                        if (Int32.TryParse(item, out number))
                        {
                            RemoveSelected(number.ToString());

                            ContactActivity.Delete(number);
                        }
                    }
                    // Rebinds so the deleted rows disappear and the bulk-action list is refilled
                    // before the alert script is emitted.
                    BindData();

                    Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "DeletedOK", "<script>alert('Bulk delete operation was successful!');</script>");
                }
                else
                {
                    Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "DeletedBAD", "<script>alert('You do not have the required credentials to delete activities!');</script>");
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported with an alert; rows deleted before the
                // failure stay deleted.
                DataCore.ObjectDumper.Error("Bulk Delete Activities error: ", ex);
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "DeletedBAD", "<script>alert('Bulk delete operation did not complete successfully!');</script>");
            }
        }

        /// <summary>
        /// Defaults to "ActivityDate" whenever nothing is stored. ReadSortCriteriaFromQueryString
        /// assigns null when no SortBy is given, and the getter then falls back to this default.
        /// </summary>
        private string OrderBy
        {
            get
            {
                if (ViewState["OrderBy"] != null)
                    return (string)ViewState["OrderBy"];
                else
                    return "ActivityDate";
            }
            set
            {
                ViewState["OrderBy"] = value;
            }
        }

        /// <summary>
        /// Defaults to Descending, so an unsorted list shows the newest activity dates first.
        /// </summary>
        private OrderDirection OrderDir
        {
            get
            {
                if (ViewState["OrderDir"] != null)
                    return (OrderDirection)ViewState["OrderDir"];
                else
                    return OrderDirection.Descending;
            }
            set
            {
                ViewState["OrderDir"] = value;
            }
        }

        private List<OrderByStruct> OrderByStructure
        {
            get
            {
                // Built anew on each read from the current OrderBy and OrderDir, so it reflects
                // changes made earlier in the same request.
                return new List<OrderByStruct>() { new OrderByStruct(OrderBy, OrderDir) };
            }
        }

        /// <summary>
        /// The value 255 means no type filter and is returned when ActivityTypeId is missing or not
        /// an integer. Other integers are cast through byte: "3" gives 3, and in an unchecked
        /// context "300" wraps to 44.
        /// </summary>
        protected ContactActivityType ActivityType
        {
            get
            {
                int val = 0;
                if (!string.IsNullOrEmpty(Request.QueryString["ActivityTypeId"]))
                {
                    if (int.TryParse(Request.QueryString["ActivityTypeId"], out val))
                        return (ContactActivityType)(byte)val;
                    else
                        return (ContactActivityType)255;
                }
                else
                    return (ContactActivityType)255;
            }
        }

        /// <summary>
        /// These properties run FindControl on every access and return null when the markup lacks
        /// the id, so code that uses them without a null check needs the control present.
        /// </summary>
        private IModalPopupContainer peMain => FindControl("peMain") as IModalPopupContainer;

        private ModalPopupTriggerControl lnkAssignMember => FindControl("lnkAssignMember") as ModalPopupTriggerControl;

        private Label lblAlreadyAssigned => FindControl("lblAlreadyAssigned") as Label;

        private Label lblContactPhone => FindControl("lblContactPhone") as Label;

        private Label lblContactName => FindControl("lblContactName") as Label;

        private HtmlAnchor aContactMailTo => FindControl("aContactMailTo") as HtmlAnchor;

        private MultiTemplateRepeater rptData => FindControl("rptData") as MultiTemplateRepeater;

        private HtmlGenericControl divNoResults => FindControl("divNoResults") as HtmlGenericControl;

        private HtmlGenericControl divContactPhone => FindControl("divContactPhone") as HtmlGenericControl;

        private RadioButtonList rblStatuses => FindControl("rblStatuses") as RadioButtonList;

        private HiddenField hdfActivityId => FindControl("hdfActivityId") as HiddenField;

        private TextBox txtAddNotes => FindControl("txtAddNotes") as TextBox;

        private DropDownList ddlSortBy => FindControl("ddlSortBy") as DropDownList;

        protected void ShowPopup(object sender, ModalPopupEventArgs e)
        {
            peMain.LoadControls(e);
        }

        protected void ExitPopup(object sender, ModalPopupEventArgs e)
        {
            // Rebinds before closing so the list shows any changes made in the popup.
            BindData();
            peMain.ClosePopup(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the first request binds here; postbacks rebind in the handlers that change
            // data, paging or popups.
            if (!IsPostBack)
            {
                if (litTotalActivitiesSelected != null)
                    litTotalActivitiesSelected.Text = "no";

                BindData();
            }
        }

        protected void BindData()
        {
            CheckInitialized();

            //if the user choose a specific type of activity then add this criteria
            if (ActivityType != (ContactActivityType)255)
                SearchCriteria.Add(new Criteria() { Key = "ActivityType", Operand = Operand.Equal, Value = ActivityType });

            //check querystring sorting options
            ReadSortCriteriaFromQueryString();

            var result = ContactActivity.List(SearchCriteria, DefaultCriteria, OrderByStructure,
                rptData.CurrentPageIndex, rptData.PageSize, ContactId);

            rptData.DataSource = result;
            rptData.DataBind();

            // TotalItems counts every matching row, not just this page, so the empty panel appears
            // only when nothing matches at all.
            if (result.TotalItems > 0)
            {
                divNoResults.Visible = false;
                rptData.Visible = true;
            }
            else
            {
                divNoResults.Visible = true;
                rptData.Visible = false;
            }

            if (rblStatuses != null)
            {
                rblStatuses.DataSource = EnumToList.ListActivityStatus();
                rblStatuses.DataTextField = "Text";
                rblStatuses.DataValueField = "Value";
                rblStatuses.DataBind();
            }

            // Runs last so the bulk-action dropdown is refilled after each rebind.
            CheckBulkRights();
        }

        protected void rptData_OnPageIndexChanged(object sender, PagingRepeaterPageChangedEventArgs e)
        {
            // Rebinds so List is called with the repeater's current page index.
            BindData();
        }

        protected void rptData_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType.Equals(ListItemType.Item) || e.Item.ItemType.Equals(ListItemType.AlternatingItem))
            {
                HiddenField hdfId = (HiddenField)e.Item.FindControl("hdfId");
                HiddenField hdfStatus = (HiddenField)e.Item.FindControl("hdfStatus");
                HiddenField hdfDescription = (HiddenField)e.Item.FindControl("hdfDescription");
                Label lblStatus = (Label)e.Item.FindControl("lblStatus");
                LinkButton lnkChangeStatus = (LinkButton)e.Item.FindControl("lnkChangeStatus");

                // The hidden field must hold an ActivityStatus name or number, or Enum.Parse
                // throws.
                ActivityStatus status = (ActivityStatus)Enum.Parse(typeof(ActivityStatus), hdfStatus.Value);
                string formattedStatus = syriVoResourceManager.GetActivityStatusString(status.ToString());

                // RemedialAction rows show the status as plain text with the change link hidden;
                // every other status gets a link that opens the change-status popup on the client.
                if (status == ActivityStatus.RemedialAction)
                {
                    lblStatus.Text = formattedStatus;
                    if (lnkChangeStatus != null)
                        lnkChangeStatus.Visible = false;
                }
                else
                {
                    lnkChangeStatus.Text = formattedStatus;
                    if (hdfId != null)
                    {
                        // The onclick returns the client function's result, which decides whether
                        // the link posts back.
                        lnkChangeStatus.Attributes["onclick"] = "return ShowChangeStatusPopup('" + hdfId.Value + "', '" + status.ToString() + "');";
                    }
                }
                DropDownList ddlActions = (DropDownList)e.Item.FindControl("ddlAction");
                Button btnAction = (Button)e.Item.FindControl("btnAction");
                if ((ddlActions != null) && (btnAction != null))
                {
                    FillActions(ddlActions);
                    // Only the description is JavaScript-encoded, because it is free text placed
                    // inside a quoted argument; the id and status name are inserted as they are.
                    btnAction.Attributes.Add("OnClick", "return RunClientScript(" + ddlActions.ClientID + ", '" + hdfId.Value + "', '" + status.ToString() + "', '" + System.Web.HttpUtility.JavaScriptStringEncode(hdfDescription.Value) + "');");
                }

                HtmlGenericControl divOtherDetails = (HtmlGenericControl)e.Item.FindControl("divOtherDetails");
                if (divOtherDetails != null)
                {
                    divOtherDetails.InnerHtml = FormatOtherDetails(divOtherDetails.InnerHtml);
                }

                LinkButton lnkEmailContent = (LinkButton)e.Item.FindControl("lnkEmailContent");
                if ((lnkEmailContent != null) && (hdfId != null))
                    lnkEmailContent.Attributes.Add("OnClick", "return OpenEmailContentPage(" + hdfId.Value + ");");
            }
        }

        private string FormatOtherDetails(string xmlString)
        {
            string emailContentDetails;
            // The markup is read as an XML string dictionary and rendered with ": " and "<br />"
            // as separators. When that yields nothing, the raw markup is used unchanged.
            string emailReadableContent = Web.SerializableDictionary.DeserializeXml<string, string>(xmlString).ToFormattedString(": ", "<br />");
            if (!string.IsNullOrEmpty(emailReadableContent))
                emailContentDetails = emailReadableContent;
            else
                emailContentDetails = xmlString;

            // Links open in a new window, doubled line breaks collapse, and the bold "Other
            // Details" heading is removed, in that order.
            emailContentDetails = AddTargetBlank(emailContentDetails);
            emailContentDetails = RemoveExtraNewLine(emailContentDetails);
            // Remove the <b>Other Details: </b> text
            return emailContentDetails.Replace("<b>Other Details: </b>", "");
        }

        private string AddTargetBlank(string input)
        {
            // Handles each "<a " up to its "</a>", adding target="_blank" when that span lacks
            // "target". For example, x <a href="u">t</a> becomes x <a target="_blank"
            // href="u">t</a>. The loop stops at an anchor that has no closing tag.
            int aOpenIndex = input.IndexOf("<a ");

            while (aOpenIndex > 0)
            {
                int aCloseIndex = input.IndexOf("</a>", aOpenIndex);
                if (aCloseIndex < 0)
                    break;
                int targetIndex = input.IndexOf("target", aOpenIndex, aCloseIndex - aOpenIndex);
                if (targetIndex < 0)
                    input = input.Insert(aOpenIndex + 3, "target=\"_blank\" ");

                aOpenIndex = input.IndexOf("<a ", aCloseIndex);                
            }

            return input;
        }

        private string RemoveExtraNewLine(string input)
        {
            // Matches two br tags with optional spaces before the slash and whitespace between
            // them. Matches do not overlap, so three tags in a row become two, not one.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"<br */>\s*<br */>");
            return regex.Replace(input, "<br />");
        }

        private void FillActions(DropDownList ddlActions)
        {
            // Users without ManageContacts rights get an empty list. The values are fixed English
            // strings that btnAction_Click switches on, and only the display text is localized.
            ddlActions.Items.Clear();
            if (HasAccess(PermissionLevel.ManageContacts))
            {
                ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "Email_Contact"), "Email Contact"));
                ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "Change_Status"), "Change Status"));
                ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "Add_Notes"), "Add Notes"));
                ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "View_Notes"), "View Notes"));
                ddlActions.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Contacts", "DeleteActivity"), "Delete"));
            }
        }

        protected void btnAction_Click(object sender, CommandEventArgs e)
        {
            // The return URL keeps SiteId, ContactId and any ActivityTypeId but drops SortBy, so
            // the list comes back in the default order.
            string pageUrl = string.Format("SiteId={0}&ContactId={1}",
                SiteId, ContactId);
            string redirectUrl = string.Format("ContactActivities.aspx?{0}", pageUrl);

            if (!string.IsNullOrEmpty(Request.QueryString["ActivityTypeId"]))
            {
                redirectUrl += string.Format("&ActivityTypeId={0}", Request.QueryString["ActivityTypeId"]);
            }

            DropDownList ddlActions = (DropDownList)((Control)sender).Parent.FindControl("ddlAction");

            int cmdId;
            // A CommandArgument that is not an integer leaves cmdId at 0, and that 0 is what
            // Delete receives.
            int.TryParse(e.CommandArgument.ToString(), out cmdId);

            // Only "Email Contact" and "Delete" are handled here; any other value just redirects
            // back to the list.
            switch (ddlActions.SelectedValue)
            {
                case "Email Contact":
                    Contact con = Contact.GetContactById(ContactId);

                    if (con != null)
                    {
                        ResponseRedirectUtils.ResponseRedirect("EmailTools.aspx?SendTo=" + con.ContactEmail.Email.EmailAddres + "&ReturnUrl=ContactActivities.aspx?ContactId=" + con.Id, false);
                        // The return stops the method from reaching the final redirect; if the
                        // contact is not found, it falls through to that redirect instead.
                        return;
                    }
                    break;

                case "Delete":
                    ContactActivity.Delete(cmdId);
                    break;
            }

            ResponseRedirectUtils.ResponseRedirect(redirectUrl, true);
        }

        protected void lnkChangeStatusOk_Click(object sender, EventArgs e)
        {
            int id;
            // The popup fills hdfActivityId. If no activity is found for the parsed id, nothing is
            // saved, but the list still rebinds.
            int.TryParse(hdfActivityId.Value, out id);
            ContactActivity act = ContactActivity.GetById(id);
            if (act != null)
            {
                act.Status = (ActivityStatus)Enum.Parse(typeof(ActivityStatus), rblStatuses.SelectedValue);
                act.SaveOrUpdate();
            }
            BindData();
        }

        protected void lnkAddNotesOk_Click(object sender, EventArgs e)
        {
            int id;
            int.TryParse(hdfActivityId.Value, out id);
            ContactActivity act = ContactActivity.GetById(id);
            if (act != null)
            {
                // Replaces the whole description with the textbox text rather than appending to
                // it.
                act.ActivityDescription = txtAddNotes.Text;
                act.SaveOrUpdate();
            }
            BindData();
        }

        protected void ChangeOrder(object sender, CommandEventArgs e)
        {
            string newOrderBy = e.CommandArgument.ToString();
            // A new column always starts Ascending, and the same column toggles. From the default
            // ActivityDate Descending, clicking ActivityDate gives Ascending, a second click gives
            // Descending, and clicking another column gives Ascending.
            if ((OrderBy != newOrderBy) || (OrderDir == OrderDirection.Descending))
                OrderDir = OrderDirection.Ascending;
            else
                OrderDir = OrderDirection.Descending;
            OrderBy = newOrderBy;

            // Removes every "&"-separated segment whose name is exactly SortBy, then appends the
            // new value. The redirect carries the sort, and ReadSortCriteriaFromQueryString
            // applies it on the next bind.
            string url = string.Join("&", Request.RawUrl.Split('&').Where(qsPair => qsPair.Split('=')[0] != "SortBy").ToArray());
            url = url + "&SortBy=" + OrderBy + "_" + (OrderDir == OrderDirection.Ascending ? "Asc" : "Desc");
            ResponseRedirectUtils.ResponseRedirect(url, false);
        }

        private void ReadSortCriteriaFromQueryString()
        {
            string q = Request.QueryString["SortBy"];
            if (string.IsNullOrEmpty(q))
            {
                OrderBy = null;
            }
            else
            {
                if (ddlSortBy != null && ddlSortBy.Items.FindByValue(q) != null)
                    ddlSortBy.SelectedValue = q;
                // The value is split at its first underscore: "ActivityDate_Desc" gives the column
                // ActivityDate and direction Descending. A suffix other than Asc or Desc leaves
                // OrderDir unchanged.
                OrderBy = q.Substring(0, q.IndexOf("_"));
                switch (q.Substring(q.IndexOf("_") + 1))
                {
                    case "Asc":
                        OrderDir = OrderDirection.Ascending;
                        break;

                    case "Desc":
                        OrderDir = OrderDirection.Descending;
                        break;
                }
            }
        }

        protected void lnkAddNewActivityOk_Click(object sender, EventArgs e)
        {
            ContactActivity act = Factory<calviNoDataContext>.GetNewEntity<ContactActivity, int>();
            act.ActivityDate = DateTime.Now;
            act.ActivityType = ContactActivityType.Unspecified;//for now it's always going to be this type (generic activity)
            // The same notes text goes into both the description and OtherDetails; the type and
            // status are fixed values.
            act.ActivityDescription = Web.Extensions.GetValue<string>("txtAddActivityNotes", this);
            act.OtherDetails = Web.Extensions.GetValue<string>("txtAddActivityNotes", this);
            act.ContactID = ContactId;
            act.Status = ActivityStatus.NoActionRequired;//for now it's always going to be this status

            // Changes are submitted before BindData so the new row appears in the rebound list,
            // and the textbox is then cleared so the popup opens empty next time.
            Factory<calviNoDataContext>.SubmitChanges();

            BindData();//rebind the display

            //now reset the popup values
            Web.Extensions.SetValue<string>("txtAddActivityNotes", this, string.Empty);
        }
    }
}
