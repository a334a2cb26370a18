/*
 * Holds the shared set-up for EditorTests. Each test starts from a reset store, and Dispose clears
 * HttpContext.Current so no test inherits another test's request. SignedIn stores a group, a user
 * site and the link between them through the CMS data context and wraps them in a principal.
 * Request builds a Page whose context, request and response come from a fresh SimpleWorkerRequest
 * carrying that principal. Invoke and Property reach non-public handlers and properties, and the
 * tests here drive the print flyer list, picture editing and the duplicate listings screen through
 * them.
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
    public partial class EditorTests : IDisposable
    {
        public EditorTests()
        {
            TestStore.Reset();
        }

        public void Dispose()
        {
            // HttpContext.Current is ambient, so it is cleared after each test.
            HttpContext.Current = null;
        }

        /// <summary>
        /// The listing editor of the seed site for a listing (0 = new), signed in as a user with the given roles,
        /// holding the named text boxes (value "" unless given) on a page of its own.
        /// </summary>
        /// <summary>
        /// An administration account of the seed site holding the given rights (and the agent member, if any).
        /// </summary>
        static CMSPrincipal SignedIn(PermissionLevel levels, int memberId = 0)
        {
            // NoAccess is added to whatever levels are given.
            var group = new Group { Name = "Editor tests", PermissionLevel = levels | PermissionLevel.NoAccess };
            var userSite = new UserSite { User = new User { UserName = "tester", FirstName = "Test", LastName = "Editor", Email = "tester@example.com" }, SiteId = 1 };
            Factory<DataCMSDataContext>.Insert(group);
            Factory<DataCMSDataContext>.Insert(userSite);
            // This first SubmitChanges gives the group and the user site their keys, which the
            // UserGroup row below needs.
            Factory<DataCMSDataContext>.SubmitChanges();
            Factory<DataCMSDataContext>.Insert(new UserGroup { UserSiteId = userSite.Id, GroupId = group.Id, InsertDate = DateTime.Now, LastUpdated = DateTime.Now });
            Factory<DataCMSDataContext>.SubmitChanges();
            // A member id of 0 means no agent is linked to the user.
            if (memberId != 0)
                new MemberUser { UserId = userSite.Id, MemberId = memberId, SiteId = 1 }.Save();
            return new CMSPrincipal(new CMSUser(userSite));
        }

        /// <summary>
        /// A page of the admin as a request to it gets it, signed in with the given rights; what the response
        /// writes goes to output.
        /// </summary>
        static Page Request(string pageName, string query, PermissionLevel levels, TextWriter output = null)
        {
            // Any earlier context is dropped first, so the dictionary read below happens outside a
            // request.
            HttpContext.Current = null;
            // The criteria dictionary is read once outside a request (a request's cache would watch the file
            // through the hosting environment, which tests have not).
            CriteriaDictionary.GetCriteriaStruct("ddlTowns");
            var principal = SignedIn(levels);
            var page = new Page();
            // The worker request maps the virtual root to the test's base directory and writes the
            // response to output, or else to a StringWriter that is thrown away.
            var worker = new System.Web.Hosting.SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, "administration/" + pageName, query, output ?? new StringWriter());
            HttpContext.Current = new HttpContext(worker);
            HttpContext.Current.User = principal;
            // Mono's Page takes its request and response when it processes one.
            foreach (var field in new[] { "_context", "_request", "_response" })
                typeof(Page).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page,
                    field == "_context" ? (object)HttpContext.Current : field == "_request" ? (object)HttpContext.Current.Request : HttpContext.Current.Response);
            return page;
        }

        [Fact]
        public void ThePrintFlyerListShowsTheUpcomingOpenHouses()
        {
            var flyers = new ralmeVio.Web.Administration.AdministrationPrintFlyer();
            Request("PrintFlyers.aspx", "SiteId=1", PermissionLevel.Read).Controls.Add(flyers);
            var rptData = new MultiTemplateRepeater { ID = "rptData", PageSize = 10 };
            flyers.Controls.Add(rptData);
            flyers.Controls.Add(new System.Web.UI.HtmlControls.HtmlTable { ID = "divNoResults" });
            // DataSource binds the repeater from the decoded criteria with an empty ordering list
            // and returns the data source it bound. Only 710001 has an upcoming open house.
            var found = flyers.DataSource(rptData, Criteria.DecodeCriteria("UpcomingOpenHouse=True", null), null, new System.Collections.Generic.List<OrderByStruct>());
            Assert.Equal(new[] { "710001" }, found.DataSource.Cast<ListingSearchResult>().Select(r => r.Listing.ListingName).ToArray());
        }

        [Fact]
        public void APictureOfTheListingIsMadeItsDefault()
        {
            var pictures = new EditListingPictures();
            // The picture editor needs its repeater, its upload control, its description box and
            // every button ID in place before Page_Load runs.
            Request("EditListing.aspx", "SiteId=1&ListingId=1001", PermissionLevel.EmployeeEdit | PermissionLevel.Write).Controls.Add(pictures);
            pictures.Controls.Add(new Repeater { ID = "rptPictures" });
            pictures.Controls.Add(new darrenjohnstone.net.FileUpload.DJFileUpload { ID = "fuNewPicture" });
            pictures.Controls.Add(new TextBox { ID = "txtDescription" });
            foreach (var button in "butChangeExistent butChangeDescription butMoveForward butMoveBackward butDelete butSetAsDefault butShowOnline".Split(' '))
                pictures.Controls.Add(new Button { ID = button });
            Invoke(pictures, "Page_Load", null, EventArgs.Empty);

            var second = Listing.GetByListingId(1001).ListingMedias.Single(lm => lm.ListingMediaOrder == 2);
            // The picture at order 2 is selected through a Select command carrying its id, and is
            // then made the default.
            Invoke(pictures, "lnkSelect_Command", null, new CommandEventArgs("Select", second.Id.ToString()));
            Invoke(pictures, "butSetAsDefault_Click", null, EventArgs.Empty);

            TestStore.CloseSessions();
            // After rereading, exactly one media is the main picture and it is the selected one,
            // so the earlier default was cleared.
            var main = Listing.GetByListingId(1001).ListingMedias.Where(lm => lm.Media.IsMainPicture == true).ToList();
            Assert.Equal(new[] { second.Id }, main.Select(lm => lm.Id).ToArray());
        }

        /// <summary>
        /// Looks the method up on the control's runtime type, public or not, and discards its
        /// result.
        /// </summary>
        static void Invoke(object control, string method, params object[] args)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(control, args);
        }

        [Fact]
        public void TheDuplicateListingsScreenGetsTheSiteDefaultOfficeAndMls()
        {
            var duplicates = new ralmeVio.Administration.Advertising.AdministrationDuplicateListings();
            Request("DuplicateListings.aspx", "SiteId=1", PermissionLevel.Administrator).Controls.Add(duplicates);
            // The screen takes the office and MLS ids 2001 and 1001 from site 1's defaults.
            Assert.Equal(2001, Property<int>(duplicates, "OfficeId"));
            Assert.Equal(1001, Property<int>(duplicates, "MlsId"));
        }

        static T Property<T>(object control, string name)
        {
            // Reads the property by name from the runtime type, public or not, and casts it to T.
            // An unboxing cast to the wrong T throws InvalidCastException.
            return (T)control.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(control, null);
        }
    }
}
