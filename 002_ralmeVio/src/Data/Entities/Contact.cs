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
