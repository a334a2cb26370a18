using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A value for a property of an administration section's control (Key is the property's name), for every site
    /// (SiteId null) or for one.
    /// </summary>
    [Table(Name = "AdminSetting")]
    public partial class AdminSetting : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SectionId { get; set; }

        [Column]
        public int? SiteId { get; set; }

        [Column]
        public string Key { get; set; }

        [Column]
        public string Value { get; set; }
    }
}
