/*
 * Relays a remote image through this site. The target URL is taken from the raw request after
 * "url=" and checked with the same scheme and address rules as GetResizedImage. It is then decoded
 * into a Bitmap and re-encoded in its own format to the response, which may be cached publicly for
 * 30 days. Any failure to validate, fetch or decode switches to the configured photo-not-available
 * image.
 */
using System;
using System.Web;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.IO;
using System.Net;
using ralmeVio.DataCore;

namespace ralmeVio.Web.Handlers
{
    public class ImageProxy : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            // Retrieve the URL from the query string
            string url = "";
            string url404 = System.Configuration.ConfigurationManager.AppSettings["PhotoNotAvailableUrl"] ?? "https://www.listing-photos.example/photos_listings/photo_not_available_240x180.jpg";

            if (!string.IsNullOrEmpty(context.Request.Url.PathAndQuery))
                url = context.Request.Url.PathAndQuery.Substring(context.Request.Url.PathAndQuery.IndexOf("url=") + 4);
            else
                url = url404;

            //-- let's throw out a few headers just to be safe
            System.Net.WebClient wc = new System.Net.WebClient();
            wc.Headers.Add("User-Agent", "elreRel-ImageProxy");

            Bitmap img = null;
            // The stream is kept open until the end, because a Bitmap built on a stream reads from
            // it for its lifetime.
            Stream source = null;

            try
            {
                source = wc.OpenRead(ToWebUri(url));
                img = new Bitmap(source);
            }
            catch (Exception ex)
            {
                // A stream from the failed attempt is released before the fallback is opened; the
                // fallback read is not guarded, so its failure ends the request.
                if (source != null)
                    source.Dispose();
                source = wc.OpenRead(url404);
                img = new Bitmap(source);
            }

            if (img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Gif))
                context.Response.ContentType = "image/gif";
            else if (img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Jpeg))
                context.Response.ContentType = "image/jpeg";
            else if (img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Png))
                context.Response.ContentType = "image/png";
            else if (img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Bmp))
                context.Response.ContentType = "image/bmp";
            else
                context.Response.ContentType = "image/jpeg";

            // HTTP 1.1.
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            context.Response.Cache.SetExpires(DateTime.Now.AddDays(30));

            try
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    // Re-encodes in the decoded format, so the bytes sent can differ from the
                    // bytes fetched.
                    img.Save(memory, img.RawFormat);
                    memory.WriteTo(context.Response.OutputStream);
                }
            }
            catch
            {
                // http-partial-content issue
                img.Dispose();
            }

            // Disposal comes after the save: the image first, then the stream it was built on,
            // then the client.
            img.Dispose();
            source.Dispose();
            wc.Dispose(); wc = null;
        }

        private static Uri ToWebUri(string url)
        {
            Uri uri = new Uri(url, UriKind.Absolute);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                throw new WebException("Unsupported URI scheme.");
            foreach (IPAddress address in Dns.GetHostAddresses(uri.DnsSafeHost))
            {
                // These checks are shared with GetResizedImage, so a change to either rule affects
                // both handlers.
                if (GetResizedImage.IsInternalAddress(address) && !GetResizedImage.IsSettingsHost(uri, address))
                    throw new WebException("Unsupported host.");
            }
            return uri;
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
