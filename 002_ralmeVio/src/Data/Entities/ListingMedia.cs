using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A media item of a listing, in the listing's order.
    /// </summary>
    [Table(Name = "ListingMedia")]
    public partial class ListingMedia : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Listing> _Listing;
        private EntityRef<Media> _Media;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ListingId { get; set; }

        [Column]
        public int MediaId { get; set; }

        [Column]
        public int ListingMediaOrder { get; set; }

        [Column]
        public bool? ShowOnline { get; set; }

        [Association(Storage = "_Listing", ThisKey = "ListingId", OtherKey = "Id", IsForeignKey = true)]
        public Listing Listing
        {
            get { return _Listing.Entity; }
            set { _Listing.Entity = value; if (value != null) ListingId = value.Id; }
        }

        [Association(Storage = "_Media", ThisKey = "MediaId", OtherKey = "Id", IsForeignKey = true)]
        public Media Media
        {
            get { return _Media.Entity; }
            set { _Media.Entity = value; if (value != null) MediaId = value.Id; }
        }

        /// <summary>
        /// The media of a listing that are shown online, in their order.
        /// </summary>
        public static List<ListingMedia> GetListingMediaList(int listingId)
        {
            return Factory<calviNoDataContext>.GetTable<ListingMedia>()
                .Where(lm => lm.ListingId == listingId && lm.ShowOnline != false && lm.Media != null)
                .OrderBy(lm => lm.ListingMediaOrder)
                .ToList();
        }

        public static List<ListingMedia> GetListingMediaList(int listingId, MediaType mediaType)
        {
            return GetListingMediaList(listingId).Where(lm => lm.Media.MediaType == mediaType).ToList();
        }
    }
}
