using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// The Visistat account id a property website reports its visits to instead of its site's.
    /// </summary>
    [Table(Name = "PropertyWebsiteVisistat")]
    public partial class PropertyWebsiteVisistat : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PropertyWebsiteId { get; set; }

        [Column]
        public string VisistatDID { get; set; }

        /// <summary>
        /// The record of a property website, or null when it has none.
        /// </summary>
        public static PropertyWebsiteVisistat Get(int propertyWebsiteId)
        {
            return Factory<DataCMSDataContext>.GetTable<PropertyWebsiteVisistat>().FirstOrDefault(v => v.PropertyWebsiteId == propertyWebsiteId);
        }
    }
}
