/*
 * Produces the slideshow XML for a section's featured listings. CreateThumbnails looks the
 * document up in a cache keyed by site, section, host, order and search expression, and runs
 * CreateDocument only on a miss. CreateDocument parses the supplied XML skeleton, sets the image
 * proxy and runs the listing search capped at the maximum count. It then appends one thumb element
 * per listing, holding its image, link, HTML caption, status and open-house flag.
 * GetDetailsPageType chooses which details page a listing links to, and StorageFile supplies the
 * path handed to the cache.
 */
namespace ralmeVio.Web.Handlers
{
    using ralmeVio.CMS;
    using ralmeVio.CMS.Data.Entities;
    using ralmeVio.Handlers;
    using System;
    using System.Web;
    using System.Xml.Linq;
    using ralmeVio.Data;
    using ralmeVio.Data.Entities;
    using ralmeVio.DataCore;

    public class ListingsSlideShowXml : SlideShowXml
    {
        #region Private Variables
        #endregion Private Variables
        #region Private Methods
        /// <summary>
        /// Strips every trailing slash by recursing until none is left; for example, "a/b//"
        /// becomes "a/b" and "/" becomes an empty string.
        /// </summary>
        private static string RemoveLastSlash(string url)
        {

            if (url.EndsWith("/"))
            {
                url = url.Substring(0, url.Length - 1);
                return RemoveLastSlash(url);
            }
            return url;
        }
        #endregion Private Methods

        #region Public Methods
        /// <summary>
        /// Sold listings map to the sold-listing page, pending ones to the pending page, and every
        /// other status to the regular listing page. Enum.Parse here is case-sensitive and throws
        /// if the text is not a ListingStatus name.
        /// </summary>
        protected virtual ralmeVio.CMS.PageType GetDetailsPageType(string listingStatus)
        {
            var retValue = CMS.PageType.Listing;
            switch ((ListingStatus)Enum.Parse(typeof(ListingStatus), listingStatus))
            {
                case ListingStatus.Sold:
                    retValue = CMS.PageType.SoldListing;
                    break;
                case ListingStatus.Pending:
                    retValue = CMS.PageType.PendingListing;
                    break;
            }
            return retValue;
        }
        #endregion Public Methods

