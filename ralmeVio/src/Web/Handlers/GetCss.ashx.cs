/*
 * Serves a stylesheet named by the cssFile request value: the value is mapped to a physical path,
 * and only an existing file with a .css extension (any letter case) is streamed back with public,
 * seven-day browser caching.
 */
using System;
using System.IO;
using System.Web;

namespace ralmeVio.Web.Handlers
{
    public class GetCss : IHttpHandler
    {
        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            //Get parameter (File name)
            string cssFile = context.Request["cssFile"];
            //Output File
            string file = context.Server.MapPath(string.Format("{0}", cssFile));

            // If the file is missing or not a .css file, the handler writes nothing and the
            // request ends with no body.
            if (File.Exists(file)
                && string.Equals(Path.GetExtension(file), ".css", StringComparison.OrdinalIgnoreCase))
            {
                context.Response.Cache.SetCacheability(HttpCacheability.Public);
                context.Response.Cache.SetExpires(DateTime.Now.AddDays(7)); //Add browser caching
                context.Response.ContentType = "text/css";
                context.Response.TransmitFile(file);
                context.Response.End();
            }
        }
    }
}
