/*
 * Exports the NY State listings feed for the SiteId in the rewritten request URL as a
 * pipe-delimited text attachment. A missing or non-numeric SiteId gives an empty response.
 */
using System;
using System.Linq;
using System.Web;
using ralmeVio.DataCore;
using ralmeVio.Data.Entities;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;

namespace ralmeVio.Web.Handlers
{
    public class NYStateFeedHandler : IHttpHandler
    {
        public NYStateFeedHandler()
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
                var result = ListingFeeds.NYStateFeed_ListingsContent(iSiteId);

                Response.ContentType = "text/csv";
                // The file name is the feed tag, the word listings and a yyyyMMddhhmm timestamp,
                // where hh is the 12-hour clock hour.
                Response.AddHeader("Content-Disposition", String.Format("attachment;filename=\"{0}.listings.{1}.txt\";", NYState_FEEDTAG(iSiteId), DateTime.Now.ToString("yyyyMMddhhmm")));

                WriteCSV<object>(result, Response);
                Response.Output.Flush();
            }
        }

        /// <summary>
        /// Writes one header line from the first item's public instance property names, then one
        /// line per item with its property values joined by '|'. For an item with Id = 7 and Price
        /// = 100, the output is Id|Price, then 7|100. A null property value becomes an empty field,
        /// and values are written without quoting or escaping.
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
            // A missing setting leaves the default FEEDTAG in the file name.
            var sssetting = Setting.SelSettingBySiteIdSettingsKey(siteId, "NYState_FEEDTAG");
            if (sssetting != null)
                feedTag = sssetting.Value;
            return feedTag;
        }

        /// <summary>
        /// The handler keeps no instance fields, so ASP.NET may reuse one instance across requests.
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
