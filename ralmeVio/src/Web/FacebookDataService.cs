/*
 * Plain data holders that Newtonsoft.Json fills from Facebook JSON: FacebookToken takes an OAuth
 * token reply and FacebookInfo a user profile. Each property is bound by JsonProperty to the
 * snake_case key shown, so a property can be renamed freely, but changing an attribute string
 * stops that field from binding.
 */
using Newtonsoft.Json;
using RestSharp;
using System.Web;

namespace ralmeVio.Web
{
    public class FacebookToken : IToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    } 

    public class FacebookInfo : ISocialMediaInfo
    {
        [JsonProperty("id")]
        public string  Id { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("first_name")]
        public string  FirstName { get; set; }

        [JsonProperty("last_name")]
        public string  LastName { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }
    }
}
