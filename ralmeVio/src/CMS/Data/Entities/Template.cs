/*
 * Maps the Template table: its columns, its place-holder set joined on TemplateId, and a reference
 * to the owning site through SiteId. The static helpers list the templates of one site or of all
 * sites, load one by id, and save one. TemplatePlaceHolders is a read-only second name for the
 * same PlaceHolders set.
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
    /// A master page a site's pages can use: BasePath is its virtual path, PlaceHolders the content areas it has.
    /// </summary>
    [Table(Name = "Template")]
    public partial class Template : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntitySet<PlaceHolder> _PlaceHolders = new EntitySet<PlaceHolder>();
        private EntityRef<Site> _Site;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// Nullable, so a template may belong to no site; GetSiteTemplates compares it with a plain
        /// int, and a row whose SiteId is null matches no siteId.
        /// </summary>
        [Column]
        public int? SiteId { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string BasePath { get; set; }

        [Association(Storage = "_PlaceHolders", ThisKey = "Id", OtherKey = "TemplateId")]
        public EntitySet<PlaceHolder> PlaceHolders
        {
            get { return _PlaceHolders; }
            // Assign fills the existing tracked set rather than replacing the field.
            set { _PlaceHolders.Assign(value); }
        }

        public static List<Template> GetSiteTemplates(int siteId)
        {
            return Factory<DataCMSDataContext>.GetEntities<Template>(t => t.SiteId == siteId);
        }

        [Column] public DateTime InsertTimeStamp { get; set; }
        [Column] public DateTime UpdateTimeStamp { get; set; }

        [Association(Storage = "_Site", ThisKey = "SiteId", OtherKey = "Id", IsForeignKey = true)]
        public Site Site
        {
            get { return _Site.Entity; }
            // Setting a site copies its Id into SiteId; setting null clears the reference but
            // keeps the old SiteId.
            set { _Site.Entity = value; if (value != null) SiteId = value.Id; }
        }

        /// <summary>
        /// The generator's name for PlaceHolders.
        /// </summary>
        public EntitySet<PlaceHolder> TemplatePlaceHolders
        {
            get { return PlaceHolders; }
        }

        public static List<Template> AllTemplate()
        {
            return Factory<DataCMSDataContext>.GetTable<Template>().ToList();
        }

        public static List<Template> GetTemplates()
        {
            // Gives the same list as AllTemplate: every template of every site, with no filter.
            return AllTemplate();
        }

        public static Template GetTemplateByIdNoCache(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<Template, int>(id);
        }

        public static void Save(Template template)
        {
            template.Save();
        }
    }
}
