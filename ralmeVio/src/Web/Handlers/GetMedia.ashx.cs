/*
 * Serves a stored or remote picture as an image response, optionally resized and stamped with a
 * text watermark. ProcessRequest works out a media id from the MediaId request value or the raw
 * URL. It loads the image from the media record's stored resource when there is one, and otherwise
 * downloads the media URL, falling back to the DefaultImageUrl app setting. Dimensions and
 * Watermark read their choices from the query string: a non-null Dimensions sends the image
 * through Resize, and a non-null Watermark redraws it through ImageWatermark. The output keeps the
 * image's own format, with JPEG for anything other than GIF, PNG or BMP, and the response is
 * marked publicly cacheable for 30 days.
 */
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;

namespace ralmeVio.Web.Handlers
{
    /// <summary>
    /// Requested output size; a null from GetDimensions means the image keeps its own size.
    /// </summary>
    internal class Dimensions
    {
        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Gets the dimensions from query string
        /// </summary>
        /// <returns></returns>
        public static Dimensions GetDimensions(HttpContext context)
        {

            string width = context.Request.QueryString["Width"];
            string height = context.Request.QueryString["height"];
            int w = 0;
            int h = 0;
            // A missing or non-numeric value leaves the number at 0, so ?Width=200 gives Width 200
            // and Height 0.
            int.TryParse(width, out w);
            int.TryParse(height, out h);

            // Only when both numbers are 0 is null returned, so a single given side still triggers
            // a resize.
            if (w.Equals(0) && h.Equals(0)) return null;

            return new Dimensions() { Width = w, Height = h };
        }
    }

    internal class Watermark
    {
        public string WatermarkText { get; set; }

        /// <summary>
        /// Gets the watermark from query string
        /// </summary>
        /// <returns></returns>
        public static Watermark GetWatermark(HttpContext context)
        {
            // The rules are checked in order (demo request, the site's HideWatermarkSign setting,
            // then status) and the first that fits wins. The first two return an empty text rather
            // than null, so ProcessRequest still runs the watermark pass but draws no words.
            if (IsDemo(context))
                return new Watermark() { WatermarkText = "" };

            int siteId = 0;
            int.TryParse(context.Request.QueryString["siteId"], out siteId);
            if (siteId != 0)
                if (SiteExtensions.Key(Setting.SiteSettings(siteId), "HideWatermarkSign") == "On")
                    return new Watermark() { WatermarkText = "" };

            // Any status other than empty or Active becomes the text; ?status=Sold gives Sold,
            // which ProcessRequest upper-cases to SOLD. Returning null skips the watermark pass
            // entirely.
            if (context.Request.QueryString["status"] != null && context.Request.QueryString["status"] != "" && context.Request.QueryString["status"] != "Active")
                return new Watermark() { WatermarkText = context.Request.QueryString["status"] };

            return null;
        }

        /// <summary>
        /// Hands both the browser's Referer header and the referrer query value to
        /// DemoWatermarkRules; the query value is an empty string when it is absent.
        /// </summary>
        private static bool IsDemo(HttpContext context)
        {
            var Referrer = string.Empty;
            if (context.Request.QueryString["referrer"] != null && context.Request.QueryString["referrer"] != "")
                Referrer = context.Request.QueryString["referrer"].ToString();

            bool isDemo = DemoWatermarkRules.IsDemo(context.Request.UrlReferrer, Referrer);

            return isDemo;
        }
    }

    public class GetMedia : IHttpHandler
    {
        /// <summary>
        /// Regular expression from appSettings whose first capture group holds the media id inside
        /// a raw URL.
        /// </summary>
        public static string MediaRequestPattern
        {
            get { return ConfigurationManager.AppSettings["MediaRequestPattern"]; }
        }

