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
    /// A contact's subscription to new listings of a saved search: how often it is mailed (Frequency "Daily",
    /// "Weekly" on the day FrequencyDays names, "Monthly" on its "FirstDay" or "MiddleOfTheMonth",
    /// "MultipleDay"), until when (ExpiryDate, or ExpireIn days from DateSaved), and when it was last sent.
    /// </summary>
    [Table(Name = "ContactNotification")]
    public partial class ContactNotification : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<ContactSavedSearch> _ContactSavedSearch;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ContactSavedSearchId { get; set; }

        [Column]
        public bool? AutoUpdates { get; set; }

        [Column]
        public string Frequency { get; set; }

        [Column]
        public string FrequencyDays { get; set; }

        [Column]
        public DateTime? DateSaved { get; set; }

        [Column]
        public int? ExpireIn { get; set; }

        [Column]
        public DateTime? ExpiryDate { get; set; }

        [Column]
        public DateTime? LastSent { get; set; }

        /// <summary>
        /// Whether the listings also go out as a text message (through the contact's text e-mail address).
        /// </summary>
        [Column]
        public bool SendText { get; set; }

        [Association(Storage = "_ContactSavedSearch", ThisKey = "ContactSavedSearchId", OtherKey = "Id", IsForeignKey = true)]
        public ContactSavedSearch ContactSavedSearch
        {
            get { return _ContactSavedSearch.Entity; }
            set { _ContactSavedSearch.Entity = value; if (value != null) ContactSavedSearchId = value.Id; }
        }

        /// <summary>
        /// All notifications that match the criteria (fields of ContactNotification).
        /// </summary>
        public static List<ContactNotification> ListNotifications(List<Criteria> searchCriteria, string defaultCriteria)
        {
            return Factory<calviNoDataContext>.GetTable<ContactNotification>().Filter(Contact.JoinCriteria(searchCriteria, defaultCriteria)).ToList();
        }

        /// <summary>
        /// The same as one data source whose DataSource is a List&lt;ContactNotification&gt;.
        /// </summary>
        public static CustomDataSource ListAllNotifications(List<Criteria> searchCriteria, string defaultCriteria)
        {
            var notifications = ListNotifications(searchCriteria, defaultCriteria);
            return new CustomDataSource(notifications, notifications.Count);
        }

        public static ContactNotification GetNotificationById(int id)
        {
            return Factory<calviNoDataContext>.GetEntity<ContactNotification, int>(id);
        }

        public static List<ContactNotification> GetNotificationsForContact(int contactId)
        {
            var searches = ContactSavedSearch.GetSavedSearchesForContact(contactId).Select(s => s.Id).ToList();
            return Factory<calviNoDataContext>.GetEntities<ContactNotification>(n => searches.Contains(n.ContactSavedSearchId));
        }

        public static int GetNotificationsCountForContact(int contactId)
        {
            return GetNotificationsForContact(contactId).Count;
        }
    }
}
