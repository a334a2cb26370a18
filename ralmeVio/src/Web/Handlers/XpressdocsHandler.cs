/*
 * Returns the Xpressdocs listing feed as XML text from ListingFeeds.FeedContent, for the SiteId
 * found in the rewritten request URL. Nothing is written when SiteId is absent or not an integer.
 */
using ralmeVio.Data;
using System;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace ralmeVio.Web.Handlers
{
	public class XpressdocsHandler : IHttpHandler
	{
		public XpressdocsHandler()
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
                string result = ListingFeeds.FeedContent(iSiteId, Data.FeedType.Xpressdocs);

                Response.ContentType = "text/xml";

				Response.Write(result);
				Response.Output.Flush();
			}
		}

		/// <summary>
		/// Puts every unqualified element of the tree into xmlns, recursing through all children.
		/// It leaves existing namespaces and attributes unchanged.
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
