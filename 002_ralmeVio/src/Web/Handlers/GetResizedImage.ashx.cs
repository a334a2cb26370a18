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

            string height = context.Request.QueryString["Width"];
            string width = context.Request.QueryString["height"];

            int width_i = 0;
            int height_i = 0;
            int.TryParse(height, out width_i);
            int.TryParse(width, out height_i);

            string url404 = System.Configuration.ConfigurationManager.AppSettings["PhotoNotAvailableUrl"] ?? "https://www.listing-photos.example/photos_listings/photo_not_available_240x180.jpg";

            if (context.Request.QueryString["status"] != null && context.Request.QueryString["status"] != "") status = context.Request.QueryString["status"].ToString();
            if (context.Request.QueryString["url"] != null && context.Request.QueryString["url"] != "") url = context.Request.QueryString["url"].ToString();
            if (context.Request.QueryString["referrer"] != null && context.Request.QueryString["referrer"] != "") referrer =
                context.Request.QueryString["referrer"].ToString();

            //-- let's throw out a few headers just to be safe
            System.Net.WebClient wc = new System.Net.WebClient();
            wc.Headers.Add("User-Agent", "elreRel-GetResizedImage");

            Bitmap img = null;

            try
            {
                img = new Bitmap(wc.OpenRead(ToWebUri(url)));
            }
            catch
            {
                img = new Bitmap(wc.OpenRead(url404));
            }

            wc.Dispose(); wc = null;

            var DefaultFormat = img.RawFormat;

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
            context.Response.Cache.SetExpires(DateTime.Now.AddDays(1));

            var imWatermark = new ImageWatermark("DEMO", "TimesNew", 150, FontStyle.Bold, Color.Red, 100);

            bool IsDemo = DemoWatermarkRules.IsDemo(context.Request.UrlReferrer, referrer);

            ObjectDumper.Debug($"isDemo: {IsDemo}; context.Request.UrlReferrer: {context.Request.UrlReferrer}; referrerQS: {referrer}");

            if (img.RawFormat.Equals(ImageFormat.Gif))
            {
                if (IsDemo)
                {
                    using (MemoryStream memory = new MemoryStream())
                    {
                        imWatermark.Apply(img).Save(memory, DefaultFormat);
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

                if (img.RawFormat.Equals(ImageFormat.Png))
                {
                    var sampleStream = new System.IO.MemoryStream();
                    img.Save(sampleStream, ImageFormat.Jpeg);
                    img = new Bitmap(Image.FromStream(sampleStream));
                    sampleStream.Close();
                    sampleStream.Dispose();
                }

                jpeg = ResizeImageUtils.ResizeImage(width_i, height_i, img);

                if (IsDemo)
                {
                    using (MemoryStream memory = new MemoryStream())
                    {
                        imWatermark.Apply((Bitmap)jpeg).Save(memory, DefaultFormat);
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
            }
        }

        private static Uri ToWebUri(string url)
        {
            Uri uri = new Uri(url, UriKind.Absolute);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                throw new WebException("Unsupported URI scheme.");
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
