/*
 * Static helpers that turn delimited strings stored for listings into lists for data binding, and
 * read on/off site settings. ListingMedias splits media entries and their properties. When map
 * pictures are enabled and coordinates are set, it appends street view, satellite or roadmap
 * images, depending on how many photos exist. HasStreetView checks whether street view is
 * available by calling a metadata URL over HTTP. Tours, floor plans and floors are parsed from
 * their own separator formats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ralmeVio.CMS;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using Newtonsoft.Json;
using System.Net;
using ralmeVio.CMS.Data.Entities;
using System.Collections;

namespace ralmeVio.Web
{
    public class WebUtils
    {
        /// <summary>
        /// True only when the setting value is exactly "On"; any other value gives false.
        /// </summary>
        public static bool EnableShowVideoInPage()
        {
            return "On".Equals(SiteExtensions.Key(Setting.SiteSettings(RewriteUrlHelper.SiteID), "EnableShowVideoInPage"));
        }

        /// <summary>
        /// Splits on '|' and keeps empty parts, so "a||b" gives three tours with an empty middle
        /// URL; null or empty input gives an empty list.
        /// </summary>
        public static List<TourUrlModel> DataSource(string virtualTours)
        {
            var toursCollection = new List<TourUrlModel>();
            if (!String.IsNullOrEmpty(virtualTours))
            {
                string[] splitTwo = virtualTours.Split(new char[] {'|'});
                foreach (string url in splitTwo)
                {
                    toursCollection.Add(new TourUrlModel() {TourUrl = url});
                }
            }

            return toursCollection;
        }

        /// <summary>
        /// Each entry is "name####plan": "Ground####g.png|Top####t.png" gives two models named
        /// Ground and Top. An entry without "####", or with one side empty, leaves a single part
        /// and throws IndexOutOfRangeException.
        /// </summary>
        public static IList FloorPlansDataSource(string floorPlans)
        {
            ArrayList floorPlansCollection = new ArrayList();
            if (!String.IsNullOrEmpty(floorPlans))
            {
                string[] splitTwo = floorPlans.Split(new char[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
                foreach (string floorPlan in splitTwo)
                {
                    string[] splitFloor = floorPlan.Split(new string[] {"####"},
                        StringSplitOptions.RemoveEmptyEntries);
                    floorPlansCollection.Add(new FloorPlanModel()
                        {FloorPlan = splitFloor[1], FloorName = splitFloor[0]});
                }
            }

            return floorPlansCollection;
        }

        /// <summary>
        /// Returns all parsed media and never adds map images, because latitude and longitude
        /// default to empty.
        /// </summary>
        public static IList ListingMedias(string sItems)
        {
            return ListingMedias(sItems, int.MaxValue);
        }

        /// <summary>
        /// Same as ListingMedias with no limit, but passes the map URLs and coordinates so map
        /// images can be added.
        /// </summary>
        public static IList ListingMediasWithDefaultMap(string sItems, string streetView = "", string sattelite = "",
            string roadmap = "", string latitude = "", string longitude = "")
        {
            return ListingMedias(sItems, int.MaxValue, streetView, sattelite, roadmap, latitude, longitude);
        }

        /// <summary>
        /// Entries are separated by "###" and properties by "+++", in the order url, description,
        /// status, main flag. Missing trailing properties default to an empty string, status 0 and
        /// not main.
        /// </summary>
        public static IList ListingMedias(string sItems, int howMany = Int32.MaxValue, string streetView = "",
            string sattelite = "", string roadmap = "", string latitude = "", string longitude = "")
        {
            List<ListingMediaDisplay> collection = new List<ListingMediaDisplay>();
            if (!string.IsNullOrEmpty(sItems))
            {
                string[] separator = new string[] {"###"};
                string[] picturePropertiesSeparator = new string[] {"+++"};
                // "a.jpg+++Front+++2+++1###b.jpg" gives a.jpg as the main picture with status 2,
                // and b.jpg with an empty description, status 0 and not main; Take then keeps only
                // the first howMany entries.
                var items = sItems.Split(separator, StringSplitOptions.RemoveEmptyEntries)
                    .Select(sItem => new
                    {
                        sElement = sItem,
                        sProperties = sItem.Split(picturePropertiesSeparator, StringSplitOptions.None)
                    })
                    .Select(b => new ListingMediaDisplay
                    {
                        MediaUrl = (b.sProperties!=null && b.sProperties.Length > 0) ? b.sProperties[0] : "",
                            MediaDescription = (b.sProperties!=null && b.sProperties.Length >1) ? b.sProperties[1] : "",
                        Status = (b.sProperties!=null && b.sProperties.Length > 2) ? GetStatus(b.sProperties[2]) : GetStatus(""),
                        IsMainPicture = (b.sProperties!=null && b.sProperties.Length > 3) && "1".Equals(b.sProperties[3]),
                            IsGoogleMap = false
                    }).Take(howMany);
                collection = items.ToList();
            }

            // Each map flag is read from site settings on every call and counts as enabled only
            // when it equals "On".
            bool enableGoogleMapPicture =
                "On".Equals(SiteExtensions.Key(Setting.SiteSettings(RewriteUrlHelper.SiteID), "EnableEnhancedMapPicture"));

            bool enableGoogleMapPictureSV =
                "On".Equals(SiteExtensions.Key(Setting.SiteSettings(RewriteUrlHelper.SiteID),
                    "EnableEnhancedMapPictureStreetView"));
            bool enableGoogleMapPictureSattelite =
                "On".Equals(SiteExtensions.Key(Setting.SiteSettings(RewriteUrlHelper.SiteID),
                    "EnableEnhancedMapPictureSattelite"));
            bool enableGoogleMapPictureRM =
                "On".Equals(SiteExtensions.Key(Setting.SiteSettings(RewriteUrlHelper.SiteID),
                    "EnableEnhancedMapPictureRoadMap"));

            // A coordinate counts as missing when it is empty or exactly "0", so "0.0" still
            // passes.
            bool hasLatLong = !String.IsNullOrEmpty(latitude) && !"0".Equals(latitude) &&
                              !String.IsNullOrEmpty(longitude) && !"0".Equals(longitude);
            // The count blocks run from 2 down to 0, so an image added in one block never lets a
            // later block's count match. Lists with three or more photos get no map image.
            if (enableGoogleMapPicture && hasLatLong)
            {
                // With two photos, only the first available of street view, satellite and roadmap
                // is added.
                if (collection.Count() == 2)
                {
                    if (enableGoogleMapPictureSV && !String.IsNullOrEmpty(streetView) && HasStreetView(streetView))
                        collection.Add(new ListingMediaDisplay()
                            {MediaUrl = streetView, MediaDescription = "", IsGoogleMap = true, IsMainPicture = false});
                    else if (enableGoogleMapPictureSattelite && !String.IsNullOrEmpty(sattelite))
                        collection.Add(new ListingMediaDisplay()
                            {MediaUrl = sattelite, MediaDescription = "", IsGoogleMap = true, IsMainPicture = false});
                    else if (enableGoogleMapPictureRM && !String.IsNullOrEmpty(roadmap))
                        collection.Add(new ListingMediaDisplay()
                            {MediaUrl = roadmap, MediaDescription = "", IsGoogleMap = true, IsMainPicture = false});
                }

                // With one photo, street view or else roadmap is added, and satellite is checked
                // separately, so up to two map images follow.
                if (collection.Count() == 1)
                {
                    if (enableGoogleMapPictureSV && !String.IsNullOrEmpty(streetView) && HasStreetView(streetView))
                        collection.Add(new ListingMediaDisplay()
                            {MediaUrl = streetView, MediaDescription = "", IsGoogleMap = true, IsMainPicture = false});
                    else if (enableGoogleMapPictureRM && !String.IsNullOrEmpty(roadmap))
                        collection.Add(new ListingMediaDisplay()
                            {MediaUrl = roadmap, MediaDescription = "", IsGoogleMap = true, IsMainPicture = false});

                    if (enableGoogleMapPictureSattelite && !String.IsNullOrEmpty(sattelite))
                        collection.Add(new ListingMediaDisplay()
                            {MediaUrl = sattelite, MediaDescription = "", IsGoogleMap = true, IsMainPicture = false});
                }

                // With no photos, each available map type is added, up to three. Only street view
                // is marked main, so if it is missing no item is main.
                if (collection.Count() == 0)
                {
                    if (enableGoogleMapPictureSV && !String.IsNullOrEmpty(streetView) && HasStreetView(streetView))
                        collection.Add(new ListingMediaDisplay()
                            {MediaUrl = streetView, MediaDescription = "", IsGoogleMap = true, IsMainPicture = true});
                    if (enableGoogleMapPictureSattelite && !String.IsNullOrEmpty(sattelite))
                        collection.Add(new ListingMediaDisplay()
                            {MediaUrl = sattelite, MediaDescription = "", IsGoogleMap = true, IsMainPicture = false});
                    if (enableGoogleMapPictureRM && !String.IsNullOrEmpty(roadmap))
                        collection.Add(new ListingMediaDisplay()
                            {MediaUrl = roadmap, MediaDescription = "", IsGoogleMap = true, IsMainPicture = false});
                }
            }

            return collection;
        }

        /// <summary>
        /// Requests the metadata URL, made by replacing "streetview?" with "streetview/metadata?",
        /// and returns true only when its status is "OK". Any download, parse or null failure
        /// returns false. Callers reach it only after the street view flag and URL checks pass, so
        /// each check costs one blocking HTTP request.
        /// </summary>
        private static bool HasStreetView(string streetViewUrl)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("User-Agent", "elreRel-HasStreetView");
                    string sItem = client.DownloadString(streetViewUrl.Replace("streetview?", "streetview/metadata?"));
                    var result = JsonConvert.DeserializeObject<StreetViewMetadata>(sItem);
                    return "OK".Equals(result.status);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Empty or non-numeric text makes TryParse fail and gives 0. The number is cast to
        /// ListingStatus without checking that it is a defined value.
        /// </summary>
        public static ListingStatus GetStatus(string statusString)
        {
            int status = 0;
            int.TryParse(statusString, out status);
            return (ListingStatus) status;
        }

        /// <summary>
        /// Only the status field of the metadata JSON is deserialized.
        /// </summary>
        private class StreetViewMetadata
        {
            public string status { get; set; }
        }

        /// <summary>
        /// Floors are separated by "|||" and each one is "number###description", so
        /// "1###Lobby|||2###Offices" gives floors 1 and 2. A floor without "###" throws
        /// IndexOutOfRangeException. Empty input returns null, while the other helpers here return
        /// empty lists.
        /// </summary>
        public static IList FloorsDataSource(string floorsString)
        {
            if (!String.IsNullOrEmpty(floorsString))
            {
                var floors = floorsString.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(floor => new { item = floor, properties = floor.Split(new string[] { "###" }, StringSplitOptions.None) })
                    .Select(b => new FloorModel
                    {
                        FloorDescription = b.properties[1],
                        FloorNumber = b.properties[0]
                    })
                    .ToList();
                return floors;
            }
            else
                return null;
        }
    }
}
