/*
 * Fetches Instagram media for the current site and keeps its OAuth token fresh through CMS
 * settings. GetRecentMedia and GetSelfMedia call the API with a stored token. When the reply
 * reports an OAuth error, they exchange the site's saved InstagramCode for a new token, save it
 * with UpdateAccessToken and call themselves again, up to ten times. GetAndUpdateToken saves a
 * newly received code and runs the same exchange. Settings resolve section-first, then site-wide,
 * through GetSetting, and a failed exchange marks the token expired and emails a request for a new
 * code.
 */
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers;
using System;
using System.Linq;
using System.Web;

namespace ralmeVio.Web
{
    public class InstagramRecentMediaService
    {
        /// <summary>
        /// The API's address, from the InstagramApiUrl appSetting.
        /// </summary>
        private static string ApiUrl => System.Configuration.ConfigurationManager.AppSettings["InstagramApiUrl"] ?? "https://api.instagram.com";

        /// <summary>
        /// Returns the Newtonsoft-parsed reply on a meta code of 200, and otherwise the
        /// RestSharp-parsed reply, which may be null. Retries starts at 0 and each retry passes it
        /// on increased by one, so once it reaches 10 no further call is made: at most eleven
        /// requests in all.
        /// </summary>
        public InstagramRecentMediaResponse GetRecentMedia(string accessToken, string tagName, int howMany, int retries = 0, int? sectionId = null)
        {
            //https://api.instagram.com/v1/tags/{tag-name}/media/recent?access_token=ACCESS-TOKEN

            var client = new RestClient(ApiUrl + "/v1/tags/" + tagName + "/media/recent?access_token=" + accessToken);
            var request = new RestRequest();
            request.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
            // Execute fills Data so that Meta can be inspected; on success the raw Content is
            // parsed again with Newtonsoft.Json to produce the returned value.
            var response = client.Execute<InstagramRecentMediaResponse>(request);

            if (response?.Data?.Meta?.Code == 200)
                return JsonConvert.DeserializeObject<InstagramRecentMediaResponse>(response.Content);
            else
            {
                // Only these two error types trigger a token renewal; any other failure is
                // returned at once.
                if (response?.Data?.Meta?.ErrorType == "OAuthAccessTokenException" || response?.Data?.Meta?.ErrorType == "OAuthParameterException")
                {
                    accessToken = GetAccessToken(sectionId);
                    // The new token is saved before the retry limit is checked, so even the last
                    // failing attempt still stores it. A false from UpdateAccessToken (no token,
                    // the email sentinel, or no stored setting) ends retrying.
                    if (UpdateAccessToken(accessToken, RewriteUrlHelper.SiteID, sectionId) && retries < 10)
                    {
                        return GetRecentMedia(accessToken, tagName, howMany, retries += 1, sectionId);
                    }
                }

                return response?.Data;
            }
        }

        public InstagramRecentMediaResponse GetSelfMedia(string accessToken, int howMany, int retries = 0, int? sectionId = null)
        {
            // Same flow as GetRecentMedia, but for the token owner's own media, with howMany sent
            // as the count parameter.
            var client = new RestClient(ApiUrl + "/v1/users/self/media/recent/?count=" + howMany + "&access_token=" + accessToken);
            var request = new RestRequest();
            request.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
            var response = client.Execute<InstagramRecentMediaResponse>(request);

            if (response?.Data?.Meta?.Code == 200)
                return JsonConvert.DeserializeObject<InstagramRecentMediaResponse>(response.Content);
            else
            {
                if (response?.Data?.Meta?.ErrorType == "OAuthAccessTokenException" || response?.Data?.Meta?.ErrorType == "OAuthParameterException")
                {
                    accessToken = GetAccessToken(sectionId);
                    if (UpdateAccessToken(accessToken, RewriteUrlHelper.SiteID, sectionId) && retries < 10)
                    {
                        return GetSelfMedia(accessToken, howMany, retries += 1, sectionId);
                    }
                }

                return response?.Data;
            }
        }

        /// <summary>
        /// Reads InstagramCode from site-level settings only and exchanges it with an empty
        /// redirect URI.
        /// </summary>
        private string GetAccessToken(int? sectionId = null)
        {
            var code = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("InstagramCode");
            return GetAccessToken(code, RewriteUrlHelper.SiteID, string.Empty, sectionId);
        }

