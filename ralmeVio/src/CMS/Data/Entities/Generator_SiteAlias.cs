using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// An address every new site gets, with "[SiteName]" and "[DomainName]" to fill in.
    /// </summary>
    [Table(Name = "Generator_SiteAlias")]
    public partial class Generator_SiteAlias : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Url { get; set; }

        public static List<Generator_SiteAlias> List()
        {
            return Factory<DataCMSDataContext>.GetTable<Generator_SiteAlias>().ToList();
        }
    }
}
