/*
 * Serves a Jpeg-type CMS Resource as an image that can be resized. The stored bytes are decoded
 * into a Bitmap, and the response MIME type is chosen from the decoded format rather than the
 * stored one. PNGs are passed through a JPEG re-encode, and the result is saved in the originally
 * decoded format.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using ralmeVio.Handlers;
using ralmeVio.CMS;
namespace ralmeVio.Web.Handlers
{
    public class GetImageJpeg : GetResourceFile
    {
        protected override ContentType ServedFile { get { return ContentType.Jpeg; } }

        protected override void ServeFile(HttpContext context, CMS.Data.Entities.Resource currentFile)
        {
            // Width and height come from the query string, and a missing or non-numeric value
            // parses to 0.
            string width = context.Request.QueryString["Width"];
            string height = context.Request.QueryString["height"];
            int w = 0, h = 0;
            int.TryParse(width, out w);
            int.TryParse(height, out h);
            byte[] image = currentFile.FileContent.ToArray();
            MemoryStream ms = new MemoryStream(image);
            Image orgImage = new Bitmap(ms);
            // The decoded format is kept here because the later reassignments of orgImage create
            // new Bitmaps whose RawFormat no longer reflects the source bytes.
            var orgFormat = orgImage.RawFormat;
            if (orgImage.RawFormat.Equals(ImageFormat.Gif))
                context.Response.ContentType = "image/gif";
            else if (orgImage.RawFormat.Equals(ImageFormat.Jpeg))
                context.Response.ContentType = "image/jpeg";
            else if (orgImage.RawFormat.Equals(ImageFormat.Png))
                context.Response.ContentType = "image/png";
            else if (orgImage.RawFormat.Equals(ImageFormat.Bmp))
                context.Response.ContentType = "image/bmp";
            else
                context.Response.ContentType = "image/jpeg";//Set Mime Type
            if (orgImage.RawFormat.Equals(ImageFormat.Png))
            {
                //Convert transparent png into Jpeg
                MemoryStream msJpeg = new MemoryStream();
                orgImage.Save(msJpeg, ImageFormat.Jpeg);
                orgImage = new Bitmap(Image.FromStream(msJpeg));
                msJpeg.Close();
                msJpeg.Dispose();
            }
            // Resizing runs when either dimension is nonzero, so ?Width=200 alone calls
            // ResizeImage(200, 0, ...), and ResizeImageUtils decides what a 0 dimension means.
            if(w != 0 || h != 0)
                orgImage = ResizeImageUtils.ResizeImage(w, h, orgImage);

            using (var m = new MemoryStream())
            {
                orgImage.Save(m, orgFormat);
                m.WriteTo(context.Response.OutputStream);
            }

            //Response
            context.Response.Flush();
            context.Response.End();
        }
    }
}
