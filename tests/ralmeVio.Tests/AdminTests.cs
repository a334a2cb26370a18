using System;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.SessionState;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using Xunit;

namespace ralmeVio.Tests
{
    [Collection("Site")]
    public class AdminTests
    {

        readonly SiteHost site;

        public AdminTests(SiteFixture fixture)
        {
            TestStore.Reset();
            site = fixture.Host;
            site.ResetStore();
        }

        [Fact]
        public void SignInRefusesAWrongPasswordAndKeepsTheAccountInTheSessionAndTheTicket()
        {
            // general administration?, signed-in UserSite id, the session's the same?, the ticket's name
            Assert.Equal("True - False -", site.InRequest("localhost", "/Administration/Login.aspx", AdminRequests.SignIn, "admin wrong 1"));
            Assert.Equal("True - False -", site.InRequest("localhost", "/Administration/Login.aspx", AdminRequests.SignIn, "admin seaside-admin 2"));
            Assert.Equal("False 6001 True 6001", site.InRequest("localhost", "/Administration/Login.aspx", AdminRequests.SignIn, "Admin seaside-admin 1"));
        }

        [Fact]
        public void AnAccountHoldsTheLevelsOfItsGroupsAndIsGrantedOnlyWhatItHoldsWhole()
        {
            var reader = new Group { Name = "Readers", PermissionLevel = PermissionLevel.Read | PermissionLevel.Global };
            Factory<DataCMSDataContext>.Insert(reader);
            Factory<DataCMSDataContext>.SubmitChanges();
            Factory<DataCMSDataContext>.Insert(new UserGroup { UserSiteId = 6001, GroupId = reader.Id });
            Factory<DataCMSDataContext>.Insert(new UserSetting { UserSiteId = 6001, SettingsKey = "AssignedEvents", SettingsValue = "(SiteId@Equal@1)" });
            Factory<DataCMSDataContext>.GetEntity<Group, int>(6001).PermissionLevel = PermissionLevel.Write;
            Factory<DataCMSDataContext>.SubmitChanges();

            var user = new CMSUser(UserSite.GetUserSiteById(6001));
            Assert.True(user.IsInRole(PermissionLevel.Global | PermissionLevel.Read));
            Assert.True(user.IsInRole(PermissionLevel.Write));
            Assert.False(user.IsInRole(PermissionLevel.Global | PermissionLevel.Create));
            Assert.False(user.IsInRole(PermissionLevel.ManageContacts));
            Assert.False(user.IsInRole(PermissionLevel.None));
            Assert.Equal("(SiteId@Equal@1)", user.Setting("AssignedEvents"));
            Assert.Null(user.Setting("DefaultViewTips"));
        }

        /// <summary>
        /// The administration page at pathAndQuery as the account with that UserSite id sees it (its forms ticket
        /// is sent; 0: none): status, Location header, body.
        /// </summary>
        string[] AdminGet(string pathAndQuery, int userSiteId)
        {
            string cookie = userSiteId == 0 ? "" : site.InRequest("localhost", "/administration", AdminRequests.Ticket, userSiteId.ToString());
            return site.InRequest("localhost", pathAndQuery, AdminRequests.Get, cookie + "\n" + pathAndQuery).Split(new[] { '\n' }, 3);
        }

        [Fact]
        public void TheAdministrationSendsWhoeverIsNotSignedInToItsSignInPage()
        {
            var answer = AdminGet("/administration", 0);
            Assert.Equal("302", answer[0]);
            Assert.StartsWith("/Administration/Login.aspx?ReturnUrl=", answer[1]);
            Assert.Contains("id=\"chkSaveLogin\"", site.Get("localhost", "/Administration/Login.aspx")[2]);
        }

        [Fact]
        public void TheAgentsListAndTheAgentEditorArePagesOfTheAdministration()
        {
            Assert.Contains("Maria Garcia", AdminGet("/administration/Agents.aspx", 6001)[2]);
            Assert.Contains("value=\"Jane\"", AdminGet("/administration/AgentsEdit.aspx?SiteId=1&AgentId=2001", 6001)[2]);
        }

        [Fact]
        public void TheDashboardCountsTheListingsTheSiteShowsTheAdministration()
        {
            var dashboard = AdminGet("/administration", 6001);
            Assert.Equal("200", dashboard[0]);
            Assert.Contains("<title>\n\tDashboard\n</title>", dashboard[2].Replace("\r", ""));
            Assert.Contains("All listings: <span class=\"all-listings\">8</span>", dashboard[2]);
            Assert.Contains("MLS listings: <span class=\"mls-listings\">1</span>", dashboard[2]);
            Assert.Contains("Website listings: <span class=\"website-listings\">7</span>", dashboard[2]);
            Assert.Contains("Contacts: <span class=\"contacts\">2</span>", dashboard[2]);
        }

