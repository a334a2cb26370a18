/*
 * Produces the cover-flow XML for a set of listings. CreateThumbnails looks the document up in a
 * cache keyed by site and search expression id; on a miss, CreateThumbnailsDocument runs the
 * listing search and builds an artworkinfo document with one albuminfo element per listing. Each
 * element carries an image routed through GetSoldImage.ashx, a title from GetTitle, the price and
 * a details link. The document is built from scratch, so GetXmlStructure returns an empty skeleton
 * and AdjustThumbsNumber returns the document unchanged.
 */
namespace ralmeVio.Web.Handlers
{
    using ralmeVio.CMS;
    using ralmeVio.CMS.Data.Entities;
    using ralmeVio.Handlers;
    using System;
    using System.Web;
    using System.Xml.Linq;
    using ralmeVio.Data.Entities;
    using ralmeVio.DataCore;

    public class SlideShowCoverFlowXml : SlideShowXml
    {
        #region Protected Methods
        protected override XDocument CreateThumbnails(HttpContext context, SearchExpression searchExpression, int SiteId,
            string xmlStructure, string defaultOrderBy, string featuredOrderString, int iMaxFeaturedNumber)
        {
            CMS.Data.CacheUtil.SiteId = SiteId;
            System.Xml.Linq.XDocument retVal = null;
            // This cache is created without a storage file, and its key uses only the search
            // expression id, so order, maximum count and host never change which cached document
            // is returned.
            var cacheUtil = new ralmeVio.CMS.Data.CacheUtil();
            var cacheName = String.Format("ThumbnailsAlbumArt_SiteId:{0}_SearchExpression:{1}", SiteId, searchExpression.Id);

            retVal = cacheUtil.GetFromCache<System.Xml.Linq.XDocument>(cacheName,
                () =>
                {
                    retVal = CreateThumbnailsDocument(searchExpression, SiteId, xmlStructure, defaultOrderBy, featuredOrderString, iMaxFeaturedNumber);
                    return retVal;
                }
            );
            return retVal;
        }



