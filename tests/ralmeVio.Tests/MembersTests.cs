/*
 * Integration tests of the agent features: the vCard handler, the agent directory, agent subsites,
 * property websites chosen by host name, the slideshow feeds, and the administration's agent list
 * and editor. Pages are fetched with Get. Modules are rendered inside a site request by handing
 * one of Module's methods and a string argument to InRequest, since Module runs in the site's
 * application domain. Module builds a Page, puts the user control into a form with a ScriptManager
 * and runs it through Server.Execute. The admin methods sign in first and fire the control's click
 * handlers by reflection once the page has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// Shares the page host of the "Site" collection, so these tests never run alongside the
    /// listing tests.
    /// </summary>
    [Collection("Site")]
    public class MembersTests
    {
        readonly SiteHost site;

        /// <summary>
        /// Clears site 1's cached member list along with the store resets, so member lists and
        /// counts read here don't come from an earlier test's cache.
        /// </summary>
        public MembersTests(SiteFixture fixture)
        {
            TestStore.Reset();
            MemberSite.SiteMembersClearCache(1);
            site = fixture.Host;
            site.ResetStore();
        }

        [Fact]
        public void AnAgentsVCardHasTheNamePhonesEmailAndOfficeAddressItShowsOnline()
        {
            var card = site.Get("127.0.0.1", "/DownloadVCard.ashx?SiteId=1&AgentId=2001");
            Assert.Equal("200", card[0]);
            // Dropping '\r' before splitting on '\n' makes the line checks hold for CRLF and LF
            // alike.
            var lines = card[2].Replace("\r", "").Split('\n');
            Assert.Equal(new[] { "BEGIN:VCARD", "VERSION:2.1", "N:Doe;Jane", "FN:Jane Doe", "TEL;CELL;VOICE:978-555-0112", "TEL;WORK;VOICE:978-555-0111",
                "EMAIL;WORK;INTERNET:jdoe@example.com", "ADR;WORK;ENCODING=QUOTED-PRINTABLE:;;12 Washington St;Salem;MA;01970" }, lines.Take(8));
            // REV carries a time stamp, so only its prefix is checked.
            Assert.StartsWith("REV:", lines[8]);
            Assert.Equal("END:VCARD", lines[9]);

            // A phone hidden online and a missing work e-mail leave their lines out.
            var maria = site.Get("127.0.0.1", "/DownloadVCard.ashx?SiteId=1&AgentId=2003")[2];
            Assert.DoesNotContain("TEL;CELL", maria);
            Assert.DoesNotContain("EMAIL", maria);
            Assert.Contains("ADR;WORK;ENCODING=QUOTED-PRINTABLE:;;12 Washington St;Salem;MA;01970", maria);
            // The site comes from the host; an agent not on it gets an empty card, and without an agent nothing is written.
            Assert.Equal("", site.Get("127.0.0.1", "/DownloadVCard.ashx?SiteId=1&AgentId=9999")[2]);
            Assert.Equal("", site.Get("127.0.0.1", "/DownloadVCard.ashx?SiteId=1")[2]);
        }

        const string Directory = "~/ModulesAgents/AgentDirectory.ascx";

        static string[] AgentNames(string html)
        {
            // Each agent's name from <span class="name">…</span>, in page order.
            return Regex.Matches(html, "<span class=\"name\">([^<]*)</span>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void TheAgentDirectoryFiltersByLastNameInitialAndByOfficeAndPages()
        {
            // Render gives the directory a page size of 2, so only two names show here while the
            // admin list of site 1 has three agents.
            var all = site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1", Module.Render, Directory);
            Assert.Equal(new[] { "Jane Doe", "John Smith" }, AgentNames(all));
            Assert.Contains(">Salem Office<", all);
            Assert.Contains(">Beverly Office<", all);
            Assert.Contains("978-555-0112", all);
            Assert.Contains("DownloadVCard.ashx?SiteId=1&amp;AgentId=2001", all);

            // NameStartsWith matches the last name's initial: "s" keeps one agent, "x" none.
            Assert.Equal(new[] { "John Smith" }, AgentNames(site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&NameStartsWith=s", Module.Render, Directory)));
            Assert.Empty(AgentNames(site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&NameStartsWith=x", Module.Render, Directory)));
            // Office 2001 with initial "g" keeps one agent; the page shows 978-555-0231 but not
            // 978-555-0232.
            var salem = site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&Office=2001&NameStartsWith=g", Module.Render, Directory);
            Assert.Equal(new[] { "Maria Garcia" }, AgentNames(salem));
            Assert.Contains("978-555-0231", salem);
            Assert.DoesNotContain("978-555-0232", salem);
            Assert.Empty(AgentNames(site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&Office=2002", Module.Render, Directory)));
            // AgentName takes the name as a lower-case, dash-joined slug.
            Assert.Equal(new[] { "Jane Doe" }, AgentNames(site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&Office=2001&AgentName=jane-doe", Module.Render, Directory)));
        }

        /// <summary>
        /// The answer's body to a postback of the page at path (as a GET gave it) by its link button ending in button, with
        /// the fields whose names end in the given names ("txtEmail", "value", ...).
        /// </summary>
        string PostBack(string path, string button, params string[] fields)
        {
            // The GET supplies the hidden fields; neither request sends cookies.
            var page = site.Get("127.0.0.1", path)[2];
            // __EVENTTARGET is dropped from the hidden fields and added once, set to the control
            // id from the page's __doPostBack link whose id ends in button. If no link matches,
            // the target is empty. Values are HTML-decoded and then url-encoded again.
            var form = Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>().Where(m => m.Groups[1].Value != "__EVENTTARGET")
                .Select(m => m.Groups[1].Value + "=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(m.Groups[2].Value)))
                .Concat(new[] { "__EVENTTARGET=" + HttpUtility.UrlEncode(Regex.Match(page, "__doPostBack\\(&#39;([^&]*" + button + ")&#39;").Groups[1].Value) });
            for (int i = 0; i < fields.Length; i += 2)
                form = form.Concat(new[] { HttpUtility.UrlEncode(Regex.Match(page, "name=\"([^\"]*\\$" + fields[i] + ")\"").Groups[1].Value) + "=" + HttpUtility.UrlEncode(fields[i + 1]) });
            // The body is index 3 of Send's answer.
            return site.Send("127.0.0.1", path, null, null, "application/x-www-form-urlencoded", string.Join("&", form))[3];
        }

        [Fact]
        public void TheDirectoryKeepsItsAgentsOnAPostbackThatDoesNotSearch()
        {
            Assert.Equal(new[] { "Jane Doe", "John Smith" }, AgentNames(site.Get("127.0.0.1", "/our-team")[2]));
            // Search with an empty box: the code ignores it, the list comes back from the view state.
            Assert.Equal(new[] { "Jane Doe", "John Smith" }, AgentNames(PostBack("/our-team", "lnkSearch")));
        }

        [Fact]
        public void TheAgentSubsitesContactFormRefusesAPostWithoutAnEmail()
        {
            var answer = PostBack("/agent-site?CustomAgentPOC=2001", "lnkSend", "txtFirstName", "Pat", "txtLastName", "Post", "txtPhone", "978-555-0999", "txtMessage", "Hello Jane");
            // The answer puts a callout span right after the e-mail box and keeps the typed first
            // name.
            Assert.Matches("name=\"[^\"]*txtEmail\"[^>]*/><span class=\"callout\">", answer);
            Assert.Contains("value=\"Pat\"", answer);
            // ContactCount's length is the number of contacts; it stays at 2, so no contact was
            // stored.
            Assert.Equal(2, site.InRequest("127.0.0.1", "/", Module.ContactCount, null).Length);
        }

        [Fact]
        public void AListingsPropertyWebsiteAnswersAtItsOwnAddressWithTheListingAndItsContacts()
        {
            // The host name alone selects the listing's property website.
            var page = site.Get("ocean-avenue.example", "/property-website");
            Assert.Equal("200", page[0]);
            // Line breaks and tabs are removed first, since the title may span lines.
            Assert.Contains("8 Ocean Avenue, Marblehead</title>", page[2].Replace("\r", "").Replace("\n", "").Replace("\t", ""));
            Assert.Contains("<h1 class=\"listing\">710004</h1>", page[2]);
            Assert.Contains("$1,250,000", page[2]);
            Assert.Contains("var latitude = '42.492'; var longitude = '-70.843';", page[2]);
            // The contacts of the listing's agents (only Jane has one) come before the office's own.
            Assert.Equal(new[] { "Jane Doe" }, AgentNames(page[2]));
            // Comparing positions checks that the agent's contact address comes before the
            // office's.
            Assert.True(page[2].IndexOf("agent2001@northshore-realty.example") < page[2].IndexOf("info@northshore-realty.example"));
        }

        [Fact]
        public void APropertyWebsitesOwnAddressShowsItWithItsPicturesAndPreviewsATemplate()
        {
            var page = site.Get("ocean-avenue.example", "/");
            Assert.Equal("200", page[0]);
            Assert.Contains("<h1 class=\"listing\">710004</h1>", page[2]);
            Assert.Contains("<p class=\"pictures\">2 pictures</p>", page[2]);
            Assert.Contains("App_Themes/Agency/Agency.css", page[2]);

            // PreviewTemplateId renders the same listing with another template, whose stylesheet
            // and layout replace the site's.
            var preview = site.Get("ocean-avenue.example", "/property-website?PreviewTemplateId=17001")[2];
            Assert.Contains("App_Themes/Harbor/Harbor.css", preview);
            Assert.Contains("<div class=\"right\">", preview);
            Assert.Contains("<h1 class=\"listing\">710004</h1>", preview);
        }

        [Fact]
        public void TheAgentsSlideshowShowsTheSectionsAgentsWithTheirPhotos()
        {
            // Section 2003's feed has one thumb element per agent, each with description,
            // thumbURL, caption and linkURL.
            var xml = System.Xml.Linq.XDocument.Parse(site.Get("127.0.0.1", "/AgentsSlideShowXml.ashx?SiteId=1&SectionId=2003")[2]);
            var thumbs = xml.Root.Elements("thumb").ToList();
            Assert.Equal(new[] { "Jane Doe", "John Smith", "Maria Garcia" }, thumbs.Select(t => (string)t.Element("description")));
            Assert.EndsWith("/Images/Agents/jane-doe.jpg", (string)thumbs[0].Element("thumbURL"));
            Assert.Contains("mailto:john.smith@example.com", (string)thumbs[1].Element("caption"));
            Assert.Contains("Office:</span> 978-555-0231", (string)thumbs[2].Element("caption"));
        }

        [Fact]
        public void TheAgentsSlideshowLinksToTheSitesAgentPageWithTheAgentsListings()
        {
            var xml = System.Xml.Linq.XDocument.Parse(site.Get("127.0.0.1", "/AgentsSlideShowXml.ashx?SiteId=1&SectionId=2003")[2]);
            var link = (string)xml.Root.Elements("thumb").First().Element("linkURL");
            // The link is relative and ends in '&'.
            Assert.Equal("/agent?AgentId=2001&", link);
            Assert.Contains("<a href=\"/agent?AgentId=2001&\">view my listings</a>", (string)xml.Root.Elements("thumb").First().Element("caption"));

            // Following it shows that agent's listing 710004 but not 710002.
            var page = site.Get("127.0.0.1", link);
            Assert.Equal("200", page[0]);
            Assert.Contains("MLS# 710004", page[2]);
            Assert.DoesNotContain("MLS# 710002", page[2]);
        }

        [Fact]
        public void AnAgentSubsiteShowsTheAgentItsAddressNames()
        {
            const string profile = "~/ModulesAgentWebsites/AgentWebsite-Profile.ascx";
            // CustomAgentPOC names the agent whose profile the module shows.
            var jane = site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&CustomAgentPOC=2001", Module.Render, profile);
            Assert.Contains("<h1 class=\"name\">Jane Doe</h1>", jane);
            Assert.Contains("<p class=\"email\">jane.doe@example.com</p>", jane);
            Assert.Contains("Jane has sold homes", jane);
            Assert.Contains("/Images/Agents/jane-doe.jpg", jane);
            // An agent the site does not have shows the placeholder agent.
            var none = site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&CustomAgentPOC=99", Module.Render, profile);
            Assert.Contains("<h1 class=\"name\"></h1>", none);
            Assert.Contains("/images/white.jpg", none);
        }

        [Fact]
        public void AnAgentSubsiteShowsTheAgentsListingsSlideshowFromItsSectionsSettings()
        {
            // The box size and the simplyScroll options come from section 8006's settings.
            var page = site.Get("127.0.0.1", "/agent-site?CustomAgentPOC=2001")[2];
            Assert.Contains("<div class=\"agent-website-listings-slideshow\" style=\"width:600px;height:150px;overflow:hidden;\">", page);
            Assert.Contains("simplyScroll({ horizontal: true, speed: 1, autoMode: 'loop' })", page);
            // The feed address is read from the request.open call in the page's script.
            var address = Regex.Match(page, "request.open\\('GET', '([^']*)'\\)").Groups[1].Value;
            Assert.Equal("/AgentSubsiteListingsSlideShowXml.ashx?SiteId=1&SectionId=8006&CustomAgentPOC=2001", address);

            var xml = System.Xml.Linq.XDocument.Parse(site.Get("127.0.0.1", address)[2]);
            // Each thumb's linkURL ends with its listing's ListingName parameter.
            var listings = xml.Root.Elements("thumb").Select(t => (string)t.Element("linkURL")).ToList();
            Assert.Contains(listings, l => l.EndsWith("ListingName=710001&"));
            Assert.DoesNotContain(listings, l => l.EndsWith("ListingName=710002&"));

            // Slideshow parameters that are not XML leave the speed at its default.
            site.InRequest("127.0.0.1", "/", _ =>
            {
                // Single throws unless section 8006 has exactly one SlideShowParams setting. The
                // uncached read is the copy that gets changed and saved.
                var setting = ralmeVio.CMS.Data.Entities.Setting.SectionSettingsNoCache(8006).Single(s => s.Key == "SlideShowParams");
                setting.Value = "<slideshow>";
                setting.Save();
                return null;
            }, null);
            page = site.Get("127.0.0.1", "/agent-site?CustomAgentPOC=2001")[2];
            Assert.Contains("simplyScroll({ horizontal: true, speed: 1, autoMode: 'loop' })", page);
        }

        [Fact]
        public void TheAgentEditorShowsAnAgentAndSavesItsPhoneAndBiographyForTheDirectory()
        {
            // The editor runs on host localhost for the agent in AgentId; a null change only
            // renders it.
            var editor = site.InRequest("localhost", "/Default.aspx?SiteId=1&AgentId=2001", Module.EditAgent, null);
            Assert.Contains("value=\"Jane\"", editor);
            Assert.Contains("value=\"978-555-0111\"", editor);
            Assert.Contains("Jane has sold homes", editor);
            Assert.Contains(">Agent Rights</option>", editor);
            Assert.Contains(">GRI</label>", editor);

            // "number|text" puts the number in the first phone row and the text in the biography,
            // then saves.
            site.InRequest("localhost", "/Default.aspx?SiteId=1&AgentId=2001", Module.EditAgent, "978-555-0199|Jane now sells on Cape Ann too.");
            // The directory and the profile both show the saved values afterwards.
            var directory = site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1", Module.Render, Directory);
            Assert.Contains("978-555-0199", directory);
            Assert.DoesNotContain("978-555-0111", directory);
            Assert.Contains("Jane now sells on Cape Ann too.", site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&CustomAgentPOC=2001", Module.Render, "~/ModulesAgentWebsites/AgentWebsite-Profile.ascx"));
        }

        [Fact]
        public void TheAgentEditorShowsTheAgentsDesignationsCheckedAndASaveKeepsThem()
        {
            var editor = site.InRequest("localhost", "/Default.aspx?SiteId=1&AgentId=2001", Module.EditAgent, null);
            // The designation checkbox is followed by its label; CRS comes checked and GRI does
            // not.
            Assert.Matches("<input [^>]*chkUseDesignation[^>]*checked=\"checked\" />\\s*<label[^>]*>CRS</label>", editor);
            Assert.DoesNotMatch("<input [^>]*chkUseDesignation[^>]*checked=\"checked\" />\\s*<label[^>]*>GRI</label>", editor);

            // Saves with unchanged values; the checked designations must survive the save.
            site.InRequest("localhost", "/Default.aspx?SiteId=1&AgentId=2001", Module.EditAgent, "978-555-0111|Jane has sold homes.");
            // Designations reads the ids held by member site 2001 after the save.
            Assert.Equal(new[] { 2001 }, site.InRequest("localhost", "/Default.aspx?SiteId=1", Module.Designations, "2001").Split(',').Select(int.Parse));
        }

        [Fact]
        public void TheAdminAgentsListSearchesNamesEmailsAndPhonesAndDeletesAnAgent()
        {
            // Each call is one admin list request with an action such as "search gar" or "delete
            // 2002", and returns the names the list shows.
            Func<string, string[]> agents = action => AgentNames(site.InRequest("localhost", "/Default.aspx?SiteId=1", Module.Agents, action));
            // "search " has empty text and lists all three. The later searches match part of an
            // e-mail address or a phone number.
            Assert.Equal(new[] { "Jane Doe", "John Smith", "Maria Garcia" }, agents("search "));
            Assert.Equal(new[] { "Maria Garcia" }, agents("search gar"));
            Assert.Equal(new[] { "Jane Doe" }, agents("search jane.home"));
            Assert.Equal(new[] { "John Smith" }, agents("search 0121"));

            // The delete commits its transaction; the list shows it from the next request on.
            agents("delete 2002");
            Assert.Equal(new[] { "Jane Doe", "Maria Garcia" }, agents("search "));
        }

        [Fact]
        public void TheAgentEditorStoresANewAgentOnTheSite()
        {
            // The agent got for id 0 is filled in and saved; its Id after Save is the one read
            // back.
            var agent = Member.GetByMemberId(0);
            agent.Person = new Person { FirstName = "Ann", LastName = "Lee" };
            var contactablePerson = agent.ContactablePersonForSite(1);
            contactablePerson.PersonPhones.Add(new PersonPhone { Phone = new Phone { LocalNumber = "978-555-0300", PhoneType = PhoneType.Office, ShowOnline = true } });
            agent.ContactablePersonBioCulture(1, BiographyType.Default).Remark = new Remark { Value = "New here." };
            agent.Office = Office.GetByOfficeId(2002);
            agent.TitleId = Title.GetTitleIdByName("Agent").Id;
            agent.Save(1, true, true);
            // Sessions are closed so the reads below load from the store instead of returning the
            // objects just saved.
            TestStore.CloseSessions();

            var stored = Member.GetByMemberId(agent.Id);
            Assert.Equal("Ann Lee", stored.Person.FullName);
            // The new agent is shown on site 1's agent directory.
            Assert.True(MemberSite.GetByMemberIdSiteId(agent.Id, 1).ShowOnAgentDirectory);
            Assert.Equal("978-555-0300", stored.ContactablePersonForSite(1).PersonPhones.Single().Phone.LocalNumber);
            // Written under BiographyType.Default and read back under Regular; the test expects
            // the same remark.
            Assert.Equal("New here.", stored.ContactablePersonBioCulture(1, BiographyType.Regular).Remark.Value);
            // The three seed agents plus the new one.
            Assert.Equal(4, MemberSite.SiteMembers(1).Count);
        }
    }

    /// <summary>
    /// Runs in the site's application domain (so it names nothing of xunit).
    /// </summary>
    public static class Module
    {
        /// <summary>
        /// A module (the agent directory with the our-team section's settings) rendered in the current request.
        /// </summary>
        public static string Render(string module)
        {
            // A fresh Page hosts the control, and LoadControl resolves the "~/" path against the
            // application.
            var page = new System.Web.UI.Page();
            var control = page.LoadControl(module);
            var directory = control as AgentDirectory;
            if (directory != null)
            {
                // Only the directory gets the our-team section's criteria and a page size of 2;
                // other controls render as loaded.
                directory.DefaultAgentsCriteria = "(ShowOnAgentDirectory@Equal@True)";
                directory.DefaultPageSize = 2;
            }
            var form = new System.Web.UI.HtmlControls.HtmlForm();
            page.Controls.Add(form);
            // The ScriptManager sits in the form ahead of the control, for controls that use
            // ASP.NET AJAX.
            form.Controls.Add(new System.Web.UI.ScriptManager());
            form.Controls.Add(control);
            var html = new System.IO.StringWriter();
            // Server.Execute runs the page in the current request with preserveForm true, so the
            // request's query string (SiteId, Office, NameStartsWith) reaches the control. The
            // output goes to the writer.
            HttpContext.Current.Server.Execute(page, html, true);
            return html.ToString();
        }

        /// <summary>
        /// As many characters as the store holds contacts.
        /// </summary>
        public static string ContactCount(string unused)
        {
            // InRequest hands back a string, so the count travels as the length of a string of
            // 'c's: two contacts give "cc".
            return new string('c', Factory<calviNoDataContext>.GetTable<Contact>().Count());
        }

        /// <summary>
        /// The ids of the designations the member site holds, comma-separated.
        /// </summary>
        public static string Designations(string memberSiteId)
        {
            // Ids are joined in the order the member site's designation records come back.
            return string.Join(",", DesignationMemberSite.GetByMemberSiteId(int.Parse(memberSiteId)).Select(d => d.DesignationId));
        }

        /// <summary>
        /// The admin agents list as the site's administrator has it, after an action: "search text" or "delete member
        /// id" (as its controls do it).
        /// </summary>
        public static string Agents(string action)
        {
            // Signs in as the site's administrator before the control loads.
            AdminRequests.SignIn("admin seaside-admin 1");
            var page = new System.Web.UI.Page();
            var list = page.LoadControl("~/administration/Modules/Agents.ascx");
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
            // The action runs at LoadComplete, after the control has loaded and bound its list, as
            // a click would in a real postback.
            page.LoadComplete += (sender, e) =>
            {
                // Splits into at most two parts, so search text may hold spaces. An action without
                // a space has no parts[1] and throws.
                var parts = action.Split(new[] { ' ' }, 2);
                if (parts[0] == "search")
                {
                    ((System.Web.UI.WebControls.TextBox)list.FindControl("txtSearchFor")).Text = parts[1];
                    // The handler may be non-public, so it is found with the flags above and
                    // invoked by reflection.
                    list.GetType().GetMethod("lnkSearch_Click", flags).Invoke(list, new object[] { list, EventArgs.Empty });
                }
                // For a delete, the repeater row whose hidden id matches gets "Delete" chosen in
                // its action list. Its button's command handler is then called with the id as
                // argument. No match deletes nothing.
                if (parts[0] == "delete")
                    foreach (System.Web.UI.WebControls.RepeaterItem item in ((System.Web.UI.WebControls.Repeater)list.FindControl("rptData")).Items)
                        if (((System.Web.UI.WebControls.HiddenField)item.FindControl("hidId")).Value == parts[1])
                        {
                            ((System.Web.UI.WebControls.DropDownList)item.FindControl("ddlAction")).SelectedValue = "Delete";
                            list.GetType().GetMethod("btnAction_Click", flags).Invoke(list, new object[] { item.FindControl("btnAction"), new System.Web.UI.WebControls.CommandEventArgs("", parts[1]) });
                        }
            };
            var form = new System.Web.UI.HtmlControls.HtmlForm();
            page.Controls.Add(form);
            form.Controls.Add(new System.Web.UI.ScriptManager());
            form.Controls.Add(list);
            var html = new System.IO.StringWriter();
            HttpContext.Current.Server.Execute(page, html, true);
            return html.ToString();
        }

        /// <summary>
        /// The agent editor as the site's administrator has it; with a phone number and a biography ("number|text"),
        /// it saves those as the first phone and the biography, as its Save link does.
        /// </summary>
        public static string EditAgent(string change)
        {
            AdminRequests.SignIn("admin seaside-admin 1");
            var page = new System.Web.UI.Page();
            var editor = page.LoadControl("~/administration/Modules/EditAgent.ascx");
            // Without a change nothing is hooked, and the editor only renders.
            if (!string.IsNullOrEmpty(change))
                page.LoadComplete += (sender, e) =>
                {
                    // values[0] is the phone and values[1] the biography; a change without '|'
                    // throws on values[1].
                    var values = change.Split('|');
                    // Only the first phone row is changed, so the editor must show at least one
                    // phone row.
                    var phones = (System.Web.UI.WebControls.Repeater)editor.FindControl("rptContactPhones");
                    ((System.Web.UI.WebControls.TextBox)phones.Items[0].FindControl("txtLocalNumber")).Text = values[0];
                    ((System.Web.UI.WebControls.TextBox)editor.FindControl("txtBio")).Text = values[1];
                    editor.GetType().GetMethod("lnkSave_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                        .Invoke(editor, new object[] { editor, EventArgs.Empty });
                };
            var form = new System.Web.UI.HtmlControls.HtmlForm();
            page.Controls.Add(form);
            form.Controls.Add(new System.Web.UI.ScriptManager());
            form.Controls.Add(editor);
            var html = new System.IO.StringWriter();
            HttpContext.Current.Server.Execute(page, html, true);
            return html.ToString();
        }
    }
}