        [Fact]
        public void ASectionIsShownOnlyToAnAccountHoldingItsModulesRole()
        {
            site.InRequest("localhost", "/", AdminRequests.GiveTheAdministratorsOnly, "Read");

            var dashboard = AdminGet("/administration/default.aspx", 6001)[2];
            Assert.Contains("<h2>Listings</h2>", dashboard);
            Assert.DoesNotContain("<h2>Contacts</h2>", dashboard);
        }

        [Fact]
        public void TheEventsAndTheLinksCategoriesOfTheSite()
        {
            var events = AdminGet("/administration/events.aspx", 6001)[2];
            Assert.Contains("12 Essex Street, Salem", events);
            Assert.Contains("8 Ocean Avenue, Marblehead", events);
            var one = AdminGet("/administration/events.aspx?EventId=1001", 6001)[2];
            Assert.Contains("12 Essex Street, Salem", one);
            Assert.DoesNotContain("8 Ocean Avenue", one);

            var categories = AdminGet("/administration/LinksCategories.aspx", 6001)[2];
            Assert.Contains("Town Services (2 links)", categories);
            Assert.Contains("Moving and Mortgages (1 links)", categories);
        }
    }

    /// <summary>
    /// What AdminTests runs in the web program's application domain (a class of its own: the domain has no xunit).
    /// </summary>
    static class AdminRequests
    {
        public static string SignIn(string userPasswordSite)
        {
            var parts = userPasswordSite.Split(' ');
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("admin-tests", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            bool isGeneralAdministration;
            ralmeVio.Administration.Authentication.AuthenticateUser(parts[0], parts[1], int.Parse(parts[2]), true, out isGeneralAdministration);
            var user = HttpContext.Current.User as CMSPrincipal;
            var cookies = HttpContext.Current.Response.Cookies;
            var cookie = Array.IndexOf(cookies.AllKeys, FormsAuthentication.FormsCookieName) >= 0 ? cookies[FormsAuthentication.FormsCookieName] : null;
            return string.Join(" ", isGeneralAdministration, user != null ? user.CurrentUser.Id.ToString() : "-",
                user != null && user == HttpContext.Current.Session["CurrentUser"], cookie != null ? FormsAuthentication.Decrypt(cookie.Value).Name : "-");
        }

        /// <summary>
        /// The Cookie header of a forms ticket with that name.
        /// </summary>
        public static string Ticket(string name)
        {
            return FormsAuthentication.FormsCookieName + "=" + FormsAuthentication.Encrypt(new FormsAuthenticationTicket(1, name, DateTime.Now, DateTime.Now.AddHours(1), true, name, FormsAuthentication.FormsCookiePath));
        }

        public static string Get(string cookieAndPath)
        {
            var parts = cookieAndPath.Split('\n');
            var output = new StringWriter();
            var request = new CookieRequest(parts[1], parts[0], output);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne(TimeSpan.FromSeconds(60));
            return request.Status + "\n" + request.Location + "\n" + output;
        }

        public static string GiveTheAdministratorsOnly(string levels)
        {
            Factory<DataCMSDataContext>.GetEntity<Group, int>(6001).PermissionLevel = (PermissionLevel)Enum.Parse(typeof(PermissionLevel), levels);
            Factory<DataCMSDataContext>.SubmitChanges();
            return levels;
        }

        /// <summary>
        /// A GET with a Cookie header, answered in the web program's application domain.
        /// </summary>
        class CookieRequest : SimpleWorkerRequest
        {
            readonly string cookie;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public int Status = 200;
            public string Location;

            public CookieRequest(string pathAndQuery, string cookie, TextWriter output)
                : base(pathAndQuery.Split('?')[0].TrimStart('/'), pathAndQuery.Contains("?") ? pathAndQuery.Substring(pathAndQuery.IndexOf('?') + 1) : "", output)
            {
                this.cookie = cookie;
            }

            public override string GetServerName()
            {
                return "localhost";
            }

            public override string GetKnownRequestHeader(int index)
            {
                return index == HeaderCookie && !string.IsNullOrEmpty(cookie) ? cookie : base.GetKnownRequestHeader(index);
            }

            public override void SendStatus(int statusCode, string statusDescription)
            {
                Status = statusCode;
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                if (index == HeaderLocation)
                    Location = value;
            }

            public override void EndOfRequest()
            {
                base.EndOfRequest();
                Done.Set();
            }
        }
    }
}
