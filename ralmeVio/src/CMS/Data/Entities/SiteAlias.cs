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
    /// An address a site answers to ("http://host[:port][/app]"), with what that address changes: its default
    /// page, extra route values, its own scripts and styles, or the property website it shows.
    /// </summary>
    [Table(Name = "SiteAlias")]
    public partial class SiteAlias : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<PropertyWebsite> _PropertyWebsite;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public string Url { get; set; }

        /// <summary>
        /// The query text ("&amp;PageId=n") FromSeoUrl appends when the path names no page.
        /// </summary>
        [Column]
        public string DefaultPage { get; set; }

        [Column] public string FacebookKey { get; set; }

        /// <summary>
        /// Query text ("&amp;Key=Value...") FromSeoUrl appends to every address of this alias.
        /// </summary>
        [Column]
        public string RouteValues { get; set; }

        [Column]
        public string JsFiles { get; set; }

        [Column]
        public string PageCssFiles { get; set; }

        [Column]
        public string PopupCssFiles { get; set; }

        [Column(IsVersion = true)]
        public Binary LastUpdated { get; set; }

        [Column]
        public int? PropertyWebsiteId { get; set; }

        [Association(Storage = "_PropertyWebsite", ThisKey = "PropertyWebsiteId", OtherKey = "Id", IsForeignKey = true)]
        public PropertyWebsite PropertyWebsite
        {
            get { return _PropertyWebsite.Entity; }
            set { _PropertyWebsite.Entity = value; if (value != null) PropertyWebsiteId = value.Id; }
        }

        /// <summary>
        /// The address in the form RewriterUrlUtil.GetFullBasePath().ToUpper() compares with: upper case, no
        /// trailing slash.
        /// </summary>
        private string Key
        {
            get { return (Url ?? "").TrimEnd('/').ToUpper(); }
        }

        public static SiteAlias GetSitesAliasByID(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<SiteAlias, int>(id);
        }

        /// <summary>
        /// Every alias as (address key, (alias id, site id)).
        /// </summary>
        public static List<KeyValuePair<string, KeyValuePair<int, int>>> SitesAliasCollection()
        {
            return Factory<DataCMSDataContext>.GetTable<SiteAlias>().ToList()
                .Select(a => new KeyValuePair<string, KeyValuePair<int, int>>(a.Key, new KeyValuePair<int, int>(a.Id, a.SiteId)))
                .ToList();
        }

        /// <summary>
        /// Every alias by its address key; an address no alias has gives null.
        /// </summary>
        public static Hashtable SitesAliasObjectsCollection()
        {
            var aliases = new Hashtable();
            foreach (var alias in Factory<DataCMSDataContext>.GetTable<SiteAlias>())
                aliases[alias.Key] = alias;
            return aliases;
        }

        [Column] public DateTime InsertTimeStamp { get; set; }
        [Column] public DateTime UpdateTimeStamp { get; set; }

        public static List<SiteAlias> List(int siteId)
        {
            return Factory<DataCMSDataContext>.GetEntities<SiteAlias>(a => a.SiteId == siteId);
        }

        public static SiteAlias GetSiteAliasBySiteIdAndUrl(int siteId, string url)
        {
            return Factory<DataCMSDataContext>.GetTable<SiteAlias>().FirstOrDefault(a => a.SiteId == siteId && a.Url == url);
        }

        public static void Save(SiteAlias siteAlias)
        {
            siteAlias.Save();
        }
    }
}
