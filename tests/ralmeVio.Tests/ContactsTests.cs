using System;
using System.Collections.Generic;
using System.Linq;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using Xunit;

namespace ralmeVio.Tests
{
    public class ContactsTests
    {
        public ContactsTests()
        {
            TestStore.Reset();
        }

        [Fact]
        public void AReturningContactIsFoundByItsEmailInAnyCaseOnItsOwnSite()
        {
            Assert.Equal(1, Contact.GetContactByEmail(1, "Buyer@Example.com").Id);
            Assert.Equal(0, Contact.GetContactByEmail(2, "buyer@example.com").Id);
            Assert.Equal(0, Contact.GetContactByEmail(1, "someone@example.com").Id);
        }

        [Fact]
        public void TheAdminListFiltersByEmailActivityTypeAndAgent()
        {
            var byEmail = new List<Criteria> { new Criteria { Key = "Contact.Email", Operand = Operand.Like, Value = "lead@" } };
            var newestFirst = new List<OrderByStruct> { new OrderByStruct("LastActivity", OrderDirection.Descending) };
            var page = Contact.AdminList(byEmail, null, newestFirst, 0, 10, 1, "", 0);
            Assert.Equal(2, ((Contact)page[0]).Id);
            Assert.Equal(1, Contact.AdminList(null, "", newestFirst, 0, 10, 1, "Registered", 0).TotalItems);
            Assert.Equal(0, Contact.AdminList(null, "", newestFirst, 0, 10, 1, "", 2001).TotalItems);
            Assert.Equal(2, Contact.AdminList(null, "", newestFirst, 0, 1, 1, "", 0).TotalItems);
        }

        [Fact]
        public void OnlyUnsentMailsOfActiveCampaignsAreDue()
        {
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
            Assert.Equal(0, Contact.Delete(1));
            TestStore.CloseSessions();
            Assert.Null(Contact.GetContactById(1));
            Assert.DoesNotContain(Factory<calviNoDataContext>.GetTable<ContactActivity>(), a => a.ContactID == 1);
            Assert.Empty(Factory<calviNoDataContext>.GetTable<ContactNotification>());
            Assert.Equal(0, ContactSavedSearch.GetSavedSearchesCountForContact(1));
        }
    }
}
