/*
 * Carries a signed-in user's identity together with OAuth token fields. Only the token properties
 * have JsonProperty keys, while Id, names, Email and Service bind to JSON by their own names.
 */
using Newtonsoft.Json;
using System.Web;

namespace ralmeVio.Web
{
    public class SocialLoginData : IToken
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Service { get; set; }
        
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }
}
