using System;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio
{
    /// <summary>
    /// A dated event, such as an open house of a listing (linked through ListingEvent).
    /// </summary>
    [Table(Name = "Event")]
    public partial class Event : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public EventType Type { get; set; }

        [Column]
        public DateTime? StartDate { get; set; }

        [Column]
        public DateTime? EndDate { get; set; }

        [Column]
        public string Time { get; set; }

        [Column]
        public string Location { get; set; }

        [Column]
        public string Description { get; set; }

        [Column]
        public int? AddedById { get; set; }

        [Column]
        public int? SiteId { get; set; }

        /// <summary>
        /// The event with that id; a new event (Id 0) when there is none.
        /// </summary>
        public static Event GetEventById(int id)
        {
            return Factory<calviNoDataContext>.GetTable<Event>().FirstOrDefault(e => e.Id == id) ?? new Event();
        }
    }
}
