using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A development (a building or community) a site presents; its Alias is the folder of its SEO address, which
    /// leads to the site's development page with DevelopmentSiteId.
    /// </summary>
    [Table(Name = "DevelopmentSite")]
    public partial class DevelopmentSite : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public string Alias { get; set; }

        /// <summary>
        /// The criteria text that selects the development's listings.
        /// </summary>
        [Column]
        public string Criteria { get; set; }

        /// <summary>
        /// A listing page's criteria narrowed to the listings of the site's development (joined as ListingPage joins
        /// criteria, "(AAndB)"); unchanged when the site has no such development or it names no criteria. The
        /// development's listings are the same on listing pages of every type.
        /// </summary>
        public static string UpdateWebsiteListingCriteria(int developmentSiteId, int siteId, int pageType, string criteria)
        {
            var development = Factory<DataCMSDataContext>.GetTable<DevelopmentSite>().FirstOrDefault(d => d.Id == developmentSiteId && d.SiteId == siteId);
            if (development == null || string.IsNullOrEmpty(development.Criteria))
                return criteria;
            return string.IsNullOrEmpty(criteria) ? development.Criteria : '(' + criteria + "And" + development.Criteria + ')';
        }

        /// <summary>
        /// The ids of the sites that have developments.
        /// </summary>
        public static List<int> ListSites()
        {
            return Factory<DataCMSDataContext>.GetTable<DevelopmentSite>().Select(d => d.SiteId).Distinct().ToList();
        }

        /// <summary>
        /// Every development with an alias, for the rewrite rules.
        /// </summary>
        public static List<DevelopmentSiteModel> ListForRewrite()
        {
            return Factory<DataCMSDataContext>.GetTable<DevelopmentSite>()
                .Where(d => !string.IsNullOrEmpty(d.Alias))
                .Select(d => new DevelopmentSiteModel { Id = d.Id, SiteId = d.SiteId, Alias = d.Alias })
                .ToList();
        }
    }
}
