using System.Collections.Generic;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS
{
    /// <summary>
    /// An advertising portal a site sends its listings to; a listing can be kept off one (ListingException).
    /// </summary>
    [Table(Name = "Portal")]
    public partial class Portal : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public string Name { get; set; }

        public static List<Portal> ListBySite(int siteId)
        {
            return Factory<DataCMSDataContext>.GetEntities<Portal>(p => p.SiteId == siteId);
        }
    }
}
