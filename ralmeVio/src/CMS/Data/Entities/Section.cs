/*
 * Maps the Section table, one row per module placed on a page, with links to its Page,
 * PlaceHolder, ModuleType, optional StaticHtml and its Setting rows. GetSections projects a page's
 * rows, ordered by Position, into SectionModel objects that carry the placeholder's
 * ContentPlaceHolderId, the module type's Path and the settings as key-value pairs. The other
 * static helpers load, save or delete rows; DelSection removes the settings before the section
 * itself. StaticHtml is a second name for the same SectionHtml reference, so both read and write
 * StaticHtmlId.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// One module on a page: its kind (ModuleType), the content area it goes in (PlaceHolder), its order there
    /// (Position), its settings and, for HTML modules, its stored HTML.
    /// </summary>
    [Table(Name = "Section")]
    public partial class Section : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<Page> _Page;
        private EntityRef<PlaceHolder> _PlaceHolder;
        private EntityRef<ModuleType> _ModuleType;
        private EntityRef<StaticHtml> _SectionHtml;
        private EntitySet<Setting> _Settings = new EntitySet<Setting>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PageId { get; set; }

        [Column]
        public int PlaceHolderId { get; set; }

        [Column]
        public int ModuleTypeId { get; set; }

        /// <summary>
        /// Null means no StaticHtml row is linked, and SectionHtml then reads as null.
        /// </summary>
        [Column]
        public int? StaticHtmlId { get; set; }

        /// <summary>
        /// Sort key within a page: GetSections orders by it ascending, so a section at 1 loads
        /// before one at 2; equal positions have no set order.
        /// </summary>
        [Column]
        public int Position { get; set; }

        [Column]
        public string Title { get; set; }

        [Column]
        public bool ShowTitle { get; set; }

        [Association(Storage = "_Page", ThisKey = "PageId", OtherKey = "Id", IsForeignKey = true)]
        public Page Page
        {
            get { return _Page.Entity; }
            set { _Page.Entity = value; if (value != null) PageId = value.Id; }
        }

        [Association(Storage = "_PlaceHolder", ThisKey = "PlaceHolderId", OtherKey = "Id", IsForeignKey = true)]
        public PlaceHolder PlaceHolder
        {
            get { return _PlaceHolder.Entity; }
            set { _PlaceHolder.Entity = value; if (value != null) PlaceHolderId = value.Id; }
        }

        [Association(Storage = "_ModuleType", ThisKey = "ModuleTypeId", OtherKey = "Id", IsForeignKey = true)]
        public ModuleType ModuleType
        {
            get { return _ModuleType.Entity; }
            set { _ModuleType.Entity = value; if (value != null) ModuleTypeId = value.Id; }
        }

        [Association(Storage = "_SectionHtml", ThisKey = "StaticHtmlId", OtherKey = "Id", IsForeignKey = true)]
        public StaticHtml SectionHtml
        {
            get { return _SectionHtml.Entity; }
            set { _SectionHtml.Entity = value; if (value != null) StaticHtmlId = value.Id; }
        }

        [Association(Storage = "_Settings", ThisKey = "Id", OtherKey = "SectionId")]
        public EntitySet<Setting> Settings
        {
            get { return _Settings; }
            set { _Settings.Assign(value); }
        }

        /// <summary>
        /// The section's settings as key and value.
        /// </summary>
        public List<SettingModel> SectionSettings
        {
            // Built anew from Settings on each read, so adding to or changing the returned list
            // changes nothing that is stored.
            get { return Settings.Select(s => new SettingModel { Key = s.Key, Value = s.Value }).ToList(); }
        }

        public static Section GetSectionById(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<Section, int>(id);
        }

        /// <summary>
        /// The sections of a page in their order, as PageBase loads them.
        /// </summary>
        public static List<SectionModel> GetSections(int pageId)
        {
            // A section whose PlaceHolder or ModuleType reference is null still appears, with a
            // null ContentPlaceHolderId or ModulePath instead of being dropped.
            return Factory<DataCMSDataContext>.GetTable<Section>()
                .Where(s => s.PageId == pageId)
                .OrderBy(s => s.Position)
                .Select(s => new SectionModel
                {
                    Id = s.Id,
                    PageId = s.PageId,
                    ContentPlaceHolderId = s.PlaceHolder != null ? s.PlaceHolder.ContentPlaceHolderId : null,
                    ModulePath = s.ModuleType != null ? s.ModuleType.Path : null,
                    Position = s.Position,
                    Title = s.Title,
                    ShowTitle = s.ShowTitle,
                    SectionHtml = s.SectionHtml,
                    SectionSettings = s.SectionSettings
                })
                .ToList();
        }

        [Column] public DateTime? InsertTimeStamp { get; set; }
        [Column] public DateTime? UpdateTimeStamp { get; set; }

        /// <summary>
        /// The generator's name for SectionHtml.
        /// </summary>
        public StaticHtml StaticHtml
        {
            get { return SectionHtml; }
            // Writes through the SectionHtml setter, so StaticHtmlId follows the same rule:
            // assigning null leaves it unchanged.
            set { SectionHtml = value; }
        }

        public static List<Section> GetSectionByPageNoCache(int pageId)
        {
            // Returns full Section entities, not ordered by Position, unlike GetSections.
            return Factory<DataCMSDataContext>.GetEntities<Section>(s => s.PageId == pageId);
        }

        public static void SaveSectionForGenerator(Section section)
        {
            section.Save();
        }

        /// <summary>
        /// Deletes the section and its settings.
        /// </summary>
        public static void DelSection(int id)
        {
            var section = GetSectionById(id);
            // An unknown id does nothing rather than raising an error.
            if (section == null)
                return;
            // ToList takes a copy so the loop does not enumerate the EntitySet while its settings
            // are removed; the settings go before the section, so none is left naming a deleted
            // SectionId.
            foreach (var setting in section.Settings.ToList())
                Factory<DataCMSDataContext>.Remove(setting);
            section.Delete();
        }
    }
}
