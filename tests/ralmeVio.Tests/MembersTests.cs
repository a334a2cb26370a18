using System.Collections.Generic;
using System.Linq;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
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
                "EMAIL;WORK;INTERNET:jane.doe@example.com", "ADR;WORK;ENCODING=QUOTED-PRINTABLE:;;12 Washington St;Salem;MA;01970" }, lines.Take(8));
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
        public void TheAgentDirectoryListsTheSitesAgentsWithWhatTheyShowOnline()
        {
            var agents = MemberSite.SiteMembers(1, "(ShowOnAgentDirectory@Equal@True)", "Weight_DESC,Member.Person.LastName_ASC");
            Assert.Equal(new[] { 2003, 2002, 2001 }, agents.Select(a => a.AgentId));
            var maria = agents[0];
            Assert.Equal(new[] { "978-555-0231" }, maria.Phones.Select(p => p.PhoneNumber));
            Assert.Equal(new[] { "maria.garcia@example.com" }, maria.Emails.Select(e => e.EmailAddress));
            Assert.Equal("~/Images/Agents/maria-garcia.jpg", maria.MediaUrl);
            Assert.Equal(2002, maria.OfficeId);
        }

        [Fact]
        public void AnAgentPageFindsItsAgentByTheAgentPageCriterion()
        {
            var criteria = new List<Criteria> { new Criteria { ObjectKey = CriteriaDictionary.GetCriteriaStruct("AgentPageAgentId"), Value = 2001 } };
            var agent = (MemberListRow)Member.List(criteria, new List<OrderByStruct>(), 0, 1, 1)[0];
            Assert.Equal("Jane Doe", agent.Name);
            Assert.Equal("jane.doe@example.com", agent.OfficeEmail);
            Assert.Equal("", agent.PersonalEmail);
            Assert.StartsWith("Jane has sold", agent.Description);
            Assert.Equal(0, Member.List(new List<Criteria> { new Criteria { ObjectKey = criteria[0].ObjectKey, Value = 99 } }, new List<OrderByStruct>(), 0, 1, 1).TotalItems);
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
}
