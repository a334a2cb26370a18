/*
 * Serves a site's plain-text sitemap. The SiteId value is read from the mapped-back URL, and the
 * first section of that site's SiteMapTXT page is written as text/plain. If SiteId is absent or
 * not numeric, or the page is missing, no response body is written.
 */
using System;
using System.Linq;
using System.Web;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;

namespace ralmeVio.Web
{
    /// <summary>
    /// Summary description for SiteMapTXTHttpHandler
    /// </summary>
    public class SiteMapTXTHttpHandler : IHttpHandler
    {
        #region IHttpHandler Membri

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string url = RewriterUrlUtil.FromSeoUrl(context.Request);
            // For "...?SiteId=7" this yields "7". For "SiteId=" it yields "", which TryParse
            // rejects, so no page is looked up.
            var results = url.Substring(url.IndexOf('?') + 1).Split('&').Select((s) => new { items = s.Split('=') }).Where(b => b.items[0].Equals("SiteId")).Select(b => b.items[1]);
            var siteId = results.FirstOrDefault();
            int _siteId = 0;
            if (int.TryParse(siteId, out _siteId))
            {
                Page p = Page.GetPageByType(_siteId, PageType.SiteMapTXT);
                if (p != null)
                {
                    context.Response.Clear();

                    context.Response.ContentType = "text/plain";

                    // Only section 0 is sent; any further sections of the page are ignored.
                    context.Response.Write(p.PageSections[0].SectionHtml.Content);

                    context.Response.Flush();

                    context.Response.End();
                }
            }
        }

        #endregion
    }
}
