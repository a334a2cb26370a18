/*
 * Sends a Gif-type CMS Resource as raw bytes, taking the response MIME type from the resource
 * rather than fixing it to image/gif.
 */
using ralmeVio.CMS;
using ralmeVio.Handlers;
using System.Web;

namespace ralmeVio.Web.Handlers
{
    public class GetImageGif : GetResourceFile
    {
        protected override ContentType ServedFile
        {
            get { return ContentType.Gif; }
        }

        protected override void ServeFile(HttpContext context, CMS.Data.Entities.Resource currentFile)
        {
            context.Response.ContentType = currentFile.MimeType;
            context.Response.BinaryWrite(currentFile.FileContent.ToArray());
            context.Response.Flush();
            // Ending after the flush stops any further output.
            context.Response.End();
        }
    }
}
