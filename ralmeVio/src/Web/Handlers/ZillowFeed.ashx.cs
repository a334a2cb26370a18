/*
 * Returns the Zillow XML listing feed for the site named by SiteId in the request's rewritten URL.
 * The SEO URL is turned back into its query form, the SiteId value is parsed, and the text from
 * ListingFeeds.FeedContent is written as text/xml.
 */
using System;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace ralmeVio.Web.Handlers
{
    public class ZillowFeedHandler : IHttpHandler
    {
        #region IHttpHandler Members

        public bool IsReusable
        {
            get
            {
                return true;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            HttpResponse response = context.Response;
            string rewritten = RewriterUrlUtil.FromSeoUrl(context.Request);
            // Looks only at the part after the first '?', splitting pairs on & and =, and matches
            // SiteId case-sensitively; ...?SiteId=15 yields 15.
            string siteId = rewritten.Substring(rewritten.IndexOf('?') + 1).Split('&').
                Select(s => new { items = s.Split('=') }).
                Where(b => b.items[0].Equals("SiteId")).Select(b => b.items[1]).FirstOrDefault();
            int id = 0;

            // A missing or non-numeric SiteId leaves the response empty.
            if (int.TryParse(siteId, out id))
            {
                string content = ListingFeeds.FeedContent(id, Data.FeedType.Zillow);
                response.ContentType = "text/xml";
                response.Write(content);
                response.Output.Flush();
            }
        }

        #endregion IHttpHandler Members

        /// <summary>
        /// Recursively gives xmlns to each element in the tree that has no namespace.
        /// </summary>
        public static void SetDefaultXmlNamespace(XElement xelem, XNamespace xmlns)
        {
            if (xelem.Name.NamespaceName == string.Empty)
                xelem.Name = xmlns + xelem.Name.LocalName;

            foreach (XElement childElement in xelem.Elements())
                SetDefaultXmlNamespace(childElement, xmlns);
        }
    }
}
