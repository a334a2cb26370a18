/*
 * Lists property listings for the administration pages in a paged repeater. It builds the filtered
 * query, fills each row's action menu, tracks checkbox selections and runs per-row and bulk
 * actions. Sorting, paging, row actions, bulk actions and exports arrive as postback handlers.
 * Most of them rebind through BindData with QuickSearchCriteria, redirect to another admin page,
 * or write a file straight to the response and end it. Selection state lives in ViewState lists
 * and a counter, so it survives postbacks and page changes, and AddSelected/RemoveSelected keep a
 * label and hidden fields on the page in step with it. Access filters are strings shaped like
 * "(Field@Operator@Value)" joined with And/Or; CanEditCondition and CanViewCondition build them,
 * and they travel with every search to Listing.AdminListSearchResults.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.IO.Compression;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Components;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Files;
using ralmeVio.Web;
using Listing = ralmeVio.Data.Entities.Listing;
using ListItem = System.Web.UI.WebControls.ListItem;
using Image = System.Web.UI.WebControls.Image;
using PageSize = iTextSharp.text.PageSize;
using iTextSharp.text;
using iTextSharp.text.pdf;
using NReco.PdfGenerator;
using CarlosAg.ExcelXmlWriter;

namespace ralmeVio.Administration
{
    /// <summary>
    /// Abstract base for listing result pages. It depends on controls that derived pages put in
    /// their markup under fixed ids (rptData, ddlActions, cbListing, popupMain, up1, ddlBulkAction
    /// and the bulk hidden fields). It also uses inherited members such as BindData,
    /// QuickSearchCriteria, OrderDir, OrderByCriteria, SiteId and HasAccess.
    /// </summary>
    public abstract class AdminSearchResultsPage : AdminListingsPage
    {
        /// <summary>
        /// Written by the CurrentPage getter, which reloads the page model on every read and
        /// overwrites this field each time, so it only ever holds the most recently loaded value.
        /// </summary>
        private ralmeVio.CMS.Data.Entities.AdminPageModel _currentPage = null;

        /// <summary>
        /// Every derived page needs the Admin permission level unless it overrides this property
        /// again.
        /// </summary>
        public override PermissionLevel Role
        {
            get
            {
                return PermissionLevel.Admin;
            }
        }

        /// <summary>
        /// Raised only by cbListing_CheckedChanged after a single row checkbox changes the
        /// selection; the select-all handler changes the selection without raising it.
        /// </summary>
        public event EventHandler ItemSelection;
        /// <summary>
        /// The null check lets the page run with no subscribers; handlers always receive the page
        /// itself as sender.
        /// </summary>
        public virtual void OnItemSelectionChanged(EventArgs e)
        {
            if (ItemSelection != null)
            {
                ItemSelection(this, e);
            }
        }

        /// <summary>
        /// Re-raised from the repeater's own page change so that code outside the page can react to
        /// paging.
        /// </summary>
        public event PagingRepeaterPageChangedEventHandler PageIndexChanged;
        /// <summary>
        /// The sender argument is accepted but not forwarded: subscribers always see the page as
        /// sender, with the repeater's event args.
        /// </summary>
        public virtual void OnPageIndexChanged(object sender, ralmeVio.Components.PagingRepeaterPageChangedEventArgs e) {
            if (PageIndexChanged != null) PageIndexChanged(this, e);
        }

        /// <summary>
        /// Runs the setup only on the first GET. On postbacks the label text and the bulk dropdown
        /// items come back from view state instead of being rebuilt.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // "no" is the same text RemoveSelected writes when the count drops to zero, so the
                // label reads "no ... selected" from the start.
                if (litTotalListingsSelected != null) litTotalListingsSelected.Text = "no";
                //Control the access to bulkDeleteListings (checkBoxes for each listing and All listings is allowed by default)   
                CheckBulkRights();
            }
        }

        /// <summary>
        /// Rebinds before raising PageIndexChanged, so subscribers run after the repeater already
        /// holds the rows of the new page.
        /// </summary>
        protected void rptData_OnPageIndexChanged(object sender, PagingRepeaterPageChangedEventArgs e)
        {
            BindData(QuickSearchCriteria);
            OnPageIndexChanged(sender, e);
        }

        /// <summary>
        /// Flips the sort direction first and then resets it to ascending when a different column
        /// is clicked. Trace: sorted by Price ascending, clicking Price gives Price descending;
        /// clicking Town next gives Town ascending. With no column stored yet, the first column
        /// clicked takes the opposite of the stored direction.
        /// </summary>
        protected void lnkOrder_Click(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // This unconditional toggle makes a repeat click on the current column reverse the
            // order; the branch below undoes it for a new column.
            if (OrderDir == OrderDirection.Ascending) OrderDir = OrderDirection.Descending; else OrderDir = OrderDirection.Ascending;

            if (string.IsNullOrEmpty(OrderByCriteria))
            {
                OrderByCriteria = e.CommandArgument.ToString();
            }
            else
            {
                // Choosing a new column discards the toggle above so every newly chosen column
                // starts ascending.
                if (OrderByCriteria != e.CommandArgument.ToString())
                {
                    OrderByCriteria = e.CommandArgument.ToString();
                    OrderDir = OrderDirection.Ascending;
                }
            }

            // The rebind uses the quick search criteria kept by the page, so sorting keeps the
            // current filter.
            BindData(QuickSearchCriteria);
        }

        /// <summary>
        /// Returns 0 when the query value is absent or empty. A non-numeric value makes int.Parse
        /// throw a FormatException instead of falling back to 0.
        /// </summary>
        public int ContactId
        {
            get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["ContactId"])) return int.Parse(Request.QueryString["ContactId"].ToString());
                else return 0;
            }
        }

        /// <summary>
        /// bool.Parse accepts "true" or "false" in any letter case; any other non-empty value
        /// throws, and an absent value gives false.
        /// </summary>
        public bool ShowPicks
        {
            get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["ShowPicks"])) return bool.Parse(Request.QueryString["ShowPicks"].ToString());
                else return false;
            }
        }

        /// <summary>
        /// Same parsing rules as ShowPicks, read from the ShowSaved query value.
        /// </summary>
        public bool ShowSaved
        {
             get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["ShowSaved"])) return bool.Parse(Request.QueryString["ShowSaved"].ToString());
                else return false;
            }
        }
       
        /// <summary>
        /// With a ContactId and ShowPicks or ShowSaved, the caller's default expression is replaced
        /// by an Id filter built from the contact's saved listings. Picks are the relations with a
        /// SavedByUserSiteId, saved ones those without. Trace: relations for listings 12 (user site
        /// 3), 15 (none) and 20 (user site 3) give "(Id@In@12,20)" for picks and "(Id@In@15)" for
        /// saved. Without those query values the expression passes through unchanged.
        /// </summary>
        public override CustomDataSource DataSource(MultiTemplateRepeater rptData, List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy)
        {
            if (ContactId != 0 && (ShowPicks || ShowSaved))
            {
                // Seeded with an Id list holding only -1; it stays in effect when the contact has
                // no relation of the requested kind, so the search is never left on the caller's
                // default.
                defaultExpression = "(Id@In@-1)";
                // Loaded once and shared by both branches below.
                var savedListingsRelations = ContactSavedListings.GetListingsForContact(ContactId);

                if (ShowPicks)
                {
                    // The Any test guards the Aggregate call, which throws on an empty sequence
                    // when no seed is given.
                    if (savedListingsRelations.Count > 0 && savedListingsRelations.Any(ssr => ssr.SavedByUserSiteId.HasValue))
                    {
                        // Aggregate joins the ids with commas, so three relations give "12,20,31"
                        // with no trailing separator.
                        string savedListings = savedListingsRelations.Where(ssr => ssr.SavedByUserSiteId.HasValue).Select(sh => sh.ListingId.ToString()).Aggregate((current, next) => current + "," + next);
                        if (savedListings.Length > 0) defaultExpression = "(Id@In@" + savedListings + ")";
                    }
                }
                
                // Not an else: when both ShowPicks and ShowSaved are true and saved relations
                // exist, this branch overwrites the picks filter set above.
                if (ShowSaved)
                {
                    if (savedListingsRelations.Count > 0 && savedListingsRelations.Any(ssr => !ssr.SavedByUserSiteId.HasValue))
                    {
                        string savedListings = savedListingsRelations.Where(ssr => !ssr.SavedByUserSiteId.HasValue).Select(sh => sh.ListingId.ToString()).Aggregate((current, next) => current + "," + next);
                        if (savedListings.Length > 0) defaultExpression = "(Id@In@" + savedListings + ")";
                    }
                }
            }

            // Combines the search criteria with both access conditions, takes the page index and
            // size from the repeater so only one page is fetched, and passes the site, featured
            // ordering, agent-first flag and parent site through.
            return Listing.AdminListSearchResults(searchCriteria, defaultExpression, CanEditCondition(), CanViewCondition(), orderBy, rptData.CurrentPageIndex, rptData.PageSize, RewriteUrlHelper.SiteID, this.FeaturedOrderString, AgentListingsFirst, ParentSiteId);
        }

        /// <summary>
        /// True unless the query value is exactly "Off". The comparison is ordinal and
        /// case-sensitive, so "off" or an absent value keep agent listings first.
        /// </summary>
        protected bool AgentListingsFirst
        {
            get
            {
                bool Result = true;
                if ("Off".Equals(Request.QueryString["AgentListingsFirst"])) Result = false;
                return Result;
            }
        }

        /// <summary>
        /// Looks up popupMain through FindControl on the page and does nothing when it is missing
        /// or does not implement IModalPopupContainer.
        /// </summary>
        protected void SavePopupShow(object sender, ralmeVio.Web.ModalPopupEventArgs e)
        {
            ralmeVio.Web.IModalPopupContainer popup = this.FindControl("popupMain") as ralmeVio.Web.IModalPopupContainer;
            if (popup != null) popup.LoadControls(e);
        }

        /// <summary>
        /// Loads the Facebook API key popup for the current site alias. btnAction_Click calls it
        /// when that alias has no key stored.
        /// </summary>
        protected void FBKeyShow()
        {
            ralmeVio.Web.IModalPopupContainer popup = this.FindControl("popupMain") as ralmeVio.Web.IModalPopupContainer;
            if (popup != null) popup.LoadControls(new ralmeVio.Web.ModalPopupEventArgs("~/administration/Modules/PopupFacebookKey.ascx", String.Format("SiteAliasId={0}", CurrentSiteAlias.Id), "Facebook API Key"));
        }

        /// <summary>
        /// Inspects four tab spans in a fixed order, and the last one whose class is exactly
        /// "TabSelected" wins; with none marked the result stays "OfficeListings". A class value
        /// holding more than that one word does not count. btnAction_Click puts the result into the
        /// return URL so the search page reopens on the same tab.
        /// </summary>
        protected string SelectedTab
        {
            get
            {
                
                //I N I T I A L   T A B
                string selectedTab = "OfficeListings";

                // Each read searches the whole control tree recursively, four times per read of
                // this property.
                HtmlContainerControl tab_OfficeListings = Web.Helper.FindControlRecursive(Page, "spanOfficeListings") as HtmlContainerControl;   
                
                if (tab_OfficeListings != null && tab_OfficeListings.Attributes["class"] == "TabSelected")
                    selectedTab = "OfficeListings";

                HtmlContainerControl tab_MLSSearch = Web.Helper.FindControlRecursive(Page, "spanMLSSearch") as HtmlContainerControl;

                if (tab_MLSSearch != null && tab_MLSSearch.Attributes["class"] == "TabSelected")
                    selectedTab = "MLSSearch";

                HtmlContainerControl tab_SearchById = Web.Helper.FindControlRecursive(Page, "spanSearchById") as HtmlContainerControl;

                if (tab_SearchById != null && tab_SearchById.Attributes["class"] == "TabSelected")
                    selectedTab = "SearchById";

                HtmlContainerControl tab_ManuallyAddedSearch = Web.Helper.FindControlRecursive(Page, "spanManuallyAddedSearch")as HtmlContainerControl;
                
                if (tab_ManuallyAddedSearch != null && tab_ManuallyAddedSearch.Attributes["class"] == "TabSelected")
                    selectedTab = "ManuallyAddedSearch";

                return selectedTab;

            }
        }

        /// <summary>
        /// Starts from listings whose agent is the logged user's member id, ANDs the site's
        /// AdminEditListings expression, then ORs the user's own EditListings setting. Trace with
        /// member 42, site "(OfficeId@Equal@7)", user "(Status@Equal@Active)":
        /// "(((AgentId@Equal@42)And(OfficeId@Equal@7))Or(Status@Equal@Active))". Because the user
        /// setting is ORed last, it widens the result beyond the site restriction. Empty settings
        /// are skipped.
        /// </summary>
        protected string CanEditCondition()
        {
            int memberId = Data.Entities.MemberUser.GetMemberId(AdministrationModule.LoggedUser.Id);
            string condition = string.Format("(AgentId@Equal@{0})", memberId);
            string memberSetting = SiteExtensions.Key(Setting.SiteSettings(SiteId), "AdminEditListings");
            string loggedUserSetting = AdministrationModule.LoggedUser.Setting("EditListings");

            if (!string.IsNullOrEmpty(memberSetting)) condition = string.Format("({0}And{1})", condition, memberSetting);
            if (!string.IsNullOrEmpty(loggedUserSetting)) condition = string.Format("({0}Or{1})", condition, loggedUserSetting);
            return condition;
        }

        /// <summary>
        /// Same shape as CanEditCondition without the site setting: own listings ORed with the
        /// user's ViewListings expression, or just "(AgentId@Equal@42)" for member 42 when that
        /// setting is empty.
        /// </summary>
        protected string CanViewCondition()
        {
            int memberId = Data.Entities.MemberUser.GetMemberId(AdministrationModule.LoggedUser.Id);
            string condition = string.Format("(AgentId@Equal@{0})", memberId);
            string loggedUserSetting = AdministrationModule.LoggedUser.Setting("ViewListings");

            if (!string.IsNullOrEmpty(loggedUserSetting)) condition = string.Format("({0}Or{1})", condition, loggedUserSetting);
            return condition;
        }

        /// <summary>
        /// Loads the listing and evaluates the site's AdminEditListings expression against it;
        /// returns false when the id finds no listing. FillActions calls this once per row when
        /// deciding on the Agent Flyer item.
        /// </summary>
        protected bool IsOfficeListing(int listingId)
        {
            Listing item = Listing.GetByListingIdNotForPersistence(listingId);
            if (item != null)
                return ListingExtenssions.EvaluateListing(Setting.SiteSettings(SiteId).Key("AdminEditListings"), item, typeof(Listing), true, RewriteUrlHelper.SiteID);
            else return false;
        }

        /// <summary>
        /// Answers true for any id here; derived pages can override it to restrict editing per
        /// listing.
        /// </summary>
        protected virtual bool CanEdit(int listingId)
        {
            return true;
        }

        /// <summary>
        /// Defaults to "ViewDetails", the value of the View Online menu item. FillActions changes
        /// it to "SaveToContact" when a ContactId is present, and because it lives in ViewState
        /// that choice persists across postbacks.
        /// </summary>
        public string DefaultActivity
        {
            get
            {
                if (ViewState["DefaultActivity"] == null) ViewState["DefaultActivity"] = "ViewDetails";
                return ViewState["DefaultActivity"].ToString();
            }
            set { ViewState["DefaultActivity"] = value; }
        }
        
        /// <summary>
        /// Empty means every action permitted by the user's rights is offered. Otherwise each
        /// action is kept only when its key occurs as a substring, e.g. "PrintFlyer,EmailListing"
        /// keeps just those two among the gated items.
        /// </summary>
        public string ActionsToShow
        {
            get
            {
                if (ViewState["ActionsToShow"] != null) return ViewState["ActionsToShow"].ToString();
                else return string.Empty;
            }
            set { ViewState["ActionsToShow"] = value; }
        }

        /// <summary>
        /// True only when the site setting equals "true" ignoring case; a missing or any other
        /// value disables duplication.
        /// </summary>
        public bool AdminAllowListingDuplication
        {
            get
            {
                bool result = false;
                string adminAllowListingDuplication = SiteExtensions.Key(Setting.SiteSettings(SiteId), "AdminAllowListingDuplication");
                if (!string.IsNullOrEmpty(adminAllowListingDuplication) && adminAllowListingDuplication.Equals("true", StringComparison.InvariantCultureIgnoreCase)) result = true;
                return result;
            }
        }

        /// <summary>
        /// int.TryParse leaves 0 when the query value is absent or not a number, so those cases
        /// look up page id 0.
        /// </summary>
        private int PageId
        {
            get
            {
                int Result = 0;
                int.TryParse(Request.QueryString["PageId"], out Result);
                return Result;
            }
        }

        /// <summary>
        /// Loaded with AdminPage.Get from PageId and SiteId on every read and may be null, which
        /// FillActions checks before testing the page version.
        /// </summary>
        protected ralmeVio.CMS.Data.Entities.AdminPageModel CurrentPage
        {
            get
            {
                _currentPage = ralmeVio.CMS.Data.Entities.AdminPage.Get(PageId, SiteId);
                return _currentPage;
            }
        }

        /// <summary>
        /// FillBulkActions maps "PrintListings" and "EmailListings" to a preselected bulk option;
        /// any other value, including the empty default, selects nothing.
        /// </summary>
        public string DefaultBulkAction
        {
            get
            {
                if (ViewState["DefaultBulkAction"] == null) ViewState["DefaultBulkAction"] = "";
                return ViewState["DefaultBulkAction"].ToString();
            }
            set { ViewState["DefaultBulkAction"] = value; }
        }

        /// <summary>
        /// Set to true only around AddSelected/RemoveSelected calls made from checkbox handlers, so
        /// those calls also refresh the label and hidden fields. Calls with it false, as in
        /// template_Delete_Bulk, change only the lists and count.
        /// </summary>
        public bool SelectFromClick
        {
            get
            {
                if (ViewState["SelectFromClick"] == null) ViewState["SelectFromClick"] = false;
                return (bool)ViewState["SelectFromClick"];
            }
            set { ViewState["SelectFromClick"] = value; }
        }
        
        /// <summary>
        /// Listing ids stored as strings. The getter places a new list in ViewState on first read,
        /// so adding to or removing from the returned list changes the stored selection directly.
        /// </summary>
        public List<string> SelectedListings
        {
            get
            {
                if (ViewState["selectedListings"] == null) ViewState["selectedListings"] = new List<string>();
                return ViewState["selectedListings"] as List<string>;
            }
            set { ViewState["selectedListings"] = value; }
        }
        
        /// <summary>
        /// Filled only when a click selection carries a non-empty listing name; BulkExport takes
        /// its PDF names from here.
        /// </summary>
        public List<string> SelectedListingNames
        {
            get
            {
                if (ViewState["selectedListingNames"] == null) ViewState["selectedListingNames"] = new List<string>();
                return ViewState["selectedListingNames"] as List<string>;
            }
            set { ViewState["selectedListingNames"] = value; }
        }

        /// <summary>
        /// Read and cleared by template_Delete_Bulk, which runs RemoveSelected on each of its
        /// entries.
        /// </summary>
        public List<string> SelectedListingsForBulkAction
        {
            get
            {
                if (ViewState["SelectedListingsForBulkAction"] == null) ViewState["SelectedListingsForBulkAction"] = new List<string>();
                return ViewState["SelectedListingsForBulkAction"] as List<string>;
            }
            set { ViewState["SelectedListingsForBulkAction"] = value; }
        }
        
        /// <summary>
        /// Rebuilt from SelectedListings on every read, with one listing lookup per selected id,
        /// and stored back into ViewState. Ids that do not parse as integers are skipped.
        /// </summary>
        public List<string> BulkDeleteListings
        {
            get
            {
                if (ViewState["BulkDeleteListings"] == null) ViewState["BulkDeleteListings"] = new List<string>();

                List<string> bulkIdsDeleteListings = new List<string>();
                foreach (string listingId in SelectedListings)
                {
                    int tempListingId = -1;

                    if(int.TryParse(listingId, out tempListingId))
                    {
                        var listingLookUp = Listing.GetByListingId(tempListingId);

                        // Only local-source listings qualify. Inside that, a user with the delete
                        // permission must also pass CanEditListing with the edit condition, while
                        // an Administrator skips both checks but not the local-source one.
                        if ((listingLookUp.ListingSource == ListingSource.Local) && ((HasAccess(CMS.PermissionLevel.AdminListingsActionDeleteListing) && Listing.CanEditListing(tempListingId, CanEditCondition(), SiteId)) || HasAccess(CMS.PermissionLevel.Administrator)))
                        {
                            bulkIdsDeleteListings.Add(tempListingId.ToString());
                        }
                    }
                }
                ViewState["BulkDeleteListings"] = bulkIdsDeleteListings;
                return ViewState["BulkDeleteListings"] as List<string>;
            }
        }

        /// <summary>
        /// Kept in ViewState, so it counts the selection made over every request.
        /// </summary>
        public int CountSelected
        {
            get { if (ViewState["CountSelected"] == null) ViewState["CountSelected"] = 0; return (int)ViewState["CountSelected"]; }
            set { ViewState["CountSelected"] = value; }
        }

        /// <summary>
        /// Passing an empty name means the names list and the id hidden fields are left untouched.
        /// </summary>
        public void AddSelected(string listingId)
        {
            AddSelected(listingId, string.Empty);
        }
        
        /// <summary>
        /// Ignores the id "-1" and ids already selected. The label and hidden fields are only
        /// written when SelectFromClick is true.
        /// </summary>
        public void AddSelected(string listingId, string listingName)
        {
            if (listingId.Equals("-1")) return;

            // The duplicate check keeps the list free of repeats and stops CountSelected from
            // rising twice for the same id.
            if (!SelectedListings.Exists(s => s.Equals(listingId)))
            {
                SelectedListings.Add(listingId);
                CountSelected++;
                if (SelectFromClick)
                {
                    // The label shows the running count, matching the "no" text used for zero.
                    if (litTotalListingsSelected != null) litTotalListingsSelected.Text = CountSelected.ToString();
                    if (hidBulkSelectedTotal != null) hidBulkSelectedTotal.Value = CountSelected.ToString();
                    // On add the delete count mirrors the whole selection, while RemoveSelected
                    // recomputes it from BulkDeleteListings.
                    if (hidBulkSelectedToDeleteCount != null) hidBulkSelectedToDeleteCount.Value = CountSelected.ToString();
                    if (!string.IsNullOrEmpty(listingName))
                    {
                        // Names are de-duplicated on their own, separately from ids.
                        if (!SelectedListingNames.Exists(l => l.Equals(listingName))) SelectedListingNames.Add(listingName);
                        if (hidBulkIdsToDelete != null)
                        {
                            // Appends the name as a comma-separated item. Trace: "101" becomes
                            // "101," then "101,205,", and cutting at the last comma leaves
                            // "101,205". A field that starts empty ends as ",205".
                            string value = hidBulkIdsToDelete.Value + ",";
                            value += listingName + ",";
                            hidBulkIdsToDelete.Value = value.Substring(0, value.LastIndexOf(","));
                        }
                        if (hidBulkIdsToPrint != null)
                        {
                            string value = hidBulkIdsToPrint.Value + ",";
                            value += listingName + ",";
                            hidBulkIdsToPrint.Value = value.Substring(0, value.LastIndexOf(","));
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Removes by id only; with the empty name the names list and hidden id fields stay as they
        /// are.
        /// </summary>
        public void RemoveSelected(string listingId)
        {
            RemoveSelected(listingId, string.Empty);
        }
        
        /// <summary>
        /// Does nothing when the id is not selected, so a repeated removal cannot push the count
        /// down twice.
        /// </summary>
        public void RemoveSelected(string listingId, string listingName)
        {
            if (SelectedListings.Exists(s => s.Equals(listingId)))
            {
                SelectedListings.Remove(listingId);
                CountSelected--;
                // Clamps at zero.
                CountSelected = CountSelected < 0 ? 0 : CountSelected;
                if (SelectFromClick)
                {
                    SelectedListings.Remove(listingId);
                    // Shows "no" instead of "0" so the label reads the same as on first load.
                    if (litTotalListingsSelected != null) litTotalListingsSelected.Text = CountSelected > 0 ? CountSelected.ToString() : "no";
                    if (hidBulkSelectedTotal != null) hidBulkSelectedTotal.Value = CountSelected.ToString();
                    // Reading BulkDeleteListings recomputes the deletable set, one listing lookup
                    // for each id still selected.
                    if (hidBulkSelectedToDeleteCount != null) hidBulkSelectedToDeleteCount.Value = BulkDeleteListings.Count.ToString();
                    if (!string.IsNullOrEmpty(listingName))
                    {
                        if (SelectedListingNames.Exists(l => l.Equals(listingName))) SelectedListingNames.Remove(listingName);
                        if (hidBulkIdsToDelete != null)
                        {
                            string value = hidBulkIdsToDelete.Value + ",";
                            value += listingName + ",";
                            hidBulkIdsToDelete.Value = value.Substring(0, value.LastIndexOf(","));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the id and name from the attributes rptData_ItemDataBound placed on the checkbox.
        /// SelectFromClick is raised only for the duration of the call so the label and hidden
        /// fields refresh.
        /// </summary>
        protected void cbListing_CheckedChanged(object sender, EventArgs e)
        {
            string listingId = ((CheckBox)sender).Attributes["ListingId"];
            string listingName = ((CheckBox)sender).Attributes["ListingName"];

            if (((CheckBox)sender).Checked)
            {
                SelectFromClick = true;
                AddSelected(listingId, listingName);
                SelectFromClick = false;
            }
            else
            {
                SelectFromClick = true;
                RemoveSelected(listingId, listingName);
                SelectFromClick = false;
            }

            // Raised after the selection has changed, so subscribers see the updated
            // SelectedListings and CountSelected.
            OnItemSelectionChanged(e);
            // FindControl on the page searches only its own naming container, so an up1 nested
            // deeper is not found and no panel refresh happens.
            UpdatePanel up = this.FindControl("up1") as UpdatePanel;
            if (up != null) up.Update();
        }

        /// <summary>
        /// Rebuilds one row's action dropdown. Each item needs a permission and, when ActionsToShow
        /// is set, its key in that string; item values are the keys btnAction_Click switches on.
        /// ViewDetails, ViewPrint, AgentFlyer, GetLink and Duplicate-Listing have no case there and
        /// fall into its empty default branch.
        /// </summary>
        protected virtual void FillActions(DropDownList ddlActions, object dataItem)
        {
            string adminSettings = SiteExtensions.Key(Setting.SiteSettings(SiteId), "AdminEditListings");
            // The casts need the data item to expose boolean CanEdit and CanView values; any other
            // type makes the unboxing cast throw.
            bool canEdit = (bool)Utils.GetValue(dataItem, "CanEdit");
            bool canView = (bool)Utils.GetValue(dataItem, "CanView");
            ddlActions.Items.Clear();


            // Editors and administrators get an Edit entry; users with the permission but only
            // view rights get a View entry with the same "Edit" value, so both open
            // EditListing.aspx.
            if ((HasAccess(CMS.PermissionLevel.AdminListingsActionEditListings) && canEdit) || HasAccess(CMS.PermissionLevel.Administrator))
            {
                if (string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("EditListings") != -1)
                {
                    var editListingItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "EditListing"), "Edit");
                    editListingItem.Attributes.Add("class", "dontdisplaymobile");
                    ddlActions.Items.Add(editListingItem);
                }
            }
            else if (HasAccess(CMS.PermissionLevel.AdminListingsActionEditListings) && canView)
            {
                if (string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("ViewListings") != -1)
                {
                    var viewListingItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "View"), "Edit");
                    viewListingItem.Attributes.Add("class", "dontdisplaymobile");
                    ddlActions.Items.Add(viewListingItem);
                }
            }

            // An empty ShowOnline value counts as shown online. The same test guards Email and
            // Facebook below.
            if ((string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("ViewOnline") != -1)
                && (string.IsNullOrEmpty(Utils.GetValue(dataItem, "Listing.ShowOnline").ToString()) || (bool)Utils.GetValue(dataItem, "Listing.ShowOnline")))
            {
                var viewOnlineListingItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "View Online"), "ViewDetails");
                ddlActions.Items.Add(viewOnlineListingItem);
            }


            if (string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("PrintFlyer") != -1)
            {
                var viewPrintListingItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "Print Flyer"), "ViewPrint");
                viewPrintListingItem.Attributes.Add("class", "dontdisplaymobile");
                ddlActions.Items.Add(viewPrintListingItem);
            }

            // Administrators always get the Agent Flyer item; others need the agent flyer option
            // enabled, the edit permission and an office listing. IsOfficeListing loads the
            // listing, once per row.
            if ((EnableAgentFlyer && HasAccess(CMS.PermissionLevel.AdminListingsActionEditListings) && IsOfficeListing(int.Parse(Utils.GetValue(dataItem, "Id").ToString()))) || HasAccess(CMS.PermissionLevel.Administrator))
            {
                if (string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("AgentFlyer") != -1)
                {
                    var viewAgentFlyerItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "Agent Flyer"), "AgentFlyer");
                    viewAgentFlyerItem.Attributes.Add("class", "dontdisplaymobile");
                    ddlActions.Items.Add(viewAgentFlyerItem);
                }
            }

            if (string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("GetPropertyLink") != -1)
            {
                var getPropertyLinkItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "GetPropertyLink"), "GetLink");
                ddlActions.Items.Add(getPropertyLinkItem);
            }

            if ((string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("EmailListing") != -1) && (string.IsNullOrEmpty(Utils.GetValue(dataItem, "Listing.ShowOnline").ToString()) || (bool)Utils.GetValue(dataItem, "Listing.ShowOnline")))
            {
                var emailListingItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "EmailListing"), "Email");
                ddlActions.Items.Add(emailListingItem);
            }

            // Withdraw, Get Social and Delete all sit inside this edit check, so view-only users
            // never see them.
            if ((HasAccess(CMS.PermissionLevel.AdminListingsActionEditListings) && canEdit) || HasAccess(CMS.PermissionLevel.Administrator))
            {
                if (string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("WithdrawListing") != -1)
                {
                    var withdrawListingItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "Withdraw Listing"), "WithdrawListing");
                    withdrawListingItem.Attributes.Add("class", "dontdisplaymobile");
                    ddlActions.Items.Add(withdrawListingItem);
                }

                // Get Social also needs the New_Get_Social role and a non-empty GetSocialEmailTo
                // site setting.
                if (AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.New_Get_Social) && !String.IsNullOrEmpty(SiteExtensions.Key(Setting.SiteSettings(SiteId), "GetSocialEmailTo")))
                {
                    if (string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("GetSocial") != -1)
                    {
                        var getSocialItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "Get Social"), "GetSocial");
                        getSocialItem.Attributes.Add("class", "get-social");
                        ddlActions.Items.Add(getSocialItem);
                    }
                }

                // Delete is offered only for listings whose source is Local, matching the rule
                // BulkDeleteListings applies to bulk deletion.
                if (AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.AdminListingsActionDeleteListing) && Utils.GetValue(dataItem, "ListingListingSource").Equals(Data.ListingSource.Local))
                {
                    if (string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("DeleteListing") != -1)
                    {
                        var deleteListingItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "DeleteListig"), "Delete");
                        ddlActions.Items.Add(deleteListingItem);
                    }
                }
            }

            // The Facebook item appears only on admin pages of version V3 and for listings shown
            // online.
            if ((CurrentPage != null) && (CurrentPage.PageVersion == CMS.PageVersion.V3) && (string.IsNullOrEmpty(Utils.GetValue(dataItem, "Listing.ShowOnline").ToString()) || (bool)Utils.GetValue(dataItem, "Listing.ShowOnline")))
            {
                if ((string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("Facebook") != -1))
                {
                    var fbListingItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "Facebook"), "Facebook");
                    ddlActions.Items.Add(fbListingItem);
                }
            }

            // The mere presence of a ContactId adds Save To Contact and makes it the default
            // activity for this and later rows.
            if (!string.IsNullOrEmpty(Request.QueryString["ContactId"]))
            {
                if (string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("SaveToContact") != -1)
                {
                    var saveToContactItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "SaveToContact"), "SaveToContact");
                    ddlActions.Items.Add(saveToContactItem);
                }

                DefaultActivity = "SaveToContact";
            }

            //Copy html in Admin
            if (AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.New_Copy_HTML))
            {
                if (string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("CopyHTML") != -1)
                {
                    var copyHtmlItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "Copy HTML"), "Copy-HTML");
                    copyHtmlItem.Attributes.Add("class", "dontdisplaymobile");
                    ddlActions.Items.Add(copyHtmlItem);
                }
            }

            // Duplicate Listing is not filtered by ActionsToShow; it depends only on the site
            // setting and edit rights.
            if (AdminAllowListingDuplication && ((HasAccess(CMS.PermissionLevel.AdminListingsActionEditListings) && canEdit) || HasAccess(CMS.PermissionLevel.Administrator)))
            {
                var duplicatingListingItem = new ListItem(syriVoResourceManager.GetString("Admin_Listings", "Duplicate Listing"), "Duplicate-Listing");
                duplicatingListingItem.Attributes.Add("class", "dontdisplaymobile");
                ddlActions.Items.Add(duplicatingListingItem);
            }

            // Preselects the default activity only when every action is shown.
            if (string.IsNullOrEmpty(ActionsToShow)) ddlActions.Select(DefaultActivity);
        }

        /// <summary>
        /// Builds a return URL back to Main.aspx carrying the search criteria, page size, page
        /// index and selected tab, then runs the action chosen in the clicked row's dropdown. The
        /// listing id comes from the button's CommandArgument. Without the repeater the size and
        /// index fall back to "20" and "0".
        /// </summary>
        protected void btnAction_Click(object sender, CommandEventArgs e)
        {

            string url = string.Format("WebsiteListings.aspx?SiteId={0}", SiteId);
            string pageSize = "20";
            string currentPage = "0";
            MultiTemplateRepeater rptData1 = this.FindControl("rptData") as MultiTemplateRepeater;
            if (rptData1 != null)
            {
                pageSize = rptData1.PageSize.ToString();
                currentPage = rptData1.CurrentPageIndex.ToString();
            }

            string searchReturnUrl = string.Format("Main.aspx?{0}", this.SearchCriteria);
            // UpdateQueryString sets each value on the return URL, so paging and tab survive the
            // round trip through the edit page.
            searchReturnUrl = RewriteUrlHelper.UpdateQueryString(searchReturnUrl, "PageSize", pageSize);
            searchReturnUrl = RewriteUrlHelper.UpdateQueryString(searchReturnUrl, "PageIndex", currentPage);
            searchReturnUrl = RewriteUrlHelper.UpdateQueryString(searchReturnUrl, "SelectedTab", SelectedTab);
            

            // The button must sit directly inside the RepeaterItem; if it is nested deeper, the
            // cast yields null and the click does nothing.
            RepeaterItem parent = ((Control)sender).Parent as RepeaterItem;
            RepeaterItem altParent = ((Control)sender).Parent as RepeaterItem;
            
            if (parent != null)
            {
                DropDownList actions = altParent.FindControl("ddlActions") as DropDownList;
                
                if (actions != null)
                {
                    switch (actions.SelectedValue)
                    {
                        // Renders the printproperty page for the listing name as a portrait PDF
                        // and streams it as an attachment; Response.End stops the rest of the
                        // request.
                        case "PrintToPdf":
                            var listingName = Listing.FindListingName(int.Parse(string.Format("{0}", e.CommandArgument)));

                            Byte[] bytes = PDFService.PrintAsPdf(String.Format("printproperty/{0}", listingName), PageOrientation.Portrait);

                            Response.AddHeader("Content-Disposition", "attachment; filename=" + listingName + ".pdf");
                            Response.ContentType = "application/download";
                            Response.BinaryWrite(bytes);
                            Response.End();
                            break;
                        case "Edit":

                            //First, remove current page value...
                            searchReturnUrl = String.Join("&", searchReturnUrl.Split('&').Where(qs => qs.Split('=')[0] != "CurrentPage").Select(qs => qs).ToArray()) + "&CurrentPage=" + currentPage;
                            // The previous line drops any CurrentPage pair and appends the current
                            // one, e.g. "a=1&CurrentPage=3&b=2" with index 0 becomes
                            // "a=1&b=2&CurrentPage=0". The whole return URL is then URL-encoded
                            // into UrlSearch.
                            url = string.Format("EditListing.aspx?SiteId={0}&ListingId={1}&UrlSearch={2}", SiteId, e.CommandArgument, Server.UrlEncode(searchReturnUrl));
                            ResponseRedirectUtils.ResponseRedirect(url, false);

                            break;
                        case "Email":
                            //First, remove current page value...
                            searchReturnUrl = String.Join("&", searchReturnUrl.Split('&').Where(qs => qs.Split('=')[0] != "CurrentPage").Select(qs => qs).ToArray()) + "&CurrentPage=" + currentPage;
                            // Instead of URL-encoding, "&" is replaced by "amp;" so the return
                            // URL's own pairs do not split the outer query string; "a=1&b=2"
                            // arrives as "a=1amp;b=2".
                            url = string.Format("EmailTools.aspx?SiteId={0}&ListingId={1}&UrlSearch={2}", SiteId, e.CommandArgument, searchReturnUrl.Replace("&", "amp;"));
                            ResponseRedirectUtils.ResponseRedirect(url, false);

                            break;
                        case "GetSocial":
                            //First, remove current page value...
                            searchReturnUrl = String.Join("&", searchReturnUrl.Split('&').Where(qs => qs.Split('=')[0] != "CurrentPage").Select(qs => qs).ToArray()) + "&CurrentPage=" + currentPage;
                            string legacyId = Listing.GetByListingId(int.Parse(e.CommandArgument.ToString())).ListingName; // Splitted to avoid conversion errors
                            // Passes the listing by its ListingName and builds the return URL from
                            // the current request's query string with the same "amp;"
                            // substitution.
                            url = String.Format("EmailTools.aspx?SiteId={0}&AdvertiseListing={1}&ReturnUrl={2}", SiteId, legacyId, string.Format("Main.aspx?{0}", Request.QueryString).Replace("&", "amp;")); ResponseRedirectUtils.ResponseRedirect(url, false);
                            break;
                        case "AddPictures":
                            // Like Edit, but opens the Photos tab and passes the return URL
                            // without the CurrentPage rewrite.
                            url = string.Format("EditListing.aspx?SiteId={0}&ListingId={1}&UrlSearch={2}&Tab=Photos", SiteId, e.CommandArgument, Server.UrlEncode(searchReturnUrl));
                            ResponseRedirectUtils.ResponseRedirect(url, false);
                            break;
                        case "AddFiles":
                            // Same as AddPictures, opening the Files tab.
                            url = string.Format("EditListing.aspx?SiteId={0}&ListingId={1}&UrlSearch={2}&Tab=Files", SiteId, e.CommandArgument, Server.UrlEncode(searchReturnUrl));
                            ResponseRedirectUtils.ResponseRedirect(url, false);
                            break;
                        case "SaveToContact":
                            // Opens the save-to-contact popup with the listing id and logged user
                            // id as its parameters.
                            ralmeVio.Web.ModalPopupEventArgs e1 = new ralmeVio.Web.ModalPopupEventArgs("~/administration/v3/Modules/PopupSaveListingToContact.ascx", String.Format("ListingId={0}&LoggedUser={1}", e.CommandArgument.ToString(), AdministrationModule.LoggedUser.Id.ToString()), syriVoResourceManager.GetString("Admin_Listings", "SaveToContact"));
                            SavePopupShow(this, e1);
                            break;
                        case "Delete":
                            // DeleteListing returns 1 on success; a user without the delete role
                            // gets 0, so the failure alert is shown.
                            int success = DeleteListing(int.Parse(e.CommandArgument.ToString()), SiteId);
                            if (success == 1)
                                ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), "DeleteOK", "alert('Listing removed succesfully!')", true);
                            else
                                ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), "DeleteBAD", "alert('Listing not removed!')", true);
                            break;
                        case "WithdrawListing":
                            // Withdrawing means setting the listing's status to Closed; a user
                            // without the edit role always gets the failure alert.
                            bool oksuccess = WithdrawListing(int.Parse(e.CommandArgument.ToString()), SiteId);
                            if (oksuccess)
                                ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), "ChangedOK", "alert('Listing Status Changed succesfully.')", true);
                            else
                                ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), "ChangedBAD", "alert('Listing Status NOT Changed!')", true);
                            break;
                        case "Facebook":
                            // With a Facebook key stored on the site alias nothing happens on the
                            // server; without one the key popup opens.
                            if (string.IsNullOrEmpty(CurrentSiteAlias.FacebookKey))
                            {
                                FBKeyShow();
                            }
                            break;
                        case "Copy-HTML":
                            // Sent without a return URL, only the site and listing ids.
                            url = string.Format("Copy-HTML.aspx?SiteId={0}&ListingId={1}", SiteId, e.CommandArgument);
                            ResponseRedirectUtils.ResponseRedirect(url, false);
                            break;
                        default:

                            break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns 0 without calling the data layer when the user lacks the delete role; otherwise
        /// returns Listing.DeleteListing's result. Rebinding after the delete drops the row from
        /// the current page.
        /// </summary>
        private int DeleteListing(int listingId, int siteId)
        {
            int hasDelete = 0;
            if (AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.AdminListingsActionDeleteListing))
            {
                hasDelete = Listing.DeleteListing(listingId);
                BindData(QuickSearchCriteria);
            }
            return hasDelete;
        }
       
        /// <summary>
        /// Requires the edit role, sets the status to Closed for the given site and rebinds;
        /// returns false without the role.
        /// </summary>
        private bool WithdrawListing(int listingId, int siteId)
        {
            bool hasWithdraw = false;
            if (AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.AdminListingsActionEditListings))
            {
                hasWithdraw = Listing.ChangeStatus(siteId, listingId, Data.ListingStatus.Closed);
                BindData(QuickSearchCriteria);
            }
            return hasWithdraw;
        }

        /// <summary>
        /// Applies the header checkbox to the rows of the current repeater page only; selections on
        /// other pages stay as they are. It neither raises ItemSelection nor refreshes the update
        /// panel.
        /// </summary>
        protected void cbListingAll_CheckedChanged(object sender, EventArgs e)
        {
            MultiTemplateRepeater rptData1 = this.FindControl("rptData") as MultiTemplateRepeater;
            if (rptData1 != null)
            {
                foreach (RepeaterItem ri in rptData1.Items)
                {
                    // Header, footer and separator items carry no listing checkbox, so only data
                    // rows are visited.
                    if (ri.ItemType == ListItemType.Item || ri.ItemType == ListItemType.AlternatingItem || ri.ItemType == ListItemType.SelectedItem)
                    {
                        CheckBox c = ri.FindControl("cbListing") as CheckBox;
                        if (c != null)
                        {
                            string listingId = c.Attributes["ListingId"];
                            string listingName = c.Attributes["ListingName"];
                            if (!string.IsNullOrEmpty(listingId))
                            {
                                if (((CheckBox)sender).Checked)
                                {
                                    // Skips ids already selected, although AddSelected repeats
                                    // that duplicate check itself.
                                    if (SelectedListings.IndexOf(listingId) < 0)
                                    {
                                        SelectFromClick = true;
                                        AddSelected(listingId, listingName);
                                        SelectFromClick = false;
                                    }
                                    // The checkbox is ticked even when the id was already
                                    // selected, so the row matches the header box.
                                    c.Checked = true;
                                }
                                else
                                {
                                    SelectFromClick = true;
                                    RemoveSelected(listingId, listingName);
                                    SelectFromClick = false;
                                    c.Checked = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On the header it shows the save and update controls that the query string asks for; on
        /// data rows it tags the checkbox, restores its checked state and fills the action menu.
        /// </summary>
        protected virtual void rptData_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                if (Request.QueryString["ContactId"] != null)
                {
                    // Saving several listings needs a selection, while saving the search itself
                    // only needs a contact.
                    if (SelectedListings.Count > 0)
                    {
                        LinkButton lnkSaveMultipleListingsToContact = e.Item.FindControl("lnkSaveMultipleListingsToContact") as LinkButton;
                        if (lnkSaveMultipleListingsToContact != null) lnkSaveMultipleListingsToContact.Visible = true;
                    }

                    UserControl lnkSaveSearchToContact = e.Item.FindControl("lnkSaveSearchToContact") as UserControl;
                    if (lnkSaveSearchToContact != null) lnkSaveSearchToContact.Visible = true;
                }

                if (Request.QueryString["SavedSearchId"] != null)
                {
                    int searchId = 0;

                    // A SavedSearchId that is not numeric hides both update controls.
                    if (int.TryParse(Request.QueryString["SavedSearchId"].ToString(), out searchId))
                    {
                        UserControl lnkUpdateSearchForAll = e.Item.FindControl("lnkUpdateSearchForAll") as UserControl;
                        if (lnkUpdateSearchForAll != null) lnkUpdateSearchForAll.Visible = true;

                        if (Request.QueryString["ContactId"] != null)
                        {
                            int contactId = 0;

                            if (int.TryParse(Request.QueryString["ContactId"].ToString(), out contactId))
                            {
                                // Loads every saved search of the contact and filters in memory;
                                // the contact button appears only when this search belongs to that
                                // contact.
                                var lookUpContactSearch = ContactSavedSearch.GetSavedSearchesForContact(contactId).Where(b => b.UserSiteSavedSearchId == searchId).FirstOrDefault();
                                if (lookUpContactSearch != null)
                                {
                                    UserControl lnkUpdateSearchForContact = e.Item.FindControl("lnkUpdateSearchForContact") as UserControl;
                                    if (lnkUpdateSearchForContact != null) lnkUpdateSearchForContact.Visible = true;
                                }
                            }
                        }
                    }
                }
            }

            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.SelectedItem)
            {
                CheckBox c = e.Item.FindControl("cbListing") as CheckBox;
                if (c != null)
                {
                    // Both values are read back from these attributes by cbListing_CheckedChanged
                    // and cbListingAll_CheckedChanged on postback.
                    string listingId = Utils.GetValue(e.Item.DataItem, "Listing.Id").ToString();
                    string listingName = Utils.GetValue(e.Item.DataItem, "Listing.ListingName").ToString();
                    c.Attributes.Add("ListingId", listingId);
                    c.Attributes.Add("ListingName", listingName);
                    // Restores the tick from SelectedListings so selections made on earlier pages
                    // reappear when paging back.
                    c.Checked = SelectedListings.Contains(listingId);
                }

                DropDownList ddlActions1 = e.Item.FindControl("ddlActions") as DropDownList;
                if (ddlActions1 != null) FillActions(ddlActions1, e.Item.DataItem);

                //Get Social - ICON ping_fm_logo
                Image imgSocialPingFM = e.Item.FindControl("imgGetSocialPingFM") as Image;
                // The icon is visible only when the row's PostedToPingFM value is true.
                if (imgSocialPingFM != null) imgSocialPingFM.Visible = Utils.GetBoolValue(e.Item.DataItem, "PostedToPingFM");
            }
        }

        /// <summary>
        /// Searches the whole page recursively on each read and returns null when absent, hence the
        /// null checks wherever it is used.
        /// </summary>
        Label
            litTotalListingsSelected
        {
            get
            {
                return Web.Helper.FindControlRecursive(this.Page, "litTotalListingsSelected") as Label;
            }
        }
        
        /// <summary>
        /// Same lookup pattern for the hidden field holding the selected total.
        /// </summary>
        HiddenField
            hidBulkSelectedTotal
        {
            get
            {
                return Web.Helper.FindControlRecursive(this.Page, "hidBulkSelectedTotal") as HiddenField;
            }
        }
        
        /// <summary>
        /// Hidden field for how many selected listings can be deleted.
        /// </summary>
        HiddenField
            hidBulkSelectedToDeleteCount
        {
            get
            {
                return Web.Helper.FindControlRecursive(this.Page, "hidBulkSelectedToDeleteCount") as HiddenField;
            }
        }
        
        /// <summary>
        /// Hidden field holding the comma-separated listing names that AddSelected appends to.
        /// </summary>
        HiddenField
            hidBulkIdsToDelete
        {
            get
            {
                return Web.Helper.FindControlRecursive(this.Page, "hidBulkIdsToDelete") as HiddenField;
            }
        }
        
        /// <summary>
        /// Hidden field for the names to print, written only by AddSelected.
        /// </summary>
        HiddenField
            hidBulkIdsToPrint
        {
            get
            {
                return Web.Helper.FindControlRecursive(this.Page, "hidBulkIdsToPrint") as HiddenField;
            }
        }


        /// <summary>
        /// Fills the bulk dropdown only for users with the delete permission; for others the
        /// dropdown keeps whatever its markup defines.
        /// </summary>
        private void CheckBulkRights()
        {
            DropDownList ddlBulkAction = Web.Helper.FindControlRecursive(Page, "ddlBulkAction") as DropDownList;

            if (ddlBulkAction != null && HasAccess(CMS.PermissionLevel.AdminListingsActionDeleteListing))
            {
               FillBulkActions(ddlBulkAction);
            }
        }

        /// <summary>
        /// Starts with a "NONE" placeholder, always adds email and print, adds Agent Flyer when the
        /// option is enabled or the user is Administrator, and adds delete only with the delete
        /// permission.
        /// </summary>
        protected virtual void FillBulkActions(DropDownList ddlBulkAction)
        {
            ddlBulkAction.Items.Clear();

            ddlBulkAction.Items.Add(new ListItem("Choose Multiple Select Options...", "NONE"));

            ddlBulkAction.Items.Add(new ListItem("Email selected listings", "BulkEmail"));
            ddlBulkAction.Items.Add(new ListItem("Print selected listings", "BulkPrint"));

            if (EnableAgentFlyer || HasAccess(CMS.PermissionLevel.Administrator))
            {
                ddlBulkAction.Items.Add(new ListItem(syriVoResourceManager.GetString("Admin_Listings", "Agent Flyer selected listings"), "BulkAgentFlyer"));
            }

            if (HasAccess(CMS.PermissionLevel.AdminListingsActionDeleteListing))
            { 
                ddlBulkAction.Items.Add(new ListItem("Delete selected listings", "BulkDelete"));
            }
            else
            {
                // Without delete rights the dropdown and the sibling button btnMembersBulkAction
                // are both hidden.
                ddlBulkAction.Visible = false;
                // FindControl on the parent searches the parent's naming container for the button
                // that sits next to the dropdown.
                Button btnSearchBulkAction = ((Control)ddlBulkAction).Parent.FindControl("btnMembersBulkAction") as Button;
                if (btnSearchBulkAction != null) btnSearchBulkAction.Visible = false;
            }
            
            // Only the two listed values preselect an option; anything else leaves the placeholder
            // selected.
            switch (DefaultBulkAction)
            {
                case "PrintListings": ddlBulkAction.Select("BulkPrint"); break;
                case "EmailListings": ddlBulkAction.Select("BulkEmail"); break;
            }
        }
        
        /// <summary>
        /// The dropdown is searched under the button's parent, so both must share a container.
        /// </summary>
        protected void btnListingsBulkAction_Click(object sender, EventArgs e)
        {
            DropDownList ddlBulkAction = Web.Helper.FindControlRecursive(((Button)sender).Parent, "ddlBulkAction") as DropDownList;

            if (ddlBulkAction != null)
            {
                switch (ddlBulkAction.SelectedValue)
                {
                    case "BulkPDF": BulkExport(); break;
                    case "BulkDelete": template_Delete_Bulk(sender, e); break;
                    case "BulkEmail": 

                        string searchReturnUrl = string.Format("Main.aspx?{0}", this.SearchCriteria);
                        MultiTemplateRepeater rptData1 = this.FindControl("rptData") as MultiTemplateRepeater;
                        if (rptData1 != null)
                            searchReturnUrl = String.Join("&", searchReturnUrl.Split('&').Where(qs => qs.Split('=')[0] != "CurrentPage").Select(qs => qs).ToArray()) + "&CurrentPage=" + rptData1.CurrentPageIndex.ToString();

                        // All selected ids go as one comma-joined value, e.g. "101" and "205" give
                        // ListingId=101,205; the return URL uses the same "amp;" substitution as
                        // the row Email action.
                        string url = string.Format("EmailTools.aspx?SiteId={0}&ListingId={1}&UrlSearch={2}", SiteId, string.Join(",", SelectedListings), searchReturnUrl.Replace("&", "amp;"));
                        // Passing true ends the response, so nothing after the redirect runs.
                        ResponseRedirectUtils.ResponseRedirect(url, true); break;
                    case "Populate": break;
                }
            }
        }

        /// <summary>
        /// Renders one PDF for each name in SelectedListingNames and streams them as
        /// Print-Flyers.zip. The archive is disposed before its stream is read, because ZipArchive
        /// writes its central directory on dispose; leaveOpen true keeps the memory stream usable
        /// afterwards.
        /// </summary>
        public void BulkExport()
        {
            using (var outStream = new MemoryStream())
            {
                using (ZipArchive archive = new ZipArchive(outStream, ZipArchiveMode.Create, true))
                {
                    SelectedListingNames.ForEach(listingName =>
                    {

                        Byte[] bytes = PDFService.PrintAsPdf(String.Format("printproperty/{0}", listingName), PageOrientation.Portrait);

                        // Entry names come from listing names, which SelectedListingNames keeps
                        // free of repeats.
                        ZipArchiveEntry zipEntry = archive.CreateEntry(listingName + ".pdf");
                        using (var fs = zipEntry.Open())
                        using (var streamBytes = new MemoryStream(bytes))
                        {
                            streamBytes.CopyTo(fs);
                        }
                    });
                }

                using (var outStreamAux = new MemoryStream())
                {
                    // Rewinds to the start after the archive wrote its data so the whole archive
                    // is copied.
                    outStream.Seek(0, SeekOrigin.Begin);
                    outStream.CopyTo(outStreamAux);
                    Response.AddHeader("Content-Disposition", "attachment; filename=Print-Flyers.zip");
                    Response.ContentType = "application/zip";
                    Response.BinaryWrite(outStreamAux.ToArray());
                    Response.End();
                }
            }
        }

        /// <summary>
        /// Deletes every listing in the deletable subset of the selection, then clears the
        /// selection and rebinds. An exception stops the loop, logs it and shows the failure alert;
        /// listings deleted before that point stay deleted.
        /// </summary>
        private void template_Delete_Bulk(object sender, EventArgs e)
        {

            // Copied with ToList because RemoveSelected inside the loop changes SelectedListings,
            // from which BulkDeleteListings is computed.
            List<string> bulkIdsDeleteListings = BulkDeleteListings.ToList();

            try
            {
                foreach (var idListing in bulkIdsDeleteListings)
                {
                    // Called with SelectFromClick false and no name, so only the id list and count
                    // change here.
                    RemoveSelected(idListing);
                    // Each DeleteListing call also rebinds the repeater, so the data is reloaded
                    // once per listing.
                    DeleteListing(int.Parse(idListing), SiteId);
                }

                // Copied because RemoveSelected does not touch this list, but the copy keeps the
                // loop independent of the reset below.
                var selectedListingsForBulkActionCopy = SelectedListingsForBulkAction.ToList();
                foreach (var listing in selectedListingsForBulkActionCopy)
                {
                    RemoveSelected(listing);
                }

                SelectedListingsForBulkAction = new List<string>();

                if (litTotalListingsSelected != null) litTotalListingsSelected.Text = "no";

                BindData(QuickSearchCriteria);

                ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), "DeleteOK", "alert('Bulk delete operation was successful!')", true);

                //UPDATE PANEL
                UpdatePanel up = Web.Helper.FindControlRecursive(Page, "up1") as UpdatePanel;
                if (up != null) up.Update();

            }
            catch (Exception ex)
            {
                ObjectDumper.Error("Bulk Delete Listings error: ", ex);
                ScriptManager.RegisterStartupScript(Page, typeof(System.Web.UI.Page), "DeleteBAD", "alert('Bulk delete operation did not complete successfully!')", true);
            }

        }

        /// <summary>
        /// Saves every selected listing to the contact named in the query string, then records one
        /// ListingSaved activity whose details hold an HTML link to each listing. Nothing happens
        /// when the ContactId is missing or non-numeric or the selection is empty.
        /// </summary>
        protected void lnkSaveMultipleListingsToContact_Click(object sender, EventArgs e)
        {
            int contactId = 0;

            if (!string.IsNullOrEmpty(Request.QueryString["ContactId"]))
            {
                if (int.TryParse(Request.QueryString["ContactId"], out contactId))
                {
                    var contact = Contact.GetContactById(contactId);

                    if (SelectedListings.Count > 0)
                    {
                        //The listings to store in contact activity
                        string listingsSaved = string.Format("Listings Saved for Contact: <br/>");

                        string url = string.Empty;
                        
                        var currentSite = CMS.Data.Entities.Site.GetSiteById(SiteId);
                        // The site's home URL becomes the base of each listing link in the
                        // activity details.
                        url = currentSite.HomeUrl;

                        foreach (var listingId in SelectedListings)
                        {
                            var listing = Listing.GetByListingId(int.Parse(listingId));

                            // Reuses an existing relation for this contact and listing, so saving
                            // again refreshes the date instead of adding a second one.
                            var saveToContactListing = ContactSavedListings.GetCurrentSavedListing(contactId, listing.Id) ?? new ContactSavedListings();

                            saveToContactListing.Contact = contact;
                            saveToContactListing.DateSaved = DateTime.Now;
                            saveToContactListing.Listing = listing;

                            ContactSavedListings.Save(saveToContactListing);

                            // Each link points to the public property page by listing name and
                            // opens in a new window.
                            listingsSaved += string.Format("<a href='{0}/property/?ListingName={1}' target='_blank'>Listing ML# {1}</a><br/>", url, listing.ListingName);
                        }

                        var activity = new ContactActivity();
                        activity.ActivityDate = DateTime.Now;
                        activity.ActivityType = ContactActivityType.ListingSaved;
                        activity.ShortName = syriVoResourceManager.GetContactActivityString(ContactActivityType.ListingSaved.ToString());
                        activity.Contact = contact;
                        activity.Status = ActivityStatus.New;
                        activity.OtherDetails = listingsSaved;
                        activity.SaveOrUpdate();

                        ScriptManager.RegisterClientScriptBlock((LinkButton)sender, ((LinkButton)sender).GetType(), "saveListingsOK", "alert('Listings were saved successfully!');", true);
                    }
                }
            }
        }

        /// <summary>
        /// Looks the site alias up by the upper-cased base path; when none matches, a new empty
        /// SiteAlias is returned, so callers never get null.
        /// </summary>
        protected CMS.Data.Entities.SiteAlias CurrentSiteAlias
        {
            get
            {
                string basePath = RewriterUrlUtil.GetFullBasePath();
                System.Collections.Hashtable sitesAlias = ralmeVio.CMS.Data.Entities.SiteAlias.SitesAliasObjectsCollection();

                if (sitesAlias[basePath.ToUpper()] != null)
                {
                    return (CMS.Data.Entities.SiteAlias)sitesAlias[basePath.ToUpper()];
                }
                else return new ralmeVio.CMS.Data.Entities.SiteAlias();
            }
        }

        /// <summary>
        /// Exports every active open listing allowed by the site's AdminEditListings expression to
        /// Excel, ignoring the repeater's page. Page 0 with size int.MaxValue returns all rows. The
        /// same criteria string also serves as the edit and view conditions.
        /// </summary>
        protected void lnkExportListings_Click(object sender, EventArgs e)
        {
            List<OrderByStruct> order = OrderByStruct.DecodeOrderBy(this.OrderByString);
            // Sort keys: Id descending first, then the decoded order string, then the clicked
            // column. Trace: decoded [Price asc] with OrderByCriteria Town descending gives [Id
            // desc, Price asc, Town desc].
            order.Insert(0, new OrderByStruct("Id", OrderDirection.Descending));
            if (!String.IsNullOrEmpty(this.OrderByCriteria)) order.Add(new OrderByStruct(this.OrderByCriteria, this.OrderDir));
            // With the setting "(OfficeId@Equal@7)" this yields
            // "(((OfficeId@Equal@7)And(Status@Equal@Active))And(ListingType@Equal@OpenListing))".
            string searchCriteria = string.Format("(({0}And(Status@Equal@Active))And(ListingType@Equal@OpenListing))", Setting.SiteSettings(SiteId).Key("AdminEditListings"));
            CustomDataSource dataSource = Listing.AdminListSearchResults(null, searchCriteria, searchCriteria, searchCriteria, order, 0, int.MaxValue, RewriteUrlHelper.SiteID, this.FeaturedOrderString, true, ParentSiteId);
            ExportListingsToExcel(dataSource);
        }

        /// <summary>
        /// Writes a header row and one row per listing with the same eleven columns, in the same
        /// order as the PDF export. The workbook is saved straight into the response as XML with an
        /// .xls file name and the response is then ended. Header cells and data cells must stay in
        /// matching order.
        /// </summary>
        private void ExportListingsToExcel(CustomDataSource dataSource)
        {
            //The workbook is the main object
            Workbook workbook = new Workbook();
            //Create a worksheet
            Worksheet sheet = workbook.Worksheets.Add("Office-Listings");
            WorksheetRow row = sheet.Table.Rows.Add();
            row.Cells.Add(new WorksheetCell("ML#"));
            row.Cells.Add(new WorksheetCell("Town"));
            row.Cells.Add(new WorksheetCell("Address"));
            row.Cells.Add(new WorksheetCell("List Price"));
            row.Cells.Add(new WorksheetCell("Style"));
            row.Cells.Add(new WorksheetCell("Bedrooms"));
            row.Cells.Add(new WorksheetCell("Bathrooms"));
            row.Cells.Add(new WorksheetCell("List Date"));
            row.Cells.Add(new WorksheetCell("Expiration Date"));
            row.Cells.Add(new WorksheetCell("Agent"));
            row.Cells.Add(new WorksheetCell("Owner"));
            
            foreach (var item in dataSource.DataSource.AsIEnumerable())
            {                
                row = sheet.Table.Rows.Add();
                row.Cells.Add(new WorksheetCell(string.Format("{0}", Utils.GetValue(item, "ListingListingName"))));
                row.Cells.Add(new WorksheetCell(string.Format("{0}", Utils.GetValue(item, "ListingPropertyAddressCity"))));
                row.Cells.Add(new WorksheetCell(string.Format("{0}", Utils.GetValue(item, "ListingPropertyAddressFullAddress"))));
                // The price is formatted with "{0:c0}", currency without decimal places under the
                // request's culture.
                row.Cells.Add(new WorksheetCell(string.Format("{0}", Utils.FormatListingPrice(item, "ListingPricingListPrice", "{0:c0}"))));
                row.Cells.Add(new WorksheetCell(string.Format("{0}", Utils.GetValue(item,"Listing.Property.Building.BuildingDesignStyle"))));
                row.Cells.Add(new WorksheetCell(string.Format("{0}", Utils.GetValue(item,"ListingPropertyTotalBeds"))));
                row.Cells.Add(new WorksheetCell(string.Format("{0}", Utils.GetValue(item,"ListingPropertyTotalBaths"))));
                row.Cells.Add(new WorksheetCell(string.Format("{0}", Utils.GetValue(item,"ListDateTime","{0:d}"))));
                row.Cells.Add(new WorksheetCell(string.Format("{0}", Utils.GetValue(item,"ExpListDateTime","{0:d}"))));
                // ContactablePersons arrives pipe-separated; "A|B" becomes "A,B" in the cell.
                row.Cells.Add(new WorksheetCell(string.Format("{0}", Utils.GetValue(item, "ContactablePersons").ToString().Replace("|", ","))));
                row.Cells.Add(new WorksheetCell(string.Format("{0}", Utils.GetValue(item, "Listing.Property.Owner.Person.FullName"))));
            }

            // Go do the response
            Response.Clear();
            Response.ClearContent();
            Response.ClearHeaders();
            //Specify the HTTP content encoding.
            Response.ContentEncoding = System.Text.Encoding.UTF8;
            Response.ContentType = "text/xml";
            Response.AddHeader("content-disposition", "attachment;filename=Office-Listings.xls");
            // Saved before Response.End, which stops the request after the workbook has been
            // written.
            workbook.Save(Response.OutputStream);

            Response.End();
        }

        /// <summary>
        /// Same query as the Excel export but with agent listings not placed first; an empty result
        /// shows an alert instead of sending an empty file.
        /// </summary>
        protected void lnkExportListingsPDF_Click(object sender, EventArgs e)
        {
            List<OrderByStruct> order = OrderByStruct.DecodeOrderBy(this.OrderByString);
            order.Insert(0, new OrderByStruct("Id", OrderDirection.Descending));
            if (!String.IsNullOrEmpty(this.OrderByCriteria)) order.Add(new OrderByStruct(this.OrderByCriteria, this.OrderDir));
            string searchCriteria = string.Format("(({0}And(Status@Equal@Active))And(ListingType@Equal@OpenListing))", Setting.SiteSettings(SiteId).Key("AdminEditListings"));
            CustomDataSource dataSource = Listing.AdminListSearchResults(null, searchCriteria, searchCriteria, searchCriteria, order, 0, int.MaxValue, RewriteUrlHelper.SiteID, this.FeaturedOrderString, false, ParentSiteId);
            
            if (dataSource.TotalItems == 0)
                ScriptManager.RegisterClientScriptBlock((LinkButton)sender, ((LinkButton)sender).GetType(), "ExportBAD", "alert('There are no listings to export!');", true);
            else
                ExportListingsToPDF(dataSource);
        }


        /// <summary>
        /// Builds a landscape A4 table of the listings in memory and then writes it to the response
        /// as MLS_Listings.pdf. A DocumentException is written to the console and the document is
        /// still closed and sent.
        /// </summary>
        private void ExportListingsToPDF(CustomDataSource dataSource)
        {
            Response.Clear();
            Response.ClearContent();
            Response.ClearHeaders();
            Response.AddHeader("content-disposition", "attachment;filename=MLS_Listings.pdf");
            Response.ContentType = "application/pdf";

            // Headers go out first; the PDF bytes are written to the response only after the
            // document is closed.
            MemoryStream memory = new MemoryStream();
            Document document = new Document(PageSize.A4.Rotate());
            try
            {
                PdfWriter writer = PdfWriter.GetInstance(document, memory);
                // Keeps the memory stream open when the document closes so its bytes can still be
                // read below.
                writer.CloseStream = false;

                document.Open();
                document.AddAuthor(string.Format("{0}", AdministrationModule.CurrentUser.CurrentUser.FullName));
                document.AddCreator(string.Format("{0} Website Admin", CurrentSite.Name));
                document.AddTitle(string.Format("{0} MLS Listings", CurrentSite.Name));
                document.AddProducer();
                document.AddCreationDate();

                // Standard Times Roman with the CP1252 encoding and no font embedding.
                BaseFont bf = BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.CP1252, false);
                Font headerFont = new Font(bf, 13, Font.BOLD, BaseColor.WHITE);
                Font cellFont = new iTextSharp.text.Font(bf, 11, Font.NORMAL, BaseColor.BLACK);

                // Eleven columns; cells fill rows left to right, so each listing must add exactly
                // eleven cells or later rows shift.
                PdfPTable listingsTable = new PdfPTable(11);
                // The first row is the header and is repeated at the top of each page the table
                // spans.
                listingsTable.HeaderRows = 1;
                listingsTable.HorizontalAlignment = Element.ALIGN_LEFT;
                // Landscape A4 is 842 points wide, so the table is locked at 757.8 points, nine
                // tenths of the page.
                listingsTable.TotalWidth = (float)(PageSize.A4.Rotate().Width / 10.0 * 9.0);
                listingsTable.LockedWidth = true;
                listingsTable.SpacingBefore = 20;
                listingsTable.SpacingAfter = 30;
                // Relative widths summing to 13: the Address column gets 2/13 of 757.8, about
                // 116.6 points, and Agent 1.9/13.
                float[] widths = new float[] { 0.9F, 1F, 2F, 1F, 1F, 1F, 1.1F, 1F, 1.1F, 1.9F, 1F };
                listingsTable.SetWidths(widths);

                listingsTable.AddCell(FormattedCell("ML#", headerFont, true));
                listingsTable.AddCell(FormattedCell("Town", headerFont, true));
                listingsTable.AddCell(FormattedCell("Address", headerFont, true));
                listingsTable.AddCell(FormattedCell("List Price", headerFont, true));
                listingsTable.AddCell(FormattedCell("Style", headerFont, true));
                listingsTable.AddCell(FormattedCell("Bedrooms", headerFont, true));
                listingsTable.AddCell(FormattedCell("Bathrooms", headerFont, true));
                listingsTable.AddCell(FormattedCell("List Date", headerFont, true));
                listingsTable.AddCell(FormattedCell("Expiration Date", headerFont, true));
                listingsTable.AddCell(FormattedCell("Agent", headerFont, true));
                listingsTable.AddCell(FormattedCell("Owner", headerFont, true));

                

                foreach (var item in dataSource.DataSource.AsIEnumerable())
                {
                    listingsTable.AddCell(FormattedCell(string.Format("{0}", Utils.GetValue(item, "ListingListingName")), cellFont));
                    listingsTable.AddCell(FormattedCell(string.Format("{0}", Utils.GetValue(item, "ListingPropertyAddressCity")), cellFont));
                    listingsTable.AddCell(FormattedCell(string.Format("{0}", Utils.GetValue(item, "ListingPropertyAddressFullAddress")), cellFont));
                    listingsTable.AddCell(FormattedCell(string.Format("{0}", Utils.FormatListingPrice(item, "ListingPricingListPrice", "{0:c0}")), cellFont));
                    listingsTable.AddCell(FormattedCell(string.Format("{0}", Utils.GetValue(item,"Listing.Property.Building.BuildingDesignStyle")), cellFont));
                    listingsTable.AddCell(FormattedCell(string.Format("{0}", Utils.GetValue(item,"ListingPropertyTotalBeds")), cellFont));
                    listingsTable.AddCell(FormattedCell(string.Format("{0}", Utils.GetValue(item,"ListingPropertyTotalBaths")), cellFont));
                    listingsTable.AddCell(FormattedCell(string.Format("{0}", Utils.GetValue(item,"ListDateTime","{0:d}")), cellFont));
                    listingsTable.AddCell(FormattedCell(string.Format("{0}", Utils.GetValue(item,"ExpListDateTime","{0:d}")), cellFont));
                    listingsTable.AddCell(FormattedCell(string.Format("{0}", Utils.GetValue(item, "ContactablePersons").ToString().Replace("|", ",")), cellFont));
                    listingsTable.AddCell(FormattedCell(string.Format("{0}", Utils.GetValue(item, "Listing.Property.Owner.Person.FullName")), cellFont));
                }

                document.Add(listingsTable);

                // Adds a blank paragraph after the table.
                document.Add(new Paragraph(" "));
            }
            catch (DocumentException de)
            {
                Console.Error.WriteLine(de.StackTrace);
                Console.Error.WriteLine(de.Message);
            }

            document.Close();

            // GetBuffer can be larger than the data written, so only memory.Length bytes are sent.
            Response.OutputStream.Write(memory.GetBuffer(), 0, (int)memory.Length);
            Response.OutputStream.Flush();
            Response.OutputStream.Close();

            memory.Close();
        }

        /// <summary>
        /// Body cells use the plain form with no background colour.
        /// </summary>
        private PdfPCell FormattedCell(string text, Font font)
        {
            return FormattedCell(text, font, false);
        }

        /// <summary>
        /// Header cells get a gray background behind the white bold font; other cells keep the
        /// default.
        /// </summary>
        private PdfPCell FormattedCell(string text, Font font, bool isHeader)
        {
            Phrase phrase = new Phrase(text, font);
            PdfPCell cell = new PdfPCell(phrase);
            if (isHeader)
            {
                cell.BackgroundColor = BaseColor.GRAY;
            }
            return cell;
        }
    }
}
