/*
 * Checks that listing pages, listing-alert mails and administration screens show resource words
 * and never the resource keys behind them. The constructor resets both the tests' own store and
 * the site host's store, clears the mail folder kept by the MailStandIn fixture, and points site
 * 1's home URL at the mail fixture's address. It then closes the sessions, so each test reads the
 * seed afresh. Listing pages and screens come through the host's Get, and the alert is sent
 * directly, with its text read back from the mail folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// Where the code asks for a resource text (a StringResource row of the seed), pages and mails show its words.
    /// </summary>
    [Collection("Site")]
    public class TextsTests : IClassFixture<MailStandIn>
    {
        readonly SiteHost site;
        readonly MailStandIn mail;

        public TextsTests(SiteFixture fixture, MailStandIn mail)
        {
            TestStore.Reset();
            site = fixture.Host;
            site.ResetStore();
            this.mail = mail;
            // Mails from earlier tests are deleted, so Mails() holds only what this test sends.
            if (Directory.Exists(mail.MailDir))
                Directory.Delete(mail.MailDir, true);
            var home = Factory<DataCMSDataContext>.GetEntity<Site, int>(1);
            home.HomeUrl = MailStandIn.HomeUrl;
            home.Save();
            // Sessions are closed after the save, so each test's reads start with new sessions.
            TestStore.CloseSessions();
        }

        [Fact]
        public void AListingsPageAndTheBuyersListingAlertShowWordsNotResourceKeys()
        {
            var details = site.Get("127.0.0.1", "/property?ListingName=710001")[2];
            // The summary is built from resource words, such as "Full Baths", and not from keys
            // like "FullBath".
            Assert.Contains("$649,000 - Single Family For Sale 3 Beds, 2 Full Baths, 1 Half Baths, 1850 sq ft, 12 Essex Street", details);
            Assert.DoesNotContain("FullBath", details);

            ralmeVio.Notifications.Notifications.SendToContacts(new List<Contact> { Contact.GetContactById(1) }, true);
            // The alert is found by its subject among the mails written to the folder.
            var alert = mail.Mails().First(m => m.Contains("Subject: Seaside Realty - Your listing alert"));
            // In the mail the baths are summed, 2 full plus 1 half giving 2.5.
            Assert.Contains("Single Family with 3 Beds, 2.5 Baths, 1 sq ft For Sale", alert);
            Assert.DoesNotContain("ForSale", alert);
        }

        [Fact]
        public void TheListingAdminScreensAndTheEventsShowWordsNotKeys()
        {
            // The delegate gets "6001" and returns a cookie, and every administration page below
            // is requested with it.
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            var list = site.Get("localhost", "/administration/EditListings.aspx?SiteId=1", cookie)[2];
            Assert.Contains(">My listings</a>", list);
            Assert.Contains("<td>Under contract</td>", list);
            Assert.DoesNotContain("UnderContract<", list);
            var editor = site.Get("localhost", "/administration/EditListing.aspx?ListingId=1002", cookie)[2];
            Assert.Contains("<div>Full baths <", editor);
            Assert.DoesNotContain("<div>BathsFull <", editor);
            Assert.Contains(">Open house</a>", site.Get("localhost", "/administration/events.aspx", cookie)[2]);
        }
    }
}
