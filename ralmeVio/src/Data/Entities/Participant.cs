using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A person taking part in a listing in a role (listing, co-listing or selling agent).
    /// </summary>
    [Table(Name = "Participant")]
    public partial class Participant : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column] public int ListingId { get; set; }
        [Column] public ParticipantRole ParticipantRole { get; set; }
        [Column] public ParticipantType ParticipantType { get; set; }
        [Column] public int? MemberId { get; set; }

        /// <summary>
        /// Every listing's participants (the agents list asks whether an agent has listings).
        /// </summary>
        public static IQueryable<Participant> All()
        {
            return Factory<calviNoDataContext>.GetTable<Participant>();
        }
    }
}
