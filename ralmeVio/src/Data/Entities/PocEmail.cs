/*
 * Maps one PocEmail row: an address string stored directly, not through an Email row, linked to a
 * point of contact by ListingPocId.
 */
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// An address a point of contact is reached at.
    /// </summary>
    [Table(Name = "PocEmail")]
    public partial class PocEmail : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ListingPocId { get; set; }

        [Column]
        public string EmailAddress { get; set; }

        /// <summary>
        /// Nullable, so a row may carry no type.
        /// </summary>
        [Column]
        public EmailType? EmailType { get; set; }
    }
}
