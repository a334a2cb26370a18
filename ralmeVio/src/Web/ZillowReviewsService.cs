/*
 * Fetches a professional's reviews from Zillow's ProReviews web service and maps the JSON reply.
 * ZillowReviewsService sends the screen name, the site's ZillowWebServicesID setting, a fixed
 * count of 10 and a JSON output flag. It logs the raw body and parses it with Newtonsoft.Json into
 * ZillowReviews. The message part carries a status code and text, and the response part holds the
 * pro's details and a list of reviews.
 */
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Web;

namespace ralmeVio.Web
{
    public class ZillowReviewsProInfo
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "reviewCount")]
        public int ReviewCount { get; set; }
        
        [JsonProperty(PropertyName = "profileURL")]
        public string ProfileUrl { get; set; }
    }

    public class ZillowReviews
    {
        [JsonProperty(PropertyName = "message")]
        public ZillowReviewsMessage Message { get; set; }
 
        [JsonProperty(PropertyName = "response")]
        public ZillowReviewsResponse Response { get; set; }
    }

    public class ZillowReviewsMessage
    {
        [JsonProperty(PropertyName = "code")]
        public int Code { get; set; }

        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }
    }

    public class ZillowReviewsProReview
    {
        /// <summary>
        /// The reviews sit one level down under a review key, so this wrapper holds the list.
        /// </summary>
        [JsonProperty(PropertyName = "review")]
        public List<ZillowReviewsReview> Review { get; set; }
    }

    public class ZillowReviewsResponse
    {
        [JsonProperty(PropertyName = "results")]
        public ZillowReviewsResults Results { get; set; }
    }

    public class ZillowReviewsResults
    {
        [JsonProperty(PropertyName = "proInfo")]
        public ZillowReviewsProInfo ProInfo { get; set; }

        [JsonProperty(PropertyName = "proReviews")]
        public ZillowReviewsProReview ProReviews { get; set; }
    }

    public class ZillowReviewsReview
    {
        [JsonProperty(PropertyName = "reviewer")]
        public string Reviewer { get; set; }

        [JsonProperty(PropertyName = "reviewerLink")]
        public string ReviewerLink { get; set; }

        [JsonProperty(PropertyName = "reviewURL")]
        public string ReviewUrl { get; set; }
        
        [JsonProperty(PropertyName = "reviewDate")]
        public string ReviewDate { get; set; }

        [JsonProperty(PropertyName = "reviewSummary")]
        public string ReviewSummary { get; set; }

        [JsonProperty(PropertyName = "rating")]
        public int Rating { get; set; }

        /// <summary>
        /// Maps the numeric rating to a fixed phrase: 5 gives Highly likely to recommend and 1
        /// gives Will never recommend. Any value outside 1 to 5, including 0 when the key is
        /// missing, gives an empty string.
        /// </summary>
        public string RatingText
        {
            get
            {
                switch (Rating)
                {
                    case 5:
                        return "Highly likely to recommend";
                    case 4:
                        return "Likely to recommend";
                    case 3:
                        return "Might recommend";
                    case 2:
                        return "Unlikely to recommend";
                    case 1:
                        return "Will never recommend";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// The sub-ratings are kept as strings, unlike the integer Rating.
        /// </summary>
        [JsonProperty(PropertyName = "localknowledgeRating")]
        public string LocalKnowledgeRating { get; set; }

        [JsonProperty(PropertyName = "processexpertiseRating")]
        public string ProcessExpertiseRating { get; set; }

        [JsonProperty(PropertyName = "responsivenessRating")]
        public string ResponsivenessRating { get; set; }

        [JsonProperty(PropertyName = "negotiationskillsRating")]
        public string NegotiationSkillsRating { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
    }

    public class ZillowReviewsService
    {
        /// <summary>
        /// Read once when the class is first used, unlike the per-call reads in the other services,
        /// so a changed ZillowApiUrl appSetting takes effect only when the type is loaded again.
        /// </summary>
        private static readonly string ReviewsUrl = System.Configuration.ConfigurationManager.AppSettings["ZillowApiUrl"] ?? "http://www.zillow.com/webservice/";

        private const string ReviewsResource = "ProReviews.htm";

        public ZillowReviews GetZillowTestimonials(string screenName)
        {
            var client = new RestClient(ReviewsUrl);

            IRestRequest request = new RestRequest(ReviewsResource);

            var zwsId = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("ZillowWebServicesID");

            // Requests at most 10 reviews; output=json makes the service reply in JSON so
            // Newtonsoft.Json can parse it.
            request = request.AddQueryParameter("count", "10");
            request = request.AddQueryParameter("output", "json");
            request = request.AddQueryParameter("screenname", screenName);
            request = request.AddQueryParameter("zws-id", zwsId);
 
            var response = client.Execute<ZillowReviews>(request);

            // Logs the full raw body before parsing, so the reply is recorded even when parsing
            // fails.
            ObjectDumper.Debug("GetZillowTestimonials " + screenName + " Content: " + response.Content);

            return JsonConvert.DeserializeObject<ZillowReviews>(response.Content);
        }
    }
}
