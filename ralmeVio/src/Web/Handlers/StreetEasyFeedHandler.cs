/*
 * Returns the StreetEasy listing feed as XML text from ListingFeeds.FeedContent, for the SiteId
 * parsed from the rewritten request URL. When SiteId is missing or not an integer, nothing is
 * written and the response stays empty.
 */
using ralmeVio.Data;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace ralmeVio.Web.Handlers
{
    public class StreetEasyFeedHandler : IHttpHandler
    {
        public StreetEasyFeedHandler()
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
                string result = ListingFeeds.FeedContent(iSiteId, FeedType.StreetEasy);

                Response.ContentType = "text/xml";

                Response.Write(result);
                Response.Output.Flush();
            }
        }

        /// <summary>
        /// Recursively gives every element that lacks a namespace the supplied one.
        /// Already-namespaced elements are left alone, but their descendants are still processed.
        /// </summary>
        public static void SetDefaultXmlNamespace(XElement xelem, System.Xml.Linq.XNamespace xmlns)
        {
            if (xelem.Name.NamespaceName == string.Empty)
                xelem.Name = xmlns + xelem.Name.LocalName;

            foreach (XElement elem in xelem.Elements())
                SetDefaultXmlNamespace(elem, xmlns);
        }

        /// <summary>
        /// No per-request state is kept in fields, so one instance may serve many requests.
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
