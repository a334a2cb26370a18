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
            var enhanced = Factory<calviNoDataContext>.GetTable<EnhancedListing>().FirstOrDefault(e => e.ListingId == listing.Id && e.SiteId == siteId);
            if (enhanced == null && listing.Id == 0)
                enhanced = listing.EnhancedListings.FirstOrDefault(e => e.SiteId == siteId);
            if (enhanced == null)
            {
                // A listing's first enhanced data for the site: stored with the listing when it is saved.
                enhanced = new EnhancedListing { ListingId = listing.Id, SiteId = siteId };
                listing.EnhancedListings.Add(enhanced);
            }
            return enhanced;
        }
    }
}
