/*
 * Sends a Document-type CMS Resource as raw bytes under its stored MIME type.
 */
using System.Web;
using ralmeVio.CMS;
using ralmeVio.Handlers;

namespace ralmeVio.Web.Handlers
{
    public class GetDoc : GetResourceFile
    {
        protected override ContentType ServedFile
        {
            get { return ContentType.Document; }
        }

        protected override void ServeFile(HttpContext context, CMS.Data.Entities.Resource currentFile)
        {
            context.Response.ContentType = currentFile.MimeType;
            context.Response.BinaryWrite(currentFile.FileContent.ToArray());
            context.Response.Flush();
            // End stops the request after the flush so nothing further is appended to the body.
            context.Response.End();
        }
    }
}
