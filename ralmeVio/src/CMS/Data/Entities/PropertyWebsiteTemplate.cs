/*
 * Maps a PropertyWebsiteTemplate row, which holds three theme strings and up to three Template
 * links: the main template link is required, while the home and popup links are nullable. Each
 * association property reads its EntityRef field and, when given a template, copies that
 * template's Id into the matching key column. Get loads one design by its primary key through the
 * CMS data context factory.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A design for property websites (previewed with ?PreviewTemplateId=): the theme and template of its pages,
    /// with variants for the home page and for popups.
    /// </summary>
    [Table(Name = "PropertyWebsiteTemplate")]
    public partial class PropertyWebsiteTemplate : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<Template> _Template;
        private EntityRef<Template> _HomeTemplate;
        private EntityRef<Template> _PopupTemplate;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Theme { get; set; }

        [Column]
        public string HomeTheme { get; set; }

        [Column]
        public string PopupTheme { get; set; }

        /// <summary>
        /// Not nullable, unlike HomeTemplateId and PopupTemplateId, so every stored design carries
        /// a main template id.
        /// </summary>
        [Column]
        public int TemplateId { get; set; }

        [Column]
        public int? HomeTemplateId { get; set; }

        [Column]
        public int? PopupTemplateId { get; set; }

        [Association(Storage = "_Template", ThisKey = "TemplateId", OtherKey = "Id", IsForeignKey = true)]
        public Template Template
        {
            get { return _Template.Entity; }
            set { _Template.Entity = value; if (value != null) TemplateId = value.Id; }
        }

        [Association(Storage = "_HomeTemplate", ThisKey = "HomeTemplateId", OtherKey = "Id", IsForeignKey = true)]
        public Template HomeTemplate
        {
            get { return _HomeTemplate.Entity; }
            // As in the other two setters, assigning null leaves HomeTemplateId unchanged rather
            // than clearing it.
            set { _HomeTemplate.Entity = value; if (value != null) HomeTemplateId = value.Id; }
        }

        [Association(Storage = "_PopupTemplate", ThisKey = "PopupTemplateId", OtherKey = "Id", IsForeignKey = true)]
        public Template PopupTemplate
        {
            get { return _PopupTemplate.Entity; }
            set { _PopupTemplate.Entity = value; if (value != null) PopupTemplateId = value.Id; }
        }

        public static PropertyWebsiteTemplate Get(int id)
        {
            // The int key type matches the IIdentifier<int> that the class declares.
            return Factory<DataCMSDataContext>.GetEntity<PropertyWebsiteTemplate, int>(id);
        }
    }
}
