/*
 * Sends contact activity, notes and tag changes for one site as JSON POSTs to a REST relay, and
 * describes those events with serializable data classes. The service reads the site's settings
 * once when constructed; Enabled checks a flag in them, and when it is off every send returns true
 * without making a request. A LocalEvent is built from a Contact through factory methods.
 * CreateContactEvent reads an XML dictionary of activity details and fills in a listing, looked up
 * by name, and a search built from keys that begin with "Search ". The event's Url leads to the
 * contact's activity page through an encrypted handler link produced by CreateUrl.
 */
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using JsonSerializer = RestSharp.Serialization.Json.JsonSerializer;

namespace ralmeVio.Web.Contacts.elreRelServices {

    public class elreRelFollowUpBossService {

        /// <summary>
        /// Comes from appSettings when configured, otherwise the built-in address; virtual so a
        /// subclass can point elsewhere.
        /// </summary>
        protected virtual string BaseUrl => ConfigurationManager.AppSettings["elreRelFollowUpBossUrl"] ?? "https://services.crm-relay.example/api/";
        private List<Setting> SiteSettings { get; set; }
        private int SiteId { get; set; }

        /// <summary>
        /// Settings are loaded once here, so Enabled does not see setting changes made after
        /// construction.
        /// </summary>
        public elreRelFollowUpBossService(int siteId) {
            SiteId = siteId;
            SiteSettings = Setting.SiteSettings(siteId);
        }
        
        /// <summary>
        /// Used as the credential user name with an empty password on every request.
        /// </summary>
        protected string ApiKey  => string.Empty;

        /// <summary>
        /// Only the exact, case-sensitive value "True" turns the integration on.
        /// </summary>
        public bool Enabled => "True".Equals(CMS.SiteExtensions.Key(SiteSettings, "elreRelFollowUpBoss.Enabled"));
        public bool ProcessActivity(LocalEvent localEvent) {
            var result = SendRequest(localEvent);
            return result;
        }


        /// <summary>
        /// When disabled it reports success without contacting the relay.
        /// </summary>
        private bool SendRequest(LocalEvent @event) {
            if (!Enabled) return true;
            
                var client = new RestClient(BaseUrl);
                // Each endpoint path is relative to BaseUrl and carries the site id in its query
                // string.
                var request = new RestRequest($"ContactBroker?siteId={SiteId}") {
                    JsonSerializer = new JsonSerializer(),
                    Credentials = new NetworkCredential(ApiKey, ""),
                    Method = Method.POST
                };
                // The body is the Newtonsoft ToJson output, not the RestSharp serializer set
                // above; Listing and Search travel under the names LocalListing and LocalSearch.
                request.AddParameter("application/json; charset=utf-8", @event.ToJson(), ParameterType.RequestBody);

                var response = client.Execute(request);
                ObjectDumper.Debug($"SendRequest SiteId: {SiteId}, {@event.ToJson()}, ResponseCode: {response.StatusCode}, RersponseContent: {response.Content}");
                // Only 200 counts as success; any other status, other 2xx codes included, yields
                // false.
                return response.StatusCode == HttpStatusCode.OK;
            

        }

        public bool AddNote(string personEmailAddress, string message, string subject, bool isHtml = false) {
            if (!Enabled) return true;
            
                var client = new RestClient(BaseUrl);
                var request = new RestRequest($"ContactBrokerNotes?siteId={SiteId}") {
                    JsonSerializer = new JsonSerializer(),
                    Credentials = new NetworkCredential(ApiKey, ""),
                    Method = Method.POST
                };
                // The anonymous type's member names become the JSON keys, so the message is sent
                // as "eventMessage".
                var body = new { personEmailAddress, eventMessage = message, subject, isHtml };
                request.AddParameter("application/json; charset=utf-8", body.ToJson(), ParameterType.RequestBody);
                var response = client.Execute(request);
                ObjectDumper.Debug($"SendRequest SiteId: {SiteId}, personEmailAddress: {personEmailAddress}, subject: {subject}, message: {message}, ResponseCode: {response.StatusCode}, RersponseContent: {response.Content}");
                return response.StatusCode == HttpStatusCode.OK;
            

        }

        public bool UpdateTags(string personEmailAddress, List<string> tagsToAdd, List<string> tagsToRemove) {
            if (!Enabled) return true;
            
                var client = new RestClient(BaseUrl);
                var request = new RestRequest($"ContactBrokerTags?siteId={SiteId}") {
                    JsonSerializer = new JsonSerializer(),
                    Credentials = new NetworkCredential(ApiKey, ""),
                    Method = Method.POST
                };
                // Both tag lists serialize as JSON arrays; a null list is sent as null.
                var body = new { personEmailAddress, tagsToAdd, tagsToRemove };
                request.AddParameter("application/json; charset=utf-8", body.ToJson(), ParameterType.RequestBody);
                var response = client.Execute(request);
                ObjectDumper.Debug($"SendRequest SiteId: {SiteId}, personEmailAddress: {personEmailAddress}, tagsToAdd: {tagsToAdd}, tagsToRemove: {tagsToRemove}, ResponseCode: {response.StatusCode}, RersponseContent: {response.Content}");
                return response.StatusCode == HttpStatusCode.OK;

            
        }
    }

