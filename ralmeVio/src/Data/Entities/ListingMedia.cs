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
    public partial class ListingMedia : Entity<calviNoDataContext>, IIdentifier<long>
    {
        private EntityRef<Listing> _Listing;
        private EntityRef<Media> _Media;

        /// <summary>
        /// A long, as the listing pictures' editor keeps it.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public long Id { get; set; }

        [Column]
        public int ListingId { get; set; }

        [Column]
        public int MediaId { get; set; }

        [Column]
        public int? ListingMediaOrder { get; set; }

        [Column]
        public bool ShowOnline { get; set; }

        [Association(Storage = "_Listing", ThisKey = "ListingId", OtherKey = "Id", IsForeignKey = true)]
        public Listing Listing
        {
            get { return _Listing.Entity; }
            set { _Listing.Entity = value; if (value != null) { ListingId = value.Id; if (!value.ListingMedias.Contains(this)) value.ListingMedias.Add(this); } }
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

        public static ListingMedia GetListingMediaByMediaID(long id)
        {
            return Factory<calviNoDataContext>.GetTable<ListingMedia>().FirstOrDefault(lm => lm.Id == id);
        }

        /// <summary>
        /// The listing medium, read as it is stored (the flag asks for a copy the caller does not track;
        /// the store's session gives the tracked one either way).
        /// </summary>
        public static ListingMedia GetListingMediaByMediaID(long id, bool tracked)
        {
            return GetListingMediaByMediaID(id);
        }

        /// <summary>
        /// Stores a new caption of the listing medium's picture.
        /// </summary>
        public static void UpdateDescription(string description, long id)
        {
            var listingMedia = GetListingMediaByMediaID(id);
            if (listingMedia == null || listingMedia.Media == null)
                return;
            listingMedia.Media.MediaDescription = description;
            Factory<calviNoDataContext>.SubmitChanges();
        }

        /// <summary>
        /// Stores a new place of the listing medium in the listing's order.
        /// </summary>
        public static void UpdateWeight(int weight, long id)
        {
            var listingMedia = GetListingMediaByMediaID(id);
            if (listingMedia == null)
                return;
            listingMedia.ListingMediaOrder = weight;
            Factory<calviNoDataContext>.SubmitChanges();
        }
    }
}
