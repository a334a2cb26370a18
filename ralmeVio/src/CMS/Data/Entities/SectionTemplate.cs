using System;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A stored section layout the websites administration opens by its id (query string SectionTemplateId).
    /// </summary>
    [Table(Name = "SectionTemplate")]
    public partial class SectionTemplate : Entity<DataCMSDataContext>, IIdentifier<Guid>
    {
        [Column(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        public static SectionTemplate GetSectionTemplateById(Guid id)
        {
            return Factory<DataCMSDataContext>.GetEntity<SectionTemplate, Guid>(id);
        }
    }
}
