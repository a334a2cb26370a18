/*
 * Records that a listing is kept off a portal as one (ListingId, PortalId) row; the row's
 * existence is the exception itself. IsListingException tests whether that row exists, and
 * ChangeException adds it or removes it.
 */
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS
{
    /// <summary>
    /// A listing kept off an advertising portal.
    /// </summary>
    [Table(Name = "ListingException")]
    public partial class ListingException : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ListingId { get; set; }

        [Column]
        public int PortalId { get; set; }

        public static bool IsListingException(int listingId, int portalId)
        {
            return Factory<DataCMSDataContext>.GetTable<ListingException>().Any(e => e.ListingId == listingId && e.PortalId == portalId);
        }

        /// <summary>
        /// Keeps the listing off the portal (isException) or lets it on again.
        /// </summary>
        public static void ChangeException(int listingId, int portalId, bool isException)
        {
            var exception = Factory<DataCMSDataContext>.GetTable<ListingException>().FirstOrDefault(e => e.ListingId == listingId && e.PortalId == portalId);
            // Acts only when the stored state differs from the one asked for, so calling (5, 2,
            // true) twice saves a single row, and removing an exception that has no row does
            // nothing.
            if (isException && exception == null)
                new ListingException { ListingId = listingId, PortalId = portalId }.Save();
            else if (!isException && exception != null)
                exception.Delete();
        }
    }
}
