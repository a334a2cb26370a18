/*
 * Proxies a photo from a remote photo server, passing the upstream content type and bytes straight
 * through. The local raw URL is stripped of the application path and of any trailing /v=... part.
 * It is then appended after a slash to the SIBORPhotosUrl app setting, or to a built-in default.
 * The reply is streamed back in 8 KB chunks.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;

namespace ralmeVio.Web.Handlers
{
    public class SIBORPhotosHandler : IHttpHandler
    {
        #region IHttpHandler Members

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            string rawURL = context.Request.RawUrl;
            // The application path is used as a regular expression and every match is removed.
            // With path /app, /app/img/1.jpg/v=3 becomes /img/1.jpg/v=3, and the next step turns
            // that into /img/1.jpg.
            if (!string.IsNullOrEmpty(RewriterUrlUtil.GetApplicationPath()))
                rawURL = Regex.Replace(rawURL, RewriterUrlUtil.GetApplicationPath(), "", RegexOptions.IgnoreCase);


            rawURL = Regex.Replace(rawURL, "/v=.*", "", RegexOptions.IgnoreCase);
            string url = string.Format((System.Configuration.ConfigurationManager.AppSettings["SIBORPhotosUrl"] ?? "http://mls.sibor.com") + "/{0}", rawURL);           
            System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // GetResponse throws a WebException for an error status, so in that case none of the
            // headers below are set.
            using (var response = (HttpWebResponse)request.GetResponse())
            {

            // Last-Modified carries the time of this request, not of the photo, and expiry is set
            // 30 days ahead.
            context.Response.Headers.Add("Last-Modified", string.Format("{0:F}", DateTime.Now));
            context.Response.ContentType = response.ContentType;
            context.Response.Cache.SetExpires(DateTime.Now.AddDays(30));

            System.IO.Stream imgStream = response.GetResponseStream();
            byte[] buffer = new byte[8192];
            int bytesRead = 0;
            // Reads until Read returns 0, writing only the bytes actually read each time.
            do
            {
                bytesRead = imgStream.Read(buffer, 0, buffer.Length);
                if (bytesRead != 0)
                {
                    context.Response.OutputStream.Write(buffer, 0, bytesRead);
                }
            } while (bytesRead > 0);
            }

            context.Response.Flush();
            context.Response.End();
        }

        #endregion IHttpHandler Members
    }
}
