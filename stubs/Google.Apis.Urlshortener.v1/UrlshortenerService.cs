// Stands in for Google.Apis.Urlshortener.v1's UrlshortenerService (not served by any registry): a client of a URL
// shortener at the address of the appSetting "UrlshortenerService.BaseUri".
using System.Configuration;
using Google.Apis.Services;

namespace Google.Apis.Urlshortener.v1
{
    /// <summary>
    /// Client of the URL shortener: its one resource, the short links.
    /// </summary>
    public class UrlshortenerService : BaseClientService
    {
        private const string DefaultBaseUri = "https://www.googleapis.com/urlshortener/v1/";

        public UrlshortenerService(Initializer initializer)
            : base(initializer)
        {
            string baseUri = ConfigurationManager.AppSettings["UrlshortenerService.BaseUri"];
            BaseUri = string.IsNullOrEmpty(baseUri) ? DefaultBaseUri : baseUri;
            Url = new UrlResource(this);
        }

        /// <summary>
        /// Base address of the shortener; its short links live at "url" below it.
        /// </summary>
        public string BaseUri { get; private set; }

        public UrlResource Url { get; private set; }
    }
}
