using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// One module on an administration page: its kind (SectionModuleType), the content area it goes in
    /// (SectionPlaceHolder), its order there, its title and its settings.
    /// </summary>
    [Table(Name = "AdminSection")]
    public partial class AdminSection : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<AdminModuleType> _SectionModuleType;
        private EntityRef<AdminPlaceHolder> _SectionPlaceHolder;
        private EntityRef<AdminPage> _AdminPage;
        private EntitySet<AdminSetting> _AdminSettings = new EntitySet<AdminSetting>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PageId { get; set; }

        [Column]
        public int ModuleTypeId { get; set; }

        [Column]
        public int PlaceHolderId { get; set; }

        [Column]
        public int Position { get; set; }

        [Column]
        public string Title { get; set; }

        [Column]
        public bool? ShowTitle { get; set; }

        [Association(Storage = "_SectionModuleType", ThisKey = "ModuleTypeId", OtherKey = "Id", IsForeignKey = true)]
        public AdminModuleType SectionModuleType
        {
            get { return _SectionModuleType.Entity; }
            set { _SectionModuleType.Entity = value; if (value != null) ModuleTypeId = value.Id; }
        }

        [Association(Storage = "_SectionPlaceHolder", ThisKey = "PlaceHolderId", OtherKey = "Id", IsForeignKey = true)]
        public AdminPlaceHolder SectionPlaceHolder
        {
            get { return _SectionPlaceHolder.Entity; }
            set { _SectionPlaceHolder.Entity = value; if (value != null) PlaceHolderId = value.Id; }
        }

        public static List<AdminSection> ListByPage(int pageId)
        {
            return Factory<DataCMSDataContext>.GetEntities<AdminSection>(s => s.PageId == pageId);
        }

        /// <summary>
        /// The section's settings for every site and for this one.
        /// </summary>
        public List<AdminSetting> SectionSettings(int siteId)
        {
            int id = Id;
            return Factory<DataCMSDataContext>.GetEntities<AdminSetting>(s => s.SectionId == id && (s.SiteId == null || s.SiteId == siteId));
        }

        /// <summary>
        /// The list templates of a kind that the site has for its design version.
        /// </summary>
        public List<ListTemplate> ListTemplates(ListTemplateType templateType, int siteId, SiteVersion siteVersion)
        {
            return Factory<DataCMSDataContext>.GetEntities<ListTemplate>(t => t.TemplateType == templateType && t.SiteId == siteId && t.SiteVersion == siteVersion);
        }

        /// <summary>
        /// The page the section is on; setting it puts the section in the page's AdminSections, so saving the
        /// page saves it.
        /// </summary>
        [Association(Storage = "_AdminPage", ThisKey = "PageId", OtherKey = "Id", IsForeignKey = true)]
        public AdminPage AdminPage
        {
            get { return _AdminPage.Entity; }
            set
            {
                _AdminPage.Entity = value;
                if (value == null)
                    return;
                PageId = value.Id;
                if (!value.AdminSections.Contains(this))
                    value.AdminSections.Add(this);
            }
        }

        [Association(Storage = "_AdminSettings", ThisKey = "Id", OtherKey = "SectionId")]
        public EntitySet<AdminSetting> AdminSettings
        {
            get { return _AdminSettings; }
            set { _AdminSettings.Assign(value); }
        }

        /// <summary>
        /// The generator's names for SectionModuleType, SectionPlaceHolder and PlaceHolderId.
        /// </summary>
        public AdminModuleType AdminModuleType
        {
            get { return SectionModuleType; }
            set { SectionModuleType = value; }
        }

        public AdminPlaceHolder AdminPlaceHolder
        {
            get { return SectionPlaceHolder; }
            set { SectionPlaceHolder = value; }
        }

        public int PlaceHolder
        {
            get { return PlaceHolderId; }
            set { PlaceHolderId = value; }
        }

        public static List<AdminSection> ListByPageNoCache(int pageId)
        {
            return ListByPage(pageId);
        }
    }
}
