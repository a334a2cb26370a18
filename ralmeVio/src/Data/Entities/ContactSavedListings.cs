/*
 * Stores the listings saved for a contact. Each row links a contact and a listing with the time
 * saved and, when an agent picked it, that agent's user-site id. The static methods find the row
 * for one contact and listing, list or count a contact's rows, and save a row.
 */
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
    /// A listing a contact saved, or an agent picked for it (SavedByUserSiteId).
    /// </summary>
    [Table(Name = "ContactSavedListings")]
    public partial class ContactSavedListings : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Contact> _Contact;
        private EntityRef<Listing> _Listing;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ContactId { get; set; }

        [Column]
        public int ListingId { get; set; }

        [Column]
        public int? SavedByUserSiteId { get; set; }

        [Column]
        public DateTime? DateSaved { get; set; }

        [Association(Storage = "_Contact", ThisKey = "ContactId", OtherKey = "Id", IsForeignKey = true)]
        public Contact Contact
        {
            get { return _Contact.Entity; }
            // Setting a contact copies its Id into ContactId; setting null leaves ContactId as it
            // was.
            set { _Contact.Entity = value; if (value != null) ContactId = value.Id; }
        }

        [Association(Storage = "_Listing", ThisKey = "ListingId", OtherKey = "Id", IsForeignKey = true)]
        public Listing Listing
        {
            get { return _Listing.Entity; }
            set { _Listing.Entity = value; if (value != null) ListingId = value.Id; }
        }

        /// <summary>
        /// Returns the first row for the pair, or null when the contact has not saved that listing.
        /// </summary>
        public static ContactSavedListings GetCurrentSavedListing(int contactId, int listingId)
        {
            return Factory<calviNoDataContext>.GetTable<ContactSavedListings>().FirstOrDefault(s => s.ContactId == contactId && s.ListingId == listingId);
        }

        public static List<ContactSavedListings> GetListingsForContact(int contactId)
        {
            return Factory<calviNoDataContext>.GetEntities<ContactSavedListings>(s => s.ContactId == contactId);
        }

        public static int GetSavedListingsCountForContact(int contactId)
        {
            // Counts the contact's rows; 0 when there are none.
            return Factory<calviNoDataContext>.GetTable<ContactSavedListings>().Count(s => s.ContactId == contactId);
        }

        /// <summary>
        /// A static form of the entity's own Save, with no step of its own.
        /// </summary>
        public static void Save(ContactSavedListings savedListing)
        {
            savedListing.Save();
        }
    }
}
