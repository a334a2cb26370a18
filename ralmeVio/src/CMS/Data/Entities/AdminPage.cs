/*
 * Maps the AdminPage table and looks up a site's administration pages, either by id into an
 * AdminPageModel, by alias through an alias table built on each call, or as lists. The
 * associations load the page's layout and its sections when they are read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A page of a site's administration, reached as /administration/{PageAlias}.
    /// </summary>
    [Table(Name = "AdminPage")]
    public partial class AdminPage : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<AdminTemplate> _AdminTemplate;
        private EntitySet<AdminSection> _AdminSections = new EntitySet<AdminSection>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public string PageAlias { get; set; }

        [Column]
        public int TemplateId { get; set; }

        [Column]
        public string Title { get; set; }

        [Column]
        public PageVersion PageVersion { get; set; }

        [Association(Storage = "_AdminTemplate", ThisKey = "TemplateId", OtherKey = "Id", IsForeignKey = true)]
        public AdminTemplate AdminTemplate
        {
            get { return _AdminTemplate.Entity; }
            // Setting a layout also copies its Id into TemplateId; setting null leaves TemplateId
            // as it was.
            set { _AdminTemplate.Entity = value; if (value != null) TemplateId = value.Id; }
        }

        /// <summary>
        /// The site's administration page with that id, or null.
        /// </summary>
        public static AdminPageModel Get(int pageId, int siteId)
        {
            // The site is part of the filter, so an id that belongs to another site gives null,
            // just as a missing id does.
            var page = Factory<DataCMSDataContext>.GetTable<AdminPage>().FirstOrDefault(p => p.Id == pageId && p.SiteId == siteId);
            if (page == null)
                return null;
            // Reading AdminTemplate here loads the layout through the TemplateId association, so
            // the model carries the whole template rather than only its id.
            return new AdminPageModel { PageId = page.Id, TemplateId = page.TemplateId, Title = page.Title, PageVersion = page.PageVersion, PageTemplate = page.AdminTemplate };
        }

        /// <summary>
        /// The id of the site's administration page with that alias (in any case), or -1.
        /// </summary>
        public static int GetIdByPageAlias(string pageAlias, int siteId)
        {
            // A null alias is looked up as "", which never matches because pages without an alias
            // are left out. A missing key makes the Hashtable return null, which becomes -1. For
            // example, "default.aspx" is looked up as "DEFAULT.ASPX".
            var id = AdminPagesAlias(siteId)[(pageAlias ?? "").ToUpper()];
            return id != null ? (int)id : -1;
        }

        /// <summary>
        /// The site's administration page ids by upper-case alias ("DEFAULT.ASPX" is the start page).
        /// </summary>
        public static Hashtable AdminPagesAlias(int siteId)
        {
            var aliases = new Hashtable();
            // The table is read again on every call. If two aliases differ only in case, the page
            // read last overwrites the other.
            foreach (var page in Factory<DataCMSDataContext>.GetTable<AdminPage>().Where(p => p.SiteId == siteId && !string.IsNullOrEmpty(p.PageAlias)))
                aliases[page.PageAlias.ToUpper()] = page.Id;
            return aliases;
        }

        [Column] public int? ParentPageId { get; set; }
        [Column] public int Position { get; set; }
        [Column] public string ShortDescription { get; set; }

        [Association(Storage = "_AdminSections", ThisKey = "Id", OtherKey = "PageId")]
        public EntitySet<AdminSection> AdminSections
        {
            get { return _AdminSections; }
            // Assign replaces the set's contents with the given sections and keeps the same
            // EntitySet instance.
            set { _AdminSections.Assign(value); }
        }

        public static List<AdminPage> ListBySite(int siteId)
        {
            return Factory<DataCMSDataContext>.GetEntities<AdminPage>(p => p.SiteId == siteId);
        }

        public static List<AdminPage> ListBySiteNoCache(int siteId)
        {
            // This runs the same query as ListBySite.
            return ListBySite(siteId);
        }

        public static IQueryable<AdminPage> GetAdminPages()
        {
            // The query has not run yet, so callers can still filter it before it reaches the
            // store.
            return Factory<DataCMSDataContext>.GetTable<AdminPage>();
        }
    }
}
