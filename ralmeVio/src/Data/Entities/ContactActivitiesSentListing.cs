/*
 * Records that a notification mail sent one listing, with the time it was sent, the
 * ContactNotification it belongs to and, when set, the ContactActivity that logged the mail. The
 * static SaveOrUpdate stores such a row.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A listing a notification mail sent, with the activity that logged the mail.
    /// </summary>
    [Table(Name = "ContactActivitiesSentListing")]
    public partial class ContactActivitiesSentListing : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<ContactNotification> _ContactNotification;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// Nullable, so a sent listing can be stored without an activity.
        /// </summary>
        [Column]
        public int? ContactActivityId { get; set; }

        [Column]
        public int ContactNotificationId { get; set; }

        [Column]
        public int ListingId { get; set; }

        [Column]
        public DateTime DateSent { get; set; }

        [Association(Storage = "_ContactNotification", ThisKey = "ContactNotificationId", OtherKey = "Id", IsForeignKey = true)]
        public ContactNotification ContactNotification
        {
            get { return _ContactNotification.Entity; }
            // A null value clears only the reference; ContactNotificationId keeps its last id.
            set { _ContactNotification.Entity = value; if (value != null) ContactNotificationId = value.Id; }
        }

        public static void SaveOrUpdate(ContactActivitiesSentListing sent)
        {
            // Passes straight to Save with no checks, so a null argument throws a
            // NullReferenceException.
            sent.Save();
        }
    }
}
