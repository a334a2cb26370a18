/*
 * Property-website module base that builds on syriVoPropertyWebsiteModuleBaseRoot to expose a
 * listing's media, address and descriptions and send them to the browser as JavaScript variables.
 * Each data property asks _cacheManager for a value under a key built from CACHE_KEY_FORMAT,
 * SiteAliasId and a fixed name, passing a lambda that loads the value. The media lists all filter
 * ListingMedias by MediaType. LoadPage runs the base load, then registers startup scripts holding
 * counts, coordinates and file or tour URLs. Display options, PageTitle and SectionId are kept in
 * ViewState with fixed defaults.
 */
#region

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using ralmeVio.CMS;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web.CacheManager;

#endregion

namespace ralmeVio.Web
{
    public class syriVoPropertyWebsiteModuleBase : syriVoPropertyWebsiteModuleBaseRoot, ITitlePage, ISection
    {
        protected DateTime startDate = DateTime.Now;

        protected override void LoadPage()
        {
            base.LoadPage();

            // Each startup script has its own key, and ClientScript ignores a repeat registration
            // under the same type and key.
            this.Page.ClientScript.RegisterStartupScript(GetType(), "init",
                                                         string.Format("var virtualtours = {0}; var floorplans = {1};",
                                                                       ListingVirtualTours.Count(),
                                                                       ListingFloorplans.Count()), true);

            // The coordinates are quoted as strings, so a missing address gives latitude = '' and
            // longitude = ''.
            this.Page.ClientScript.RegisterStartupScript(GetType(), "initLatLng",
                                                     string.Format("var latitude = '{0}'; var longitude = '{1}';",
                                                                   Latitude,
                                                                   Longitude), true);


            string brochureUrl = string.Empty;
            string floorplanUrl = string.Empty;
            string virtualTourUrl = string.Empty;

            // Only the first brochure is linked. With no brochure, brochureUrl stays an empty
            // string.
            Media brochureMedia = ListingBrochures.FirstOrDefault();

            if (brochureMedia != null)
                brochureUrl =
                    string.Format("{0}GetFile.ashx?FileId={1}", ConfigurationManager.AppSettings["FilesUrlBase"],
                                  brochureMedia.ResourceId);


            this.Page.ClientScript.RegisterStartupScript(GetType(), "propertyBrochure",
                                                   string.Format("var brochureUrl = '{0}'; ", brochureUrl), true);

            // A floorplan URL is built only when there is exactly one floorplan. With two or more
            // it stays empty, and the script has only the floorplans count.
            if (ListingFloorplans.Count() == 1)
            {
                Media floorplanMedia = ListingFloorplans.FirstOrDefault();
                if (floorplanMedia != null)
                    floorplanUrl =
                        string.Format("{0}GetFile.ashx?FileId={1} ", ConfigurationManager.AppSettings["FilesUrlBase"],
                                      floorplanMedia.ResourceId);
            }


            if (ListingVirtualTours.Any())
            {
                Media tourMedia = ListingVirtualTours.FirstOrDefault();
                // The tour's MediaUrl is encoded for JavaScript because it is placed inside single
                // quotes.
                if (tourMedia != null)
                    virtualTourUrl = global::System.Web.HttpUtility.JavaScriptStringEncode(string.Format("{0}", tourMedia.MediaUrl));
            }

            this.Page.ClientScript.RegisterStartupScript(GetType(), "propertyFloorplan",
                                                   string.Format("var floorplanUrl = '{0}'; ", floorplanUrl), true);

            this.Page.ClientScript.RegisterStartupScript(GetType(), "propertyVirtualTour",
                                                   string.Format("var virtualTourUrl = '{0}'; ", virtualTourUrl), true);

            this.Page.ClientScript.RegisterStartupScript(GetType(), "fullPropertyDescription",
                                       string.Format("var hasFullPropertyDescription = {0}; ", (!string.IsNullOrEmpty(PropertyDescription) || !string.IsNullOrEmpty(EnhancedDescription)).ToString().ToLower()), true);
        }



        /// <summary>
        /// Builds an HTML snippet with a link to the listing detail page followed by a line of
        /// details. In the second format {8} is the MLNum label, so the line reads like Other
        /// details: MLNum: name, City: c, Price: p, Zip: z, with every label taken from the
        /// resource manager.
        /// </summary>
        protected string FormatContent()
        {
            string contents = string.Empty;

            contents += string.Format("<a href=\"{0}{1}\" target=\"_blank\">{2}: {3}</a><br />", RewriterUrlUtil.GetFullBasePath(), RewriterUrlUtil.ToSeoUrl(string.Format("{0}/{1}", RewriterUrlUtil.GetFullBasePath(), RewriteUrlHelper.GetPage(PageType.ListingDetail))), syriVoResourceManager.GetString("Listing", "Click_here_to_view_listing_MLS"), ListingName);
            contents += string.Format("{0}: {8}: {1}, {2}: {3}, {4}: {5}, {6}: {7} <br />", syriVoResourceManager.GetString("Forms", "Other_Details"), ListingName, syriVoResourceManager.GetString("Listing", "City"), Utils.GetValue(CurrentListing, "Listing.Property.Address.City"), syriVoResourceManager.GetString("Listing", "Price"), global::ItemBase.ListingPrice(CurrentListing), syriVoResourceManager.GetString("Listing", "Zip"), Utils.GetValue(CurrentListing, "Listing.Property.Address.Zip"), syriVoResourceManager.GetString("Listing", "MLNum"));
            return contents;
        }

        protected int ListingPicturesCount
        {
            get
            {
                // Counts ListingPictures and stores that count under its own key.
                string key = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "ListingPicturesCount");
                int count = _cacheManager.Get(key, () => ListingPictures.Count());
                return count;
            }
        }




