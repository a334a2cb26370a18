/*
 * Reads a YouTube playlist through the Data API and maps the JSON reply onto plain classes.
 * YoutubePlaylistItemsService builds a playlistItems request from the playlist id, the requested
 * part, the site's YouTubeApiKey setting and a result cap. It then parses the raw body with
 * Newtonsoft.Json into YoutubePlaylistItems. That root holds page info and the items, each with
 * snippet, thumbnails, resource id and content details, or an error block with code, message and
 * details.
 */
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Web;

namespace ralmeVio.Web
{
    public class YoutubePlaylistItem
    {
        [JsonProperty(PropertyName = "kind")]
        public string Kind { get; set;  }

        [JsonProperty(PropertyName = "etag")]
        public string ETtag { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "snippet")]
        public YoutubePlaylistItemSnippet Snippet { get; set; }

        [JsonProperty(PropertyName = "contentDetails")]
        public YoutubePlaylistItemContentDetails ContentDetails { get; set; }
    }

    public class YoutubePlaylistItemContentDetails
    {
        [JsonProperty(PropertyName = "videoId")]
        public string VideoId { get; set; }

        /// <summary>
        /// Timestamps are kept as the raw strings from the reply, not parsed into dates.
        /// </summary>
        [JsonProperty(PropertyName = "videoPublishedAt")]
        public string VideoPublishedAt { get; set; }
    }

    public class YoutubePlaylistItemErrorDetails
    {
        [JsonProperty(PropertyName = "domain")]
        public string Domain { get; set; }

        [JsonProperty(PropertyName = "reason")]
        public string Reason { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "locationType")]
        public string LocationType { get; set; }

        [JsonProperty(PropertyName = "location")]
        public string Location { get; set; }
    }

    public class YoutubePlaylistItemErrors
    {
        [JsonProperty(PropertyName = "code")]
        public int Code { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public List<YoutubePlaylistItemErrorDetails> ErrorDetails { get; set; }
    }

    public class YoutubePlaylistItemResource
    {
        [JsonProperty(PropertyName = "kind")]
        public string Kind { get; set; }

        [JsonProperty(PropertyName = "videoId")]
        public string VideoId { get; set; }
    }

    public class YoutubePlaylistItems
    {
        [JsonProperty(PropertyName = "kind")]
        public string Kind { get; set; }

        [JsonProperty(PropertyName = "etag")]
        public string ETtag { get; set; }

        [JsonProperty(PropertyName = "pageInfo")]
        public YoutubePlaylistPageInfo PageInfo { get; set; }

        /// <summary>
        /// Has no JsonProperty; Newtonsoft.Json matches the items key to it by name without regard
        /// to case.
        /// </summary>
        public List<YoutubePlaylistItem> Items { get; set; }

        /// <summary>
        /// Set only when the reply contains an error key; a body without an items key leaves Items
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "error")]
        public YoutubePlaylistItemErrors Error { get; set; }
    }

    public class YoutubePlaylistItemSnippet
    {
        [JsonProperty(PropertyName = "publishedAt")]
        public string PublishedAt { get; set; }

        [JsonProperty(PropertyName = "channelId")]
        public string ChannelId { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "thumbnails")]
        public YoutubePlaylistItemThumbnails Thumbnails { get; set; }

        [JsonProperty(PropertyName = "channelTitle")]
        public string ChannelTitle { get; set; }

        [JsonProperty(PropertyName = "playlistId")]
        public string PlaylistId { get; set; }

        /// <summary>
        /// Kept as a string; Newtonsoft.Json converts the JSON number into text when parsing.
        /// </summary>
        [JsonProperty(PropertyName = "position")]
        public string Position { get; set; }

        [JsonProperty(PropertyName = "resourceId")]
        public YoutubePlaylistItemResource Resource { get; set; }
    }

    public class YoutubePlaylistItemsService
    {
        /// <summary>
        /// Defaults the result cap to 6.
        /// </summary>
        public YoutubePlaylistItems GetYouTubePlaylistItems(string playlistId, YoutubePlaylistItemDetailsLevel detailLevel)
        {
            return GetYouTubePlaylistItems(playlistId, detailLevel, 6);
        }

        public YoutubePlaylistItems GetYouTubePlaylistItems(string playlistId, YoutubePlaylistItemDetailsLevel detailLevel, int maxResults)
        {
            // The base address is read from the YouTubeApiUrl appSetting on each call, falling
            // back to the public v3 endpoint.
            var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["YouTubeApiUrl"] ?? "https://www.googleapis.com/youtube/v3/");

            var key = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("YouTubeApiKey");

            IRestRequest request = new RestRequest("playlistItems");
            request = request.AddQueryParameter("playlistId", playlistId);
            // The enum member's name is sent as the part value, so it must match a part name the
            // API accepts; Enum.GetName returns null for a value with no named member.
            request = request.AddQueryParameter("part", Enum.GetName(typeof(YoutubePlaylistItemDetailsLevel), detailLevel));
            request = request.AddQueryParameter("key", key);
            request = request.AddQueryParameter("maxResults", maxResults.ToString());

            // Execute also fills response.Data, but only Content is used, parsed separately by
            // Newtonsoft.Json.
            var response = client.Execute<YoutubePlaylistItems>(request);

            return JsonConvert.DeserializeObject<YoutubePlaylistItems>(response.Content);
        }
    }

    public class YoutubePlaylistItemThumbnail
    {
        [JsonProperty(PropertyName = "url")]
        public string URL { get; set; }

        /// <summary>
        /// Width and height are held as strings; numeric JSON values are converted to text on
        /// parsing.
        /// </summary>
        [JsonProperty(PropertyName = "width")]
        public string Width { get; set; }

        [JsonProperty(PropertyName = "height")]
        public string Height { get; set; }
    }

    public class YoutubePlaylistItemThumbnails
    {
        /// <summary>
        /// Each size is left null when its key is absent from the reply.
        /// </summary>
        [JsonProperty(PropertyName = "default")]
        public YoutubePlaylistItemThumbnail Default { get; set; }

        [JsonProperty(PropertyName = "medium")]
        public YoutubePlaylistItemThumbnail Medium { get; set; }

        [JsonProperty(PropertyName = "high")]
        public YoutubePlaylistItemThumbnail High { get; set; }

        [JsonProperty(PropertyName = "standard")]
        public YoutubePlaylistItemThumbnail Standard { get; set; }

        [JsonProperty(PropertyName = "maxres")]
        public YoutubePlaylistItemThumbnail Maxres { get; set; }
    }

    public class YoutubePlaylistPageInfo
    {
        /// <summary>
        /// Total items in the playlist versus the number returned in this page, which is bounded by
        /// maxResults.
        /// </summary>
        [JsonProperty(PropertyName = "totalResults")]
        public int  TotalResults { get; set; }

        [JsonProperty(PropertyName = "resultsPerPage")]
        public int  resultsPerPage { get; set; }
    }
}
