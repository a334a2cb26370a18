using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A site's own presentation of a listing (its web id).
    /// </summary>
    [Table(Name = "EnhancedListing")]
    public partial class EnhancedListing : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ListingId { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public string WebId { get; set; }

        public static EnhancedListing GetEnhancedListingBySiteId(Listing listing, int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<EnhancedListing>().FirstOrDefault(e => e.ListingId == listing.Id && e.SiteId == siteId);
        }
    }
}
