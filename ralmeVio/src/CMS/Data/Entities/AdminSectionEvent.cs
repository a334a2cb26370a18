using System.Collections.Generic;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// An event of an administration section's control (EventName) wired to a method of AdminSectionEventHolder
    /// (DelegateName, with the delegate's type and its argument types by name); a search can name the section that
    /// shows its results.
    /// </summary>
    [Table(Name = "AdminSectionEvent")]
    public partial class AdminSectionEvent : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SectionId { get; set; }

        [Column]
        public string EventName { get; set; }

        [Column]
        public string DelegateName { get; set; }

        [Column]
        public string DelegateType { get; set; }

        [Column]
        public string ArgumentTypes { get; set; }

        [Column]
        public int? SearchResultsSectionId { get; set; }

        public static List<AdminSectionEvent> ListBySection(int sectionId)
        {
            return Factory<DataCMSDataContext>.GetEntities<AdminSectionEvent>(e => e.SectionId == sectionId);
        }
    }
}
