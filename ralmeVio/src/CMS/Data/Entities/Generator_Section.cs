/*
 * Maps the Generator_Section table. Each row belongs to one Generator_Page through PageId, sits in
 * one Generator_PlaceHolder through PlaceHolderId, and owns the Generator_SectionSetting rows
 * whose SectionId equals its Id. ModuleId and DefaultHTMLContentId are plain ids with no declared
 * association, so those rows are looked up separately.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A section of a generator page: the module it shows, in which placeholder, its default HTML and settings.
    /// </summary>
    [Table(Name = "Generator_Section")]
    public partial class Generator_Section : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<Generator_PlaceHolder> _PlaceHolder;
        private EntitySet<Generator_SectionSetting> _Generator_SectionSettings = new EntitySet<Generator_SectionSetting>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PageId { get; set; }

        [Column]
        public int ModuleId { get; set; }

        [Column]
        public int PlaceHolderId { get; set; }

        [Column]
        public string Title { get; set; }

        [Column]
        public bool ShowTitle { get; set; }

        /// <summary>
        /// Nullable, so a section need not have default HTML. When set, it holds the Id of a
        /// Generator_DefaultHTMLContent row.
        /// </summary>
        [Column]
        public int? DefaultHTMLContentId { get; set; }

        [Association(Storage = "_PlaceHolder", ThisKey = "PlaceHolderId", OtherKey = "Id", IsForeignKey = true)]
        public Generator_PlaceHolder PlaceHolder
        {
            get { return _PlaceHolder.Entity; }
            // Keeps PlaceHolderId in step with the assigned placeholder. Assigning null keeps the
            // old id.
            set { _PlaceHolder.Entity = value; if (value != null) PlaceHolderId = value.Id; }
        }

        [Association(Storage = "_Generator_SectionSettings", ThisKey = "Id", OtherKey = "SectionId")]
        public EntitySet<Generator_SectionSetting> Generator_SectionSettings
        {
            get { return _Generator_SectionSettings; }
            set { _Generator_SectionSettings.Assign(value); }
        }
    }
}
