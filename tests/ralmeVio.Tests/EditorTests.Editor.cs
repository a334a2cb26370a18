/*
 * Drives the listing editor and the admin search results module inside simulated requests. Editor
 * places an EditListings control on a signed-in page together with the named child controls, Call
 * runs its handlers by reflection, and Stored rereads a listing from the store. The tests save
 * prices, rooms, virtual tours, agents, drafts and expenses and then check what was stored. Others
 * check read-only rights, the admin search by town and by listing name, and the Excel and PDF
 * exports.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.Administration;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.DataContext;
using Group = ralmeVio.CMS.Data.Entities.Group;
using User = ralmeVio.CMS.Data.Entities.User;
using UserSite = ralmeVio.CMS.Data.Entities.UserSite;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// The listing editor, the admin's listing search and results and their export (out of the build until the
    /// editor is: see the tests' csproj).
    /// </summary>
    public partial class EditorTests
    {
        /// <summary>
        /// Each box is "name" or "name=value", and the name's prefix picks the control type. ddl
        /// gives a list, lnk a link button, chk a check box, a name ending in Price a PriceBox, and
        /// anything else a text box. They are added under the editor so its FindControl lookups by
        /// ID find them.
        /// </summary>
        static EditListings Editor(int listingId, PermissionLevel levels, params string[] boxes)
        {
            // The query carries the site, the encoded URL of the listings list, and the listing
            // id, where 0 means a new listing.
            var page = Request("EditListing.aspx", "SiteId=1&UrlSearch=http%3A%2F%2F127.0.0.1%2Fadministration%2FWebsiteListings.aspx&ListingId=" + listingId, levels);
            var editor = new EditListings();
            page.Controls.Add(editor);
            foreach (var box in boxes)
            {
                var parts = box.Split('=');
                Control control;
                if (parts[0].StartsWith("ddl"))
                    control = new DropDownList { ID = parts[0] };
                else if (parts[0].StartsWith("lnk"))
                    control = new LinkButton { ID = parts[0] };
                else if (parts[0].StartsWith("chk"))
                    control = new CheckBox { ID = parts[0], Checked = parts.Length > 1 && parts[1] == "True" };
                else if (parts[0].EndsWith("Price"))
                    control = new PriceBox { ID = parts[0], Text = parts.Length > 1 ? parts[1] : "" };
                else
                    control = new TextBox { ID = parts[0], Text = parts.Length > 1 ? parts[1] : "" };
                // The list gets the given value as its only item and selects it, so SelectedValue
                // reads that value back.
                if (control is DropDownList && parts.Length > 1)
                {
                    ((DropDownList)control).Items.Add(parts[1]);
                    ((DropDownList)control).SelectedValue = parts[1];
                }
                editor.Controls.Add(control);
            }
            return editor;
        }

        static object Call(EditListings editor, string method, params object[] args)
        {
            // The method is looked up by name whether it is public or not.
            var m = typeof(EditListings).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            try
            {
                return m.Invoke(editor, args);
            }
            catch (TargetInvocationException e) when (e.InnerException.StackTrace.Contains("ResponseRedirectUtils"))
            {
                // A save ends by sending the browser on to the list or the listing; a test request has no
                // browser to follow it.
                return null;
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the handler's own exception with its stack trace, so a failure points
                // into the editor rather than into the reflection call.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                // This line is not reached after Throw. It lets the catch block end in a throw
                // under C#'s flow rules.
                throw;
            }
        }

        static Listing Stored(int id)
        {
            // Closing the sessions first makes the lookup read what the save committed, not the
            // editor's objects in memory.
            TestStore.CloseSessions();
            return Listing.GetByListingId(id);
        }

        [Fact]
        public void EditingAListingSavesItsPriceAndRooms()
        {
            // The price is typed with a comma, and the 4 bedrooms out of 8 total rooms are stored
            // as Room rows counted by category.
            var editor = Editor(1001, PermissionLevel.Author | PermissionLevel.Write,
                "ddlStatus=Active", "txtListingPrice=599,000", "txtBedrooms=4", "txtBathsFull=2", "txtBathHalf=1", "txtKitchens=1", "txtTotalRooms=8", "txtDescription=Sunny cape");
            Call(editor, "SaveListingClick", "General");

            var listing = Stored(1001);
            Assert.Equal(599000m, listing.ListingPricingListPrice);
            Assert.Equal(4, listing.Property.Building.Rooms.Count(r => r.RoomCategory.Name == "Bedroom"));
            Assert.Equal(8, listing.Property.Building.Rooms.Count);
            Assert.Equal("Sunny cape", listing.ListingRemarks.Single(r => r.RemarkType == RemarkType.ListingDescription).Remark.Value);

            // Filling only a rent amount keeps the contract record and its rent.
            Call(Editor(1001, PermissionLevel.Author | PermissionLevel.Write, "ddlStatus=Active", "txtListingPrice=599,000", "txtWeeklyRentAmount=1500"), "SaveListingClick", "General");
            Assert.Equal(1500m, Stored(1001).ContractInformation.WeeklyRentAmount);
        }

        [Fact]
        public void AVirtualTourShowsInTheEditorAndASaveKeepsIt()
        {
            // Both boxes start empty, so whatever they show after LoadValues came from the stored
            // listing.
            var editor = Editor(1003, PermissionLevel.Author | PermissionLevel.Write, "ddlStatus=Active", "txtVirtualTourURL1", "chkShowVirtualTourOnline1");
            Call(editor, "LoadValues");
            Assert.Equal("https://tours.example/710003", ((TextBox)editor.FindControl("txtVirtualTourURL1")).Text);
            Assert.True(((CheckBox)editor.FindControl("chkShowVirtualTourOnline1")).Checked);

            // Saving with the loaded values must keep the tour as media at order 1 of type
            // VirtualTourLink.
            Call(editor, "SaveListingClick", "General");
            Assert.Equal("https://tours.example/710003", Stored(1003).ListingMedias.Single(lm => lm.ListingMediaOrder == 1 && lm.Media.MediaType == MediaType.VirtualTourLink).Media.MediaUrl);
        }

        [Fact]
        public void TheAgentsTheEditorGivesAListingAreItsAgentsToContactAndInTheStateFeed()
        {
            // With only Write rights, the listing agent and the co-listing agent come from the two
            // lists.
            var editor = Editor(1001, PermissionLevel.Write, "ddlStatus=Active", "txtListingPrice=649,000", "ddlListingAgent=2003", "ddlCoListingAgent=2002");
            Call(editor, "SaveListingClick", "General");

            var listing = Stored(1001);
            // Ordering by role puts the listing agent 2003 first and the co-agent 2002 second.
            // ContactablePersons holds the same ids joined by a comma.
            Assert.Equal(new int?[] { 2003, 2002 }, listing.ListingParticipants.OrderBy(p => p.ParticipantRole).Select(p => p.MemberId).ToArray());
            Assert.Equal("2003,2002", listing.ContactablePersons);
            // The feed's items are typed only as object here, so AgentId is read by reflection.
            var feed = ((System.Collections.IEnumerable)ralmeVio.Web.ListingFeeds.NYStateFeed_AgentsContent(1)).Cast<object>();
            Assert.Contains(2003, feed.Select(a => (int)a.GetType().GetProperty("AgentId").GetValue(a, null)));
        }

        [Fact]
        public void ANewListingIsSavedAsADraftAndActivatedOnSave()
        {
            // Listing id 0 makes a new listing, and no status box is given.
            var editor = Editor(0, PermissionLevel.Employee, "txtStreetNumber=5", "txtStreetName=Elm St", "txtListingPrice=450,000");
            Call(editor, "SaveDraftListingClick", "General");
            // The new listing has the highest key, so Max finds the draft.
            int id = Factory<calviNoDataContext>.GetTable<Listing>().Max(l => l.Id);
            var draft = Stored(id);
            Assert.Equal(ListingStatus.Draft, draft.Status);
            Assert.Equal(1, draft.SiteId);
            Assert.Equal("Elm St", draft.Property.Address.StreetName);

            // A draft saved through the ordinary save becomes Active.
            editor = Editor(id, PermissionLevel.Employee | PermissionLevel.Write, "ddlStatus=Draft", "txtListingPrice=450,000");
            Call(editor, "SaveListingClick", "General");
            Assert.Equal(ListingStatus.Active, Stored(id).Status);
        }

        [Fact]
        public void ExpensesAndIncomesAddUp()
        {
            // txtInsurance holds text that is not an amount, so the expenses are 1200 + 300 + 5000
            // + 100 = 6600 and the incomes 1000 + 500 = 1500.
            var editor = Editor(1001, PermissionLevel.Write, "ddlStatus=Active", "txtListingPrice=649,000",
                "txtRentExpense=1200", "txtElectric=300", "txtInsurance=n/a", "txtTaxes=5000", "txtAdditionalTaxes=100",
                "txtDescription1=Unit A", "txtIncome1=1000", "txtDescription2=Unit B", "txtIncome2=500");
            Call(editor, "SaveListingClick", "General");

            // A fresh editor with no boxes reads the totals from the stored listing.
            editor = Editor(1001, PermissionLevel.Write);
            // Text that is no amount (the insurance) is left out of the expenses.
            Assert.Equal(6600m, Property<decimal?>(editor, "TotalExpenses"));
            Assert.Equal(1500m, Property<decimal?>(editor, "TotalIncome"));
        }

        [Fact]
        public void AUserWithoutWriteRightsCannotSave()
        {
            // With only Read rights, LoadValues hides the add and draft links and disables the
            // price box.
            var editor = Editor(1001, PermissionLevel.Read, "txtListingPrice", "lnkAddListing", "lnkSaveDraft");
            Call(editor, "LoadValues");
            Assert.False(editor.FindControl("lnkAddListing").Visible);
            Assert.False(editor.FindControl("lnkSaveDraft").Visible);
            Assert.False(((WebControl)editor.FindControl("txtListingPrice")).Enabled);

            // For a new listing the current listing has no Property, and the add link stays
            // hidden.
            editor = Editor(0, PermissionLevel.Read, "lnkAddListing");
            Assert.Null(Property<Listing>(editor, "CurrentListing").Property);
            Assert.False(editor.FindControl("lnkAddListing").Visible);
        }

        /// <summary>
        /// The listing results module as the admin's search pages hold it.
        /// </summary>
        class Results : AdminSearchResultsPage
        {
        }

        /// <summary>
        /// Builds the results module on a Write-rights request to WebsiteListings.aspx and adds the
        /// rptData repeater it binds into. Output receives what the response writes.
        /// </summary>
        static Results ResultsModule(TextWriter output = null)
        {
            var results = new Results();
            Request("WebsiteListings.aspx", "SiteId=1", PermissionLevel.Write, output).Controls.Add(results);
            results.Controls.Add(new MultiTemplateRepeater { ID = "rptData" });
            return results;
        }

        static string[] Found(Results results)
        {
            // The repeater's data source is a CustomDataSource of ListingSearchResult rows, and
            // the names are sorted so the checks ignore result order.
            return ((CustomDataSource)((MultiTemplateRepeater)results.FindControl("rptData")).DataSource).DataSource
                .Cast<ListingSearchResult>().Select(r => r.Listing.ListingName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void TheAdminSearchFindsListingsByTownAndByMlsNumber()
        {
            var results = ResultsModule();
            // SearchBaseEventArgs carries the search as a query string. The same module answers a
            // town search and a search by listing name, each with its tab named in the query.
            results.BindData(new ralmeVio.Web.SearchBaseEventArgs("AuxCity=Salem&SelectedTab=MLSSearch", 1));
            Assert.Equal(new[] { "710001", "710003", "710006" }, Found(results));

            // The trailing comma in "710002," still yields just the one listing.
            results.BindData(new ralmeVio.Web.SearchBaseEventArgs("ListingName=710002,&SelectedTab=SearchById", 1));
            Assert.Equal(new[] { "710002" }, Found(results));
        }

        /// <summary>
        /// What the results module sends back for a click on one of its export links.
        /// </summary>
        static string Export(string link)
        {
            var output = new StringWriter();
            var results = ResultsModule(output);
            try
            {
                // The handlers are non-public members of AdminSearchResultsPage, so they are
                // looked up on that type rather than on Results.
                typeof(AdminSearchResultsPage).GetMethod(link + "_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(results, new object[] { null, EventArgs.Empty });
            }
            catch (TargetInvocationException e) when (e.InnerException is System.Threading.ThreadAbortException)
            {
                // Response.End ends the request.
                System.Threading.Thread.ResetAbort();
            }
            // Flush pushes the buffered response into the StringWriter before it is read.
            HttpContext.Current.Response.Flush();
            return output.ToString();
        }

        [Fact]
        public void TheResultsExportToExcelAndPdf()
        {
            string excel = Export("lnkExportListings");
            // The Excel export is an XML spreadsheet whose sheet is named Office-Listings, with
            // one cell per listing name.
            Assert.Contains("<ss:Worksheet ss:Name=\"Office-Listings\">", excel);
            Assert.Contains(">710001<", excel);
            // The PDF export begins with the PDF file header.
            Assert.StartsWith("%PDF", Export("lnkExportListingsPDF"));
        }
    }
}
