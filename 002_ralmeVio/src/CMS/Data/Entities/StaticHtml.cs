using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// Stored HTML a section shows (the static-HTML module, the sitemap pages): Name is its title.
    /// </summary>
    [Table(Name = "StaticHtml")]
    public partial class StaticHtml : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string Content { get; set; }
    }
}
