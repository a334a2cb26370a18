/*
 * Maps the Page table and links each page to its Site, to its Template through the nullable
 * TemplateId, and to its Section rows through PageId. Static readers fetch one page by id or by
 * site and PageType, list pages by type or by site, and build alias lookups in two shapes:
 * upper-cased keys in a Hashtable and as-written keys in a Dictionary. Deletion removes the
 * sections one by one before the page itself. Template and Sections are second names for
 * PageTemplate and PageSections.
 */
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
            // Assigning a template writes its Id to TemplateId. Assigning null clears the
            // reference but keeps TemplateId, so the Template getter can still load the template
            // by id.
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
            // Several pages of one site can share a PageType. This returns the first one the
            // database yields, or null if there is none.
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
            // Pages with a null or empty alias are skipped. Aliases that differ only in case fall
            // onto one key, and the page read last wins: "Home" (id 3) and "HOME" (id 7) leave a
            // single HOME entry holding whichever id came later.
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
            // Returns a list of pairs rather than a dictionary, because a PageType that repeats on
            // a site would collide as a key.
            return Factory<DataCMSDataContext>.GetTable<Page>().Where(p => p.SiteId == siteId)
                .Select(p => new KeyValuePair<PageType, int>(p.PageType, p.Id)).ToList();
        }

        [Column] public ContentPageType ContentPageType { get; set; }
        [Column] public int Position { get; set; }
        [Column] public string ShortDescription { get; set; }
        [Column] public bool? ShowInSitemap { get; set; }
        [Column] public int? PageGroupId { get; set; }
        [Column] public bool? ShowOnGroup { get; set; }
        [Column] public DateTime? InsertTimeStamp { get; set; }
        [Column] public string Content { get; set; }
        [Column] public bool IsIncludedInMenu { get; set; }
        [Column] public bool HideInAllPropertyInformation { get; set; }
        [Column] public int? PostOrder { get; set; }
        [Column] public bool EnableSocialSharing { get; set; }
        [Column] public string Url { get; set; }
        [Column] public bool OnlyDisplayPopup { get; set; }
        [Column] public int? PopupTimeout { get; set; }
        [Column] public bool CreditsCreateCollection { get; set; }
        [Column] public string ShortTitle { get; set; }
        [Column] public string KeyWords { get; set; }
        [Column] public string MetaDescription { get; set; }
        [Column] public bool HideInPrintAndMail { get; set; }
        [Column] public bool HideInFavoriteList { get; set; }
        [Column] public bool OpenInNewWindow { get; set; }
        [Column] public bool HideInLeftMenu { get; set; }
        [Column] public bool HideInRightMenu { get; set; }
        [Column] public bool HideInFooterMenu { get; set; }
        [Column] public bool RobotsNoFollow { get; set; }
        [Column] public bool RobotsNoIndex { get; set; }
        [Column] public bool HideInAggregateSites { get; set; }

        /// <summary>
        /// The generator's names for PageTemplate and PageSections. A page the session has just inserted has no
        /// PageTemplate loaded: its template is then found by TemplateId.
        /// </summary>
        public Template Template
        {
            // If PageTemplate is loaded, it is returned as is. If it is not loaded and TemplateId
            // is 5, template 5 is read by GetTemplateByIdNoCache. If TemplateId is null, the
            // result is null. Here Template names the type, so the call goes to the static method
            // and not to this property.
            get { return PageTemplate ?? (TemplateId == null ? null : Template.GetTemplateByIdNoCache(TemplateId.Value)); }
            // Goes through PageTemplate, so a non-null value also updates TemplateId.
            set { PageTemplate = value; }
        }

        public EntitySet<Section> Sections
        {
            get { return PageSections; }
            set { PageSections = value; }
        }

        public static List<Page> GetPagesBySiteNoCache(int siteId)
        {
            return Factory<DataCMSDataContext>.GetEntities<Page>(p => p.SiteId == siteId);
        }

        public static Page GetPageByTypeNoCache(int siteId, PageType pageType)
        {
            // Runs the same query as GetPageByType.
            return GetPageByType(siteId, pageType);
        }

        public static void SavePageForGenerator(Page page)
        {
            // Delegates to the entity's own Save; nothing else happens here.
            page.Save();
        }

        /// <summary>
        /// Deletes the page with its sections and their settings.
        /// </summary>
        public static void DelPageById(int id)
        {
            var page = GetPageById(id);
            // An id with no matching page is ignored rather than reported.
            if (page == null)
                return;
            // ToList takes a snapshot, so the loop walks a fixed list rather than the live
            // association while sections are deleted. Sections go first, while the page their
            // PageId refers to still exists.
            foreach (var section in page.Sections.ToList())
                Section.DelSection(section.Id);
            page.Delete();
        }

        public static void DeletePage(string id)
        {
            // int.Parse throws on null, non-numeric or out-of-range text, so "12a" gives a
            // FormatException before anything is deleted.
            DelPageById(int.Parse(id));
        }
    }
}
