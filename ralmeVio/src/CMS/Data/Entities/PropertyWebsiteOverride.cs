/*
 * Maps one PropertyWebsiteOverride row with LINQ to SQL: for one page of one property website it
 * names a theme string and, optionally, a Template row, which it links through TemplateId.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// The theme and template a property website uses on one page instead of its own.
    /// </summary>
    [Table(Name = "PropertyWebsiteOverride")]
    public partial class PropertyWebsiteOverride : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<Template> _Template;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PropertyWebsiteId { get; set; }

        [Column]
        public int PageId { get; set; }

        [Column]
        public string Theme { get; set; }

        [Column]
        public int? TemplateId { get; set; }

        [Association(Storage = "_Template", ThisKey = "TemplateId", OtherKey = "Id", IsForeignKey = true)]
        public Template Template
        {
            get { return _Template.Entity; }
            // Only a non-null template copies its Id into TemplateId; assigning null leaves
            // TemplateId as it was.
            set { _Template.Entity = value; if (value != null) TemplateId = value.Id; }
        }
    }
}