        protected void Log(string message)
        {
            // Writes to the debug dump only while SaveLoadingTime is on.
            if (SaveLoadingTime)
                ObjectDumper.Debug(message);
        }


        protected string PropertyZip
        {
            get
            {
                string key = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "PropertyZip");
                // The null-conditional chain yields null when the listing, property or address is
                // missing.
                string data = _cacheManager.Get(key, () => Listing.GetByListingId(ListingId)?.Property?.Address?.Zip);
                return data;
            }
        }


        protected string PropertyDescription
        {
            get
            {
                string key = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "PropertyDescription");
                // The description is loaded for ListingId on the current site.
                string data = _cacheManager.Get(key, () => Listing.PropertyWebsiteDescription(ListingId, RewriteUrlHelper.SiteID));
                return data;
            }
        }


        protected string EnhancedDescription
        {
            get
            {
                string key = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "EnhancedDescription");
                // The as cast yields null when the EnhancedDescription value is not a string.
                string data = _cacheManager.Get(key, () => Utils.GetValue(CurrentListing, "EnhancedDescription") as string);
                return data;
            }
        }


        protected IList<Media> ListingPictures
        {
            get
            {
                string key = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "ListingPictures");
                // Media of type Picture and of type Image both count as pictures.
                List<Media> listingPictures = _cacheManager.Get(key, () => ListingMedias.Where(m => m.MediaType == MediaType.Picture || m.MediaType == MediaType.Image).ToList());
                return listingPictures;
            }
        }


        protected IList<Media> ListingFloorplans
        {
            get
            {
                string key = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "ListingFloorplans");
                List<Media> listingFloorplans = _cacheManager.Get(key, () => ListingMedias.Where(m => m.MediaType == MediaType.FloorPlan).ToList());
                return listingFloorplans;
            }
        }


        protected IList<Media> ListingVirtualTours
        {
            get
            {
                string key = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "ListingVirtualTours");
                List<Media> listingTours = _cacheManager.Get(key, () => ListingMedias.Where(m => m.MediaType == MediaType.VirtualTour).ToList());
                return listingTours;
            }
        }

        protected IList<Media> ListingBrochures
        {
            get
            {
                string key = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "ListingBrochures");
                List<Media> listingBrochures = _cacheManager.Get(key, () => ListingMedias.Where(m => m.MediaType == MediaType.Brochure).ToList());
                return listingBrochures;
            }
        }


        /// <summary>
        /// Source for the four filtered media lists: the Media of each ListingMedia row for
        /// ListingId.
        /// </summary>
        protected IList<Media> ListingMedias
        {
            get
            {
                string key = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "ListingMedias");
                List<Media> listingMedias = _cacheManager.Get(key, () => ListingMedia.GetListingMediaList(ListingId).Select(lm => lm.Media).ToList());
                return listingMedias;
            }
        }


        public bool UseGoogleMapStreetViewWhereAvailable
        {
            get
            {
                // Defaults to false until set.
                if (ViewState["UseGoogleMapStreetViewWhereAvailable"] != null)
                    return (bool)ViewState["UseGoogleMapStreetViewWhereAvailable"];
                else
                    return false;
            }
            set
            {
                ViewState["UseGoogleMapStreetViewWhereAvailable"] = value;
            }
        }


        public bool GoogleMapShowStreetViewOption
        {
            get
            {
                // Defaults to true, unlike UseGoogleMapStreetViewWhereAvailable.
                if (ViewState["GoogleMapShowStreetViewOption"] != null)
                    return (bool)ViewState["GoogleMapShowStreetViewOption"];
                else
                    return true;
            }
            set
            {
                ViewState["GoogleMapShowStreetViewOption"] = value;
            }
        }


        public string GoogleMapType
        {
            get
            {
                // An empty string when unset.
                if (ViewState["GoogleMapType"] != null)
                    return (string)ViewState["GoogleMapType"];
                else
                    return string.Empty;
            }
            set
            {
                ViewState["GoogleMapType"] = value;
            }
        }


        public bool BeginSlideShow
        {
            get
            {
                // Defaults to true.
                if (ViewState["BeginSlideShow"] != null)
                    return (bool)ViewState["BeginSlideShow"];
                else
                    return true;
            }
            set
            {
                ViewState["BeginSlideShow"] = value;
            }
        }

        protected string Latitude
        {
            get
            {
                // String interpolation turns a null Address or coordinate into an empty string.
                return $"{Address?.Latitude}";
            }
        }

        protected string Longitude
        {
            get
            {
                return $"{Address?.Longitude}";
            }
        }

        private Address Address
        {
            get
            {
                string key = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "Address");
                // Uses the same null-conditional chain as PropertyZip, so a missing listing or
                // property gives null.
                Address data = _cacheManager.Get(key, () => Listing.GetByListingId(ListingId)?.Property?.Address);
                return data;
            }
        }


        public static bool SaveLoadingTime
        {
            // Any non-empty SaveLoadingTime app setting turns this on.
            get { return !string.IsNullOrEmpty(ConfigurationManager.AppSettings["SaveLoadingTime"]); }
        }


        public string PageTitle
        {
            get
            {
                // Null when unset, so callers can tell a missing title from an empty one.
                if (ViewState["PageTitle"] != null)
                    return (string)ViewState["PageTitle"];
                else
                    return null;
            }
            set { ViewState["PageTitle"] = value; }
        }

        public int SectionId
        {
            get
            {
                // Returns 0 when no section has been stored.
                if (ViewState["SectionId"] != null)
                    return (int)ViewState["SectionId"];
                else
                    return 0;
            }
            set { ViewState["SectionId"] = value; }
        }
    }
}
