using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A lead or buyer of a site: who wrote in through a form, registered a buyer account or was imported, with
    /// the agent the office gave it to and what it did (its activities).
    /// </summary>
    [Table(Name = "Contact")]
    public partial class Contact : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntitySet<ContactActivity> _ContactActivities = new EntitySet<ContactActivity>();
        private EntitySet<ContactGroupContact> _ContactGroupContacts = new EntitySet<ContactGroupContact>();
        private EntityRef<Person> _Person;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int? SiteId { get; set; }

        [Column]
        public int? PersonId { get; set; }

        [Column]
        public int? MemberSiteId { get; set; }

        [Column]
        public ContactType ContactType { get; set; }

        [Column]
        public string ContactUsername { get; set; }

        [Column]
        public string ContactPassword { get; set; }

        [Column]
        public DateTime? RegistrationDate { get; set; }

        [Column]
        public DateTime? LastActivity { get; set; }

        [Column]
        public DateTime? VisitDate { get; set; }

        /// <summary>
        /// 0 when the inquiry was about one of the office's own listings, 1 otherwise.
        /// </summary>
        [Column]
        public int? Source { get; set; }

        /// <summary>
        /// 0 for a contact the site created, else the ContactUploadSource it was imported from.
        /// </summary>
        [Column]
        public int UploadSource { get; set; }

        [Column]
        public string ContactNotes { get; set; }

        [Column]
        public int? FubId { get; set; }

        [Column]
        public string FBLoginToken { get; set; }

        [Column]
        public string FBLoginTokenExpireId { get; set; }

        [Column]
        public string FBLoginTokenType { get; set; }

        [Column]
        public string FBLoginUserId { get; set; }

        [Association(Storage = "_ContactActivities", ThisKey = "Id", OtherKey = "ContactID")]
        public EntitySet<ContactActivity> ContactActivities
        {
            get { return _ContactActivities; }
            set { _ContactActivities.Assign(value); }
        }

        [Association(Storage = "_ContactGroupContacts", ThisKey = "Id", OtherKey = "ContactId")]
        public EntitySet<ContactGroupContact> ContactGroupContacts
        {
            get { return _ContactGroupContacts; }
            set { _ContactGroupContacts.Assign(value); }
        }

        [Association(Storage = "_Person", ThisKey = "PersonId", OtherKey = "Id", IsForeignKey = true)]
        public Person Person
        {
            get { return _Person.Entity; }
            set { _Person.Entity = value; if (value != null) PersonId = value.Id; }
        }

        /// <summary>
        /// The agent the contact is assigned to, found by MemberSiteId (so it follows a changed id at once).
        /// </summary>
        public MemberSite MemberSite
        {
            get { return MemberSiteId.HasValue ? MemberSite.GetById(MemberSiteId.Value) : null; }
            set { MemberSiteId = value != null ? value.Id : (int?)null; }
        }

        /// <summary>
        /// All e-mail addresses of the contact (its person's record for the site), or null without a person.
        /// </summary>
        public EntitySet<PersonEmail> ContactEmails
        {
            get
            {
                var contactable = Contactable(false);
                return contactable != null ? contactable.PersonEmails : null;
            }
        }

        /// <summary>
        /// The contact's e-mail address (one that is no text-message address); a new, empty one is added when it has
        /// none. Null without a person.
        /// </summary>
        public PersonEmail ContactEmail
        {
            get { return EmailOfKind(false); }
        }

        /// <summary>
        /// The address the contact's text messages are mailed to (phone number at the carrier's gateway); a new,
        /// empty one is added when it has none.
        /// </summary>
        public PersonEmail TextEmail
        {
            get { return EmailOfKind(true); }
        }

        public List<PersonPhone> ContactPhoneNumbers
        {
            get
            {
                var contactable = Contactable(false);
                return contactable != null ? contactable.PersonPhones.ToList() : new List<PersonPhone>();
            }
        }

        public PersonPhone ContactPhoneNumber
        {
            get { return ContactPhoneNumbers.FirstOrDefault(); }
        }

        /// <summary>
        /// The contact's address; a new, empty one is added when it has none. Null without a person.
        /// </summary>
        public PersonAddress ContactAddress
        {
            get
            {
                var contactable = Contactable(true);
                if (contactable == null)
                    return null;
                var address = contactable.PersonAddresses.FirstOrDefault();
                if (address == null)
                {
                    address = new PersonAddress { Address = new Address() };
                    contactable.PersonAddresses.Add(address);
                }
                return address;
            }
        }

        /// <summary>
        /// The person's record for the contact's site, made when asked for and missing.
        /// </summary>
        ContactablePerson Contactable(bool create)
        {
            if (Person == null)
                return null;
            var contactable = Person.ContactablePerson.FirstOrDefault();
            if (contactable == null && create)
            {
                contactable = new ContactablePerson { SiteId = SiteId ?? 0 };
                Person.ContactablePerson.Add(contactable);
            }
            return contactable;
        }

        static bool IsText(Email email)
        {
            return email != null && (email.EmailType == EmailType.Text || email.EmailType == EmailType.TextMessage
                || email.EmailType == EmailType.TextMessaging || email.EmailType == EmailType.SMS);
        }

        PersonEmail EmailOfKind(bool text)
        {
            var contactable = Contactable(true);
            if (contactable == null)
                return null;
            var email = contactable.PersonEmails.FirstOrDefault(e => IsText(e.Email) == text && (e.Email != null || !text));
            if (email == null)
            {
                email = new PersonEmail();
                contactable.PersonEmails.Add(email);
            }
            return email;
        }

        /// <summary>
        /// The names of the groups the contact is in (sent to the CRM as tags).
        /// </summary>
        public List<string> GroupsList
        {
            get { return ContactGroupContacts.Where(g => g.ContactGroup != null).Select(g => g.ContactGroup.Name).ToList(); }
        }

        public string GroupsString
        {
            get { return string.Join(", ", GroupsList); }
        }

        /// <summary>
        /// The contact, or null when no contact has that id.
        /// </summary>
        public static Contact GetContactById(int id)
        {
            return Factory<calviNoDataContext>.GetEntity<Contact, int>(id);
        }

        /// <summary>
        /// One page of the site's contacts that match the search criteria and the criteria text (fields of Contact;
        /// a search key "Contact.Email" looks in the contact's e-mail addresses), that have an activity of the given
        /// type (a ContactActivityType name) and the given agent (a MemberSite id), when those are set.
        /// </summary>
        public static CustomDataSource AdminList(List<Criteria> searchCriteria, string criteria, List<OrderByStruct> orderBy, int pageIndex, int pageSize, int siteId, string activityType, int managingAgentId)
        {
            return Matching(searchCriteria, criteria, siteId)
                .Where(c => string.IsNullOrEmpty(activityType) || c.ContactActivities.Any(a => a.ActivityType.ToString() == activityType))
                .Where(c => managingAgentId == 0 || c.MemberSiteId == managingAgentId)
                .Page(null, orderBy, pageIndex * pageSize, pageSize);
        }

        /// <summary>
        /// The site's contacts that match, as the rows of the contacts export (names, e-mail, title, address and the
        /// contact itself).
        /// </summary>
        public static System.Collections.IList ListForImport(List<Criteria> searchCriteria, string criteria, List<OrderByStruct> orderBy, int siteId)
        {
            return Matching(searchCriteria, criteria, siteId).Sort(orderBy).Select(c => new
            {
                Contact = c,
                ContactFirstName = c.Person != null ? c.Person.FirstName : null,
                ContactLastName = c.Person != null ? c.Person.LastName : null,
                ContactEmail = c.Addresses().FirstOrDefault(),
                ContactPersonalTitle = c.Person != null ? c.Person.PersonalTitle : null,
                StreetName = c.StoredAddress != null ? c.StoredAddress.StreetName : null,
                City = c.StoredAddress != null ? c.StoredAddress.City : null,
                State = c.StoredAddress != null ? c.StoredAddress.StateOrProvince : null,
                Zip = c.StoredAddress != null ? c.StoredAddress.Zip : null
            }).ToList();
        }

        static IEnumerable<Contact> Matching(List<Criteria> searchCriteria, string criteria, int siteId)
        {
            var search = (searchCriteria ?? new List<Criteria>()).Select(c => c.Key == "Contact.Email"
                ? new Criteria { Key = "ContactEmails.Email.EmailAddres", Operand = c.Operand, Value = c.Value } : c).ToList();
            return Factory<calviNoDataContext>.GetTable<Contact>().Where(c => c.SiteId == siteId).Filter(JoinCriteria(search, criteria));
        }

        /// <summary>
        /// The search criteria and the criteria text as one criteria text, both to hold.
        /// </summary>
        internal static string JoinCriteria(List<Criteria> searchCriteria, string criteria)
        {
            var parts = new[] { (searchCriteria ?? new List<Criteria>()).ToExpression(), criteria }.Where(p => !string.IsNullOrEmpty(p)).ToList();
            return parts.Count > 1 ? string.Format("(({0})And({1}))", parts[0], parts[1]) : parts.FirstOrDefault();
        }

        /// <summary>
        /// The contact's stored address (nothing is added), or null.
        /// </summary>
        Address StoredAddress
        {
            get
            {
                var contactable = Contactable(false);
                var address = contactable != null ? contactable.PersonAddresses.FirstOrDefault() : null;
                return address != null ? address.Address : null;
            }
        }

        /// <summary>
        /// The site's contact with that e-mail address (in any case), or a new contact (Id 0) when there is none.
        /// </summary>
        public static Contact GetContactByEmail(int siteId, string email)
        {
            return Factory<calviNoDataContext>.GetTable<Contact>().FirstOrDefault(c => c.SiteId == siteId && c.Addresses().Any(a => string.Equals(a, email, StringComparison.OrdinalIgnoreCase)))
                ?? new Contact();
        }

        /// <summary>
        /// The e-mail addresses of all contacts of the site.
        /// </summary>
        public static List<string> GetContactEmailsBySite(int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<Contact>().Where(c => c.SiteId == siteId).SelectMany(c => c.Addresses()).ToList();
        }

        public static string GetContactEmail(int id)
        {
            var contact = GetContactById(id);
            return contact != null ? contact.Addresses().FirstOrDefault() : null;
        }

        public static string GetContactFullName(int id)
        {
            var contact = GetContactById(id);
            return contact != null && contact.Person != null ? contact.Person.FullName : null;
        }

        /// <summary>
        /// The contact's stored e-mail addresses that are no text-message addresses (nothing is added).
        /// </summary>
        IEnumerable<string> Addresses()
        {
            var emails = ContactEmails;
            if (emails == null)
                return new string[0];
            return emails.Where(e => e.Email != null && !IsText(e.Email) && !string.IsNullOrEmpty(e.Email.EmailAddres)).Select(e => e.Email.EmailAddres).ToList();
        }

        /// <summary>
        /// Stamps the contact as seen by its agent now.
        /// </summary>
        public static void UpdateVisitDate(int id)
        {
            var contact = GetContactById(id);
            if (contact == null)
                return;
            contact.VisitDate = DateTime.Now;
            contact.Save();
        }

        /// <summary>
        /// Removes the contact with what only it owns (activities, group links, saved listings, saved searches and
        /// their notifications); 1 when it was removed, 0 when there was none.
        /// </summary>
        public static int Delete(int id)
        {
            var contact = GetContactById(id);
            if (contact == null)
                return 0;
            foreach (var activity in contact.ContactActivities.ToList())
                Factory<calviNoDataContext>.Remove(activity);
            foreach (var link in contact.ContactGroupContacts.ToList())
                Factory<calviNoDataContext>.Remove(link);
            foreach (var listing in ContactSavedListings.GetListingsForContact(id))
                Factory<calviNoDataContext>.Remove(listing);
            foreach (var search in ContactSavedSearch.GetSavedSearchesForContact(id))
            {
                foreach (var notification in Factory<calviNoDataContext>.GetEntities<ContactNotification>(n => n.ContactSavedSearchId == search.Id))
                    Factory<calviNoDataContext>.Remove(notification);
                Factory<calviNoDataContext>.Remove(search);
            }
            contact.Delete();
            return 1;
        }
    }
}
