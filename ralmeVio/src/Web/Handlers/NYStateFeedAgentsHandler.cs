/*
 * Exports the NY State agents feed for the SiteId in the rewritten request URL as a pipe-delimited
 * text attachment. The file name comes from the site's NYState_FEEDTAG setting plus a timestamp.
 * WriteCSV turns whatever ListingFeeds.NYStateFeed_AgentsContent returns into rows through
 * reflection.
 */
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.DataCore;
using System;
using System.Linq;
using System.Web;

namespace ralmeVio.Web.Handlers
{
	public class NYStateFeedAgentsHandler : IHttpHandler
	{
		public NYStateFeedAgentsHandler()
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
				var result = ListingFeeds.NYStateFeed_AgentsContent(iSiteId);

				Response.ContentType = "text/csv";
				Response.AddHeader("Content-Disposition", String.Format("attachment;filename=\"{0}.agents.{1}.txt\";", NYState_FEEDTAG(iSiteId), DateTime.Now.ToString("yyyyMMddhhmm")));

				WriteCSV<object>(result, Response);
				Response.Output.Flush();
			}
		}
		/// <summary>
		/// The header comes from the first item's public instance property names. Every item then
		/// writes its own property values joined by '|', so all items are expected to share one
		/// shape. An empty sequence writes nothing, not even a header.
		/// </summary>
		public static void WriteCSV<T>(object items, HttpResponse response)
		{
			var headers = 0;
			foreach (var item in items.AsIEnumerable())
			{
				Type itemType = item.GetType();
				var props = itemType.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
				if (headers == 0)
				{
					response.Write(String.Join("|", props.Select(p => p.Name)));
					response.Write(Environment.NewLine);
					headers++;
				}
				response.Write(String.Join("|", props.Select(p => p.GetValue(item, null))));
				response.Write(Environment.NewLine);
			}
		}

		public string NYState_FEEDTAG(int siteId)
		{
			var feedTag = "FEEDTAG";
			// Falls back to the literal FEEDTAG when the site has no such setting.
			var sssetting = Setting.SelSettingBySiteIdSettingsKey(siteId, "NYState_FEEDTAG");
			if (sssetting != null)
				feedTag = sssetting.Value;
			return feedTag;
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
