using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// An item template of a list kind for a site and design version: rows for which Expression holds use
    /// AlternateItemTemplatePath, the others ItemTemplatePath.
    /// </summary>
    [Table(Name = "ListTemplate")]
    public partial class ListTemplate : Entity<DataCMSDataContext>, IIdentifier<Guid>
    {
        [Column(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        [Column]
        public int? SiteId { get; set; }

        [Column]
        public ListTemplateType TemplateType { get; set; }

        [Column]
        public SiteVersion SiteVersion { get; set; }

        [Column]
        public string Expression { get; set; }

        [Column]
        public string ItemTemplatePath { get; set; }

        [Column]
        public string AlternateItemTemplatePath { get; set; }

        [Column] public string Description { get; set; }

        public static List<ListTemplate> BindListingTemplate()
        {
            return Factory<DataCMSDataContext>.GetTable<ListTemplate>().ToList();
        }
    }
}