        private static Setting GetSetting(string key, int siteId, int? sectionId = null)
        {
            // A section id of 0 is treated like null, so lookup goes straight to the site
            // settings; a section with no matching key also falls back to the site.
            if (sectionId != null && sectionId != 0)
            {
                var settingsAreaVal = Setting.SectionSettings(sectionId.Value).FirstOrDefault(s => s.Key == key);
                if (settingsAreaVal != null)
                    return settingsAreaVal;
            }

            return Setting.SiteSettings(siteId).FirstOrDefault(s => s.Key == key);
        }

        private static string GetSettingValue(string key, int siteId, int? sectionId = null)
        {
            var setting = GetSetting(key, siteId, sectionId);

            return setting?.Value;
        }

        /// <summary>
        /// Stores a new token and clears the expired flag. Returns false, writing nothing, for the
        /// "email-sent" sentinel, for no token (a failed exchange) or when no InstagramAccessToken
        /// setting exists yet, since this only updates and never creates.
        /// </summary>
        public bool UpdateAccessToken(string accessToken, int siteId, int? sectionId = null)
        {
            if (accessToken != null && accessToken != "email-sent")
            {
                var setting = GetSetting("InstagramAccessToken", siteId, sectionId);
                if (setting != null)
                {
                    // Writes back under the found setting's own id, site and section, so a
                    // site-level match is updated at site level even when a section id was passed.
                    Setting.SaveOrUpdate(setting.Id, $"{setting.SiteId}", $"{setting.SectionId}", "InstagramAccessToken", accessToken);

                    SetExpiredToken(siteId, sectionId, false);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Saves the received code at site level (sectionId is not passed to SetCode), then
        /// exchanges it and stores the resulting token for the given section.
        /// </summary>
        public bool GetAndUpdateToken(string code, int siteId, string redirectUri, int? sectionId = null)
        {
            SetCode(siteId, code);

            var accessToken = GetAccessToken(code, siteId, redirectUri, sectionId);

            return UpdateAccessToken(accessToken, siteId, sectionId);
        }

        public string GetAccessToken(string code, int siteId, string redirectUri, int? sectionId = null)
        {
            // Client id, secret and profile page each resolve section-first, so a section can
            // override the site's values.
            var clientId = GetSettingValue("InstagramClientId", siteId, sectionId);

            var clientSecret = GetSettingValue("InstagramClientSecret", siteId, sectionId);

            var profilePage = GetSettingValue("InstagramProfilePage", siteId, sectionId);

            var client = new RestClient(ApiUrl + "/oauth/access_token");

            IRestRequest request = new RestRequest
            {
                JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer(),
                Method = Method.POST
            };

            request = request.AddParameter("client_id", clientId);
            request = request.AddParameter("client_secret", clientSecret);
            request = request.AddParameter("grant_type", "authorization_code");
            request = request.AddParameter("code", code);
            request = request.AddParameter("redirect_uri", redirectUri);

            var response = client.Execute<InstagramAccessToken>(request);

            // A response with no body to deserialise yields a null token instead of an error.
            if (response.Data?.Code == 400)
            {
                ObjectDumper.Debug("InstagramAccessToken Error: " + response.Data.ErrorMessage);

                // Marks the token expired, then emails a request for a new code; the returned
                // sentinel makes UpdateAccessToken write nothing.
                SetExpiredToken(siteId, sectionId);

                EmailUtilities.SendEmail("instagramcode@company.example", "admin@company.example", string.Format("New instagram code needed for site: {0} section: {1}!", siteId, sectionId),
                    response.Data.ErrorMessage + " <br/> " + profilePage + " <br/> Click <a href='https://api.instagram.com/oauth/authorize/?client_id=YOUR_INSTAGRAM_CLIENT_ID&response_type=code&scope=public_content&redirect_uri=http://www.company.example'>here</a> to generate a new code.");

                return "email-sent";
            }
            else
               return response.Data?.AccessToken;
        }

        /// <summary>
        /// When no setting exists, passes Guid.Empty, the given site id and section 0; with the
        /// default expired of true this flags the token as expired.
        /// </summary>
        private static void SetExpiredToken(int siteId, int? sectionId = null, bool expired = true)
        {
            var setting = GetSetting("InstagramExpiredToken", siteId, sectionId);
            Setting.SaveOrUpdate(setting?.Id ?? Guid.Empty, $"{setting?.SiteId ?? siteId}", $"{setting?.SectionId ?? 0}", "InstagramExpiredToken", expired ? "True" : "False");
        }

        private static void SetCode(int siteId, string code, int? sectionId = null)
        {
            var setting = GetSetting("InstagramCode", siteId, sectionId);
            Setting.SaveOrUpdate(setting?.Id ?? Guid.Empty, $"{setting?.SiteId ?? siteId}", $"{setting?.SectionId ?? 0}", "InstagramCode", code);
        }
    }
}
