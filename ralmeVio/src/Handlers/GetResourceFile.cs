/*
 * Base for handlers that serve stored Resource records, found by a numeric FileId or, failing
 * that, by FileName. Subclasses supply ServedFile and ServeFile, which writes the content.
 * ProcessRequest calls ServeFile only when it finds a record with non-null FileContent; otherwise
 * the response stays empty. ResizeImage is a static helper that scales image bytes and re-encodes
 * them as JPEG.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.Handlers
{
    public abstract class GetResourceFile : IHttpHandler
    {
        protected abstract ContentType ServedFile { get; }

        protected abstract void ServeFile(HttpContext context, Resource currentFile);

        private int? FileId(HttpContext context)
        {
            if (context.Request["FileId"] == null)
            {
                return null;
            }
            try
            {
                // Everything from '/v=' onward is dropped before parsing, so "42/v=3" yields 42; a
                // value that still fails to parse is logged and treated as absent.
                var filteredValue = Regex.Replace(context.Request["FileId"], "/v=.*", "", RegexOptions.IgnoreCase);
                return Int32.Parse(filteredValue);
            }
            catch (Exception exception)
            {
                ObjectDumper.Error(exception);
                return null;
            }
        }

        private string FileName(HttpContext context)
        {
            if (context.Request["FileName"] == null)
            {
                return string.Empty;
            }

            try
            {
                return context.Server.UrlDecode(context.Request["FileName"]);
            }
            catch (Exception exception)
            {
                ObjectDumper.Error(exception);
                // A missing name returns empty and a failed decode returns null; ProcessRequest
                // treats both as no name.
                return null;
            }
        }

        public static byte[] ResizeImage(int MaxWidth, int MaxHeight, byte[] bt)
        {
            var stream = new MemoryStream(bt);

            // The arguments enable embedded colour management and skip full validation of the
            // image data.
            Image srcImage = Image.FromStream(stream, true, false);

            var image = FixedSize(srcImage, MaxWidth, MaxHeight);

            var stream2 = new MemoryStream();
            // Output is always JPEG, whatever the input format.
            image.Save(stream2, ImageFormat.Jpeg);
            return stream2.ToArray();
        }

        private static Image FixedSize(Image imgPhoto, int Width, int Height)
        {
            int sourceWidth = imgPhoto.Width;
            int sourceHeight = imgPhoto.Height;
            int destHeight = 0;
            int destWidth = 0;
            float mPercent = 0;
            float nPercent = 0;
            // Only one bound is applied: width when it exceeds height, otherwise height, and the
            // other side follows the source aspect ratio. For 800x600 on a 1600x1200 source the
            // scale is 0.5, giving 800x600; for 300x400 on a 1000x2000 source the height wins with
            // a scale of 0.2, giving 200x400.
            if (Width > Height)
            {
                destWidth = Width;
                mPercent = ((float)Width / (float)sourceWidth);
                destHeight = Convert.ToInt32(sourceHeight * mPercent);
            }
            else
            {
                destHeight = Height;
                nPercent = ((float)Height / (float)sourceHeight);
                destWidth = Convert.ToInt32(sourceWidth * nPercent);
            }

            var bmPhoto = new Bitmap(destWidth, destHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Mono's libgdiplus reports 0 dpi for a JPEG whose header has only an aspect ratio; GDI+ reports 96.
            bmPhoto.SetResolution(imgPhoto.HorizontalResolution > 0 ? imgPhoto.HorizontalResolution : 96, imgPhoto.VerticalResolution > 0 ? imgPhoto.VerticalResolution : 96);

            var grPhoto = Graphics.FromImage((Image)bmPhoto);
            grPhoto.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            grPhoto.DrawImage(imgPhoto,
                new Rectangle(0, 0,
                    destWidth,
                    destHeight));

            return (Image)bmPhoto;
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            var fileId = FileId(context);
            var fileName = FileName(context);
            // FileId takes precedence; FileName is consulted only when no valid id was given.
            if (fileId != null)
            {
                var currentFile = Resource.GetById((int)fileId);
                if (currentFile != null && currentFile.FileContent != null)
                {
                    ServeFile(context, currentFile);
                }
            }
            else if (!string.IsNullOrEmpty(fileName))
            {
                var currentFile = Resource.GetByFileName(fileName);
                if (currentFile != null && currentFile.FileContent != null)
                {
                    ServeFile(context, currentFile);
                }
            }
        }
    }
}
