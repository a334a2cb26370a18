/*
 * Data holders that Newtonsoft.Json fills from Google OAuth replies: GoogleToken holds the token
 * fields and GoogleInfo the user profile, each property bound to its JSON key through
 * JsonProperty.
 */
using Newtonsoft.Json;
using RestSharp;
using System.Web;

namespace ralmeVio.Web
{
    public class GoogleToken : IToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }

    public class GoogleInfo : ISocialMediaInfo
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// FirstName takes the JSON name key, so it receives whatever that field holds rather than
        /// a separate given-name value.
        /// </summary>
        [JsonProperty("name")]
        public string FirstName { get; set; }

        [JsonProperty("family_name")]
        public string LastName { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }

        [JsonProperty("verified_email")]
        public bool VerifiedEmail { get; set; }

        [JsonProperty("picture")]
        public string Picture { get; set; }
    }
}