        /// <summary>
        /// Returns 0 whenever no id can be read, and that 0 is passed to Media.GetMediaByID like
        /// any other id.
        /// </summary>
        private int MediaId(HttpContext context)
        {
            if (context.Request["MediaId"] == null)
            {
                // Without a MediaId value, the id is group 1 of MediaRequestPattern matched
                // against the raw URL; a failed match yields an empty group and so 0.
                string rawURL = context.Request.RawUrl;
                Match match = Regex.Match(rawURL, MediaRequestPattern);
                int mediaId = 0;
                int.TryParse(match.Groups[1].Value, out mediaId);
                return mediaId;
            }
            else
            {
                try
                {
                    // Drops a trailing /v=... part before parsing, so MediaId=123/v=7 gives 123; a
                    // parse failure is logged and gives 0.
                    string s = Regex.Replace(context.Request["MediaId"], "/v=.*", "", RegexOptions.IgnoreCase);
                    return int.Parse(s);
                }
                catch (Exception ex)
                {
                    ObjectDumper.Error(ex);
                    return 0;
                }
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            Media media = Media.GetMediaByID(MediaId(context));
            Image res = null;
            // A stored resource is preferred; GetResource also sets Last-Modified from its upload
            // time.
            if (media != null && media.ResourceId != null)
            {
                res = GetResource(context, media.ResourceId.Value);
            }

            MemoryStream ms = new MemoryStream();
            // With no stored image, the media's own URL is downloaded; any failure in that
            // download or decode switches to the DefaultImageUrl app setting.
            if (res == null)
            {
                WebClient wc = new WebClient();
                try
                {
                    wc.Headers.Add("User-Agent", "PhotoMedia-GetMedia");
                    try
                    {
                        byte[] content = wc.DownloadData(media.MediaUrl);
                        ms = new MemoryStream(content);
                        res = new Bitmap(ms);
                    }
                    catch
                    {
                        byte[] content = wc.DownloadData(ConfigurationManager.AppSettings["DefaultImageUrl"]);
                        ms = new MemoryStream(content);
                    }

                    res = new Bitmap(ms);
                    wc.Dispose();                    
                }
                finally
                {
                    if (wc != null)
                        wc.Dispose();
                }
            }

            Dimensions dimensions = Dimensions.GetDimensions(context);

            Image resizedImage = null;
            // When resizing, the X-Image headers report the requested numbers rather than the size
            // Resize produces; with only Width=200 given, X-Image-Height is 0.
            if (dimensions != null)
            {
                resizedImage = Resize(context, res, dimensions);
                context.Response.Headers.Add("X-Image-Width", string.Format("{0}", dimensions.Width));
                context.Response.Headers.Add("X-Image-Height", string.Format("{0}", dimensions.Height));
            }
            else
            {
                resizedImage = res;
                context.Response.Headers.Add("X-Image-Width", string.Format("{0}", res?.Size.Width));
                context.Response.Headers.Add("X-Image-Height", string.Format("{0}", res?.Size.Height));
            }

            // The encoder follows the image's own format so a GIF stays GIF; every format other
            // than GIF, PNG or BMP is encoded as JPEG.
            var imageFormat = ImageFormat.Jpeg;
            if (resizedImage.RawFormat.Equals(ImageFormat.Gif))
                imageFormat = ImageFormat.Gif;
            else if (resizedImage.RawFormat.Equals(ImageFormat.Png))
                imageFormat = ImageFormat.Png;
            else if (resizedImage.RawFormat.Equals(ImageFormat.Bmp))
                imageFormat = ImageFormat.Bmp;
            else
                imageFormat = ImageFormat.Jpeg;

            Watermark watermark = Watermark.GetWatermark(context);
            Image returnFileSaveGif = null;

            if (watermark != null)
            {
                ImageWatermark imageWatermark = new ImageWatermark(
                    watermark.WatermarkText.ToUpper(),
                    "TimesNew",
                    150,
                    System.Drawing.FontStyle.Bold,
                    Color.White,
                    165
                );
                // The output of Apply is encoded in the chosen format and decoded into a new
                // Bitmap, which is what gets sent. ms2 stays open because a GDI+ Bitmap needs its
                // source stream while it lives.
                MemoryStream ms2 = new MemoryStream();
                imageWatermark.Apply(resizedImage).Save(ms2, imageFormat);
                returnFileSaveGif = new Bitmap(ms2);
            }
            else
                returnFileSaveGif = resizedImage;

            // Public caching with a 30-day expiry lets browsers and proxies reuse the image.
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            context.Response.Cache.SetExpires(DateTime.Now.AddDays(30));            

            if (ImageFormat.Gif.Equals(imageFormat))
                context.Response.ContentType = "image/gif";
            else if (ImageFormat.Jpeg.Equals(imageFormat))
                context.Response.ContentType = "image/jpeg";
            else if (ImageFormat.Png.Equals(imageFormat))
                context.Response.ContentType = "image/png";
            else if (ImageFormat.Bmp.Equals(imageFormat))
                context.Response.ContentType = "image/bmp";
            else
                context.Response.ContentType = "image/jpeg";

            // The image is encoded into a memory buffer first, and the whole buffer is then copied
            // to the response.
            using (MemoryStream stream = new MemoryStream())
            {
                try
                {
                    returnFileSaveGif.Save(stream, imageFormat);
                    stream.WriteTo(context.Response.OutputStream);
                }
                catch
                {
                }
            }
            context.Response.Flush();
            context.Response.End();

            ms.Dispose();
        }

        /// <summary>
        /// Null and GIF input come back unchanged, so GIFs are never resized. PNG input is
        /// re-encoded as JPEG and decoded again, then ResizeImageUtils.ResizeImage scales it to the
        /// requested width and height.
        /// </summary>
        private Image Resize(HttpContext context, Image input, Dimensions dimensions)
        {
            if (input == null) return input;            

            // Saving gif binary not supported in .Net framework till now.
            if (ImageFormat.Gif.Equals(input.RawFormat))
            {
                return input;
            }

            // Saving PNG format has got issues. Converting to JPG before Saving in .Net 3.5
            if (ImageFormat.Png.Equals(input.RawFormat))
            {
                MemoryStream ms = new MemoryStream();
                input.Save(ms, ImageFormat.Jpeg);
                input = new Bitmap(System.Drawing.Image.FromStream(ms));
                ms.Close();
                ms.Dispose();
            }

            Image result = ResizeImageUtils.ResizeImage(dimensions.Width, dimensions.Height, input);
            return result;
        }

        /// <summary>
        /// Decodes the resource's stored bytes into a Bitmap, or returns null when there is no
        /// resource or no content. The memory stream is left open because the Bitmap reads from it
        /// for its whole life. Last-Modified uses the current culture's full date and time pattern.
        /// </summary>
        public Image GetResource(HttpContext context, int resourceId)
        {
            Resource res = Resource.GetById(resourceId);
            if (res != null && res.FileContent != null)
            {
                context.Response.AddHeader("Last-Modified", res.Uploaded.ToString("F"));
                MemoryStream ms = new MemoryStream(res.FileContent.ToArray());
                Bitmap bitmap = new Bitmap(ms);

                var imageFormat = bitmap.RawFormat;                
                return bitmap;
            }
            return null;
        }

        /// <summary>
        /// False, so ASP.NET creates a new handler instance for every request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
