using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A master page a site's pages can use: BasePath is its virtual path, PlaceHolders the content areas it has.
    /// </summary>
    [Table(Name = "Template")]
    public partial class Template : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntitySet<PlaceHolder> _PlaceHolders = new EntitySet<PlaceHolder>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int? SiteId { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string BasePath { get; set; }

        [Association(Storage = "_PlaceHolders", ThisKey = "Id", OtherKey = "TemplateId")]
        public EntitySet<PlaceHolder> PlaceHolders
        {
            get { return _PlaceHolders; }
            set { _PlaceHolders.Assign(value); }
        }

        public static List<Template> GetSiteTemplates(int siteId)
        {
            return Factory<DataCMSDataContext>.GetEntities<Template>(t => t.SiteId == siteId);
        }
    }
}
