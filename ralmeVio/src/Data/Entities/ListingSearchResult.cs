using System;
using System.Linq;
using ralmeVio.Data;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A listing as the list and details templates show it for a site (a row of the listing searches): the values
    /// the templates read, flattened from the listing, with the listing itself.
    /// </summary>
    public class ListingSearchResult : IPriceModel
    {
        readonly int siteId;

        public ListingSearchResult(Listing listing, int siteId)
        {
            Listing = listing;
            this.siteId = siteId;
        }

        public Listing Listing { get; private set; }

        public int Id { get { return Listing.Id; } }
        public int ListingId { get { return Listing.Id; } }
        public string ListingName { get { return Listing.ListingName; } }
        public string ListingListingName { get { return Listing.ListingName; } }
        public ListingStatus Status { get { return Listing.Status; } }
        public ListingSource ListingListingSource { get { return Listing.ListingSource; } }
        public string ContactablePersons { get { return Listing.ContactablePersons ?? ""; } }

        /// <summary>
        /// Criteria field "AgentId" (the points of contact's expressions), as the listing answers it.
        /// </summary>
        public bool AgentId(string operand, string value) { return Listing.AgentId(operand, value); }

        public bool CallForPrice { get { return Listing.CallForPrice; } }
        public bool? ListingPricingHasPriceRange { get { return Listing.ListingPriceHasPriceRange; } }
        public decimal? ListingPricingListPrice { get { return Listing.ListingPricingListPrice; } }
        public decimal? ListingPricingPriceLow { get { return Listing.ListingPricingListPriceLow; } }
        public decimal? ListingPricingPriceHigh { get { return Listing.ListingPricingListPriceHigh; } }

        public string PropertyTypeName { get { return Listing.PropertyTypeName; } }
        public string PropertySubTypeName { get { return Listing.PropertySubTypeName; } }
        public int? ListingPropertyTotalBeds { get { return Listing.Beds; } }
        public decimal? ListingPropertyTotalBaths { get { return Listing.Baths; } }
        public int? FullBaths { get { return Listing.Property == null ? null : Listing.Property.FullBaths; } }
        public int? HalfBaths { get { return Listing.Property == null ? null : Listing.Property.HalfBaths; } }

        public string ListingPropertyAddress { get { return Listing.StreetAddress; } }
        public string ListingFullAddress { get { return Listing.FullAddress; } }
        public string ListingPropertyAddressFullAddress { get { return Listing.FullAddress; } }
        public string ListingPropertyAddressCity { get { return Listing.AddressPart("City"); } }
        public string ListingPropertyAddressStateOrProvince { get { return Listing.AddressPart("StateOrProvince"); } }
        public ListingStatus ListingStatus { get { return Listing.Status; } }

        /// <summary>
        /// The first day, last day and hours of the listing's next open house (the slideshows mark a listing with
        /// one within 30 days); null when it has none.
        /// </summary>
        public DateTime? OpenHouseStartDate { get { return Listing.UpcomingOpenHouses.Select(e => e.StartDate).FirstOrDefault(); } }
        public DateTime? OpenHouseEndDate { get { return Listing.UpcomingOpenHouses.Select(e => e.EndDate).FirstOrDefault(); } }
        public string OpenHouseHouseTime { get { return Listing.UpcomingOpenHouses.Select(e => e.Time).FirstOrDefault(); } }

        public DateTime? ListDateTime { get { return Listing.ListingDatesListDateTime; } }
        public DateTime? ExpListDateTime { get { return Listing.ListingDatesExpirationDateTime; } }

        /// <summary>
        /// The title text the site gave the listing, or empty (the templates then build one).
        /// </summary>
        public string Title { get { return Listing.RemarkText(RemarkType.TitleTag, siteId) ?? ""; } }

        public string Description { get { return Listing.RemarkText(RemarkType.ListingDescription, siteId) ?? ""; } }
        public string AdvertisingDescription { get { return Listing.RemarkText(RemarkType.AdvertisingData, siteId) ?? ""; } }

        /// <summary>
        /// The id of the main picture (the media id GetMedia.ashx serves), or empty.
        /// </summary>
        public string DefaultListingMediaImage
        {
            get
            {
                var picture = Listing.Pictures.FirstOrDefault();
                return picture == null ? "" : picture.Id.ToString();
            }
        }

        /// <summary>
        /// The address of the main picture, or empty.
        /// </summary>
        public string DefaultListingMedia
        {
            get { return Utils.GetMediaImage(this, "DefaultListingMediaImage") ?? ""; }
        }

        /// <summary>
        /// The gallery as WebUtils.ListingMedias reads it: "url+++description+++status+++main" items joined by
        /// "###".
        /// </summary>
        public string ListingMedias
        {
            get
            {
                return string.Join("###", Listing.Pictures.Select(m => string.Format("{0}+++{1}+++{2}+++{3}",
                    Utils.MediaImageUrl(m.Id), m.MediaDescription, (int)Listing.Status, m.IsMainPicture == true ? "1" : "0")).ToArray());
            }
        }

        /// <summary>
        /// The virtual tours shown online as WebUtils.DataSource reads them: their addresses joined by "|".
        /// </summary>
        public string VirtualTours
        {
            get
            {
                return string.Join("|", OnlineMedias(MediaType.VirtualTour, MediaType.VirtualTourLink)
                    .Where(m => !string.IsNullOrEmpty(m.MediaUrl)).Select(m => m.MediaUrl).ToArray());
            }
        }

        /// <summary>
        /// The floor plans shown online as WebUtils.FloorPlansDataSource reads them: "name####picture address" joined
        /// by "|" (a plan without a description is named by the text Listing.FloorPlan).
        /// </summary>
        public string FloorPlans
        {
            get
            {
                return string.Join("|", OnlineMedias(MediaType.FloorPlan).Select(m => string.Format("{0}####{1}",
                    string.IsNullOrEmpty(m.MediaDescription) ? ralmeVio.Web.syriVoResourceManager.GetListingString("FloorPlan") : m.MediaDescription,
                    Utils.MediaImageUrl(m.Id))).ToArray());
            }
        }

        System.Collections.Generic.IEnumerable<Media> OnlineMedias(params MediaType[] types)
        {
            return Listing.ListingMedias.Where(lm => lm.ShowOnline != false && lm.Media != null && types.Contains(lm.Media.MediaType))
                .OrderBy(lm => lm.ListingMediaOrder).Select(lm => lm.Media);
        }

        public string Latitude { get { return Listing.AddressPart("Latitude") ?? ""; } }
        public string Longitude { get { return Listing.AddressPart("Longitude") ?? ""; } }

        /// <summary>
        /// The Street View, satellite and road map pictures of the listing's place (Google's Static Maps API at the
        /// appSetting GoogleMapsApiUri, key GoogleMapKey), which WebUtils.ListingMediasWithDefaultMap adds to the
        /// gallery as the site's settings ask; empty without a place.
        /// </summary>
        public string StreetViewUrl { get { return MapPicture("streetview?size=480x360&location={0},{1}&key={2}"); } }
        public string SatelliteUrl { get { return MapPicture("staticmap?size=480x360&zoom=18&maptype=satellite&center={0},{1}&key={2}"); } }
        public string RoadMapUrl { get { return MapPicture("staticmap?size=480x360&zoom=15&maptype=roadmap&markers={0},{1}&center={0},{1}&key={2}"); } }

        string MapPicture(string format)
        {
            if (string.IsNullOrEmpty(Latitude) || string.IsNullOrEmpty(Longitude))
                return "";
            return System.Configuration.ConfigurationManager.AppSettings["GoogleMapsApiUri"] + string.Format(format, Latitude, Longitude,
                Uri.EscapeDataString(System.Configuration.ConfigurationManager.AppSettings["GoogleMapKey"] ?? ""));
        }

        /// <summary>
        /// Set by the public search: whether the templates show the listing's address.
        /// </summary>
        public bool ShowAddress { get; set; }

        /// <summary>
        /// Set by the admin search: whether the user may edit or see the listing.
        /// </summary>
        public bool CanEdit { get; set; }

        public bool CanView { get; set; }
    }
}
