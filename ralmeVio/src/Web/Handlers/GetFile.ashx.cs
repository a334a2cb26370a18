/*
 * Sends a File-type CMS Resource inline under its stored MIME type, with its file name, byte
 * length and a thirty-day expiry set before the bytes are written.
 */
using System;
using System.Web;
using ralmeVio.CMS;
using ralmeVio.Handlers;

namespace ralmeVio.Web.Handlers
{
    public class GetFile : GetResourceFile
    {
        protected override ContentType ServedFile
        {
            get { return ContentType.File; }
        }

        protected override void ServeFile(HttpContext context, CMS.Data.Entities.Resource currentFile)
        {
            context.Response.Cache.SetExpires(DateTime.Now.AddDays(30));
            // Spaces are replaced with %20, so a name like "my report.pdf" becomes
            // "my%20report.pdf" and stays one token in the header.
            context.Response.AppendHeader(
                "content-disposition", "inline; filename=" + currentFile.FileName.Replace(" ", "%20"));
            context.Response.AppendHeader(
                "content-length", string.Format("{0}", currentFile.FileContent.Length));

            context.Response.ContentType = currentFile.MimeType;
            context.Response.BinaryWrite(currentFile.FileContent.ToArray());
            context.Response.Flush();
            context.Response.End();
        }
    }
}
