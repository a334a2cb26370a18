// Stands in for Google.Apis.Urlshortener.v1.Data.Url (not served by any registry).
namespace Google.Apis.Urlshortener.v1.Data
{
    /// <summary>
    /// A short link: the short URL and the long URL it leads to.
    /// </summary>
    public class Url
    {
        /// <summary>
        /// The short URL.
        /// </summary>
        public string Id { get; set; }

        public string LongUrl { get; set; }
    }
}
