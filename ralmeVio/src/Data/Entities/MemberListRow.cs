using System.Linq;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A member on a site as the agent lists show it (MemberSite.List).
    /// </summary>
    public class MemberListRow
    {
        public MemberSite MemberSite { get; set; }

        public Member Member { get; set; }

        public int MemberId { get; set; }

        /// <summary>
        /// The member's id (what the account rules name: "(Id@Equal@2001)").
        /// </summary>
        public int Id { get { return MemberId; } }

        public int SiteId { get; set; }

        public int? OfficeId { get; set; }

        public string Name { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public string MediaUrl { get; set; }

        public string OfficeEmail { get; set; }

        public string PersonalEmail { get; set; }

        public string OfficePhone { get; set; }

        public string CellPhone { get; set; }

        public string Website { get; set; }

        public string Description { get; set; }

        public string Alias { get; set; }

        public bool ShowOnAgentDirectory { get; set; }

        /// <summary>
        /// Whether the member takes part in a listing.
        /// </summary>
        public bool HasListings
        {
            get { return Participant.All().Any(p => p.MemberId == MemberId); }
        }
    }
}
