/*
 * Tests drive the website generator screen in two ways: by posting multipart forms to the real
 * page through the site host as a signed-in user, and by building the screen control inside a
 * request (GeneratorRequests) and calling its handlers directly. Each test starts from reset
 * stores, creates, exports or imports sites, then checks the screen's message, the exported XML,
 * the pages served under the new site's host name and the data read back inside a request. Because
 * the stores are reset, site ids follow creation order: the seed site is 1, the first site created
 * is 2 and the next is 3.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.Web;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// Tests in one xUnit collection share the SiteFixture and never run in parallel with each
    /// other, which matters because they all reset and change the same host's store.
    /// </summary>
    [Collection("Site")]
    public class GeneratorTests
    {
        /// <summary>
        /// The fixture's host is shared by every test of the collection; the constructor resets its
        /// store so each test sees only the seed data.
        /// </summary>
        readonly SiteHost site;

        /// <summary>
        /// Both stores are reset before each test, so the ids asserted below (Harbor Homes as 2,
        /// Cove Homes as 3) hold whatever ran before.
        /// </summary>
        public GeneratorTests(SiteFixture fixture)
        {
            TestStore.Reset();
            site = fixture.Host;
            site.ResetStore();
        }

        /// <summary>
        /// Runs a GeneratorRequests function inside a request for the generator page; a site id of
        /// 2 adds "?CurrentSiteId=2", while 0 adds no query, so the screen picks its own current
        /// site.
        /// </summary>
        string Screen(Func<string, string> call, string argument, int currentSiteId = 0)
        {
            return site.InRequest("localhost", "/administration/WebsitesAdmin/Generator.aspx" + (currentSiteId == 0 ? "" : "?CurrentSiteId=" + currentSiteId), call, argument);
        }

        /// <summary>
        /// The page posted back (by default the generator's, by the Websites account: UserSite 9001), from a GET of it,
        /// with the given fields and (file name, text) a definition file: status, Location header, the cookies sent and
        /// set, body.
        /// </summary>
        string[] PagePost(string pathAndQuery, string[] fields, string[] file = null, string host = "localhost", string cookie = null)
        {
            // Only a null cookie is replaced by the Websites account's ticket; the sign-in test
            // passes "" so that its requests stay anonymous.
            cookie = cookie ?? site.InRequest("localhost", "/administration", AdminRequests.Ticket, "9001");
            // The GET yields the hidden form state and any cookie the page sets, both of which the
            // post needs.
            string[] page = site.Send(host, pathAndQuery, cookie, null, null, null);
            // Joins the cookie sent with the one the GET set and drops empty ones; for example, ""
            // plus "ASP.NET_SessionId=x" gives just "ASP.NET_SessionId=x", with no leading "; ".
            cookie = string.Join("; ", new[] { cookie, page[2] }.Where(c => c != ""));
            var form = new System.Collections.Generic.Dictionary<string, string>();
            // Collects hidden inputs only when written as name, id, value in that order, and
            // HTML-decodes their values because the markup encodes them.
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(page[3], "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = System.Net.WebUtility.HtmlDecode(m.Groups[2].Value);
            // The fields come as flat name/value pairs that override any hidden field of the same
            // name; an odd-length array throws on its last name.
            for (int i = 0; i < fields.Length; i += 2)
                form[fields[i]] = fields[i + 1];
            // Builds a multipart/form-data body with the boundary "b"; each form field becomes one
            // part.
            var body = new System.Text.StringBuilder();
            foreach (var field in form)
                body.Append("--b\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
            // The definition file is posted under the file upload's field name with an XML content
            // type, as a browser would send it.
            if (file != null)
                body.Append("--b\r\nContent-Disposition: form-data; name=\"generator$fuDefinition\"; filename=\"" + file[0] + "\"\r\nContent-Type: text/xml\r\n\r\n" + file[1] + "\r\n");
            // The closing boundary ends the body; without it the form would not be read as
            // complete.
            body.Append("--b--\r\n");
            string[] answer = site.Send(host, pathAndQuery, cookie, null, "multipart/form-data; boundary=b", body.ToString());
            // Element 2 now holds the cookies sent as well as those set, so a caller can use it
            // directly as the cookie of later requests, as the sign-in test does.
            answer[2] = string.Join("; ", new[] { cookie, answer[2] }.Where(c => c != ""));
            return answer;
        }

        [Fact]
        public void ANewSitesAccountsSignInToItsAdministration()
        {
            // The created site gets agent accounts; the agent's password is read from the store,
            // while the three fixed accounts have known passwords.
            Screen(GeneratorRequests.Create, "Harbor Homes|http://harbor.example");
            string agentPassword = site.InRequest("localhost", "/", n => ralmeVio.CMS.Data.Entities.User.GetUserByUserName(n, "").Password, "AG2001");
            // Each entry is "user password" and is split on its one space.
            foreach (var account in new[] { "AG2001 " + agentPassword, "admin seaside-admin", "websites seaside-websites", "staff seaside-staff" })
            {
                // A successful sign-in under the new site's host answers with a 302 redirect; its
                // cookies then open that site's dashboard.
                var signedIn = PagePost("/Administration/Login.aspx", new[] { "txtUserName", account.Split(' ')[0], "txtPassword", account.Split(' ')[1], "btnLogin", "Login" }, null, "harbor.example", "");
                Assert.Equal("302", signedIn[0]);
                var dashboard = site.Get("harbor.example", "/administration", signedIn[2]);
                Assert.Equal("200", dashboard[0]);
                Assert.Contains("<title>\n\tDashboard\n</title>", dashboard[2].Replace("\r", ""));
                Assert.Equal("200", site.Get("harbor.example", "/administration/WebsiteListings.aspx", signedIn[2])[0]);
            }
            // every page of the menu is a page of the new site too (a page the site lacks would show the dashboard)
            var admin = PagePost("/Administration/Login.aspx", new[] { "txtUserName", "admin", "txtPassword", "seaside-admin", "btnLogin", "Login" }, null, "harbor.example", "")[2];
            // Collects the administration menu's links, leaving out default.aspx because that link
            // is the dashboard itself.
            var menu = System.Text.RegularExpressions.Regex.Matches(site.Get("harbor.example", "/administration", admin)[2], "href=\"../administration/([^\"]+)\">")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value).Where(page => page != "default.aspx").ToList();
            Assert.Equal(13, menu.Count);
            foreach (var page in menu)
                Assert.DoesNotContain("<title>\n\tDashboard\n</title>", site.Get("harbor.example", "/administration/" + page, admin)[2].Replace("\r", ""));
        }

        [Fact]
        public void AnImportedDefinitionIsKeptWholeInTheGeneratorsFolder()
        {
            Screen(GeneratorRequests.Create, "Harbor Homes|http://harbor.example");
            // Exports site 2's definition in-process so that the same text can be uploaded as a
            // file through the page.
            string xml = Screen(GeneratorRequests.Export, "", 2);
            var answer = PagePost("/administration/WebsitesAdmin/Generator.aspx", new[] { "generator$txtWebsiteName", "Cove Homes", "generator$txtHomeUrl", "http://cove.example",
                "generator$ddlMlsIdVar", "1001", "generator$ddlOffices", "2001", "generator$btnImport", "Import" }, new[] { "HarborHomes_Scaffold.xml", xml });
            // The imported site is number 3, after the seed site and Harbor Homes.
            Assert.Contains("Site Cove Homes (3) imported at", answer[3]);
            // The stored file must equal the uploaded text exactly and keep the upload's file
            // name.
            Assert.Equal(xml, site.InRequest("localhost", "/", f => System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath("~/administration/WebsitesAdmin/GeneratorXML/" + f)), "HarborHomes_Scaffold.xml"));
        }

        [Fact]
        public void ASiteCreatedForAnOfficeAndItsAgentsAnswersAtItsHomeAddress()
        {
            // The message gives the new site's name, its id and its home address.
            Assert.Equal("Site Harbor Homes (2) created at http://harbor.example", Screen(GeneratorRequests.Create, "Harbor Homes|http://harbor.example"));
            var home = site.Get("harbor.example", "/");
            Assert.Equal("200", home[0]);
            Assert.Contains("Homes by the harbor\n</title>", home[2].Replace("\r", ""));
            Assert.Contains("<div class=\"static-html\">", home[2]);
            // Created answers "agents|offices setting|name"; the Create path made user accounts
            // for the office's three agents.
            Assert.Equal("AG2001 AG2002 AG2003|(Id@In@2001)|Harbor Homes", site.InRequest("localhost", "/", GeneratorRequests.Created, "Harbor Homes"));
        }

        [Fact]
        public void TheSeedSiteIsExportedAsAScaffoldAndAsItIsWithNothingAfterTheXmlAndItsScaffoldImportedAsAnotherSite()
        {
            // Each button is pressed twice, alternating, to show that an export can be repeated
            // and that a scaffold export and a full export can follow each other.
            foreach (var button in new[] { "generator$btnExport", "generator$btnExportSite", "generator$btnExport", "generator$btnExportSite" })
            {
                var answer = PagePost("/administration/WebsitesAdmin/Generator.aspx?CurrentSiteId=1", new[] { button, "Export" });
                Assert.Equal("200", answer[0]);
                // The response body must be the XML alone, with no page markup before or after it.
                Assert.StartsWith("<?xml", answer[3]);
                Assert.EndsWith("</GeneratorData>", answer[3].TrimEnd());
                // The full-site export keeps the real name, while the scaffold export writes the
                // [SiteName] placeholder instead.
                Assert.Contains(button.EndsWith("Site") ? "<Name>Seaside Realty</Name>" : "<Name>[SiteName]</Name>", answer[3]);
            }
            // the scaffold of every page (checked as the screen shows them), with the site's templates (web/MasterPage/Agency/),
            // imported as another site of that theme
            var pages = System.Text.RegularExpressions.Regex.Matches(site.Get("localhost", "/administration/WebsitesAdmin/Generator.aspx?CurrentSiteId=1", site.InRequest("localhost", "/administration", AdminRequests.Ticket, "9001"))[2], "name=\"(generator\\$rptGeneratorPages\\$ctl\\d+\\$chkTitle)\" checked")
                .Cast<System.Text.RegularExpressions.Match>().SelectMany(m => new[] { m.Groups[1].Value, "on" });
            string xml = PagePost("/administration/WebsitesAdmin/Generator.aspx?CurrentSiteId=1", pages.Concat(new[] { "generator$btnExport", "Export" }).ToArray())[3];
            // The scaffold keeps template paths with the theme as a [ThemeName] placeholder, so
            // the import with theme Agency resolves them to that theme's templates.
            Assert.Contains("<BasePath>~/MasterPage/[ThemeName]/Secondary.master</BasePath>", xml);
            var imported = PagePost("/administration/WebsitesAdmin/Generator.aspx", new[] { "generator$txtWebsiteName", "Bay Realty", "generator$txtHomeUrl", "http://bay.example",
                "generator$txtThemeName", "Agency", "generator$ddlMlsIdVar", "1001", "generator$ddlOffices", "2001", "generator$btnImport", "Import" }, new[] { "SeasideRealty_Scaffold.xml", xml });
            Assert.Contains("Site Bay Realty (2) imported at", imported[3]);
            // The imported site serves the seed site's about page text under its own host.
            var about = site.Get("bay.example", "/about-us");
            Assert.Equal("200", about[0]);
            Assert.Contains("A family agency on the harbour since 1987.", about[2]);
        }

        [Fact]
        public void ASiteWithoutAHomeAddressIsNeitherCreatedNorImported()
        {
            // An empty home address stops Create with a message and a 200 answer rather than an
            // error.
            var answer = PagePost("/administration/WebsitesAdmin/Generator.aspx", new[] { "generator$txtWebsiteName", "Cape Ann Homes", "generator$txtHomeUrl", "", "generator$btnCreate", "Create" });
            Assert.Equal("200", answer[0]);
            Assert.Contains("Enter the site's home address (e.g. http://www.example.com).", answer[3]);
            // nor imported
            answer = PagePost("/administration/WebsitesAdmin/Generator.aspx", new[] { "generator$txtWebsiteName", "Cape Ann Homes", "generator$txtHomeUrl", "", "generator$btnImport", "Import" },
                new[] { "SeasideRealty_Scaffold.xml", "<GeneratorData><Site><Name>[SiteName]</Name></Site></GeneratorData>" });
            Assert.Equal("200", answer[0]);
            Assert.Contains("<p class=\"message\">Enter the site's home address (e.g. http://www.example.com).</p>", answer[3]);
            // Counting sites by name shows that neither the Create path nor the Import path stored
            // the site.
            Assert.Equal("0", site.InRequest("localhost", "/", n => ralmeVio.CMS.Data.Entities.Site.GetQueryableSites().Count(s => s.Name == n).ToString(), "Cape Ann Homes"));
        }

        [Fact]
        public void ASitesDefinitionExportedAsAScaffoldIsImportedAsAnotherSite()
        {
            Screen(GeneratorRequests.Create, "Harbor Homes|http://harbor.example");
            // The message lists every address of the imported site: three built from the name
            // without spaces, then the home address given.
            Assert.Equal("Site Cove Homes (3) imported at http://beta.sitehost.example/CoveHomes, http://golive.sitehost.example/CoveHomes, http://localhost/CoveHomes, http://cove.example",
                Screen(GeneratorRequests.ExportAndImport, "Cove Homes|http://cove.example", 2));
            // Unlike Create, this import made no agent accounts, so the user list before the first
            // "|" is empty.
            Assert.Equal("|(Id@In@2001)|Cove Homes", site.InRequest("localhost", "/", GeneratorRequests.Created, "Cove Homes"));
            var home = site.Get("cove.example", "/");
            Assert.Equal("200", home[0]);
            Assert.Contains("Homes by the harbor\n</title>", home[2].Replace("\r", ""));
            Assert.Contains("Buying a home with us", site.Get("cove.example", "/buyers")[2]);
        }

        [Fact]
        public void EachSiteKeepsTheTemplatesItWasGiven()
        {
            Screen(GeneratorRequests.Create, "Harbor Homes|http://harbor.example");
            Screen(GeneratorRequests.Create, "Cove Homes|http://cove.example");
            // Id 4 follows the two sites created above.
            Assert.StartsWith("Site Bay Homes (4) imported at", Screen(GeneratorRequests.ExportAndImport, "Bay Homes|http://bay.example", 2));
            // Each of the three sites holds 10 templates of its own.
            Assert.Equal("10 10 10", site.InRequest("localhost", "/", _ => string.Join(" ", new[] { 2, 3, 4 }.Select(id => Template.GetSiteTemplates(id).Count)), ""));
            // A page added to site 2 is served under that site's host right away.
            Assert.Equal("our-offices added", Screen(GeneratorRequests.AddPage, "our-offices", 2));
            Assert.Equal("200", site.Get("harbor.example", "/our-offices")[0]);
            // the site's definition as it is, imported again, keeps the site to its templates
            string xml = PagePost("/administration/WebsitesAdmin/Generator.aspx?CurrentSiteId=3", new[] { "generator$btnExportSite", "Export" })[3];
            var answer = PagePost("/administration/WebsitesAdmin/Generator.aspx", new[] { "generator$txtWebsiteName", "Cove Homes", "generator$txtHomeUrl", "http://cove.example",
                "generator$ddlMlsIdVar", "1001", "generator$ddlOffices", "2001", "generator$btnImport", "Import" }, new[] { "CoveHomes_2.xml", xml });
            // The import reports id 3, the id of the existing Cove Homes, and every site still has
            // exactly 10 templates.
            Assert.Contains("Site Cove Homes (3) imported at", answer[3]);
            Assert.Equal("10 10 10", site.InRequest("localhost", "/", _ => string.Join(" ", new[] { 2, 3, 4 }.Select(id => Template.GetSiteTemplates(id).Count)), ""));
            // An empty postback of the screen for site 3 must still succeed after the re-import.
            Assert.Equal("200", PagePost("/administration/WebsitesAdmin/Generator.aspx?CurrentSiteId=3", new string[0])[0]);
        }

        [Fact]
        public void RecreatingTheAboutPageGivesItBackItsOneTextSection()
        {
            Screen(GeneratorRequests.Create, "Harbor Homes|http://harbor.example");
            // The Recreate helper first adds an extra "Old" section; afterwards only the one
            // StaticHtml section in Right is left.
            Assert.Equal("About Us recreated|StaticHtml@Right", Screen(GeneratorRequests.Recreate, "AboutPage", 2));
            Assert.Equal("200", site.Get("harbor.example", "/about-us")[0]);
        }

        [Fact]
        public void TheRecreatedContactPageShowsItsTitleTextAndContactForm()
        {
            Screen(GeneratorRequests.Create, "Harbor Homes|http://harbor.example");
            // This goes through the real page because the in-process screen offers only About Us
            // for recreation.
            var answer = PagePost("/administration/WebsitesAdmin/Generator.aspx?CurrentSiteId=2", new[] { "generator$ddlRecreatePage", "ContactUs", "generator$btnRecreate", "Recreate" });
            Assert.Contains("<p class=\"message\">Contact Us recreated</p>", answer[3]);
            var contact = site.Get("harbor.example", "/contact-us");
            Assert.Equal("200", contact[0]);
            Assert.Contains("<h1 class=\"page-title\">Contact Us</h1>", contact[2]);
            Assert.Contains("Get to know us better", contact[2]);
            // The contact form's e-mail box sits in the Left placeholder of the recreated page.
            Assert.Contains("name=\"ctl00$Left$ctl02$txtEmail\"", contact[2]);
        }

        [Fact]
        public void AddingACountyGivesTheSiteItsOwnCopyOfTheCountyItsTownsAndZipsOnceAndRemovingItTakesThemAway()
        {
            // Adding the same county twice gives the same single county, towns and zips, with no
            // duplicates.
            Assert.Equal("Essex added|Essex|Beverly Marblehead Salem|01915 01945 01970", Screen(GeneratorRequests.AddCounty, "1002", 1));
            Assert.Equal("Essex added|Essex|Beverly Marblehead Salem|01915 01945 01970", Screen(GeneratorRequests.AddCounty, "1002", 1));
            var answer = PagePost("/administration/WebsitesAdmin/Generator.aspx?CurrentSiteId=1", new[] { "generator$ddlCounty", "1002", "generator$btnRemoveCounty", "Remove" });
            Assert.Contains("<p class=\"message\">Essex removed</p>", answer[3]);
            // After the county is removed the site has none of its own towns left, while the full
            // town list still counts 6.
            Assert.Equal("0 6", site.InRequest("localhost", "/", _ => Aux.ListBySite<City>(1).Count() + " " + Aux.List<City>().Count(), ""));
        }

        [Fact]
        public void ImportFillsThePlaceholdersWithTheSiteNameThemeOfficeAndItsEmail()
        {
            // Each placeholder maps in turn to a value; the site alias part is the name without
            // its space, the e-mail address comes from office 2001, [CompanyURL] becomes "#" and
            // [AgentId] is left unchanged.
            Assert.Equal("Cove Homes|CoveHomes|Harbor|2001|salem.office@example.com|1001|#|[AgentId]",
                Screen(GeneratorRequests.FillPlaceholders, "[SiteName]|[SiteAliasPart]|[ThemeName]|[OfficeId]|[SendEmailTo]|[MlsId]|[CompanyURL]|[AgentId]"));
        }

        [Fact]
        public void APageAddedWithTheScreensFirstTemplateLeavesTheSiteExportableAndOneWithoutATypeIsNotAdded()
        {
            Screen(GeneratorRequests.Create, "Harbor Homes|http://harbor.example");
            const string screen = "/administration/WebsitesAdmin/Generator.aspx?CurrentSiteId=2";
            // With no page type chosen, the page is not added and a message is shown instead.
            var answer = PagePost(screen, new[] { "generator$txtPageAlias", "harbor-walks", "generator$txtPageTitle", "Harbor walks", "generator$btnAddPage", "Add" });
            Assert.Contains("<p class=\"message\">Choose the page's type.</p>", answer[3]);
            // the template list left at its first, Harbor Home, which has no Left, Right or Content for the page's title
            answer = PagePost(screen, new[] { "generator$ddlAdditionalPageType", "Sellers", "generator$txtPageAlias", "harbor-walks", "generator$txtPageTitle", "Harbor walks", "generator$btnAddPage", "Add" });
            Assert.Contains("<p class=\"message\">harbor-walks added</p>", answer[3]);
            // Exporting after the add must still give complete XML that contains the new page's
            // alias.
            answer = PagePost(screen, new[] { "generator$btnExport", "Export" });
            Assert.Equal("200", answer[0]);
            Assert.Contains("<Alias>harbor-walks</Alias>", answer[3]);
            Assert.EndsWith("</GeneratorData>", answer[3].TrimEnd());
        }

        [Fact]
        public void APageIsAddedOnlyUnderAnAliasNoPageOfTheSiteHas()
        {
            // An alias that a page of site 1 already has is rejected with this exact message.
            Assert.Equal("This Page Alias already exists for the current website: About-Us !!! Please check again.", Screen(GeneratorRequests.AddPage, "About-Us", 1));
            Assert.Equal("our-offices added", Screen(GeneratorRequests.AddPage, "our-offices", 1));
            Assert.Equal("200", site.Get("127.0.0.1", "/our-offices")[0]);
        }
    }

    /// <summary>
    /// The generator screen as its markup builds it, run inside a request of the site's application.
    /// </summary>
    static class GeneratorRequests
    {
        /// <summary>
        /// The subclass reaches the screen's non-public controls and handlers so that the tests can
        /// set fields and press buttons directly.
        /// </summary>
        class Screen : GeneratorScreen
        {
            public Screen()
            {
                // Creates every control field that the markup would declare, using its
                // parameterless constructor, so that handlers find no null controls.
                foreach (var field in typeof(GeneratorScreen).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => typeof(Control).IsAssignableFrom(f.FieldType)))
                    field.SetValue(this, Activator.CreateInstance(field.FieldType));
                // ASP.NET allows Update() on an UpdatePanel only in Conditional mode; under the
                // default Always mode such a call throws.
                upOffices.UpdateMode = UpdatePanelUpdateMode.Conditional;
                // Each repeater gets a row template with the ids the screen looks up; checked
                // boxes make every bound row count as selected.
                Rows(rptSettings, () => new Control[] { new CheckBox { ID = "chkUseSetting", Checked = true }, new CheckBox { ID = "chkValueInSearchExpression" },
                    Bound(new TextBox { ID = "txtSettingsKey" }, (t, d) => t.Text = ((Generator_SiteSettings)d).SettingsKey),
                    Bound(new TextBox { ID = "txtSettingsValue" }, (t, d) => t.Text = ((Generator_SiteSettings)d).SettingsValue) });
                Rows(rptHtmlWithoutForms, () => new Control[] { new CheckBox { ID = "chkUseHtmlPage", Checked = true }, Bound(new HiddenField { ID = "hidGeneratorPageID" }, (h, d) => h.Value = ((Generator_Page)d).Id.ToString()) });
                Rows(rptHtmlWithForms, () => new Control[] { new CheckBox { ID = "chkUseHtmlWithFormPage", Checked = true }, Bound(new HiddenField { ID = "hidGeneratorPageID" }, (h, d) => h.Value = ((Generator_Page)d).Id.ToString()) });
                Rows(rptOffices, () => new Control[] { Bound(new CheckBox { ID = "chkOfficeId", Checked = true }, (c, d) => c.Text = ((Office)d).Id.ToString()) });
                Rows(rptAgents, () => new Control[] { new CheckBox { ID = "chkCreateUser", Checked = true },
                    Bound(new HiddenField { ID = "hidMemberId" }, (h, d) => h.Value = ((Member)d).Id.ToString()),
                    Bound(new DropDownList { ID = "ddlUserRights" }, (l, d) => l.Items.Add("1")) });
                Rows(rptExistentAgents, () => new Control[0]);
                // The page type is stored as its number, the same way the real row holds it.
                Rows(rptGeneratorPages, () => new Control[] { new CheckBox { ID = "chkTitle", Checked = true }, Bound(new HiddenField { ID = "hidPageType" }, (h, d) => h.Value = ((int)((ralmeVio.CMS.Data.Entities.Page)d).PageType).ToString()) });
                // Only About Us is listed, so setting any other value as SelectedValue throws.
                ddlRecreatePage.Items.Add(new ListItem("About Us", "AboutPage"));
            }

            /// <summary>
            /// At data-binding time the control's naming container is its RepeaterItem, whose
            /// DataItem is the row's entity; this only works for controls placed directly in a
            /// repeater row.
            /// </summary>
            static T Bound<T>(T control, Action<T, object> bind) where T : Control
            {
                control.DataBinding += (s, e) => bind(control, ((RepeaterItem)control.NamingContainer).DataItem);
                return control;
            }

            static void Rows(Repeater repeater, Func<Control[]> controls)
            {
                // Assigning the template makes the repeater build these controls for each item
                // when it binds.
                repeater.ItemTemplate = new Row(controls);
            }

            /// <summary>
            /// A repeater row of the markup: the controls (with their ids) that the code looks up.
            /// </summary>
            class Row : ITemplate
            {
                /// <summary>
                /// A factory rather than a control list, because each row needs new control
                /// instances: a control can have only one parent.
                /// </summary>
                readonly Func<Control[]> controls;

                public Row(Func<Control[]> controls)
                {
                    this.controls = controls;
                }

                public void InstantiateIn(Control container)
                {
                    foreach (var control in controls())
                        container.Controls.Add(control);
                }
            }

            /// <summary>
            /// The screen on a page of the request, shown to the Websites user of the seed site.
            /// </summary>
            public static Screen Open()
            {
                // Signs the request in as the Websites user of the seed site, the same account
                // that PagePost uses.
                HttpContext.Current.User = new CMSPrincipal(new CMSUser(UserSite.GetUserSiteById(9001)));
                var page = new System.Web.UI.Page();
                // Sets the page's private context, request and response fields so that the page
                // works outside the request pipeline; a field name the framework lacks would make
                // GetField return null and throw here.
                foreach (var field in new[] { "_context", "_request", "_response" })
                    typeof(System.Web.UI.Page).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page,
                        field == "_context" ? (object)HttpContext.Current : field == "_request" ? (object)HttpContext.Current.Request : HttpContext.Current.Response);
                var screen = new Screen();
                // The screen is added to the page before OnLoad runs, so that its Page and naming
                // container are set when loading reads them.
                page.Controls.Add(screen);
                screen.OnLoad(EventArgs.Empty);
                return screen;
            }

            public static string Create(string nameAndHome)
            {
                var screen = Open();
                screen.txtWebsiteName.Text = nameAndHome.Split('|')[0];
                screen.txtHomeUrl.Text = nameAndHome.Split('|')[1];
                screen.txtThemeName.Text = "Harbor";
                screen.txtWebmasterEmail.Text = "office@harbor.example";
                screen.txtDescription.Text = "Homes by the harbor";
                screen.ddlMlsIdVar.SelectedValue = "1001";
                screen.ddlOffices.SelectedValue = "2001";
                // Fires the office change as a postback would after an office is picked, before
                // Create; the created site then has the office's agents (see the test expecting
                // three accounts).
                screen.ddlOffices_SelectedIndexChanged(null, EventArgs.Empty);
                screen.btnCreate_Click(null, EventArgs.Empty);
                return screen.litMessage.Text;
            }

            public static string ExportAndImport(string nameAndHome)
            {
                var screen = Open();
                var xml = new System.IO.StringWriter();
                // Serializes the current site's definition, then imports that same text below
                // under the new name and home address.
                new System.Xml.Serialization.XmlSerializer(typeof(GeneratorData)).Serialize(xml, screen.ExportDefinition());
                screen.txtWebsiteName.Text = nameAndHome.Split('|')[0];
                screen.txtHomeUrl.Text = nameAndHome.Split('|')[1];
                screen.txtThemeName.Text = "Harbor";
                screen.ddlMlsIdVar.SelectedValue = "1001";
                screen.ddlOffices.SelectedValue = "2001";
                // No office change is fired first, which fits the empty agent list that the import
                // test expects.
                screen.ImportDefinition(xml.ToString());
                return screen.litMessage.Text;
            }

            /// <summary>
            /// The message, and the sections of the page recreated (module@placeholder).
            /// </summary>
            public static string Recreate(string page)
            {
                var screen = Open();
                // An extra section with module 252 is placed in the first section's placeholder,
                // so the recreation must remove it for the test to pass.
                var about = ralmeVio.CMS.Data.Entities.Page.GetPageByType(screen.CurrentSiteId, PageType.AboutPage);
                about.Sections.Add(new Section { ModuleType = ModuleType.GetModuleById(252), PlaceHolderId = about.Sections.First().PlaceHolderId, Title = "Old" });
                about.Save();
                screen.ddlRecreatePage.SelectedValue = page;
                screen.btnRecreate_Click(null, EventArgs.Empty);
                // Closing the sessions makes the following read go to the store instead of any
                // entities held by a session.
                TestStore.CloseSessions();
                // Each section is written as module@placeholder, for example "StaticHtml@Right",
                // separated by spaces.
                var sections = Section.GetSectionByPageNoCache(about.Id).Select(s => s.ModuleType.Name + "@" + s.PlaceHolder.ContentPlaceHolderId);
                return screen.litMessage.Text + "|" + string.Join(" ", sections);
            }

            /// <summary>
            /// The message, and the site's own counties, towns and zips.
            /// </summary>
            public static string AddCounty(string countyId)
            {
                var screen = Open();
                screen.ddlCounty.SelectedValue = countyId;
                screen.btnAddCounty_Click(null, EventArgs.Empty);
                int siteId = screen.CurrentSiteId;
                // The answer is "message|counties|towns|zips", each list joined by spaces.
                return screen.litMessage.Text + "|" + string.Join(" ", Aux.ListBySite<County>(siteId).Select(a => a.Name)) + "|" + string.Join(" ", Aux.ListBySite<City>(siteId).Select(a => a.Name))
                    + "|" + string.Join(" ", Aux.ListBySite<Zip>(siteId).Select(a => a.Name));
            }

            /// <summary>
            /// The current site's definition as the export's XML.
            /// </summary>
            public static string Export(string none)
            {
                var xml = new System.IO.StringWriter();
                new System.Xml.Serialization.XmlSerializer(typeof(GeneratorData)).Serialize(xml, Open().ExportDefinition());
                return xml.ToString();
            }

            public static string FillPlaceholders(string text)
            {
                var screen = Open();
                // Fills the text for office 2001, site name "Cove Homes", theme "Harbor" and MLS
                // "1001"; the office's e-mail address is looked up, not passed in.
                return screen.UpdateXML_ToProperValues(text, screen.rptOffices, 0, 2001, 0, "Cove Homes", "Harbor", "1001", "", "");
            }

            public static string AddPage(string alias)
            {
                var screen = Open();
                screen.txtPageAlias.Text = alias;
                screen.txtPageTitle.Text = "Our offices";
                screen.ddlAdditionalPageType.SelectedValue = "Sellers";
                // Chooses the first template whose text ends in " Secondary"; First throws if no
                // such template is listed.
                screen.ddlAdditionalPageTemplate.SelectedValue = screen.ddlAdditionalPageTemplate.Items.Cast<ListItem>().First(i => i.Text.EndsWith(" Secondary")).Value;
                screen.btnAddPage_Click(null, EventArgs.Empty);
                return screen.litMessage.Text;
            }
        }

        /// <summary>
        /// These public wrappers expose the private nested screen's steps as method groups that the
        /// tests can pass to InRequest.
        /// </summary>
        public static string Create(string nameAndHome)
        {
            return Screen.Create(nameAndHome);
        }

        public static string ExportAndImport(string nameAndHome)
        {
            return Screen.ExportAndImport(nameAndHome);
        }

        public static string Recreate(string page)
        {
            return Screen.Recreate(page);
        }

        public static string AddCounty(string countyId)
        {
            return Screen.AddCounty(countyId);
        }

        public static string FillPlaceholders(string text)
        {
            return Screen.FillPlaceholders(text);
        }

        public static string Export(string none)
        {
            return Screen.Export(none);
        }

        public static string AddPage(string alias)
        {
            return Screen.AddPage(alias);
        }

        /// <summary>
        /// The user names of the site's agents, its offices setting and its name.
        /// </summary>
        public static string Created(string name)
        {
            // Single throws unless exactly one site has the name.
            var site = ralmeVio.CMS.Data.Entities.Site.GetQueryableSites().Single(s => s.Name == name);
            // Each agent's user name is found through the member's MLS key.
            var users = MemberSite.ListBySiteId(site.Id).Select(ms => ralmeVio.CMS.Data.Entities.User.GetUserByUserName(ms.Member.MLSKey, "").UserName);
            return string.Join(" ", users) + "|" + Setting.SiteSettings(site.Id, "DefaultOffices") + "|" + site.Name;
        }
    }
}