        private XDocument CreateThumbnailsDocument(SearchExpression searchExpression, int SiteId,
                    string xmlStructure, string defaultOrderBy, string featuredOrderString, int iMaxFeaturedNumber)
        {
            var applicationBasePath = GetApplicationBasePath();
            var thumbinfoBody = new XElement("artworkinfo");
            var defaultOrder = new System.Collections.Generic.List<DataCore.OrderByStruct>();

            if (!string.IsNullOrEmpty(defaultOrderBy))
                defaultOrder = DataCore.OrderByStruct.DecodeOrderBy(defaultOrderBy);
            var listAlbumArts = Listing.ListSearchResults(null, searchExpression.Expression, defaultOrder, 0, iMaxFeaturedNumber, SiteId, "", "", false, false, "", featuredOrderString, this.ParentSiteId);
            for (int i = 0; i < listAlbumArts.TotalItems; i++)
            {
                // The image goes through GetSoldImage.ashx, with the photo host replaced by the
                // site's base path and the application base path passed as referrer. The "&amp;"
                // entities are unescaped so the query string stays usable.
                var artLocation =
                string.Format("{0}/GetSoldImage.ashx?url={1}{2}", RewriterUrlUtil.GetFullBasePath(), Data.Utils.GetValue(listAlbumArts[i], "DefaultListingMedia").ToString().Replace("http://photos.mlsli.com", RewriterUrlUtil.GetFullBasePath()), string.Format("&referrer={0}", applicationBasePath)).Replace("&amp;", "&");

                var linkURL = string.Empty;
                bool isWebsiteURL = false;

                // The link rule matches the listings slideshow, except that the fallback is always
                // the general details page from DetailsPage(false), with no status-specific page.
                if (Setting.RedirectDetailsLinkToPropertyWebsite(RewriteUrlHelper.SiteID) &&
                    !string.IsNullOrEmpty(PropertyWebsite.CurrentPropertyWebsitesCached(RewriteUrlHelper.SiteID).GetURL(Data.Utils.GetValue(listAlbumArts[i], "ListingId").ToString())))
                {
                    linkURL = PropertyWebsite.CurrentPropertyWebsitesCached(RewriteUrlHelper.SiteID).GetURL(Data.Utils.GetValue(listAlbumArts[i], "ListingId").ToString());
                    isWebsiteURL = true;
                }
                else
                {
                    linkURL = RewriteUrlHelper.DetailsPage(false) + "&ListingName=" + Data.Utils.GetValue(listAlbumArts[i], "ListingListingName").ToString();
                    linkURL = RewriterUrlUtil.ToSeoUrl(linkURL);
                    if (!linkURL.StartsWith("/"))
                        linkURL = RewriterUrlUtil.GetFullBasePath() + "/" + linkURL;
                    else
                        linkURL = RewriterUrlUtil.GetFullBasePath() + linkURL;
                }

                var propertySubtype = Data.Utils.GetValue(listAlbumArts[i], "PropertySubTypeName").ToString();
                var propertyType = Data.Utils.GetValue(listAlbumArts[i], "PropertyTypeName").ToString();
                var city = Data.Utils.GetValue(listAlbumArts[i], "ListingPropertyAddressCity").ToString();
                var state = Data.Utils.GetValue(listAlbumArts[i], "ListingPropertyAddressStateOrProvince").ToString();
                var beds = Data.Utils.GetValue(listAlbumArts[i], "ListingPropertyTotalBeds").ToString();
                var baths = Data.Utils.GetValue(listAlbumArts[i], "ListingPropertyTotalBaths").ToString();
                var price = ralmeVio.Data.Entities.Listing.ListingPrice(listAlbumArts[i]);
                var title = GetTitle(propertySubtype, propertyType, city, state, beds, baths);

                // The title goes in artist and the price in albumName, and the same link fills
                // both link elements.
                thumbinfoBody.Add(new XElement("albuminfo",
                    new XElement("artLocation", artLocation.Replace("&amp;", "&")),
                    new XElement("artist", title),
                    new XElement("albumName", price),
                    new XElement("artistLink", linkURL),
                    new XElement("albumLink", linkURL),
                    new XElement("target", isWebsiteURL ? "_blank" : "_self")
                ));
            }

            if (listAlbumArts.TotalItems < 1)
            {
                // With no results, one albuminfo with empty children is added; unlike a listing
                // entry, it has no target element.
                thumbinfoBody.Add(new XElement("albuminfo",
                    new XElement("artLocation"),
                    new XElement("artist"),
                    new XElement("albumName"),
                    new XElement("artistLink"),
                    new XElement("albumLink")
                ));
            }
            return new XDocument(new object[] { thumbinfoBody });
        }

        /// <summary>
        /// Starts with the translated subtype and type, adds beds and baths only when they are set
        /// and not "0", then adds city and state. For example, beds "3", baths "0", city "Town" and
        /// state "NY" give the two translated names followed by ", 3 Beds, Town, NY".
        /// </summary>
        private string GetTitle(string propertySubtype, string propertyType, string city, string state, string beds, string baths)
        {
            var retVal = syriVoResourceManager.GetPropertyTypeString(propertySubtype) + " " + syriVoResourceManager.GetPropertyTypeString(propertyType);

            if (!string.IsNullOrEmpty(beds) && beds != "0")
                retVal += ", " + beds + " Beds";

            if (!string.IsNullOrEmpty(baths) && baths != "0")
                retVal += ", " + baths + " Baths";

            if (!string.IsNullOrEmpty(city))
                retVal += ", " + city;

            if (!string.IsNullOrEmpty(state))
                retVal += ", " + state;

            return retVal;
        }

        /// <summary>
        /// Returns the document unchanged, so the thumb count is not adjusted for the slideshow's
        /// size or type.
        /// </summary>
        protected override XDocument AdjustThumbsNumber(XDocument xmlDoc, int slideShowWidth, int slideShowHeight, string slideShowType)
        {
            return xmlDoc;
        }
        #endregion Protected Methods

        #region Protected Fields
        /// <summary>
        /// The structure is empty, since CreateThumbnailsDocument builds its own root instead of
        /// parsing one.
        /// </summary>
        protected override string GetXmlStructure
        {
            get { return String.Empty; }
        }
        #endregion Protected Fields
    }
}