    /// <summary>
    /// Bedrooms and Bathrooms are strings, and an unknown count becomes an empty string.
    /// </summary>
    public class ListingEvent {
        public string MlsNumber { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public decimal? Price { get; set; }
        public string Street { get; set; }
        public string Type { get; set; }
        public string Url { get; set; }
        public string Bedrooms { get; set; }
        public string Bathrooms { get; set; }

        public ListingEvent() {
        }
    }

    public static class ObjectExtensions {
        /// <summary>
        /// Uses default Newtonsoft settings, so attributes such as JsonIgnore on the source are
        /// honoured.
        /// </summary>
        public static string ToJson<T>(this T source) => JsonConvert.SerializeObject(source);
    }

    /// <summary>
    /// Prices are whole numbers, and 0 means the range bound was absent or not numeric.
    /// </summary>
    public class SearchEvent {
        public SearchEvent() {
        }

        public string MlsNumber { get; set; }
        public string City { get; set; }
        public string Zip { get; set; }
        public int MaxPrice { get; set; }
        public int MinPrice { get; set; }
        public string Street { get; set; }
        public string Type { get; set; }
    }

    public class LocalEvent {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Message { get; set; }
        public string Phone { get; set; }
        public ContactActivityType ActivityType { get; set; }
        public ContactType ContactType { get; set; }
        public string AgentName { get; set; }
        public string Url { get; set; }
        public string[] Tags { get; set; }

        /// <summary>
        /// Hidden from both serializers under this name; the read-only LocalListing below exposes
        /// the same object for serialization.
        /// </summary>
        [ScriptIgnore]
        [JsonIgnore]
        public ListingEvent Listing { get; set; }

        [ScriptIgnore]
        [JsonIgnore]
        public SearchEvent Search { get; set; }

        public ListingEvent LocalListing => Listing;
        public SearchEvent LocalSearch => Search;

        public string PageUrl { get; set; }
        public string PageTitle { get; set; }

        /// <summary>
        /// activityDetails is an XML string/string dictionary; its "ListingName" key and any
        /// "Search ..." keys decide whether Listing and Search get filled.
        /// </summary>
        public static LocalEvent CreateContactEvent(Contact contact, ContactActivityType activity, string message, string baseUrl, string activityDetails = "", string detailsPageUrl = "", string pageUrl = "", string pageTitle = "") {
            var evt = new LocalEvent(contact, activity, message, baseUrl, pageUrl, pageTitle);
            var dictionary = SerializableDictionary.DeserializeXml<string, string>(activityDetails);
            if (dictionary.ContainsKey("ListingName")) {
                var listingName = dictionary["ListingName"];
                // A listing that isn't found leaves Listing null and also resets PageUrl to null,
                // replacing the pageUrl argument.
                evt.Listing = LocalEvent.ListingEvent(listingName, baseUrl, detailsPageUrl);
                evt.PageUrl = evt.Listing?.Url;
            }

            // Details with neither a listing nor search keys carry no search.
            if (!dictionary.ContainsKey("ListingName") && !dictionary.Keys.Any(k => k.StartsWith("Search ")))
                return evt;

            // Any failure while building the search leaves Search null and is only logged. This
            // includes a price range without '-'.
            try {
                // "100000-250000" gives a minimum of 100000 and a maximum of 250000; non-numeric
                // parts become 0 through TryParse below.
                var priceRange = dictionary.Any(od => od.Key == "Search ListingPricingListPrice") ? dictionary["Search ListingPricingListPrice"] : "";
                var maxPrice = string.Empty;
                var minPrice = string.Empty;
                if (!string.IsNullOrEmpty(priceRange)) {
                    minPrice = priceRange.Split('-')[0];
                    maxPrice = priceRange.Split('-')[1];
                }

                // Arguments go in the order type, city, max, min, zip, listing name and street,
                // and the street is always empty here.
                var l = LocalEvent.SearchEvent(dictionary.Any(od => od.Key == "Search PropertySubTypeName")? dictionary["Search PropertySubTypeName"] :"", 
                    dictionary.Any(od=>od.Key == "Search AuxCity")?dictionary["Search AuxCity"] :"", 
                    int.TryParse(maxPrice, out int max) ? max : 0, 
                    int.TryParse(minPrice, out int min) ? min : 0,
                    dictionary.Any(od => od.Key == "Search AuxZip") ? dictionary["Search AuxZip"] : "",
                    dictionary.ContainsKey("ListingName") ? dictionary["ListingName"] : "",
                    "");
                evt.Search = l;
            } catch (Exception ex) {
                ObjectDumper.Error("Error creating FollowUpBossPropertySearch", ex);
            }
            
            return evt;
        }

