using System;
using System.Linq;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Tells whether a listing matches a site's criteria text (e.g. the site's own listings, "AdminEditListings").
    /// </summary>
    public static class ListingExtenssions
    {
        /// <summary>
        /// Whether the listing matches; whenEmpty is the answer when the site sets no criteria. siteId names the
        /// site whose criteria these are.
        /// </summary>
        public static bool EvaluateListing(string criteria, object listing, Type type, bool whenEmpty, int siteId)
        {
            return criteria.Evaluate(listing, type, whenEmpty);
        }

        public static bool EvaluateListing<T>(string criteria, T listing, bool whenEmpty, int siteId)
        {
            return EvaluateListing(criteria, listing, typeof(T), whenEmpty, siteId);
        }

        /// <summary>
        /// The listings matching a site's criteria text; with no text, all of them.
        /// </summary>
        public static IQueryable<Listing> AddListingCriteriaTree(this IQueryable<Listing> listings, string criteria, int siteId)
        {
            return listings.AddCriteriaTree(criteria, true);
        }
    }
}
