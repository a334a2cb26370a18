using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// An agent: a person in an office with a title, listed on the sites of its MemberSites.
    /// </summary>
    [Table(Name = "Member")]
    public partial class Member : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Person> _Person;
        private EntityRef<Office> _Office;
        private EntityRef<Title> _Title;
        private EntitySet<MemberSite> _MemberSites = new EntitySet<MemberSite>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PersonId { get; set; }

        [Column]
        public int? OfficeId { get; set; }

        [Column]
        public int? TitleId { get; set; }

        /// <summary>
        /// The agent's id in the MLS.
        /// </summary>
        [Column]
        public string MLSKey { get; set; }

        [Column]
        public DateTime? LicenseExpirationDateTime { get; set; }

        [Association(Storage = "_Person", ThisKey = "PersonId", OtherKey = "Id", IsForeignKey = true)]
        public Person Person
        {
            get { return _Person.Entity; }
            set { _Person.Entity = value; if (value != null) PersonId = value.Id; }
        }

        [Association(Storage = "_Office", ThisKey = "OfficeId", OtherKey = "Id", IsForeignKey = true)]
        public Office Office
        {
            get { return _Office.Entity; }
            set { _Office.Entity = value; OfficeId = value != null ? (int?)value.Id : null; }
        }

        [Association(Storage = "_Title", ThisKey = "TitleId", OtherKey = "Id", IsForeignKey = true)]
        public Title Title
        {
            get { return _Title.Entity; }
            set { _Title.Entity = value; TitleId = value != null ? (int?)value.Id : null; }
        }

        [Association(Storage = "_MemberSites", ThisKey = "Id", OtherKey = "MemberId")]
        public EntitySet<MemberSite> MemberSites
        {
            get { return _MemberSites; }
            set { _MemberSites.Assign(value); }
        }

        /// <summary>
        /// The member, or a new one (Id 0) that is stored only when saved.
        /// </summary>
        public static Member GetByMemberId(int memberId)
        {
            return Factory<calviNoDataContext>.GetEntityOrNewNotForPersistence<Member, int>(memberId);
        }

        /// <summary>
        /// One page (pageIndex, pageSize) of the site's agents that match the criteria, as MemberSite.List gives them.
        /// </summary>
        public static CustomDataSource List(List<Criteria> criteria, List<OrderByStruct> orderings, int pageIndex, int pageSize, int siteId)
        {
            return List(criteria, null, orderings, pageIndex, pageSize, siteId);
        }

        /// <summary>
        /// One page (pageIndex, pageSize) of the site's agents that match the criteria and the criteria text (fields
        /// of MemberSite.List's rows: "Member.Person.FirstName", "Member.OfficeId", "MemberId", ...).
        /// </summary>
        public static CustomDataSource List(List<Criteria> criteria, string expression, List<OrderByStruct> orderings, int pageIndex, int pageSize, int siteId)
        {
            return MemberSite.List(criteria, expression, orderings, pageIndex, pageSize, siteId, false, null, false);
        }

        /// <summary>
        /// The person's contact record for the site; one is added to the person when it has none (null when the
        /// member has no person).
        /// </summary>
        public ContactablePerson ContactablePersonForSite(int siteId)
        {
            if (Person == null)
                return null;
            var contactablePerson = Person.ContactablePerson.FirstOrDefault(cp => cp.SiteId == siteId);
            if (contactablePerson == null)
            {
                contactablePerson = new ContactablePerson { SiteId = siteId };
                Person.ContactablePerson.Add(contactablePerson);
            }
            return contactablePerson;
        }

        /// <summary>
        /// The biography of that type on the site, in the current culture's language where there is one; one is
        /// added when there is none.
        /// </summary>
        public ContactablePersonBiography ContactablePersonBioCulture(int siteId, BiographyType biographyType)
        {
            var contactablePerson = ContactablePersonForSite(siteId);
            if (contactablePerson == null)
                return null;
            var biographies = contactablePerson.ContactablePersonBiographies.Where(b => b.BiographyType == biographyType).ToList();
            var biography = biographies.FirstOrDefault(b => b.Remark != null && b.Remark.Language == CultureInfo.CurrentCulture.Name) ?? biographies.FirstOrDefault();
            if (biography == null)
            {
                biography = new ContactablePersonBiography { BiographyType = biographyType };
                contactablePerson.ContactablePersonBiographies.Add(biography);
            }
            return biography;
        }

        MemberSite MemberSiteFor(int siteId)
        {
            var memberSite = MemberSites.FirstOrDefault(ms => ms.SiteId == siteId);
            if (memberSite == null)
            {
                memberSite = new MemberSite { SiteId = siteId };
                MemberSites.Add(memberSite);
            }
            return memberSite;
        }

        /// <summary>
        /// Stores the member with everything reached from it, on the site (a MemberSite is added when missing)
        /// with whether it is shown in the agent directory and whether its languages are shown.
        /// </summary>
        public void Save(int siteId, bool showOnAgentDirectory, bool showLanguages)
        {
            var memberSite = MemberSiteFor(siteId);
            memberSite.ShowOnAgentDirectory = showOnAgentDirectory;
            memberSite.ShowLanguages = showLanguages;
            Save();
        }

        public void SaveSoldTab(int siteId, int memberId, bool showOnAgentSoldTab)
        {
            var memberSite = MemberSite.GetByMemberIdSiteId(memberId, siteId);
            if (memberSite == null)
                return;
            memberSite.ShowOnAgentSoldTab = showOnAgentSoldTab;
            Factory<calviNoDataContext>.SubmitChanges();
        }

        public void SaveHasAgentSubsite(int siteId, int memberId, bool hasAgentSubsite, AgentSubsiteSlideType agentSubsiteSlideType)
        {
            var memberSite = MemberSite.GetByMemberIdSiteId(memberId, siteId);
            if (memberSite == null)
                return;
            memberSite.HasAgentSubsite = hasAgentSubsite;
            memberSite.AgentSubsiteSlideMyListings = agentSubsiteSlideType;
            Factory<calviNoDataContext>.SubmitChanges();
        }

        /// <summary>
        /// Takes the member off the site (its MemberSite, that site's designations and account link) through the
        /// given context; false when it is not on the site.
        /// </summary>
        public static bool DeleteForSiteId(int memberId, int siteId, calviNoDataContext db)
        {
            var memberSite = db.GetTable<MemberSite>().FirstOrDefault(ms => ms.MemberId == memberId && ms.SiteId == siteId);
            if (memberSite == null)
                return false;
            foreach (var designation in db.GetTable<DesignationMemberSite>().Where(d => d.MemberSiteId == memberSite.Id).ToList())
                db.GetTable<DesignationMemberSite>().DeleteOnSubmit(designation);
            foreach (var memberUser in db.GetTable<MemberUser>().Where(mu => mu.MemberId == memberId && mu.SiteId == siteId).ToList())
                db.GetTable<MemberUser>().DeleteOnSubmit(memberUser);
            db.GetTable<MemberSite>().DeleteOnSubmit(memberSite);
            db.SubmitChanges();
            return true;
        }

        /// <summary>
        /// Criteria field "Email": any of the member's e-mail addresses.
        /// </summary>
        public bool Email(string operand, string value)
        {
            return QueryExtensions.Evaluate(string.Format("(Person.ContactablePerson.PersonEmails.Email.EmailAddres@{0}@{1})", operand, value), this, GetType());
        }

        /// <summary>
        /// Criteria field "Phone": any of the member's phone numbers.
        /// </summary>
        public bool Phone(string operand, string value)
        {
            return QueryExtensions.Evaluate(string.Format("(Person.ContactablePerson.PersonPhones.Phone.LocalNumber@{0}@{1})", operand, value), this, GetType());
        }

        public static IQueryable<Member> ListAsQueryable()
        {
            return Factory<calviNoDataContext>.GetTable<Member>();
        }

        /// <summary>
        /// The person's contact record for the site, else the one for every site (site 0), else null.
        /// </summary>
        public ContactablePerson ContactablePersonForSite_OrSiteIdZero(int siteId)
        {
            if (Person == null)
                return null;
            return Person.ContactablePerson.FirstOrDefault(cp => cp.SiteId == siteId) ?? Person.ContactablePerson.FirstOrDefault(cp => cp.SiteId == 0);
        }
    }
}
