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
    }
}
