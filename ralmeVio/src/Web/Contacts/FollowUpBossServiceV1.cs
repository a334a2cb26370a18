/*
 * Concrete service using the version segment "v1". It passes the site id to the base constructor.
 */
namespace ralmeVio.Web.Contacts
{
    public class FollowUpBossServiceV1 : FollowUpBossService
    {
        protected override string Version { get { return "v1"; } }

        public FollowUpBossServiceV1(int siteId) : base(siteId) { }
    }
}
