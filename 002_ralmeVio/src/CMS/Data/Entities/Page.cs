using System;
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
    /// A page of a site: reached by its alias (the SEO path), drawn with its template (master page) and theme, and
    /// made of sections.
    /// </summary>
    [Table(Name = "Page")]
    public partial class Page : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<Site> _Site;
        private EntityRef<Template> _PageTemplate;
        private EntitySet<Section> _PageSections = new EntitySet<Section>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public string PageAlias { get; set; }

        [Column]
        public PageType PageType { get; set; }

        [Column]
        public string Title { get; set; }

        [Column]
        public string Theme { get; set; }

        [Column]
        public int? TemplateId { get; set; }

        [Column]
        public DateTime UpdateTimeStamp { get; set; }

        [Association(Storage = "_Site", ThisKey = "SiteId", OtherKey = "Id", IsForeignKey = true)]
        public Site Site
        {
            get { return _Site.Entity; }
            set { _Site.Entity = value; if (value != null) SiteId = value.Id; }
        }

        [Association(Storage = "_PageTemplate", ThisKey = "TemplateId", OtherKey = "Id", IsForeignKey = true)]
        public Template PageTemplate
        {
            get { return _PageTemplate.Entity; }
            set { _PageTemplate.Entity = value; if (value != null) TemplateId = value.Id; }
        }

        [Association(Storage = "_PageSections", ThisKey = "Id", OtherKey = "PageId")]
        public EntitySet<Section> PageSections
        {
            get { return _PageSections; }
            set { _PageSections.Assign(value); }
        }

        public static Page GetPageById(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<Page, int>(id);
        }

        public static Page GetPageByType(int siteId, PageType pageType)
        {
            return Factory<DataCMSDataContext>.GetTable<Page>().FirstOrDefault(p => p.SiteId == siteId && p.PageType == pageType);
        }

        public static List<Page> GetPagesByType(PageType pageType)
        {
            return Factory<DataCMSDataContext>.GetEntities<Page>(p => p.PageType == pageType);
        }

        /// <summary>
        /// The site's page ids by upper-case alias (FromSeoUrl looks aliases up in upper case).
        /// </summary>
        public static Hashtable PagesAlias(int siteId)
        {
            var aliases = new Hashtable();
            foreach (var page in Factory<DataCMSDataContext>.GetTable<Page>().Where(p => p.SiteId == siteId && !string.IsNullOrEmpty(p.PageAlias)))
                aliases[page.PageAlias.ToUpper()] = page.Id;
            return aliases;
        }

        /// <summary>
        /// The site's page ids by alias as written (ToSeoUrl writes the alias of a page id).
        /// </summary>
        public static Dictionary<string, int> DictionaryPagesAlias(int siteId)
        {
            var aliases = new Dictionary<string, int>();
            foreach (var page in Factory<DataCMSDataContext>.GetTable<Page>().Where(p => p.SiteId == siteId && !string.IsNullOrEmpty(p.PageAlias)))
                aliases[page.PageAlias] = page.Id;
            return aliases;
        }

        /// <summary>
        /// The site's pages as (page type, page id); a type may have several pages.
        /// </summary>
        public static List<KeyValuePair<PageType, int>> DictionaryPagesTypes(int siteId)
        {
            return Factory<DataCMSDataContext>.GetTable<Page>().Where(p => p.SiteId == siteId)
                .Select(p => new KeyValuePair<PageType, int>(p.PageType, p.Id)).ToList();
        }
    }
}
