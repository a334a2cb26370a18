/*
 * Stores the searches a contact saved, each with a name, its criteria string and, optionally, the
 * id of the saved search it was copied from. Lookups go by id or by contact. ContactNotification
 * reads the ids found by contact to gather a contact's notifications.
 */
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A listing search a contact saved (its criteria as the results page's query string), which its
    /// notifications run again.
    /// </summary>
    [Table(Name = "ContactSavedSearch")]
    public partial class ContactSavedSearch : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Contact> _Contact;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ContactId { get; set; }

        [Column]
        public string SearchName { get; set; }

        [Column]
        public string SearchCriteria { get; set; }

        /// <summary>
        /// The admin user's saved search this one was copied from, if any.
        /// </summary>
        [Column]
        public int? UserSiteSavedSearchId { get; set; }

        [Association(Storage = "_Contact", ThisKey = "ContactId", OtherKey = "Id", IsForeignKey = true)]
        public Contact Contact
        {
            get { return _Contact.Entity; }
            // Setting a contact copies its Id; null leaves ContactId unchanged.
            set { _Contact.Entity = value; if (value != null) ContactId = value.Id; }
        }

        public void SaveOrUpdate()
        {
            // Calls the base Save with no step of its own, so insert or update is left to it.
            Save();
        }

        public static ContactSavedSearch GetSavedSearchById(int id)
        {
            return Factory<calviNoDataContext>.GetEntity<ContactSavedSearch, int>(id);
        }

        /// <summary>
        /// ContactNotification.GetNotificationsForContact uses these ids. An empty list here gives
        /// that contact no notifications.
        /// </summary>
        public static List<ContactSavedSearch> GetSavedSearchesForContact(int contactId)
        {
            return Factory<calviNoDataContext>.GetEntities<ContactSavedSearch>(s => s.ContactId == contactId);
        }

        public static int GetSavedSearchesCountForContact(int contactId)
        {
            return Factory<calviNoDataContext>.GetTable<ContactSavedSearch>().Count(s => s.ContactId == contactId);
        }
    }
}
