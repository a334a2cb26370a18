using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A site's point-of-contact rules: whether its listings' contacts are the agents, the offices (those
    /// OfficesCriteria finds) or the people of its POC items.
    /// </summary>
    [Table(Name = "Poc")]
    public partial class Poc : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public bool UseAgents { get; set; }

        [Column]
        public bool? UseOffices { get; set; }

        [Column]
        public string OfficesCriteria { get; set; }

        public static Poc GetPocBySiteId(int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<Poc>().FirstOrDefault(p => p.SiteId == siteId);
        }
    }
}
