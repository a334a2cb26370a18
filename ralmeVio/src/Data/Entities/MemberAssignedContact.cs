using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A member's place in a site's rotation of new leads: the member with the lowest Weight gets the next one.
    /// </summary>
    [Table(Name = "MemberAssignedContact")]
    public partial class MemberAssignedContact : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int MemberId { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public int NumberContactsAssigned { get; set; }

        [Column]
        public int Weight { get; set; }

        /// <summary>
        /// The MemberSite of the member whose turn it is on the site, null when the site has no rotation.
        /// </summary>
        public static int? GetNextMemberSiteId(int siteId)
        {
            var next = Factory<calviNoDataContext>.GetTable<MemberAssignedContact>().Where(m => m.SiteId == siteId).OrderBy(m => m.Weight).ThenBy(m => m.Id).FirstOrDefault();
            var memberSite = next != null ? MemberSite.GetByMemberIdSiteId(next.MemberId, siteId) : null;
            return memberSite != null ? (int?)memberSite.Id : null;
        }

        public static MemberAssignedContact GetByMemberId(int memberId, int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<MemberAssignedContact>().FirstOrDefault(m => m.MemberId == memberId && m.SiteId == siteId);
        }

        /// <summary>
        /// Puts the member at the end of the site's rotation.
        /// </summary>
        public static void UpdateMacsWeight(int id, int siteId)
        {
            var rotation = Factory<calviNoDataContext>.GetTable<MemberAssignedContact>().Where(m => m.SiteId == siteId).ToList();
            var assigned = rotation.FirstOrDefault(m => m.Id == id);
            if (assigned != null)
                assigned.Weight = rotation.Max(m => m.Weight) + 1;
        }

        public static void SaveOrUpdate(MemberAssignedContact memberAssignedContact)
        {
            memberAssignedContact.Save();
        }
    }
}
