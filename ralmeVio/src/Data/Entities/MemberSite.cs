using System.Collections;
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
        /// "(ShowOnAgentDirectory@Equal@True)"), in the order of the order text ("Weight_ASC,..."), as the agent
        /// directory and the agent pickers show them: the phones and e-mails shown online on that site. The lists are
        /// kept until SiteMembersClearCache.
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
                .Sort(OrderByStruct.DecodeOrderBy(orderBy))
                .Select(ms => ContactAgent.For(ms))
                .ToList();
            lock (siteMembers)
                siteMembers[key] = agents;
            return agents;
        }

        /// <summary>
        /// One page (pageIndex, pageSize) of a site's members as the agent lists show them, matching the criteria
        /// and the criteria text, in the order of featuredOrderString (an order text, "Field_DIR,...") and then of
        /// orderings. Offices (members titled "Office") are left out unless includeOffices, members with no photo
        /// when withPhotosOnly. The rows' fields: MemberSite, Member, MemberId, SiteId, OfficeId, Name, FirstName,
        /// LastName, Title, MediaUrl, OfficeEmail (the Business e-mail shown online), PersonalEmail, OfficePhone,
        /// CellPhone (a MobilePhone), Website (when the agent uses its own), Description (its biography), Alias,
        /// ShowOnAgentDirectory; text fields are never null.
        /// </summary>
        public static CustomDataSource List(List<Criteria> criteria, string expression, List<OrderByStruct> orderings, int pageIndex, int pageSize,
            int siteId, bool includeOffices, string featuredOrderString, bool withPhotosOnly)
        {
            var rows = Factory<calviNoDataContext>.GetTable<MemberSite>()
                .Where(ms => ms.SiteId == siteId && ms.Member != null && ms.Member.Person != null)
                .Where(ms => includeOffices || ms.Member.Title == null || ms.Member.Title.TitleName != "Office")
                .Select(ms => Row(ms))
                .Where(r => !withPhotosOnly || !string.IsNullOrEmpty(r.MediaUrl));
            var order = OrderByStruct.DecodeOrderBy(featuredOrderString).Concat(orderings ?? new List<OrderByStruct>());
            return rows.Page(Expression(criteria, expression), order, pageIndex * pageSize, pageSize);
        }

        /// <summary>
        /// The members that match, as Name and Id (the MemberSite's id) for a picker of managing agents.
        /// </summary>
        public static IList ListMemberNamesAndId(List<Criteria> criteria, string expression, List<OrderByStruct> orderings, int siteId, bool includeOffices)
        {
            var rows = List(criteria, expression, orderings, 0, int.MaxValue, siteId, includeOffices, null, false).DataSource.Cast<MemberListRow>();
            return rows.Select(r => new { r.Name, r.MemberSite.Id }).ToList();
        }

        /// <summary>
        /// The criteria and the criteria text joined with And.
        /// </summary>
        internal static string Expression(List<Criteria> criteria, string expression)
        {
            string fromCriteria = criteria.ToExpression();
            if (string.IsNullOrEmpty(fromCriteria))
                return expression;
            return string.IsNullOrEmpty(expression) ? fromCriteria : string.Format("({0}And{1})", fromCriteria, expression);
        }

        static MemberListRow Row(MemberSite memberSite)
        {
            var member = memberSite.Member;
            var contactablePerson = member.Person.ContactablePerson.FirstOrDefault(cp => cp.SiteId == memberSite.SiteId);
            var biography = contactablePerson == null ? null : contactablePerson.ContactablePersonBiographies.FirstOrDefault(b => b.BiographyType == BiographyType.Default && b.Remark != null);
            return new MemberListRow
            {
                MemberSite = memberSite,
                Member = member,
                MemberId = member.Id,
                SiteId = memberSite.SiteId,
                OfficeId = member.OfficeId,
                Name = member.Person.FullName,
                FirstName = member.Person.FirstName ?? "",
                LastName = member.Person.LastName ?? "",
                Title = member.Title != null ? member.Title.TitleName : "",
                MediaUrl = contactablePerson != null && contactablePerson.Media != null ? contactablePerson.Media.MediaUrl ?? "" : "",
                OfficeEmail = EmailOf(contactablePerson, EmailType.Business),
                PersonalEmail = EmailOf(contactablePerson, EmailType.Personal),
                OfficePhone = PhoneOf(contactablePerson, PhoneType.Office),
                CellPhone = PhoneOf(contactablePerson, PhoneType.MobilePhone),
                Website = memberSite.UseExternalWebsite == true ? memberSite.Website ?? "" : "",
                Description = biography != null ? biography.Remark.Value ?? "" : "",
                Alias = memberSite.Alias ?? "",
                ShowOnAgentDirectory = memberSite.ShowOnAgentDirectory
            };
        }

        static string EmailOf(ContactablePerson contactablePerson, EmailType emailType)
        {
            var email = contactablePerson == null ? null : contactablePerson.PersonEmails.Select(pe => pe.Email)
                .FirstOrDefault(e => e != null && e.EmailType == emailType && e.ShowOnline == true);
            return email != null ? email.EmailAddres ?? "" : "";
        }

        static string PhoneOf(ContactablePerson contactablePerson, PhoneType phoneType)
        {
            var phone = contactablePerson == null ? null : contactablePerson.PersonPhones.Select(pp => pp.Phone)
                .FirstOrDefault(p => p != null && p.PhoneType == phoneType && p.ShowOnline == true);
            return phone != null ? phone.LocalNumber ?? "" : "";
        }

        /// <summary>
        /// The points of contact of a property website (propertyWebsiteId, showing listingId): the site's, less the
        /// office's own (AgentId 0) unless withOfficeContacts (a website that is not an agent's).
        /// </summary>
        public static List<ListingPoc> PropertySitePOCs(int siteId, int propertyWebsiteId, int listingId, bool withOfficeContacts)
        {
            return SitePOCs(siteId).Where(p => withOfficeContacts || p.AgentId != 0).ToList();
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

        public static List<MemberSite> ListBySiteId(int siteId)
        {
            return Factory<calviNoDataContext>.GetEntities<MemberSite>(ms => ms.SiteId == siteId);
        }

        public static void SaveMemberSiteForGenerator(MemberSite memberSite)
        {
            memberSite.Save();
        }
    }
}