        #region Protected Methods
        private XDocument CreateDocument(SearchExpression searchExpression, int SiteId,
            string xmlStructure, string defaultOrderBy, string featuredOrderString, int iMaxFeaturedListingsNumber)
        {
            string portCMS = HttpContext.Current.Request.ServerVariables["SERVER_PORT"];
            if (portCMS == null || portCMS == "80" || portCMS == "443") portCMS = ""; else portCMS = ":" + portCMS;

            string protocol = HttpContext.Current.Request.ServerVariables["SERVER_PORT_SECURE"];
            if (protocol == null || protocol == "0") protocol = "http://"; else protocol = "https://";
            var baseUrl = string.Format("{0}{1}{2}{3}", protocol, HttpContext.Current.Request.ServerVariables["SERVER_NAME"], portCMS, HttpContext.Current.Request.ApplicationPath);

            XDocument xmlDoc = XDocument.Parse(xmlStructure);
            // The skeleton must have a slideshow root with a parameters child, or Element returns
            // null and this line throws. That child also gives the root the LastNode that the
            // thumbs are appended after.
            xmlDoc.Element("slideshow").Element("parameters").SetAttributeValue("proxy", RewriterUrlUtil.GetFullBasePath() + "/imageProxy.ashx");
            var defaultOrder = new System.Collections.Generic.List<DataCore.OrderByStruct>();

            if (!string.IsNullOrEmpty(defaultOrderBy))
                defaultOrder = DataCore.OrderByStruct.DecodeOrderBy(defaultOrderBy);

            var section = Section.GetSectionById(SectionId);
            // When the section setting is "On", the value passed to the search becomes the site's
            // AdminEditListings setting; any other section value, empty included, is passed
            // through unchanged.
            var showWebsiteListingsFirst = section.SectionSettings.Key("ShowWebsiteListingsFirst");
            if (!string.IsNullOrEmpty(showWebsiteListingsFirst) && showWebsiteListingsFirst.Equals("On", StringComparison.InvariantCultureIgnoreCase))
                showWebsiteListingsFirst = Setting.SiteSettings(SiteId).Key("AdminEditListings");

            var listings = Listing.ListSearchResults(null, searchExpression.Expression, defaultOrder,
                0, iMaxFeaturedListingsNumber, SiteId, showWebsiteListingsFirst, "", false, false, "", featuredOrderString, this.ParentSiteId);
            // The loop never exceeds the requested maximum; for example, a maximum of 10 with 25
            // results gives 10 thumbs.
            int total = iMaxFeaturedListingsNumber < listings.TotalItems ? iMaxFeaturedListingsNumber : listings.TotalItems;

            bool includeFullAddress = "On".Equals(Setting.SiteSettings(SiteId).Key("ShowAddressForListings"));

            for (int i = 0; i < total; i++)
            {
                var thumbURL = Data.Utils.GetMediaImage(listings[i], "DefaultListingMediaImage").ToString();
                var thumbURLLarge = thumbURL;
                string linkURL = string.Empty;
                bool isWebsiteURL = false;
                string listingStatus = Data.Utils.GetValue(listings[i], "ListingStatus").ToString();

                //check if the listing has open house within 30 days so to point to the right image to be shown
                string openHouseStartDate = Data.Utils.GetValue(listings[i], "OpenHouseStartDate").ToString();
                string openHouseEndDate = Data.Utils.GetValue(listings[i], "OpenHouseEndDate").ToString();
                string openHouseTime = Data.Utils.GetValue(listings[i], "OpenHouseHouseTime").ToString();
                bool upcomingOpenHouse = false;
                // An open house counts as upcoming when today falls between start and end, or when
                // the start is today or within the next 30 days. A start 31 days away, or one that
                // ended yesterday, does not count. Both dates must parse once they are present.
                if (!string.IsNullOrEmpty(openHouseStartDate) && !string.IsNullOrEmpty(openHouseEndDate))
                {
                    DateTime oStart = DateTime.Parse(openHouseStartDate);
                    DateTime oEnd = DateTime.Parse(openHouseEndDate);
                    if ((oStart <= DateTime.Today && oEnd >= DateTime.Today) ||
                        (oStart >= DateTime.Today && oStart <= DateTime.Today.AddDays(30)))
                    {
                        upcomingOpenHouse = true;
                    }
                }


                // A listing with its own property website links there and opens in a new window.
                // Otherwise it links to the status-specific details page, falling back to the
                // regular listing page when the site has no page of that type.
                if (Setting.RedirectDetailsLinkToPropertyWebsite(RewriteUrlHelper.SiteID) &&
                    !string.IsNullOrEmpty(PropertyWebsite.CurrentPropertyWebsitesCached(RewriteUrlHelper.SiteID).GetURL(Data.Utils.GetValue(listings[i], "ListingId").ToString())))
                {
                    linkURL = PropertyWebsite.CurrentPropertyWebsitesCached(RewriteUrlHelper.SiteID).GetURL(Data.Utils.GetValue(listings[i], "ListingId").ToString());
                    isWebsiteURL = true;
                }
                else
                {
                    var pageType = this.GetDetailsPageType(listingStatus);

                    if (Page.GetPageByType(SiteId, pageType) == null)
                        pageType = CMS.PageType.Listing;

                    linkURL = RewriteUrlHelper.GetPage(pageType) + "&ListingName=" + Data.Utils.GetValue(listings[i], "ListingListingName").ToString();
                    // The SEO form is joined to the full base path with exactly one slash between
                    // them, whether or not it already starts with one.
                    if (!RewriterUrlUtil.ToSeoUrl(linkURL).StartsWith("/"))
                        linkURL = RewriterUrlUtil.GetFullBasePath() + "/" + RewriterUrlUtil.ToSeoUrl(linkURL);
                    else
                        linkURL = RewriterUrlUtil.GetFullBasePath() + RewriterUrlUtil.ToSeoUrl(linkURL);
                }

                //new caption
                var beds = Data.Utils.GetValue(listings[i], "ListingPropertyTotalBeds").ToString();
                var baths = Data.Utils.GetValue(listings[i], "ListingPropertyTotalBaths").ToString();
                var description = Data.Utils.GetValue(listings[i], "AdvertisingDescription").ToString();
                var SecArea = Data.Utils.GetValue(listings[i], "Listing.Property.Address.SecArea").ToString();

                // The caption is HTML whose paragraph classes (one to eight) styles can target.
                // The description, full address, beds and baths paragraphs appear only when they
                // have values, and the status and property type paragraphs are hidden.
                var nextslideCaption =
                    "<p class=\"one\"><span class=\"onetitle\">" + syriVoResourceManager.GetString("Listing", "Listing Name") + ":</span>&nbsp;" + Data.Utils.GetValue(listings[i], "ListingListingName").ToString() + "</p>" +
                    "<p class=\"two\"><span class=\"twotitle\">" + syriVoResourceManager.GetString("Listing", "Price") + ":</span>&nbsp;" + Listing.ListingPrice(listings[i]) + "</p>";

                if (!string.IsNullOrEmpty(description))
                    nextslideCaption += "<p class=\"three\"><span class=\"threetitle\">" + syriVoResourceManager.GetString("Listing", "Description") + ":</span>&nbsp;" + description + "</p>";

                nextslideCaption +=
                    "<p class=\"four\"><span class=\"fourtitle\">" + syriVoResourceManager.GetString("Admin_EditListing", "Town") + ":</span>&nbsp;" +
                        "<span class=\"fouraddress\">" +
                            (!string.IsNullOrEmpty(SecArea) ? "<span class=\"fourSecArea\" style=\"display:none;\">" + SecArea + ", </span>" : "") +
                            Data.Utils.GetValue(listings[i], "ListingPropertyAddressCity").ToString() +
                       "</span></p>";

                if (includeFullAddress)
                    nextslideCaption += "<p class=\"full-address\">" + Data.Utils.GetValue(listings[i], "ListingFullAddress").ToString() + "</p>";

                if (!string.IsNullOrEmpty(beds))
                    nextslideCaption += "<p class=\"five\">" + beds + "&nbsp;" + syriVoResourceManager.GetString("Listing", "Bedrooms") + "</p>";
                if (!string.IsNullOrEmpty(baths))
                    nextslideCaption += "<p class=\"six\">" + baths + "&nbsp;" + syriVoResourceManager.GetString("Listing", "Bathrooms") + "</p>";

                nextslideCaption +=
                    "<p class=\"seven\" style=\"display:none;\">" + Data.Utils.GetValue(listings[i], "ListingStatus").ToString() + "</p>" +
                    "<p class=\"eight\" style=\"display:none;\">" + syriVoResourceManager.GetString("PropertyType", Data.Utils.GetValue(listings[i], "PropertyTypeName").ToString()) + "</p>";

                //new caption for jssliders
                var jsSlidershowCaption = description;
                // The hover caption keeps the generated HTML even when the custom format below
                // replaces the other captions.
                var jsSliderHoverCaption = nextslideCaption;

                //if slide show custom format is present, format the captions acordingly, replace the property name / db name with the value
                if (!string.IsNullOrEmpty(this.SlideShowCustomDescriptionArray) && !string.IsNullOrEmpty(this.SlideShowCustomDescriptionFormat))
                {
                    // Each "@@"-separated entry has the form "field|second"; both parts are passed
                    // to GetValue, and the results fill the format's placeholders in order. For
                    // example, "ListingListingName|x@@PropertyTypeName|y" with "{0} - {1}" gives
                    // the listing name, a dash and the translated type. An entry without '|'
                    // throws at index [1].
                    string[] newArray = this.SlideShowCustomDescriptionArray.Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int j = 0; j < newArray.Length; j++)
                    {
                        var translateDb = false;
                        if (newArray[j].Split('|')[0] == "PropertySubTypeName" || newArray[j].Split('|')[0] == "PropertyTypeName")
                            translateDb = true;

                        newArray[j] = Data.Utils.GetValue(listings[i], newArray[j].Split('|')[0], newArray[j].Split('|')[1]).ToString();
                        //if PropertySubTypeName or PropertyTypeName, apply translation
                        if (translateDb)
                            newArray[j] = syriVoResourceManager.GetPropertyTypeString(newArray[j]);

                    }
                    description = string.Format(this.SlideShowCustomDescriptionFormat, newArray);
                    nextslideCaption = description;
                    jsSlidershowCaption = description;
                }

                // The element names cross over: jsSlideshowCaption receives the HTML hover caption
                // and hoverText receives the description or custom text. Each thumb goes after the
                // current last node, so thumbs keep the search order.
                xmlDoc.Root.LastNode.AddAfterSelf(
                    new XElement("thumb",
                        new XElement("thumbURL", thumbURLLarge.Replace("&amp;", "&")),
                        new XElement("linkURL", linkURL),
                        new XElement("caption", nextslideCaption),
                        new XElement("jsSlideshowCaption", jsSliderHoverCaption),
                        new XElement("hoverText", jsSlidershowCaption),
                        new XElement("description", description),
                    //the listing status is used in the highlight only on/off switch
                        new XElement("listingStatus", listingStatus),
                    //used for the highlight only when the listing has an open house date
                        new XElement("upComingOH", upcomingOpenHouse ? "upComingOH" : ""),
                        new XElement("target", isWebsiteURL ? "_blank" : "_self")
                    ));
            }

