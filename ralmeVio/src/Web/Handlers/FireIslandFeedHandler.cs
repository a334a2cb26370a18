/*
 * Returns the Fire Island listing feed as XML text from ListingFeeds.FeedContent, for the SiteId
 * found in the rewritten request URL. If SiteId is absent or not an integer, nothing is written.
 */
using ralmeVio.Data;
using System;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace ralmeVio.Web.Handlers
{
	public class FireIslandFeedHandler : IHttpHandler
	{
		public FireIslandFeedHandler()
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
				string result = ListingFeeds.FeedContent(iSiteId, Data.FeedType.Firelsland);

				Response.ContentType = "text/xml";

				Response.Write(result);
				Response.Output.Flush();
			}
		}

		/// <summary>
		/// Walks the element tree depth-first and moves every element with no namespace into xmlns.
		/// Elements that already have a namespace keep it, but their children are still visited,
		/// and attributes are left as they are.
		/// </summary>
		public static void SetDefaultXmlNamespace(XElement xelem, System.Xml.Linq.XNamespace xmlns)
		{
			if (xelem.Name.NamespaceName == String.Empty)
				xelem.Name = xmlns + xelem.Name.LocalName;

			foreach (XElement elem in xelem.Elements())
				SetDefaultXmlNamespace(elem, xmlns);
		}

		public bool IsReusable
		{
			get
			{
				return true;
			}
		}
	}
}
