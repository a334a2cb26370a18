// Stands in for Google.Apis.Services.BaseClientService (Google.Apis.Urlshortener.v1 is not served by any registry).
namespace Google.Apis.Services
{
    /// <summary>
    /// Base of a Google API client: holds what it was built with.
    /// </summary>
    public abstract class BaseClientService
    {
        protected BaseClientService(Initializer initializer)
        {
            ApiKey = initializer.ApiKey;
        }

        /// <summary>
        /// The key sent with each call.
        /// </summary>
        public string ApiKey { get; private set; }

        /// <summary>
        /// What a client is built with.
        /// </summary>
        public class Initializer
        {
            public string ApiKey { get; set; }
        }
    }
}