        /// <summary>
        /// Unlike CreateContactEvent, the caller passes listing and search objects directly, and
        /// either may be null.
        /// </summary>
        public static LocalEvent CreatePageViewEvent(Contact contact, ContactActivityType activity, string baseUrl, string message,string pageUrl, string pageTitle, ListingEvent listingEvent=null, SearchEvent searchEvent=null) {
            var evt = new LocalEvent(contact, activity, message, baseUrl, pageUrl, pageTitle) {
                Listing = listingEvent,
                Search = searchEvent
            };
            return evt;
        }

        /// <summary>
        /// Looks the listing up by name under the default MLS id. With a details page the URL is
        /// SEO-rewritten, otherwise it is baseUrl/property/name. Returns null when no listing is
        /// found, and the built URL is then discarded.
        /// </summary>
        public static ListingEvent ListingEvent(string listingName, string baseUrl, string detailsPageUrl) {
            var listing = ralmeVio.Data.Entities.Listing.GetByListingName(listingName, RewriteUrlHelper.DefaultMLSID);
            var listingUrl = !string.IsNullOrEmpty(detailsPageUrl) ? baseUrl + "/" + RewriterUrlUtil.ToSeoUrl(baseUrl + "/" + detailsPageUrl + "&ListingName=" + listingName) : $"{baseUrl}/property/{listingName}";
            if (listing != null)
                return new ListingEvent {
                    City = listing.Property?.Address?.City,
                    State = listing.Property?.Address?.StateOrProvince,
                    Zip = listing.Property?.Address?.Zip,
                    MlsNumber = listingName,
                    Price = listing.ListingPricingListPrice,
                    Street = listing.Property?.Address?.GetStreet,
                    Type = listing.Property?.PropertySubType?.Name,
                    Url = listingUrl,
                    Bedrooms = $"{listing.Property?.TotalBeds}",
                    Bathrooms = $"{listing.Property?.TotalBaths}"
                };
            return null;
        }

        public static SearchEvent SearchEvent(string propertyType, string city, int maxPrice, int minPrice, string zip, string listingName, string streetAddress) {
            var searchEvent = new SearchEvent {
                Type = propertyType,
                City = city,
                MaxPrice = maxPrice,
                MinPrice = minPrice,
                Zip = zip,
                MlsNumber = listingName,
                Street = streetAddress
            };
            return searchEvent;
        }

        /// <summary>
        /// Optional contact parts are read with null-conditionals, but ContactType, Id and
        /// GroupsList are read directly, so contact must not be null.
        /// </summary>
        private LocalEvent(Contact contact, ContactActivityType activityType, string message, string baseUrl, string pageUrl, string pageTitle) {
            FirstName = contact?.Person?.FirstName;
            LastName = contact?.Person?.LastName;
            Email = contact?.ContactEmail?.Email?.EmailAddres;
            Message = message;
            Phone = contact?.ContactPhoneNumber?.Phone?.FullPhoneNumber;
            ActivityType = activityType;
            ContactType = contact.ContactType;
            AgentName = contact?.MemberSite?.Member?.Person?.FullName;
            Url = CreateUrl(contact,
                baseUrl, $"/Administration/ContactActivities.aspx?ContactId={contact.Id}");
            Tags = contact.GroupsList.ToArray();
            PageUrl = pageUrl;
            PageTitle = pageTitle;
        }

        /// <summary>
        /// Picks the member from the contact's MemberSite, then the ContactDefaultAgentId site
        /// setting, then 0. It resolves that member's user id for the current site, encrypts it
        /// together with the URL-encoded redirect, and returns a link to the Fub.ashx handler.
        /// </summary>
        public static string CreateUrl(Contact contact, string baseUrl, string redirectUrl) {
            int? memberId;
            memberId = default(int?);
            if (contact.MemberSiteId != null) {
                var memberSite = MemberSite.GetById(contact.MemberSiteId.Value);
                if (memberSite != null)
                    memberId = memberSite.MemberId;
            }
            
            // With no MemberSite and a setting of "17", memberId becomes 17; a missing or
            // non-numeric setting gives 0.
            memberId = memberId ?? (int.TryParse(CMS.SiteExtensions.Key(CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "ContactDefaultAgentId"), out int memberIdINt) ? memberIdINt : 0);
            var userId = MemberUser.GetUserId(memberId.Value, RewriteUrlHelper.SiteID);
            var u = EncryptDecrypt.Encrypt($"userSiteId={userId}&redirectUrl={System.Web.HttpUtility.UrlEncode(redirectUrl)}", true);
            return $"{baseUrl}/Fub.ashx?fub={u}";

        }
    }
}
