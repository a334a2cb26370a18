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
    public class MembersTests : IClassFixture<SiteFixture>
    {
        readonly SiteHost site;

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
            var lines = card[2].Replace("\r", "").Split('\n');
            Assert.Equal(new[] { "BEGIN:VCARD", "VERSION:2.1", "N:Doe;Jane", "FN:Jane Doe", "TEL;CELL;VOICE:978-555-0112", "TEL;WORK;VOICE:978-555-0111",
                "EMAIL;WORK;INTERNET:jdoe@example.com", "ADR;WORK;ENCODING=QUOTED-PRINTABLE:;;12 Washington St;Salem;MA;01970" }, lines.Take(8));
            Assert.StartsWith("REV:", lines[8]);
            Assert.Equal("END:VCARD", lines[9]);

            // A phone hidden online and a missing work e-mail leave their lines out.
            var maria = site.Get("127.0.0.1", "/DownloadVCard.ashx?SiteId=1&AgentId=2003")[2];
            Assert.DoesNotContain("TEL;CELL", maria);
            Assert.DoesNotContain("EMAIL", maria);
            Assert.Contains("ADR;WORK;ENCODING=QUOTED-PRINTABLE:;;40 Cabot St;Beverly;MA;01915", maria);
            // The site comes from the host; an agent not on it gets an empty card, and without an agent nothing is written.
            Assert.Equal("", site.Get("127.0.0.1", "/DownloadVCard.ashx?SiteId=1&AgentId=9999")[2]);
            Assert.Equal("", site.Get("127.0.0.1", "/DownloadVCard.ashx?SiteId=1")[2]);
        }

        const string Directory = "~/ModulesAgents/AgentDirectory.ascx";

        static string[] AgentNames(string html)
        {
            return Regex.Matches(html, "<span class=\"name\">([^<]*)</span>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void TheAgentDirectoryFiltersByLastNameInitialAndByOfficeAndPages()
        {
            var all = site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1", Module.Render, Directory);
            Assert.Equal(new[] { "Jane Doe", "John Smith" }, AgentNames(all));
            Assert.Contains(">Salem Office<", all);
            Assert.Contains(">Beverly Office<", all);
            Assert.Contains("978-555-0112", all);
            Assert.Contains("DownloadVCard.ashx?SiteId=1&amp;AgentId=2001", all);

            Assert.Equal(new[] { "John Smith" }, AgentNames(site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&NameStartsWith=s", Module.Render, Directory)));
            Assert.Empty(AgentNames(site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&NameStartsWith=x", Module.Render, Directory)));
            var beverly = site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&Office=2002", Module.Render, Directory);
            Assert.Equal(new[] { "Maria Garcia" }, AgentNames(beverly));
            Assert.Contains("978-555-0231", beverly);
            Assert.DoesNotContain("978-555-0232", beverly);
            Assert.Equal(new[] { "Jane Doe" }, AgentNames(site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&Office=2001&AgentName=jane-doe", Module.Render, Directory)));
        }

        [Fact]
        public void TheAgentsSlideshowShowsTheSectionsAgentsWithTheirPhotos()
        {
            var xml = System.Xml.Linq.XDocument.Parse(site.Get("127.0.0.1", "/AgentsSlideShowXml.ashx?SiteId=1&SectionId=2003")[2]);
            var thumbs = xml.Root.Elements("thumb").ToList();
            Assert.Equal(new[] { "Jane Doe", "John Smith", "Maria Garcia" }, thumbs.Select(t => (string)t.Element("description")));
            Assert.EndsWith("/Images/Agents/jane-doe.jpg", (string)thumbs[0].Element("thumbURL"));
            Assert.Contains("mailto:john.smith@example.com", (string)thumbs[1].Element("caption"));
            Assert.Contains("Office:</span> 978-555-0231", (string)thumbs[2].Element("caption"));
        }

        [Fact]
        public void AnAgentSubsiteShowsTheAgentItsAddressNames()
        {
            const string profile = "~/ModulesAgentWebsites/AgentWebsite-Profile.ascx";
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

        [Theory]
        [InlineData("((((Member.Person.FirstName@Like@gar)Or(Member.Person.LastName@Like@gar))Or(Member.Email@Like@gar))Or(Member.Phone@Like@gar))", "Maria Garcia")]
        [InlineData("(Member.Email@Like@jane.home)", "Jane Doe")]
        [InlineData("(Member.Phone@Like@0121)", "John Smith")]
        [InlineData("(Member.OfficeId@Equal@2001)", "Jane Doe,John Smith")]
        public void TheAdminAgentsListSearchesNamesEmailsPhonesAndOffices(string expression, string names)
        {
            var page = Member.List(null, expression, new List<OrderByStruct> { new OrderByStruct("Member.Person.FirstName", OrderDirection.Ascending) }, 0, 10, 1);
            Assert.Equal(names, string.Join(",", page.DataSource.Cast<MemberListRow>().Select(r => r.Name)));
        }

        [Fact]
        public void TheAgentEditorStoresANewAgentOnTheSite()
        {
            var agent = Member.GetByMemberId(0);
            agent.Person = new Person { FirstName = "Ann", LastName = "Lee" };
            var contactablePerson = agent.ContactablePersonForSite(1);
            contactablePerson.PersonPhones.Add(new PersonPhone { Phone = new Phone { LocalNumber = "978-555-0300", PhoneType = PhoneType.Office, ShowOnline = true } });
            agent.ContactablePersonBioCulture(1, BiographyType.Default).Remark = new Remark { Value = "New here." };
            agent.Office = Office.GetByOfficeId(2002);
            agent.TitleId = Title.GetTitleIdByName("Agent").Id;
            agent.Save(1, true, true);
            TestStore.CloseSessions();

            var stored = Member.GetByMemberId(agent.Id);
            Assert.Equal("Ann Lee", stored.Person.FullName);
            Assert.True(MemberSite.GetByMemberIdSiteId(agent.Id, 1).ShowOnAgentDirectory);
            Assert.Equal("978-555-0300", stored.ContactablePersonForSite(1).PersonPhones.Single().Phone.LocalNumber);
            Assert.Equal("New here.", stored.ContactablePersonBioCulture(1, BiographyType.Regular).Remark.Value);
            Assert.Equal(4, MemberSite.SiteMembers(1).Count);
        }

        [Fact]
        public void DeletingAnAgentTakesItOffTheSite()
        {
            Assert.Single(DesignationMemberSite.GetByMemberSiteId(2001));
            Assert.True(Member.DeleteForSiteId(2001, 1, new calviNoDataContext()));
            Assert.False(Member.DeleteForSiteId(2001, 1, new calviNoDataContext()));
            TestStore.CloseSessions();
            Assert.Null(MemberSite.GetByMemberIdSiteId(2001, 1));
            Assert.Empty(DesignationMemberSite.GetByMemberSiteId(2001));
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
            var page = new System.Web.UI.Page();
            var control = page.LoadControl(module);
            var directory = control as AgentDirectory;
            if (directory != null)
            {
                directory.DefaultAgentsCriteria = "(ShowOnAgentDirectory@Equal@True)";
                directory.DefaultPageSize = 2;
            }
            var form = new System.Web.UI.HtmlControls.HtmlForm();
            page.Controls.Add(form);
            form.Controls.Add(control);
            var html = new System.IO.StringWriter();
            HttpContext.Current.Server.Execute(page, html, true);
            return html.ToString();
        }
    }
}