            //add one blank element with default slideshow if no listings exist
            if (listings.TotalItems < 1)
            {
                // With no results, a single empty thumb is added so the slideshow still has one
                // entry.
                xmlDoc.Root.LastNode.AddAfterSelf(
                    new XElement("thumb",
                        new XElement("thumbURL", ""),
                        new XElement("linkURL", ""),
                        new XElement("caption", ""),
                        new XElement("jsSlideshowCaption", ""),
                        new XElement("hoverText", ""),
                        new XElement("description", ""),
                        new XElement("listingStatus", ""),
                        new XElement("upComingOH", ""),
                        new XElement("target", "_self")
                    )
                );
            }

            return xmlDoc;
        }

        /// <summary>
        /// Inside a request, the configured path is mapped to a server path. Outside one, the
        /// machine-specific setting is tried first (for example
        /// "CountListingsDependencyFile_Local_WEB01" on a machine named WEB01), then the "_Local"
        /// setting; the result is null if neither is set.
        /// </summary>
        private static string StorageFile
        {
            get
            {
                if (HttpContext.Current != null)
                    return HttpContext.Current.Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["CountListingsDependencyFile"]);
                else
                {
                    var appSettingKey = "CountListingsDependencyFile";
                    string contentFile = System.Configuration.ConfigurationManager.AppSettings[appSettingKey + @"_Local_" + System.Environment.MachineName];
                    if (string.IsNullOrEmpty(contentFile))
                        contentFile = System.Configuration.ConfigurationManager.AppSettings[appSettingKey + @"_Local"];
                    return contentFile;
                }
            }
        }

        protected override XDocument CreateThumbnails(HttpContext context, SearchExpression searchExpression, int SiteId,
                        string xmlStructure, string defaultOrderBy, string featuredOrderString, int iMaxFeaturedListingsNumber)
        {
            // This static SiteId is shared by every caller and is set before the cache is
            // constructed and read.
            CMS.Data.CacheUtil.SiteId = SiteId;
            var storageFile = ralmeVio.Web.Handlers.ListingsSlideShowXml.StorageFile;

            System.Xml.Linq.XDocument retVal = null;
            var cacheUtil = new ralmeVio.CMS.Data.CacheUtil(storageFile);
            // Requests that differ only in featuredOrderString, xmlStructure or the maximum count
            // build the same key, so they receive the same cached document.
            var cacheName = string.Format("CreateThumbnails_SiteId:{0}_sectionId:{1}_HostName:{2}_defaultOrderBy:{3}_searchExpression:{4}", SiteId, this.SectionId, HttpContext.Current.Request.ServerVariables["SERVER_NAME"], defaultOrderBy, searchExpression.Expression);

            // The lambda builds the document through CreateDocument; GetFromCache decides whether
            // it runs.
            retVal = cacheUtil.GetFromCache<System.Xml.Linq.XDocument>(cacheName,
                () =>
                {
                    retVal = CreateDocument(searchExpression, SiteId, xmlStructure, defaultOrderBy, featuredOrderString, iMaxFeaturedListingsNumber);
                    return retVal;
                }
            );
            return retVal;
        }
        #endregion Protected Methods
    }
}
