/*
 * Maps the Site table with LINQ to SQL attributes: columns are auto-properties, and the
 * associations to pages, aliases, settings and the default page keep their data in the EntitySet
 * and EntityRef fields that the Association attributes name. The static helpers read sites through
 * Factory<DataCMSDataContext> and store one through the entity's own Save. Pages and DefaultPage
 * read and write straight through SitePages and DefaultSitePage, so each pair of names shares one
 * storage field.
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
    /// A website of the platform: its pages, the host names it answers to and its default page.
    /// </summary>
    [Table(Name = "Site")]
    public partial class Site : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        /// <summary>
        /// The Association attributes below name these fields as their Storage, so LINQ to SQL
        /// fills and reads them by these names; renaming a field without its attribute breaks the
        /// mapping.
        /// </summary>
        private EntitySet<Page> _SitePages = new EntitySet<Page>();
        private EntitySet<SiteAlias> _SiteAlias = new EntitySet<SiteAlias>();
        private EntityRef<Page> _DefaultSitePage;
        private EntitySet<Setting> _Settings = new EntitySet<Setting>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string HomeUrl { get; set; }

        [Column]
        public string WebMasterEmail { get; set; }

        /// <summary>
        /// Nullable because a site may have no default page; this is the foreign key that
        /// DefaultSitePage follows.
        /// </summary>
        [Column]
        public int? DefaultPageId { get; set; }

        [Column]
        public bool IsEnabled { get; set; }

        [Column] public bool EnableAdvertising { get; set; }

        [Column]
        public bool IsSuspended { get; set; }

        [Column]
        public bool? MobileSiteEnabled { get; set; }

        [Column]
        public string MobileSiteURL { get; set; }

        [Association(Storage = "_SitePages", ThisKey = "Id", OtherKey = "SiteId")]
        public EntitySet<Page> SitePages
        {
            get { return _SitePages; }
            // Assign copies the given items into the existing set instead of replacing the field,
            // so the set that LINQ to SQL tracks stays the same object.
            set { _SitePages.Assign(value); }
        }

        [Association(Storage = "_SiteAlias", ThisKey = "Id", OtherKey = "SiteId")]
        public EntitySet<SiteAlias> SiteAlias
        {
            get { return _SiteAlias; }
            set { _SiteAlias.Assign(value); }
        }

        [Association(Storage = "_DefaultSitePage", ThisKey = "DefaultPageId", OtherKey = "Id", IsForeignKey = true)]
        public Page DefaultSitePage
        {
            get { return _DefaultSitePage.Entity; }
            // Setting a page also copies its Id into the key, so the page with Id 7 gives
            // DefaultPageId 7; setting null clears the reference but leaves DefaultPageId as it
            // was.
            set { _DefaultSitePage.Entity = value; if (value != null) DefaultPageId = value.Id; }
        }

        public static Site GetSiteById(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<Site, int>(id);
        }

        /// <summary>
        /// The site as stored now; the store keeps no cache across requests, so this is GetSiteById.
        /// </summary>
        public static Site GetSiteByIdNoCache(int id)
        {
            return GetSiteById(id);
        }

        [Column] public string Description { get; set; }
        [Column] public int TemplateId { get; set; }
        [Column] public DateTime InsertTimeStamp { get; set; }
        [Column] public DateTime UpdateTimeStamp { get; set; }
        [Column] public string BlogUrl { get; set; }
        [Column] public string FacebookUrl { get; set; }
        [Column] public string TwitterUrl { get; set; }
        [Column] public string YouTubeUrl { get; set; }
        [Column] public string MobileSiteTheme { get; set; }
        [Column] public bool HideFromLinksPage { get; set; }

        [Association(Storage = "_Settings", ThisKey = "Id", OtherKey = "SiteId")]
        public EntitySet<Setting> Settings
        {
            get { return _Settings; }
            set { _Settings.Assign(value); }
        }

        /// <summary>
        /// The generator's names for SitePages and DefaultSitePage.
        /// </summary>
        public EntitySet<Page> Pages
        {
            // Passes through SitePages, so a set written here also goes through Assign.
            get { return SitePages; }
            set { SitePages = value; }
        }

        public Page DefaultPage
        {
            get { return DefaultSitePage; }
            set { DefaultSitePage = value; }
        }

        public static List<Site> BindSites()
        {
            // The sort runs in the query, then ToList runs it at once, giving all sites ordered by
            // Name.
            return Factory<DataCMSDataContext>.GetTable<Site>().OrderBy(s => s.Name).ToList();
        }

        public static IQueryable<Site> GetQueryableSites()
        {
            // Gives the table itself, not yet run, so callers can add filters and paging that
            // execute in the database.
            return Factory<DataCMSDataContext>.GetTable<Site>();
        }

        public static void SaveSiteForGenerator(Site site)
        {
            site.Save();
        }
    }
}
