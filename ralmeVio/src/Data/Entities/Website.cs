using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Ties a site to an office or an agent whose website it is; Discriminator says which ("Office", "Agent").
    /// </summary>
    [Table(Name = "Website")]
    public partial class Website : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public string Discriminator { get; set; }

        [Column]
        public int? OfficeId { get; set; }

        [Column]
        public int? MemberId { get; set; }

        public static List<Website> GetBySiteId(int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<Website>().Where(w => w.SiteId == siteId).ToList();
        }

        /// <summary>
        /// Whether the site already lists the office or agent: the entity's id is the second argument, or the third
        /// (a member id) when the second is null; the discriminator ("Office", "Agent") says which it is.
        /// </summary>
        public static bool ExistsWebsiteEntry(int siteId, int? id, int? memberId, string discriminator)
        {
            int? entityId = id ?? memberId;
            return Factory<calviNoDataContext>.GetTable<Website>().Any(w => w.SiteId == siteId && w.Discriminator == discriminator
                && (discriminator == "Office" ? w.OfficeId == entityId : w.MemberId == entityId));
        }

        public static void AddOfficeWebsite(int siteId, int officeId)
        {
            new Website { SiteId = siteId, Discriminator = "Office", OfficeId = officeId }.Save();
        }

        public static void AddAgentWebsite(int siteId, int memberId)
        {
            new Website { SiteId = siteId, Discriminator = "Agent", MemberId = memberId }.Save();
        }
    }
}
