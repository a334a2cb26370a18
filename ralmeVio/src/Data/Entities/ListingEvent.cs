/*
 * Maps a LINQ to SQL row that joins one listing to one event by their ids. Each side is stored as
 * an int foreign-key column, and each association property keeps that column in step when a
 * related entity is assigned.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Links a listing to one of its events (open houses).
    /// </summary>
    [Table(Name = "ListingEvent")]
    public partial class ListingEvent : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Listing> _Listing;
        private EntityRef<Event> _Event;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ListingId { get; set; }

        [Column]
        public int EventId { get; set; }

        [Association(Storage = "_Listing", ThisKey = "ListingId", OtherKey = "Id", IsForeignKey = true)]
        public Listing Listing
        {
            get { return _Listing.Entity; }
            // The listing's Id is read when it is assigned, so a listing whose generated Id is
            // still 0 gives ListingId 0. Assigning null clears only the reference and leaves
            // ListingId as it was.
            set { _Listing.Entity = value; if (value != null) ListingId = value.Id; }
        }

        [Association(Storage = "_Event", ThisKey = "EventId", OtherKey = "Id", IsForeignKey = true)]
        public Event Event
        {
            get { return _Event.Entity; }
            set { _Event.Entity = value; if (value != null) EventId = value.Id; }
        }
    }
}
