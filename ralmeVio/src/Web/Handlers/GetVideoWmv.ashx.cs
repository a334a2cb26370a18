/*
 * Writes a Video-type CMS Resource's bytes under its stored MIME type, but only when the
 * resource's own ContentType equals Video; otherwise nothing is written.
 */
using ralmeVio.CMS;
using ralmeVio.Handlers;
using System.Web;

namespace ralmeVio.Web.Handlers
{
    public class GetVideoWmv : GetResourceFile
    {
        protected override ContentType ServedFile { get { return ContentType.Video; } }

        protected override void ServeFile(HttpContext context, CMS.Data.Entities.Resource currentFile)
        {
            if (currentFile.ContentType == ServedFile)
            {
                context.Response.ContentType = currentFile.MimeType;
                context.Response.BinaryWrite(currentFile.FileContent.ToArray());
            }
        }
    }
}
