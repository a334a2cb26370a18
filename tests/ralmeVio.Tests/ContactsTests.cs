/*
 * Runs the contact rules against a freshly reset test store: inquiry forms, lead rotation among
 * agents, buyer accounts, the admin list, campaign mails, deletion, the import's CSV map and
 * saved-search notifications. xUnit builds a new instance for each test, so the constructor's
 * reset gives every test the same seed. Writes are followed by TestStore.CloseSessions before
 * reading back. Form saves go through Submit so that only the closing mail step may fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Notifications;
using ralmeVio.Web;
using Xunit;

namespace ralmeVio.Tests
{
    public class ContactsTests
    {
        public ContactsTests()
        {
            TestStore.Reset();
        }

        /// <summary>
        /// Every call yields the same lead apart from email and first name, with lead rotation on,
        /// so two calls differ only in who is asking.
        /// </summary>
        static ContactToSave Inquiry(string email, string firstName)
        {
            return new ContactToSave
            {
                SiteId = 1, Email = email, FirstName = firstName, LastName = "Asker", ContactPhone = "978-555-0400",
                ActivityType = ContactActivityType.GeneralInquiry, ContactType = ContactType.Contact, ActivityDescription = "General Inquiry",
                Message = "Please call me", ContactActivityDate = DateTime.Now, UseForLeadRotation = true,
                OtherDetails = new SerializableDictionary<string, string> { { "Message", "Please call me" } }
            };
        }

        /// <summary>
        /// Saves the form. The tests have no mail host, so the last step, the mail, fails in SmtpClient.Send ("The
        /// SMTP host was not specified"): that failure is let pass.
        /// </summary>
        static void Submit(ContactToSave form)
        {
            try
            {
                // The exception filter swallows only an InvalidOperationException whose stack
                // passes through EmailUtilities.SendEmail; any other failure of the save still
                // fails the test.
                form.SaveContact();
            }
            catch (InvalidOperationException e) when (e.StackTrace.Contains("EmailUtilities.SendEmail"))
            {
            }
        }

        [Fact]
        public void AContactFormStoresTheLeadWithItsActivityAndARepeatJoinsItByEmail()
        {
            var first = Inquiry("ann@example.com", "Ann");
            Submit(first);
            // The same address in other letter case must find the existing contact, and the second
            // first name must not replace the stored "Ann".
            var again = Inquiry("ANN@Example.com", "Annie");
            Submit(again);
            TestStore.CloseSessions();
            var contact = Contact.GetContactByEmail(1, "ann@example.com");
            Assert.Equal(first.ThisContact.Id, contact.Id);
            Assert.Equal(contact.Id, again.ThisContact.Id);
            Assert.Equal("Ann", contact.Person.FirstName);
            Assert.Equal("978-555-0400", contact.ContactPhoneNumber.Phone.LocalNumber);
            // Both inquiries are kept as separate activities, and the assertion expects the form's
            // Message, not "General Inquiry", as each activity's description.
            Assert.Equal(2, contact.ContactActivities.Count(a => a.ActivityType == ContactActivityType.GeneralInquiry && a.ActivityDescription == "Please call me"));
        }

        [Fact]
        public void NewLeadsGoToTheSiteAgentsInTurnAndAKnownLeadKeepsItsAgent()
        {
            var a = Inquiry("a@example.com", "A");
            Submit(a);
            var b = Inquiry("b@example.com", "B");
            Submit(b);
            // A repeat from a known address keeps agent 2001 and is not counted again, so 2001's
            // assignment count stays 1 after three saves.
            var again = Inquiry("a@example.com", "A");
            Submit(again);
            TestStore.CloseSessions();
            Assert.Equal(2001, Contact.GetContactById(a.ThisContact.Id).MemberSiteId);
            Assert.Equal(2002, Contact.GetContactById(b.ThisContact.Id).MemberSiteId);
            Assert.Equal(1, MemberAssignedContact.GetByMemberId(2001, 1).NumberContactsAssigned);
        }

        [Fact]
        public void ABuyerAccountIsMadeOnceWithTheEmailAsUserName()
        {
            Assert.False(ContactBase.HasMyAccount(2));
            ContactBase.SaveBuyersAccount(2, 1, 0);
            TestStore.CloseSessions();
            var contact = Contact.GetContactById(2);
            Assert.True(ContactBase.HasMyAccount(contact));
            Assert.Equal("lead@example.com", contact.ContactUsername);
            Assert.Matches("^[0-9]{8}$", contact.ContactPassword);
            // Contact 1 already has an account in the seed: the call still returns 1 and its
            // stored password is left unchanged.
            Assert.Equal(1, ContactBase.SaveBuyersAccount(1, 1, 0));
            Assert.Equal("20261201", Contact.GetContactById(1).ContactPassword);
        }

        [Fact]
        public void TheAdminListFiltersByEmailActivityTypeAndAgent()
        {
            var byEmail = new List<Criteria> { new Criteria { Key = "Contact.Email", Operand = Operand.Like, Value = "lead@" } };
            var newestFirst = new List<OrderByStruct> { new OrderByStruct("LastActivity", OrderDirection.Descending) };
            // Only the email criterion narrows this query, and contact 2 is the first row when
            // sorted by newest activity.
            var page = Contact.AdminList(byEmail, null, newestFirst, 0, 10, 1, "", 0);
            Assert.Equal(2, ((Contact)page[0]).Id);
            Assert.Equal(1, Contact.AdminList(null, "", newestFirst, 0, 10, 1, "Registered", 0).TotalItems);
            Assert.Equal(0, Contact.AdminList(null, "", newestFirst, 0, 10, 1, "", 2001).TotalItems);
            // With a page size of 1 the total is still 2: TotalItems counts every match, not just
            // the rows on the page.
            Assert.Equal(2, Contact.AdminList(null, "", newestFirst, 0, 1, 1, "", 0).TotalItems);
        }

        [Fact]
        public void OnlyUnsentMailsOfActiveCampaignsAreDue()
        {
            // Nothing is due on the earlier date; by the later date one scheduled mail is due, and
            // it drops out once its campaign is inactive.
            Assert.Empty(CampaignScheduledEmail.List(new DateTime(2026, 11, 30)));
            var due = CampaignScheduledEmail.List(new DateTime(2026, 12, 14)).Single();
            due.Campaign.Active = false;
            due.Campaign.Save();
            Assert.Empty(CampaignScheduledEmail.List(new DateTime(2026, 12, 14)));
        }

        [Fact]
        public void DeletingAContactRemovesItsActivitiesSearchesAndNotifications()
        {
            Assert.Equal(1, Contact.Delete(1));
            // A second delete of the same id finds nothing and returns 0 rather than throwing.
            Assert.Equal(0, Contact.Delete(1));
            TestStore.CloseSessions();
            Assert.Null(Contact.GetContactById(1));
            Assert.DoesNotContain(Factory<calviNoDataContext>.GetTable<ContactActivity>(), a => a.ContactID == 1);
            // The whole notification table is checked to be empty, so this holds only while every
            // seeded notification belongs to contact 1.
            Assert.Empty(Factory<calviNoDataContext>.GetTable<ContactNotification>());
            Assert.Equal(0, ContactSavedSearch.GetSavedSearchesCountForContact(1));
        }

        [Fact]
        public void TheImportMapTakesTheFourteenColumnsByTheirHeadersAndRefusesAFileWithoutOne()
        {
            // The map and record types are private nested types of the import page, so they are
            // reached by reflection.
            var import = typeof(ralmeVio.Administration.AdministrationImportContacts);
            var map = import.GetNestedType("ImportContactMap", BindingFlags.NonPublic);
            var record = import.GetNestedType("ImportContact", BindingFlags.NonPublic);
            const string header = "First Name,Last Name,Email,Work,Cell,Fax,Notes,Title,Address,City,State,Zip,Group,Agent\n";
            using (var csv = new CsvHelper.CsvReader(new StringReader(header + "Ida,Irwin,ida@example.com,,978-555-0405,,Met at the open house,Dr,2 Elm St,Salem,MA,01970,Buyers;Spring,Jane Doe\n")))
            {
                csv.Configuration.RegisterClassMap(map);
                // GetRecords yields lazily; Single forces reading the one data row through the
                // map.
                var row = csv.GetRecords(record).Cast<object>().Single();
                Assert.Equal("Ida", DataCore.QueryExtensions.Value(row, "FirstName"));
                Assert.Equal("Irwin", DataCore.QueryExtensions.Value(row, "LastName"));
                Assert.Equal("Buyers;Spring", DataCore.QueryExtensions.Value(row, "Group"));
                // An empty CSV field comes back as an empty string, not null.
                Assert.Equal("", DataCore.QueryExtensions.Value(row, "Work"));
            }
            using (var csv = new CsvHelper.CsvReader(new StringReader("First Name,Last Name,Email\nIda,Irwin,ida@example.com\n")))
            {
                csv.Configuration.RegisterClassMap(map);
                // ToList forces enumeration, which is where the file missing most of the fourteen
                // headers must fail.
                Assert.ThrowsAny<Exception>(() => csv.GetRecords(record).Cast<object>().ToList());
            }
        }

        /// <summary>
        /// Changes the seed's daily notification, runs it as the manual call does and tells whether it went out (its
        /// activity is logged before the mail is made).
        /// </summary>
        static bool Sends(Action<ContactNotification> change)
        {
            // Each call resets the store itself, so a notification activity logged by an earlier
            // call cannot make a later one report true.
            TestStore.Reset();
            var notification = ContactNotification.GetNotificationById(1);
            change(notification);
            notification.Save();
            TestStore.CloseSessions();
            Notifications.Notifications.SendNotifications(new List<string> { "1", "99" }, false);
            TestStore.CloseSessions();
            return Factory<calviNoDataContext>.GetTable<ContactActivity>().Any(a => a.ActivityDescription == "Sent Notification for saved search: Homes for sale");
        }

        [Fact]
        public void NotificationsGoOutAtTheirFrequencyUntilTheyExpire()
        {
            var today = DateTime.Today;
            // Seed as stored: it goes out. Sent today: held back. Sent yesterday: goes out again
            // under the daily frequency.
            Assert.True(Sends(n => { }));
            Assert.False(Sends(n => n.LastSent = today));
            Assert.True(Sends(n => n.LastSent = today.AddDays(-1)));
            // Weekly runs only on the named weekday: today's name sends, tomorrow's does not, even
            // with the last send a full week ago.
            Assert.True(Sends(n => { n.Frequency = "Weekly"; n.FrequencyDays = today.DayOfWeek.ToString(); n.LastSent = today.AddDays(-7); }));
            Assert.False(Sends(n => { n.Frequency = "Weekly"; n.FrequencyDays = today.AddDays(1).DayOfWeek.ToString(); n.LastSent = today.AddDays(-7); }));
            Assert.True(Sends(n => { n.Frequency = "Weekly"; n.FrequencyDays = today.DayOfWeek.ToString(); }));
            // Monthly results depend on the run date, so the expectation is computed: FirstDay
            // sends only on day 1, MiddleOfTheMonth only on day 15.
            Assert.Equal(today.Day == 1, Sends(n => { n.Frequency = "Monthly"; n.FrequencyDays = "FirstDay"; n.LastSent = today.AddMonths(-1); }));
            Assert.Equal(today.Day == 15, Sends(n => { n.Frequency = "Monthly"; n.FrequencyDays = "MiddleOfTheMonth"; n.LastSent = today.AddMonths(-1); }));
            // Saved 10 days ago with ExpireIn 5, the notification counts as expired; an expiry
            // date of today also stops it, as does AutoUpdates off.
            Assert.False(Sends(n => { n.DateSaved = today.AddDays(-10); n.ExpireIn = 5; }));
            Assert.False(Sends(n => n.ExpiryDate = today));
            Assert.False(Sends(n => n.AutoUpdates = false));
            // No reset follows the last Sends, so this reads notification 1 as that run left it,
            // with AutoUpdates off.
            Assert.Equal(new DateTime(2036, 11, 28), ContactNotification.GetNotificationById(1).ExpiryDate);
        }

        [Fact]
        public void AContactsRunTurnsOffItsExpiredNotificationsAndTheAutomatedRunCountsDaysDown()
        {
            var notification = ContactNotification.GetNotificationById(1);
            notification.DateSaved = DateTime.Today.AddDays(-10);
            notification.ExpireIn = 5;
            notification.Save();
            // Sending to the contact finds the notification past its 5-day lifetime and switches
            // AutoUpdates off instead of sending.
            Notifications.Notifications.SendToContact(1, false, string.Empty);
            TestStore.CloseSessions();
            Assert.False(ContactNotification.GetNotificationById(1).AutoUpdates);
            // The automated run then lowers ExpireIn by one day, from 5 to 4.
            Notifications.Notifications.SendAll();
            TestStore.CloseSessions();
            Assert.Equal(4, ContactNotification.GetNotificationById(1).ExpireIn);
        }

        [Fact]
        public void EachCampaignContactGetsTheDueMailOnceAndTheCampaignEnds()
        {
            Notifications.Notifications.SendCampaignEmails();
            // The second run must send nothing new: each contact keeps exactly one sent mail.
            Notifications.Notifications.SendCampaignEmails();
            TestStore.CloseSessions();
            var sent = Factory<calviNoDataContext>.GetTable<CampaignSentEmail>().OrderBy(e => e.ContactId).ToList();
            // Ordered by contact id, the two recipients get their own names in the subject.
            Assert.Equal(new[] { "New homes for Bob Buyer", "New homes for Lisa Lead" }, sent.Select(e => e.Subject));
            Assert.Contains("Best regards", sent[0].Body);
            Assert.True(CampaignScheduledEmail.List(1).Single().Sent);
            // Once its only scheduled mail is sent, campaign 1 is marked inactive.
            Assert.False(Factory<calviNoDataContext>.GetEntity<Campaign, int>(1).Active);
        }
    }
}
