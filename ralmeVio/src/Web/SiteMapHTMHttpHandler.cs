/*
 * Serves a site's HTML sitemap page. The SEO URL is mapped back, the SiteId query value is picked
 * out, and the first section of that site's SiteMapHTML page is written as the whole response. If
 * SiteId is missing or not an integer, or no such page exists, nothing is written.
 */
using System;
using System.Linq;
using System.Web;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;

namespace ralmeVio.Web
{
    /// <summary>
    /// Summary description for SiteMapHTMHttpHandler
    /// </summary>
    public class SiteMapHTMHttpHandler : IHttpHandler
    {
        #region IHttpHandler Membri

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string url = RewriterUrlUtil.FromSeoUrl(context.Request);
            // For "...?SiteId=3&x=1" the text after '?' splits into "SiteId=3" and "x=1", and only
            // the pair named exactly SiteId is kept, giving "3". With no '?', IndexOf returns -1
            // and the whole URL is split.
            var results = url.Substring(url.IndexOf('?') + 1).Split('&').Select((s) => new { items = s.Split('=') }).Where(b => b.items[0].Equals("SiteId")).Select(b => b.items[1]);
            var siteId = results.FirstOrDefault();
            int _siteId = 0;
            if (int.TryParse(siteId, out _siteId))
            {
                Page p = Page.GetPageByType(_siteId, PageType.SiteMapHTML);
                if (p != null)
                {
                    context.Response.Clear();

                    context.Response.Write(p.PageSections[0].SectionHtml.Content);

                    context.Response.Flush();

                    // End stops the rest of the pipeline for this request once the flushed body is
                    // sent.
                    context.Response.End();
                }
            }
        }

        #endregion
    }
}
