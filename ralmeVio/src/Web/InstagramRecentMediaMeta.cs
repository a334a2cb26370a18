/*
 * Data classes that Json.NET fills from Instagram API JSON, mapping its snake_case field names
 * onto properties through JsonProperty. InstagramRecentMediaResponse is the top level. It holds
 * pagination, a data array of InstagramRecentMedia items and a meta block with a code and error
 * details. Each item has caption text and an InstagramImages set of three sizes.
 */
using Newtonsoft.Json;

namespace ralmeVio.Web
{
    /// <summary>
    /// Inherits code, error_type and error_message, so one deserialized token response carries
    /// either the token or the error fields.
    /// </summary>
    public class InstagramAccessToken : InstagramRecentMediaMeta
    {
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }
    }

    public class InstagramCaption
    {
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }
    }

    public class InstagramImage
    {
        [JsonProperty(PropertyName = "width")]
        public int Width { get; set; }

        [JsonProperty(PropertyName = "height")]
        public int Height { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
    }

    public class InstagramImages
    {
        /// <summary>
        /// Each size is its own InstagramImage, and any size the JSON leaves out stays null.
        /// </summary>
        [JsonProperty(PropertyName = "thumbnail")]
        public InstagramImage Thumbnail { get; set; }

        [JsonProperty(PropertyName = "low_resolution")]
        public InstagramImage LowResolution { get; set; }

        [JsonProperty(PropertyName = "standard_resolution")]
        public InstagramImage StandardResolution { get; set; }
    }

    public class InstagramPagination
    {
        [JsonProperty(PropertyName = "next_min_id")]
        public string NextMinId { get; set; }

        [JsonProperty(PropertyName = "min_tag_id")]
        public string MinTagId { get; set; }

        [JsonProperty(PropertyName = "deprecation_warning")]
        public string DeprecationWarning { get; set; }
    }

    public class InstagramRecentMedia
    {
        [JsonProperty(PropertyName = "images")]
        public InstagramImages Images { get; set; }

        [JsonProperty(PropertyName = "caption")]
        public InstagramCaption Caption { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "link")]
        public string Link { get; set; }
    }

    public class InstagramRecentMediaMeta
    {
        /// <summary>
        /// Code stays 0 and the error strings stay null when the JSON omits them.
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public int Code { get; set; }

        [JsonProperty(PropertyName = "error_type")]
        public string ErrorType { get; set; }

        [JsonProperty(PropertyName = "error_message")]
        public string ErrorMessage { get; set; }
    }

    public class InstagramRecentMediaResponse
    {
        [JsonProperty(PropertyName = "pagination")]
        public InstagramPagination Pagination { get; set; }

        /// <summary>
        /// Json.NET leaves this null when the data field is absent.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public InstagramRecentMedia[] RecentMedia { get; set; }

        [JsonProperty(PropertyName = "meta")]
        public InstagramRecentMediaMeta Meta { get; set; }
    }
}
