using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Links a member to the CMS account (UserId is the user's UserSite id) it signs in with on a site.
    /// </summary>
    [Table(Name = "MemberUser")]
    public partial class MemberUser : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int MemberId { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public int UserId { get; set; }

        /// <summary>
        /// The member of the signed-in account, 0 when it has none.
        /// </summary>
        public static int GetMemberId(int userId)
        {
            var memberUser = Factory<calviNoDataContext>.GetTable<MemberUser>().FirstOrDefault(mu => mu.UserId == userId);
            return memberUser != null ? memberUser.MemberId : 0;
        }

        /// <summary>
        /// The account of the member on the site, 0 when it has none.
        /// </summary>
        public static int GetUserId(int memberId, int siteId)
        {
            var memberUser = GetByMemberId(memberId, siteId);
            return memberUser != null ? memberUser.UserId : 0;
        }

        public static MemberUser GetByMemberId(int memberId, int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<MemberUser>().FirstOrDefault(mu => mu.MemberId == memberId && mu.SiteId == siteId);
        }

        /// <summary>
        /// Stores the link (a new one when id is 0).
        /// </summary>
        public static void SaveChanges(int id, int memberId, int siteId, int userId)
        {
            var memberUser = Factory<calviNoDataContext>.GetEntityOrNewNotForPersistence<MemberUser, int>(id);
            memberUser.MemberId = memberId;
            memberUser.SiteId = siteId;
            memberUser.UserId = userId;
            memberUser.Save();
        }

        public static void SaveMemberUserForGenerator(MemberUser memberUser)
        {
            memberUser.Save();
        }
    }
}
