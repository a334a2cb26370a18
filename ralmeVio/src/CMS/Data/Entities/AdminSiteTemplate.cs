using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A site's own master page (BasePath) for an administration layout.
    /// </summary>
    [Table(Name = "AdminSiteTemplate")]
    public partial class AdminSiteTemplate : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public int TemplateId { get; set; }

        [Column]
        public string BasePath { get; set; }

        /// <summary>
        /// The site's master page for the layout, or null when the site has none.
        /// </summary>
        public static AdminSiteTemplate Get(int templateId, int siteId)
        {
            return Factory<DataCMSDataContext>.GetTable<AdminSiteTemplate>().FirstOrDefault(t => t.TemplateId == templateId && t.SiteId == siteId);
        }
    }
}
