using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A website of its own for one listing, shown on the site aliases that name it, with its own theme and
    /// template and per-page overrides.
    /// </summary>
    [Table(Name = "PropertyWebsite")]
    public partial class PropertyWebsite : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<Template> _Template;
        private EntitySet<PropertyWebsiteOverride> _PropertyWebsiteOverrides = new EntitySet<PropertyWebsiteOverride>();
        private EntitySet<SiteAlias> _SiteAliases = new EntitySet<SiteAlias>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public int ListingId { get; set; }

        /// <summary>
        /// The listing's name (its MLS number) as the website's pages show it.
        /// </summary>
        [Column]
        public string ListingName { get; set; }

        /// <summary>
        /// Whether an agent's website (rather than the listing's own) shows the listing.
        /// </summary>
        [Column]
        public bool AgentWebsite { get; set; }

        [Column]
        public int? OwnerMemberId { get; set; }

        [Column]
        public bool Active { get; set; }

        [Column]
        public string MetaTitle { get; set; }

        [Column]
        public string MetaDescription { get; set; }

        [Column]
        public string MetaKeywords { get; set; }

        [Column]
        public string Theme { get; set; }

        public static PropertyWebsite Get(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<PropertyWebsite, int>(id);
        }

        /// <summary>
        /// The website of the listing on the site.
        /// </summary>
        public static PropertyWebsite Get(int listingId, int siteId)
        {
            return Factory<DataCMSDataContext>.GetTable<PropertyWebsite>().FirstOrDefault(w => w.ListingId == listingId && w.SiteId == siteId);
        }

        [Column]
        public int? TemplateId { get; set; }

        [Association(Storage = "_Template", ThisKey = "TemplateId", OtherKey = "Id", IsForeignKey = true)]
        public Template Template
        {
            get { return _Template.Entity; }
            set { _Template.Entity = value; if (value != null) TemplateId = value.Id; }
        }

        [Association(Storage = "_PropertyWebsiteOverrides", ThisKey = "Id", OtherKey = "PropertyWebsiteId")]
        public EntitySet<PropertyWebsiteOverride> PropertyWebsiteOverrides
        {
            get { return _PropertyWebsiteOverrides; }
            set { _PropertyWebsiteOverrides.Assign(value); }
        }

        [Association(Storage = "_SiteAliases", ThisKey = "Id", OtherKey = "PropertyWebsiteId")]
        public EntitySet<SiteAlias> SiteAliases
        {
            get { return _SiteAliases; }
            set { _SiteAliases.Assign(value); }
        }

        /// <summary>
        /// The property website a site alias shows, or null.
        /// </summary>
        public static PropertyWebsite GetBySiteAlias(int siteAliasId)
        {
            var alias = SiteAlias.GetSitesAliasByID(siteAliasId);
            return alias != null ? alias.PropertyWebsite : null;
        }

        /// <summary>
        /// The site's active property websites, by which listing links find a listing's own website.
        /// </summary>
        public static Websites CurrentPropertyWebsitesCached(int siteId)
        {
            var websites = new Websites();
            websites.AddRange(Factory<DataCMSDataContext>.GetTable<PropertyWebsite>().Where(w => w.SiteId == siteId && w.Active));
            return websites;
        }

        /// <summary>
        /// A site's property websites.
        /// </summary>
        public class Websites : List<PropertyWebsite>
        {
            /// <summary>
            /// The address of the listing's property website (its first alias), or null when it has none.
            /// </summary>
            public string GetURL(object listingId)
            {
                int id;
                if (listingId == null || !int.TryParse(listingId.ToString(), out id))
                    return null;
                var website = this.FirstOrDefault(w => w.ListingId == id);
                var alias = website != null ? website.SiteAliases.FirstOrDefault() : null;
                return alias != null ? alias.Url : null;
            }
        }
    }
}
