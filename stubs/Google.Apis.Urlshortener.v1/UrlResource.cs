// Stands in for Google.Apis.Urlshortener.v1's url resource (not served by any registry).
namespace Google.Apis.Urlshortener.v1
{
    /// <summary>
    /// The short links of the shortener.
    /// </summary>
    public class UrlResource
    {
        private readonly UrlshortenerService _service;

        public UrlResource(UrlshortenerService service)
        {
            _service = service;
        }

        /// <summary>
        /// A request that shortens the body's LongUrl.
        /// </summary>
        public InsertRequest Insert(Data.Url body)
        {
            return new InsertRequest(_service, body);
        }
    }
}
