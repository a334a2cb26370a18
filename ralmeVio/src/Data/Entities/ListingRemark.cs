/*
 * Maps a LINQ to SQL row that ties a listing to a remark text, tagged with its RemarkType and an
 * optional SiteId. The Listing setter copies the listing's Id into ListingId and also adds this
 * row to the listing's ListingRemarks, so both sides agree after one assignment. The Remark setter
 * only copies the remark's Id.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A text of a listing, of one kind, for all sites or for one site.
    /// </summary>
    [Table(Name = "ListingRemark")]
    public partial class ListingRemark : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Listing> _Listing;
        private EntityRef<Remark> _Remark;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ListingId { get; set; }

        [Column]
        public int RemarkId { get; set; }

        [Column]
        public RemarkType RemarkType { get; set; }

        [Column]
        public int? SiteId { get; set; }

        [Association(Storage = "_Listing", ThisKey = "ListingId", OtherKey = "Id", IsForeignKey = true)]
        public Listing Listing
        {
            get { return _Listing.Entity; }
            // The Contains check keeps the row from being added twice when the same listing is
            // assigned again. Assigning null changes neither ListingId nor the listing's
            // collection.
            set { _Listing.Entity = value; if (value != null) { ListingId = value.Id; if (!value.ListingRemarks.Contains(this)) value.ListingRemarks.Add(this); } }
        }

        [Association(Storage = "_Remark", ThisKey = "RemarkId", OtherKey = "Id", IsForeignKey = true)]
        public Remark Remark
        {
            get { return _Remark.Entity; }
            set { _Remark.Entity = value; if (value != null) RemarkId = value.Id; }
        }
    }
}
