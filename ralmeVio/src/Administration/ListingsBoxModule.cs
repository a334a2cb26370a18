/*
 * Provides listing queries for box modules, each narrowing the one before. AllListings filters a
 * cached listing query by the site's AdminViewListings criteria, and WebsiteListings adds the
 * AdminEditListings criteria on top. MLSListings and OpenHouseListings build on these two.
 */
namespace ralmeVio.Administration
{
    using System;
    using System.Web.UI.WebControls;
    using DataCore;
    using System.Linq;
    using ralmeVio.CMS.Data.Entities;
    using ralmeVio.CMS;
    using ralmeVio.Data.Entities;

    public abstract class ListingsBoxModule : BoxModule
    {
        /// <summary>
        /// Set on the first read of AllListings and reused afterwards; the site criteria are never
        /// stored in it.
        /// </summary>
        private IQueryable<Listing> listings;

        protected IQueryable<ralmeVio.Data.Entities.Listing> AllListings
        {
            get
            {
                if (listings == null)
                { listings = Factory<Data.DataContext.calviNoDataContext>.GetEntities<Data.Entities.Listing>(null).AsQueryable(); }

                // The criteria tree is added on every read, so the cached query itself stays
                // unfiltered.
                return listings.AddListingCriteriaTree(Setting.SiteSettings(SiteId).Key("AdminViewListings"), SiteId);
            }
        }
        protected IQueryable<ralmeVio.Data.Entities.Listing> MLSListings { get { return AllListings.Where(l => l.ListingType == ralmeVio.Data.ListingType.MLSSister); } }

        /// <summary>
        /// Listing that will be shown online.
        /// </summary>
        /// <value>
        /// The web site listings.
        /// </value>
        protected IQueryable<ralmeVio.Data.Entities.Listing> WebsiteListings 
        { 
            get 
            {
                // A listing must match both the view criteria and the edit criteria to appear
                // here.
                return AllListings.AddListingCriteriaTree(Setting.SiteSettings(SiteId).Key("AdminEditListings"), SiteId);
            } 
        }

        /// <summary>
        /// Gets the open house listings.
        /// </summary>
        /// <value>
        /// The open house listings.
        /// </value>
        protected IQueryable<Data.Entities.Listing> OpenHouseListings
        {
            get
            {
                // Unions three event windows: no start date and ending within the next 30 days; no
                // end date and started within the last 30 days; or started before now and ending
                // after now. For example, an event with no start date that ends in 10 days matches
                // the first window. Union drops listings that match more than one window.
                return (from l in WebsiteListings where (from ll in l.ListingEvents where ll.Event.EndDate > DateTime.Now select ll)
                                                            .Where(le => le.Event.EndDate < DateTime.Now.AddDays(30)).Where(li => li.Event.StartDate == null).Count() > 0 select l)
                       .Union(from a in WebsiteListings where (from b in a.ListingEvents where b.Event.StartDate > DateTime.Now.AddDays(-30) select b)
                                                            .Where(bb => bb.Event.StartDate < DateTime.Now).Where(c => c.Event.EndDate == null).Count() > 0 select a)
                       .Union(from d in WebsiteListings where (from e in d.ListingEvents where e.Event.StartDate < DateTime.Now select e)
                                                                .Where(f => f.Event.EndDate > DateTime.Now).Count() > 0 select d);
            }
        }
    }
}
