using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A member on one site: its place in the site's agent lists, its website and alias, and whether it has an
    /// agent subsite.
    /// </summary>
    [Table(Name = "MemberSite")]
    public partial class MemberSite : Entity<calviNoDataContext>, IIdentifier<int>
    {
        static readonly Dictionary<string, List<ContactAgent>> siteMembers = new Dictionary<string, List<ContactAgent>>();

        private EntityRef<Member> _Member;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int MemberId { get; set; }

        [Column]
        public int SiteId { get; set; }

        /// <summary>
        /// Orders the site's agent lists.
        /// </summary>
        [Column]
        public int Weight { get; set; }

        [Column]
        public bool ShowOnAgentDirectory { get; set; }

        [Column]
        public bool? ShowLanguages { get; set; }

        [Column]
        public bool? ShowOnAgentSoldTab { get; set; }

        [Column]
        public bool? HasAgentSubsite { get; set; }

        [Column]
        public AgentSubsiteSlideType AgentSubsiteSlideMyListings { get; set; }

        /// <summary>
        /// The agent's own website address.
        /// </summary>
        [Column]
        public string Website { get; set; }

        [Column]
        public bool? UseExternalWebsite { get; set; }

        /// <summary>
        /// The name of the agent's page in the site's addresses (e.g. "Jane-Doe").
        /// </summary>
        [Column]
        public string Alias { get; set; }

        [Association(Storage = "_Member", ThisKey = "MemberId", OtherKey = "Id", IsForeignKey = true)]
        public Member Member
        {
            get { return _Member.Entity; }
            set { _Member.Entity = value; if (value != null) MemberId = value.Id; }
        }

        public static MemberSite GetById(int id)
        {
            return Factory<calviNoDataContext>.GetEntity<MemberSite, int>(id);
        }

        public static MemberSite GetByMemberIdSiteId(int memberId, int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<MemberSite>().FirstOrDefault(ms => ms.MemberId == memberId && ms.SiteId == siteId);
        }

        /// <summary>
        /// The MemberSite of the member that the signed-in account (its UserSite id) belongs to.
        /// </summary>
        public static MemberSite GetByUserSiteId(int userSiteId, int siteId)
        {
            return GetByMemberIdSiteId(MemberUser.GetMemberId(userSiteId), siteId);
        }

        /// <summary>
        /// The members of a site (or of all sites) with the names their pages are reached by: the alias, or the
        /// agent's name when there is none.
        /// </summary>
        public static List<RewriteMember> ListForRewrite(int? siteId = null)
        {
            return Factory<calviNoDataContext>.GetTable<MemberSite>()
                .Where(ms => (siteId == null || ms.SiteId == siteId) && ms.Member != null && ms.Member.Person != null)
                .Select(ms => new RewriteMember
                {
                    MemberSiteId = ms.Id,
                    MemberId = ms.MemberId,
                    SiteId = ms.SiteId,
                    FirstName = ms.Member.Person.FirstName,
                    LastName = ms.Member.Person.LastName,
                    Alias = string.IsNullOrEmpty(ms.Alias) ? ms.Member.Person.FullName : ms.Alias
                })
                .ToList();
        }

        /// <summary>
        /// The agents of a site that match the criteria text (fields of MemberSite, e.g.
        /// "(ShowOnAgentDirectory@Equal@True)"), as the agent directory and the agent pickers show them: the phones
        /// and e-mails shown online on that site. The lists are kept until SiteMembersClearCache.
        /// </summary>
        public static List<ContactAgent> SiteMembers(int siteId, string expression = null, string orderBy = null)
        {
            string key = string.Format("{0}|{1}|{2}", siteId, expression, orderBy);
            List<ContactAgent> agents;
            lock (siteMembers)
                if (siteMembers.TryGetValue(key, out agents))
                    return agents;
            agents = Factory<calviNoDataContext>.GetTable<MemberSite>()
                .Where(ms => ms.SiteId == siteId && ms.Member != null && ms.Member.Person != null)
                .Filter(expression)
                .Select(ms => ContactAgent.For(ms))
                .ToList();
            lock (siteMembers)
                siteMembers[key] = agents;
            return agents;
        }

        public static void SiteMembersClearCache(int siteId)
        {
            lock (siteMembers)
                foreach (var key in siteMembers.Keys.Where(k => k.StartsWith(siteId + "|")).ToList())
                    siteMembers.Remove(key);
        }

        /// <summary>
        /// The points of contact a site shows on its listings.
        /// </summary>
        public static List<ListingPoc> SitePOCs(int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<ListingPoc>().Where(p => p.SiteId == siteId).ToList();
        }
    }
}
