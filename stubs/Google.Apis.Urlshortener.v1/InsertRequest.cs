// Stands in for Google.Apis.Urlshortener.v1's insert request (not served by any registry): posts the long URL as
// JSON to "<base>url?key=<api key>" and reads back the JSON {"id": short URL, "longUrl": long URL}.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Google.Apis.Urlshortener.v1
{
    /// <summary>
    /// One call that shortens a long URL.
    /// </summary>
    public class InsertRequest
    {
        private const string ServiceName = "urlshortener";

        private readonly UrlshortenerService _service;
        private readonly Data.Url _body;

        public InsertRequest(UrlshortenerService service, Data.Url body)
        {
            _service = service;
            _body = body;
        }

        /// <summary>
        /// Sends the request and returns the short link; a refusal or an unreachable service is a
        /// <see cref="GoogleApiException"/>.
        /// </summary>
        public Data.Url Execute()
        {
            var serializer = new JavaScriptSerializer();
            string address = _service.BaseUri.TrimEnd('/') + "/url?key=" + Uri.EscapeDataString(_service.ApiKey ?? string.Empty);
            try
            {
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    string answer = client.UploadString(address, "POST", serializer.Serialize(new { longUrl = _body.LongUrl }));
                    var fields = serializer.Deserialize<System.Collections.Generic.Dictionary<string, object>>(answer);
                    object id, longUrl;
                    fields.TryGetValue("id", out id);
                    fields.TryGetValue("longUrl", out longUrl);
                    return new Data.Url { Id = id as string, LongUrl = longUrl as string };
                }
            }
            catch (WebException ex)
            {
                string detail = ex.Message;
                if (ex.Response != null)
                {
                    using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                        detail += " " + reader.ReadToEnd();
                }
                throw new GoogleApiException(ServiceName, detail, ex);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException)
            {
                throw new GoogleApiException(ServiceName, "The answer is no JSON object: " + ex.Message, ex);
            }
        }
    }
}
