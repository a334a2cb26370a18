/*
 * Returns the Trulia listing feed as XML text from ListingFeeds.FeedContent, for the SiteId parsed
 * from the rewritten request URL. A missing or non-numeric SiteId leaves the response empty.
 */
using ralmeVio.Data;
using System;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace ralmeVio.Web.Handlers
{
    public class TruliaFeedHandler : IHttpHandler
    {
        public TruliaFeedHandler()
        {
        }

        public void ProcessRequest(HttpContext context)
        {
            HttpResponse Response = context.Response;

            var virtualUrl = RewriterUrlUtil.FromSeoUrl(context.Request);
            var sSite = virtualUrl.Substring(virtualUrl.IndexOf('?') + 1).Split('&')
                                                                       .Select(s => new { Item = s, SItems = s.Split('=') })
                                                                       .Where(b => b.SItems[0].Equals("SiteId"))
                                                                       .Select(b => b.SItems[1])
                                                                       .FirstOrDefault();

            int iSiteId = 0;
            if (int.TryParse(sSite, out iSiteId))
            {
                string result = ListingFeeds.FeedContent(iSiteId, FeedType.Trulia);

                Response.ContentType = "text/xml";

                Response.Write(result);
                Response.Output.Flush();
            }
        }

        /// <summary>
        /// Depth-first, moves each element with an empty namespace name into xmlns. Elements
        /// already in some namespace keep it, while their children are still visited, and
        /// attributes are untouched.
        /// </summary>
        public static void SetDefaultXmlNamespace(XElement xelem, System.Xml.Linq.XNamespace xmlns)
        {
            if (xelem.Name.NamespaceName == string.Empty)
                xelem.Name = xmlns + xelem.Name.LocalName;

            foreach (XElement elem in xelem.Elements())
                SetDefaultXmlNamespace(elem, xmlns);
        }

        /// <summary>
        /// The handler holds no instance fields, so ASP.NET may reuse one instance across requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return true;
            }
        }
    }
}
