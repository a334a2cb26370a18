namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A member of a site with the name its page is reached by (MemberSite.ListForRewrite).
    /// </summary>
    public class RewriteMember
    {
        public int MemberSiteId { get; set; }

        public int MemberId { get; set; }

        public int SiteId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Alias { get; set; }
    }
}
