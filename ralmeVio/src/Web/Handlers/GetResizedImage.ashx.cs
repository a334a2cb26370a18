/*
 * Fetches a remote image named by the url query parameter, resizes it and, when the request counts
 * as a demo, stamps a DEMO watermark before streaming it back. The url is accepted only as
 * absolute http or https. Its resolved addresses must not be internal unless a configured setting
 * names the host. A failure in validation, download or decoding falls back to the configured
 * photo-not-available image. GIFs are returned unresized, PNGs are flattened through a JPEG round
 * trip before resizing, and other formats are resized directly. ImageProxy reuses the address
 * checks, which is why they are internal static.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.IO;
using System.Net;
using ralmeVio.DataCore;

namespace ralmeVio.Web.Handlers
{
    public class GetResizedImage : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            String url = String.Empty;
            String status = String.Empty;
            string referrer = string.Empty;

            // The value of the Width parameter ends up in width_i and the value of height in
            // height_i, via the two strings below; a missing or non-numeric value gives 0.
            string height = context.Request.QueryString["Width"];
            string width = context.Request.QueryString["height"];

            int width_i = 0;
            int height_i = 0;
            int.TryParse(height, out width_i);
            int.TryParse(width, out height_i);

            // The fallback image address comes from PhotoNotAvailableUrl, with a built-in default
            // when the setting is absent.
            string url404 = System.Configuration.ConfigurationManager.AppSettings["PhotoNotAvailableUrl"] ?? "https://www.listing-photos.example/photos_listings/photo_not_available_240x180.jpg";

            if (context.Request.QueryString["status"] != null && context.Request.QueryString["status"] != "") status = context.Request.QueryString["status"].ToString();
            if (context.Request.QueryString["url"] != null && context.Request.QueryString["url"] != "") url = context.Request.QueryString["url"].ToString();
            if (context.Request.QueryString["referrer"] != null && context.Request.QueryString["referrer"] != "") referrer =
                context.Request.QueryString["referrer"].ToString();

            //-- let's throw out a few headers just to be safe
            System.Net.WebClient wc = new System.Net.WebClient();
            wc.Headers.Add("User-Agent", "elreRel-GetResizedImage");

            Bitmap img = null;

            // Any exception here, whether a URL rejected by ToWebUri, a failed download or bytes
            // that aren't an image, switches to the not-available image. That second read is not
            // wrapped, so its failure ends the request with an exception.
            try
            {
                img = ReadBitmap(wc.OpenRead(ToWebUri(url)));
            }
            catch
            {
                img = ReadBitmap(wc.OpenRead(url404));
            }

            wc.Dispose(); wc = null;

            // The decoded format is captured before any conversion, so output is written in the
            // source's format, including for the PNGs re-encoded below.
            var DefaultFormat = img.RawFormat;

            // The content type follows the decoded format, with JPEG for anything unrecognised.
            if (img.RawFormat.Equals(ImageFormat.Gif))
                context.Response.ContentType = "image/gif";
            else if (img.RawFormat.Equals(ImageFormat.Jpeg))
                context.Response.ContentType = "image/jpeg";
            else if (img.RawFormat.Equals(ImageFormat.Png))
                context.Response.ContentType = "image/png";
            else if (img.RawFormat.Equals(ImageFormat.Bmp))
                context.Response.ContentType = "image/bmp";
            else
                context.Response.ContentType = "image/jpeg";

            // HTTP 1.1.
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            // Responses may be cached publicly for one day.
            context.Response.Cache.SetExpires(DateTime.Now.AddDays(1));

            var imWatermark = new ImageWatermark("DEMO", "TimesNew", 150, FontStyle.Bold, Color.Red, 100);

            // The watermark decision takes both the request's Referer header and the referrer
            // query value.
            bool IsDemo = DemoWatermarkRules.IsDemo(context.Request.UrlReferrer, referrer);

            ObjectDumper.Debug($"isDemo: {IsDemo}; context.Request.UrlReferrer: {context.Request.UrlReferrer}; referrerQS: {referrer}");

            // GIFs skip resizing and are saved again as GIF, with or without the watermark.
            if (img.RawFormat.Equals(ImageFormat.Gif))
            {
                if (IsDemo)
                {
                    using (MemoryStream memory = new MemoryStream())
                    {
                        using (Image marked = imWatermark.Apply(img))
                            marked.Save(memory, DefaultFormat);
                        memory.WriteTo(context.Response.OutputStream);
                    }
                }
                else
                {
                    using (MemoryStream memory = new MemoryStream())
                    {
                        img.Save(memory, DefaultFormat);
                        memory.WriteTo(context.Response.OutputStream);
                    }
                }
            }
            else
            {
                System.Drawing.Image jpeg;

                // Saving to JPEG and decoding back drops any transparency, since JPEG has no alpha
                // channel. The new Bitmap copies the pixels so the decoded image can be released.
                // The result is still written as PNG, because DefaultFormat was taken beforehand.
                if (img.RawFormat.Equals(ImageFormat.Png))
                {
                    var sampleStream = new System.IO.MemoryStream();
                    img.Save(sampleStream, ImageFormat.Jpeg);
                    using (Image decoded = Image.FromStream(sampleStream))
                    {
                        img.Dispose();
                        img = new Bitmap(decoded);
                    }
                    sampleStream.Close();
                    sampleStream.Dispose();
                }

                jpeg = ResizeImageUtils.ResizeImage(width_i, height_i, img);

                if (IsDemo)
                {
                    using (MemoryStream memory = new MemoryStream())
                    {
                        // The watermark goes on the resized image, which is cast to Bitmap for
                        // Apply.
                        using (Image marked = imWatermark.Apply((Bitmap)jpeg))
                            marked.Save(memory, DefaultFormat);
                        memory.WriteTo(context.Response.OutputStream);
                    }
                }
                else
                {
                    using (MemoryStream memory = new MemoryStream())
                    {
                        jpeg.Save(memory, DefaultFormat);
                        memory.WriteTo(context.Response.OutputStream);
                    }
                }

                jpeg.Dispose();
            }

            img.Dispose();
        }

        private static Uri ToWebUri(string url)
        {
            // Relative or malformed URLs make this constructor throw, and the caller's catch turns
            // that into the fallback image.
            Uri uri = new Uri(url, UriKind.Absolute);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                throw new WebException("Unsupported URI scheme.");
            // Every address the host resolves to is checked, so a name with one internal address
            // among public ones is still rejected unless a setting names it.
            foreach (IPAddress address in Dns.GetHostAddresses(uri.DnsSafeHost))
                if (IsInternalAddress(address) && !IsSettingsHost(uri, address))
                    throw new WebException("Unsupported host address.");
            return uri;
        }

        // The hosts that the program's own settings name (its files host, the photo hosts) are where its pages
        // link pictures from, so they stay allowed at an internal address (here and in ImageProxy).
        internal static bool IsSettingsHost(Uri uri, IPAddress address)
        {
            foreach (string key in System.Configuration.ConfigurationManager.AppSettings.AllKeys)
            {
                Uri named;
                IPAddress namedAddress;
                // A setting matches when it parses as an absolute URI on the same port and either
                // names the same host, ignoring case, or is a literal IP equal to the resolved
                // address.
                if (Uri.TryCreate(System.Configuration.ConfigurationManager.AppSettings[key], UriKind.Absolute, out named) && named.Port == uri.Port
                    && (string.Equals(named.DnsSafeHost, uri.DnsSafeHost, StringComparison.OrdinalIgnoreCase)
                        || (IPAddress.TryParse(named.DnsSafeHost, out namedAddress) && namedAddress.Equals(address))))
                    return true;
            }
            // Returns false when no setting matches, including settings that aren't absolute URIs,
            // so an internal address stays rejected.
            return false;
        }

        internal static bool IsInternalAddress(IPAddress ip)
        {
            // An IPv4 address wrapped as IPv6 (::ffff:a.b.c.d) is unwrapped first so the IPv4
            // rules below apply to it.
            if (ip.IsIPv4MappedToIPv6) ip = ip.MapToIPv4();
            if (IPAddress.IsLoopback(ip)) return true;
            byte[] b = ip.GetAddressBytes();
            if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                return ip.IsIPv6LinkLocal || ip.IsIPv6SiteLocal || (b[0] & 0xFE) == 0xFC || ip.Equals(IPAddress.IPv6Any);
            return b[0] == 0 || b[0] == 10 || b[0] == 127
                || (b[0] == 100 && b[1] >= 64 && b[1] <= 127)
                || (b[0] == 169 && b[1] == 254)
                || (b[0] == 172 && b[1] >= 16 && b[1] <= 31)
                || (b[0] == 192 && b[1] == 168);
        }

        /// <summary>
        /// Copies the whole response into memory and disposes the source, so the Bitmap no longer
        /// depends on the network stream. GDI+ needs the stream behind a Bitmap to stay readable
        /// for the image's lifetime, and the buffer is left undisposed for that reason.
        /// </summary>
        private static Bitmap ReadBitmap(Stream source)
        {
            using (source)
            {
                var buffer = new MemoryStream();
                source.CopyTo(buffer);
                // CopyTo leaves the buffer at its end, so it is rewound for the Bitmap to read
                // from the start.
                buffer.Position = 0;
                return new Bitmap(buffer);
            }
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
