/*
 * Tests the administration of the hosted site end to end. Most tests sign an account in with a
 * forms ticket that the site itself encrypts, request pages through SiteHost, and check the HTML
 * or the stored rows. The constructor resets the test store and the site's store, and since xunit
 * builds a new instance for each test, this happens before every test. The Collection attribute
 * keeps these tests from running in parallel with others of the Site collection. AdminGet and
 * AdminPostBack do what a browser would, carrying along the cookies the site sets, while
 * AdminRequests holds the code that site.InRequest runs inside the web program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using Xunit;

namespace ralmeVio.Tests
{
    [Collection("Site")]
    public partial class AdminTests
    {

        /// <summary>
        /// The hosted site, taken from the shared fixture.
        /// </summary>
        readonly SiteHost site;

        public AdminTests(SiteFixture fixture)
        {
            // Both stores are reset before each test, so rows that one test adds or changes do not
            // reach the next.
            TestStore.Reset();
            site = fixture.Host;
            site.ResetStore();
        }

        [Fact]
        public void SignInRefusesAWrongPasswordAndKeepsTheAccountInTheSessionAndTheTicket()
        {
            // general administration?, signed-in UserSite id, the session's the same?, the ticket's name
            Assert.Equal("True - False -", site.InRequest("localhost", "/Administration/Login.aspx", AdminRequests.SignIn, "admin wrong 1"));
            // The right password for site 2 is refused just like a wrong one: no account signs in
            // and no ticket is set.
            Assert.Equal("True - False -", site.InRequest("localhost", "/Administration/Login.aspx", AdminRequests.SignIn, "admin seaside-admin 2"));
            // The name typed as 'Admin' signs in for site 1, so its case does not matter. The
            // account is 6001, the session holds the same principal, and the ticket bears its id.
            Assert.Equal("False 6001 True 6001", site.InRequest("localhost", "/Administration/Login.aspx", AdminRequests.SignIn, "Admin seaside-admin 1"));
        }

        [Fact]
        public void AnAccountHoldsTheLevelsOfItsGroupsAndIsGrantedOnlyWhatItHoldsWhole()
        {
            var reader = new Group { Name = "Readers", PermissionLevel = PermissionLevel.Read | PermissionLevel.Global };
            Factory<DataCMSDataContext>.Insert(reader);
            // The group is submitted before the UserGroup row is made, so that reader.Id holds the
            // id the store gave it.
            Factory<DataCMSDataContext>.SubmitChanges();
            Factory<DataCMSDataContext>.Insert(new UserGroup { UserSiteId = 6001, GroupId = reader.Id });
            Factory<DataCMSDataContext>.Insert(new UserSetting { UserSiteId = 6001, SettingsKey = "AssignedEvents", SettingsValue = "(SiteId@Equal@1)" });
            // Group 14 is set to Write alone; since the Readers group has no Write, Write can only
            // reach the account through group 14.
            Factory<DataCMSDataContext>.GetEntity<Group, int>(14).PermissionLevel = PermissionLevel.Write;
            Factory<DataCMSDataContext>.SubmitChanges();

            var user = new CMSUser(UserSite.GetUserSiteById(6001));
            // Read with Global is held whole, through the Readers group.
            Assert.True(user.IsInRole(PermissionLevel.Global | PermissionLevel.Read));
            Assert.True(user.IsInRole(PermissionLevel.Write));
            // Global is held but Create is not, so the pair is refused.
            Assert.False(user.IsInRole(PermissionLevel.Global | PermissionLevel.Create));
            Assert.False(user.IsInRole(PermissionLevel.ManageContacts));
            // Asking for no level at all is refused as well.
            Assert.False(user.IsInRole(PermissionLevel.None));
            Assert.Equal("(SiteId@Equal@1)", user.Setting("AssignedEvents"));
            // A setting the account lacks gives null.
            Assert.Null(user.Setting("DefaultViewTips"));
        }

        /// <summary>
        /// The administration page at pathAndQuery as the account with that UserSite id sees it (its forms ticket
        /// is sent; 0: none): status, Location header, body.
        /// </summary>
        string[] AdminGet(string pathAndQuery, int userSiteId)
        {
            // The ticket is made inside the site with its own forms settings. An id of 0 sends no
            // cookie at all.
            string cookie = userSiteId == 0 ? "" : site.InRequest("localhost", "/administration", AdminRequests.Ticket, userSiteId.ToString());
            return site.Get("localhost", pathAndQuery, cookie);
        }

        [Fact]
        public void TheAdministrationSendsWhoeverIsNotSignedInToItsSignInPage()
        {
            // Without a ticket the administration answers 302, with the Location at index 1
            // pointing to the sign-in page with a ReturnUrl.
            var answer = AdminGet("/administration", 0);
            Assert.Equal("302", answer[0]);
            Assert.StartsWith("/Administration/Login.aspx?ReturnUrl=", answer[1]);
            // The sign-in page is served without a ticket and offers the box to keep the sign-in.
            Assert.Contains("id=\"chkSaveLogin\"", site.Get("localhost", "/Administration/Login.aspx")[2]);
        }

        [Fact]
        public void ASuspendedSiteAndAnAdministrationUnderMaintenanceAnswerTheirPages()
        {
            // Site 1 is suspended from inside the web program; the delegate's null result is not
            // used.
            site.InRequest("localhost", "/", _ =>
            {
                Site.GetSiteById(1).IsSuspended = true;
                Factory<DataCMSDataContext>.SubmitChanges();
                return null;
            }, null);
            // A public page of the suspended site answers 200 with the suspended message, not with
            // an error status.
            var suspended = site.Get("127.0.0.1", "/about-us");
            Assert.Equal("200", suspended[0]);
            Assert.Contains("This website is suspended", suspended[2]);

            // The maintenance switch is an app setting of the running site, which the tests share,
            // so the finally block sets it back Off even when the assertion fails.
            site.InRequest("localhost", "/Administration/Main.aspx", _ => System.Configuration.ConfigurationManager.AppSettings["UnderMaintenance"] = "On", null);
            try
            {
                Assert.Contains("The administration is under maintenance", AdminGet("/administration", 6001)[2]);
            }
            finally
            {
                site.InRequest("localhost", "/Administration/Main.aspx", _ => System.Configuration.ConfigurationManager.AppSettings["UnderMaintenance"] = "Off", null);
            }
        }

        [Fact]
        public void TheAgentsListAndTheAgentEditorArePagesOfTheAdministration()
        {
            // Both pages answer for account 6001: the list names an agent, and the editor of agent
            // 2001 fills in its first-name box.
            Assert.Contains("Maria Garcia", AdminGet("/administration/Agents.aspx", 6001)[2]);
            Assert.Contains("value=\"Jane\"", AdminGet("/administration/AgentsEdit.aspx?SiteId=1&AgentId=2001", 6001)[2]);
        }

        [Fact]
        public void TheV3AgentEditorIsAPageOfTheMenuAndSavesTheV3FieldsAndThePhonesGivenAsJson()
        {
            // The menu links the V3 editor, and all of its form fields share the prefix held in
            // v3.
            Assert.Contains("href=\"../administration/AgentsEditV3.aspx\">", AdminGet("/administration", 6001)[2]);
            const string path = "/administration/AgentsEditV3.aspx?SiteId=1&AgentId=2001", v3 = "ctl00$Content$control_17001$";
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            // The page is read with site.Get, whose body is at index 2, and is later passed as
            // from so the post-back uses its view state.
            var editor = site.Get("localhost", path, cookie)[2];
            Assert.Contains("value=\"Jane-Doe\" name=\"" + v3 + "txtAgentAlias\"", editor);
            // The phones travel as JSON in a field, HTML-encoded in the page.
            Assert.Contains("&quot;LocalNumber&quot;:&quot;978-555-0112&quot;", editor);

            // The post changes phone 2011's number to 978-555-0177 in the JSON and gives the
            // social fields in raw form, to see how each one is stored.
            AdminPostBack(path, ref cookie, new[] { "__EVENTTARGET", v3 + "lnkSave", v3 + "chkShowOnline", "on",
                v3 + "hidAgentPhonesJson", "[{\"Id\":\"2011\",\"LocalNumber\":\"978-555-0177\",\"PersonPhoneType\":\"Office\",\"ShowOnline\":true}]",
                v3 + "txtInstagram", "instagram.example/janedoe", v3 + "txtYouTubePlaylistId", "https://www.youtube.com/watch?v=a1&list=PL123",
                v3 + "txtZillowScreenName", "jane-doe-zillow", v3 + "txtAgentAlias", "Jane-D" }, null, editor);
            var saved = site.Get("localhost", path, cookie)[2];
            Assert.Contains("value=\"http://instagram.example/janedoe\" name=\"" + v3 + "txtInstagram\"", saved);
            Assert.Contains("value=\"PL123\" name=\"" + v3 + "txtYouTubePlaylistId\"", saved);
            Assert.Contains("value=\"jane-doe-zillow\" name=\"" + v3 + "txtZillowScreenName\"", saved);
            Assert.Contains("value=\"Jane-D\" name=\"" + v3 + "txtAgentAlias\"", saved);
            Assert.Contains("&quot;LocalNumber&quot;:&quot;978-555-0177&quot;", saved);
            Assert.DoesNotContain("978-555-0112", saved);
        }

        [Fact]
        public void TheDashboardCountsTheListingsTheSiteShowsTheAdministration()
        {
            var dashboard = AdminGet("/administration", 6001);
            Assert.Equal("200", dashboard[0]);
            // Carriage returns are dropped before comparing, as the page renders its title over
            // lines with a tab.
            Assert.Contains("<title>\n\tDashboard\n</title>", dashboard[2].Replace("\r", ""));
            // The eight listings split into 1 MLS listing and 7 website listings.
            Assert.Contains("All listings: <span class=\"all-listings\">8</span>", dashboard[2]);
            Assert.Contains("MLS listings: <span class=\"mls-listings\">1</span>", dashboard[2]);
            Assert.Contains("Website listings: <span class=\"website-listings\">7</span>", dashboard[2]);
            Assert.Contains("Contacts: <span class=\"contacts\">2</span>", dashboard[2]);
        }

        [Fact]
        public void TheMenuLinksTheAdministrationsPagesAndEachAnswers()
        {
            var dashboard = AdminGet("/administration", 6001)[2];
            // The menu runs from its opening div to the first closing div after it, so it must
            // hold no nested div.
            var menu = dashboard.Substring(dashboard.IndexOf("<div class=\"admin-menu\">"));
            menu = menu.Substring(0, menu.IndexOf("</div>"));
            // Each link's target maps to its text; a target linked twice would make ToDictionary
            // throw.
            var pages = System.Text.RegularExpressions.Regex.Matches(menu, "href=\"../administration/([^\"]+)\">([^<]+)<").Cast<System.Text.RegularExpressions.Match>()
                .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            // These fourteen targets, in this order, are the whole menu.
            Assert.Equal(new[] { "default.aspx", "WebsiteListings.aspx", "NewListing.aspx", "PrintFlyers.aspx", "Agents.aspx", "Contacts.aspx", "ContactsSearch.aspx",
                "ImportContacts.aspx", "events.aspx", "LinksCategories.aspx", "websites.aspx", "AddNewTowns.aspx", "CustomCategories.aspx?CategoryTypeId=1001",
                "AgentsEditV3.aspx" }, pages.Keys.ToArray());
            foreach (var page in pages.Keys)
            {
                // Each target is requested as account 6001. The page's name leads both compared
                // strings, so a failure names the page.
                var answer = AdminGet("/administration/" + page, 6001);
                // a page the site lacks would show the dashboard
                Assert.Equal(page + " 200 " + (page == "default.aspx"), page + " " + answer[0] + " " + answer[2].Replace("\r", "").Contains("<title>\n\tDashboard\n</title>"));
            }
        }

        [Fact]
        public void ASectionIsShownOnlyToAnAccountHoldingItsModulesRole()
        {
            // Group 14 is left with Read alone, set from inside the web program.
            site.InRequest("localhost", "/", AdminRequests.GiveTheAdministratorsOnly, "Read");

            // With Read alone, the dashboard shows the Listings section but not Contacts.
            var dashboard = AdminGet("/administration/default.aspx", 6001)[2];
            Assert.Contains("<h2>Listings</h2>", dashboard);
            Assert.DoesNotContain("<h2>Contacts</h2>", dashboard);
        }

        [Fact]
        public void TheEventsAndTheLinksCategoriesOfTheSite()
        {
            // The list shows both events, while asking for EventId 1001 shows only that event's
            // address.
            var events = AdminGet("/administration/events.aspx", 6001)[2];
            Assert.Contains("12 Essex Street, Salem", events);
            Assert.Contains("8 Ocean Avenue, Marblehead", events);
            var one = AdminGet("/administration/events.aspx?EventId=1001", 6001)[2];
            Assert.Contains("12 Essex Street, Salem", one);
            Assert.DoesNotContain("8 Ocean Avenue", one);

            // The links categories page counts the links of each category.
            var categories = AdminGet("/administration/LinksCategories.aspx", 6001)[2];
            Assert.Contains("Town Services (2 links)", categories);
            Assert.Contains("Moving and Mortgages (1 links)", categories);
        }

        /// <summary>
        /// The administration page at path as the administrator (UserSite 6001) posts it back, from the form of the
        /// page given (else of a GET of it), with the given fields and (name, file name, text[, content type]) a file; the session
        /// cookie the answers set is kept in cookie. Returns the answer's body.
        /// </summary>
        string AdminPostBack(string path, ref string cookie, string[] fields, string[] file = null, string from = null)
        {
            // When from is given, it is used as the answer's body and no GET is made; its empty
            // index 2 adds no cookie.
            string[] page = from != null ? new[] { "", "", "", from } : site.Send("localhost", path, cookie, null, null, null);
            // A cookie the answer sets at index 2 is appended after '; ', so a session started by
            // the GET goes with the post.
            cookie = page[2] == "" ? cookie : cookie + "; " + page[2];
            var form = new Dictionary<string, string>();
            // Hidden fields such as the view state are found only when rendered with type, name,
            // id and value in that order; their values are HTML-decoded.
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(page[3], "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            // The given fields, name and value by turns, come afterwards and overwrite a hidden
            // field of the same name. An odd count throws at fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2)
                form[fields[i]] = fields[i + 1];
            var body = new StringBuilder();
            // Each field becomes a multipart part with the boundary 'b'. Values go in raw, so none
            // may hold a line starting with '--b'.
            foreach (var field in form)
                body.Append("--b\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
            // The file part follows the fields. Its content type is file[3] when given, else
            // text/csv, and its content is the text as given, which is why the picture test's GIF
            // is all ASCII.
            if (file != null)
                body.Append("--b\r\nContent-Disposition: form-data; name=\"" + file[0] + "\"; filename=\"" + file[1] + "\"\r\nContent-Type: " + (file.Length > 3 ? file[3] : "text/csv") + "\r\n\r\n" + file[2] + "\r\n");
            body.Append("--b--\r\n");
            // The post goes to the same path with the cookies gathered so far.
            string[] answer = site.Send("localhost", path, cookie, null, "multipart/form-data; boundary=b", body.ToString());
            // A cookie set by the post is kept too, and reaches the caller's next request through
            // the ref argument.
            cookie = answer[2] == "" ? cookie : cookie + "; " + answer[2];
            return answer[3];
        }

        /// <summary>
        /// The texts of the page's elements (or the first cells of its rows) of that class.
        /// </summary>
        static string[] Names(string html, string cssClass)
        {
            // The optional <td> lets a table row's class match its first cell. The text stops at
            // the next tag, so an element that starts with a tag gives an empty string, as the
            // first activity in the activities test does.
            return System.Text.RegularExpressions.Regex.Matches(html, "class=\"" + cssClass + "\">(?:<td>)?([^<]*)").Cast<System.Text.RegularExpressions.Match>()
                .Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void TheContactsListFindsTheContactsWhoseNameHoldsTheSearchedText()
        {
            // The search text and the field to search go in the query string; only one contact's
            // name holds 'Bob'.
            var list = AdminGet("/administration/Contacts.aspx?SearchFor=Bob&SearchIn=Name", 6001);
            Assert.Equal("200", list[0]);
            Assert.Equal(new[] { "Bob Buyer" }, Names(list[2], "name"));
        }

        [Fact]
        public void TheContactSearchFiltersTheSiteContactsByType()
        {
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            // The contact type is chosen and the search link is posted; only the hidden fields of
            // a fresh GET go with it.
            var found = AdminPostBack("/administration/ContactsSearch.aspx", ref cookie, new[] { "ctl00$Content$control_6102$ddlContactType", "Contact",
                "__EVENTTARGET", "ctl00$Content$control_6102$lnkSearch" });
            Assert.Equal(new[] { "Lisa Lead" }, Names(found, "name"));
        }

        [Fact]
        public void AnActivityIsAddedToTheContactFromItsActivitiesPage()
        {
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            // Only the notes are given; the stored activity comes back with the type Unspecified
            // and the status NoActionRequired.
            var page = AdminPostBack("/administration/ContactActivities.aspx?SiteId=1&ContactId=2", ref cookie, new[] {
                "ctl00$Content$control_6103$txtAddActivityNotes", "Called back about the house", "__EVENTTARGET", "ctl00$Content$control_6103$lnkAddNewActivityOk" });
            // The page lists the contact's activities by their texts: an empty first one, then a
            // general inquiry.
            Assert.Equal(new[] { "", "General Inquiry" }, Names(page, "activity"));
            Assert.Equal("Unspecified NoActionRequired Called back about the house", site.InRequest("localhost", "/", AdminRequests.LastActivity, "2"));
        }

        [Fact]
        public void ACsvFileOfTwoContactsIsImportedAsTwoContactsOfTheSite()
        {
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            // Two rows sit under a header row of fourteen columns; the second row holds only a
            // name and an e-mail.
            const string csv = "First Name,Last Name,Email,Work,Cell,Fax,Notes,Title,Address,City,State,Zip,Group,Agent\r\n"
                + "Anna,Harbor,anna@example.com,555-0101,,,Wants a condo,,1 Bay Rd,Salem,MA,01970,Buyers,\r\nTom,Pier,tom@example.com,,,,,,,,,,,\r\n";
            // Uploading shows the rows for review, each with its e-mail in a cell, before anything
            // is stored.
            var uploaded = AdminPostBack("/administration/ImportContacts.aspx", ref cookie, new[] { "ctl00$Content$control_6104$btnUpload", "Upload" },
                new[] { "ctl00$Content$control_6104$fuContacts", "two-contacts.csv", csv });
            Assert.Contains("<td>anna@example.com</td>", uploaded);
            // The import is posted from the review page itself, ticking both rows' boxes (ctl01
            // and ctl02) along with the import button.
            AdminPostBack("/administration/ImportContacts.aspx", ref cookie, new[] { "ctl00$Content$control_6104$btnImport", "Import",
                "ctl00$Content$control_6104$rptImport$ctl01$chkImport", "on", "ctl00$Content$control_6104$rptImport$ctl02$chkImport", "on" }, null, uploaded);

            var list = AdminGet("/administration/Contacts.aspx", 6001)[2];
            // The two imported contacts join the two the site already had. The names are sorted
            // first, so the list's own order does not matter.
            Assert.Equal(new[] { "Anna Harbor", "Bob Buyer", "Lisa Lead", "Tom Pier" }, Names(list, "name").OrderBy(n => n).ToArray());
            // Both imported contacts are marked as coming from a file; their addresses are read
            // back sorted.
            Assert.Equal("anna@example.com, tom@example.com", site.InRequest("localhost", "/", AdminRequests.ImportedEmails, "1"));
        }

        [Fact]
        public void TheUnassignedGridListsTheSiteContactsThatNoAgentManages()
        {
            // Contact 2 is given an agent inside the web program, leaving one contact without an
            // agent.
            site.InRequest("localhost", "/", AdminRequests.AssignContact, "2");
            var list = AdminGet("/administration/Contacts.aspx", 6001)[2];
            Assert.Equal(new[] { "Bob Buyer" }, Names(list, "unassigned-contact"));
        }
    }

    /// <summary>
    /// What AdminTests runs in the web program's application domain (a class of its own: the domain has no xunit).
    /// </summary>
    static class AdminRequests
    {
        public static string SignIn(string userPasswordSite)
        {
            // The argument holds the user name, password and site id separated by spaces, so none
            // of them may contain a space.
            var parts = userPasswordSite.Split(' ');
            // A new in-process session is put on the request's context, since the check below
            // reads the signed-in user back from the session.
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("admin-tests", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            bool isGeneralAdministration;
            ralmeVio.Administration.Authentication.AuthenticateUser(parts[0], parts[1], int.Parse(parts[2]), true, out isGeneralAdministration);
            var user = HttpContext.Current.User as CMSPrincipal;
            var cookies = HttpContext.Current.Response.Cookies;
            // The forms cookie is looked up through AllKeys, because reading Response.Cookies by a
            // name it lacks adds a new cookie of that name.
            var cookie = Array.IndexOf(cookies.AllKeys, FormsAuthentication.FormsCookieName) >= 0 ? cookies[FormsAuthentication.FormsCookieName] : null;
            // The four values are joined by spaces. For example, a refused sign-in gives 'True -
            // False -': the flag, no account id, no session principal and no ticket name.
            return string.Join(" ", isGeneralAdministration, user != null ? user.CurrentUser.Id.ToString() : "-",
                user != null && user == HttpContext.Current.Session["CurrentUser"], cookie != null ? FormsAuthentication.Decrypt(cookie.Value).Name : "-");
        }

        /// <summary>
        /// The Cookie header of a forms ticket with that name.
        /// </summary>
        public static string Ticket(string name)
        {
            // Builds a persistent version-1 ticket valid for one hour, with the name also as its
            // user data and the site's cookie path. The result is the forms cookie name, '=', and
            // the encrypted ticket.
            return FormsAuthentication.FormsCookieName + "=" + FormsAuthentication.Encrypt(new FormsAuthenticationTicket(1, name, DateTime.Now, DateTime.Now.AddHours(1), true, name, FormsAuthentication.FormsCookiePath));
        }

        public static string GiveTheAdministratorsOnly(string levels)
        {
            // Enum.Parse takes one level's name, or several joined by commas such as 'Read,
            // Write', and throws on an unknown name. Group 14 gets exactly the parsed level.
            Factory<DataCMSDataContext>.GetEntity<Group, int>(14).PermissionLevel = (PermissionLevel)Enum.Parse(typeof(PermissionLevel), levels);
            Factory<DataCMSDataContext>.SubmitChanges();
            return levels;
        }

        /// <summary>
        /// The type, status and description of the contact's latest activity.
        /// </summary>
        public static string LastActivity(string contactId)
        {
            // The latest activity is the one with the highest Id; First throws if the contact has
            // none.
            var activity = Factory<calviNoDataContext>.GetTable<ContactActivity>().Where(a => a.ContactID == int.Parse(contactId)).OrderByDescending(a => a.Id).First();
            return activity.ActivityType + " " + activity.Status + " " + activity.ActivityDescription;
        }

        /// <summary>
        /// The e-mail addresses of the site's contacts that came from a file.
        /// </summary>
        public static string ImportedEmails(string siteId)
        {
            // ToList runs the query before each e-mail address is reached through the contact's
            // related rows, so that step runs in memory. The addresses are then sorted and joined
            // with ', '.
            return string.Join(", ", Factory<calviNoDataContext>.GetTable<Contact>().Where(c => c.SiteId == int.Parse(siteId) && c.UploadSource == (int)ContactUploadSource.ExcelFile)
                .ToList().Select(c => c.ContactEmail.Email.EmailAddres).OrderBy(e => e).ToArray());
        }

        /// <summary>
        /// Gives the contact the seed's first agent (MemberSite 2001) as its managing agent.
        /// </summary>
        public static string AssignContact(string contactId)
        {
            // The change is submitted at once, so the site's later requests see the contact's
            // agent.
            Factory<calviNoDataContext>.GetEntity<Contact, int>(int.Parse(contactId)).MemberSiteId = 2001;
            Factory<calviNoDataContext>.SubmitChanges();
            return contactId;
        }
    }
}
