/*
 * Builds listing export feeds for a site in several partner formats and saves each generated
 * result as a Feed record; three NY State methods return raw results instead. FeedContent starts
 * from active listings narrowed by the site's AdminEditListings filter. A saved search expression
 * on the feed's CMS page may replace that criteria, and the result goes to one per-format builder.
 * The builders get listing elements from Listing and wrap them in each format's root, passing
 * SiteUrl and SiteName as lookups by site id. The NYStateFeed_ methods repeat the same criteria
 * override but do not save anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml.Linq;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;

namespace ralmeVio.Web
{
	public class ListingFeeds
	{

		/// <summary>
		/// Reuses the stored Feed for this site and type, or starts a new one, so each call
		/// overwrites the previous content. Any exception, including a non-numeric WebsiteListings
		/// value in int.Parse, returns its message in place of feed XML. Nothing is saved when the
		/// failure comes before SaveOrUpdate.
		/// </summary>
		public static string FeedContent(int siteId, FeedType feedType)
		{
			try
			{
				Feed feed = Feed.GetFeedBySiteIdFeedType(siteId, feedType);
				if (feed == null)
					feed = new Feed();
				string filters = Setting.SiteSettings(siteId).Key("AdminEditListings");
				string searchCriteria = string.Format("((Status@Equal@Active)And{0})", filters);

				// Types not listed below keep ZillowFeed as the page whose settings may override
				// the criteria.
				ralmeVio.CMS.PageType pageType = CMS.PageType.ZillowFeed;
				switch (feedType)
				{
					case FeedType.ZillowFeed:
						pageType = CMS.PageType.ZillowFeed;
						break;
					case FeedType.FireIslandFeed:
						pageType = CMS.PageType.FireIslandFeed;
						break;
					case FeedType.LuxuryHomes:
						pageType = CMS.PageType.LuxuryHomesResults;
						break;
					case FeedType.Trulia:
						pageType = CMS.PageType.TruliaFeed;

						break;
					case FeedType.NYState:
						pageType = CMS.PageType.NYStateFeed;

						break;
					case FeedType.Rss:
						pageType = CMS.PageType.RssFeed;
						break;
					case FeedType.StreetEasy:
						pageType = CMS.PageType.StreetEasyFeed;
						break;
					case FeedType.Xpressdocs:
						pageType = CMS.PageType.XpressdocsListingsExport;
						// The Xpressdocs feed adds its own status filter per section.
						searchCriteria = filters;
						break;
				}

				ralmeVio.CMS.Data.Entities.Page p = ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, pageType);
				if (p != null)
				{
					// Only the page's first section is consulted. When the page, section, setting
					// or expression is missing, the criteria built above stands; otherwise the
					// saved expression replaces it whole, including the Active status filter.
					Section section = p.PageSections.FirstOrDefault();
					if (section != null)
					{
						var setting = Setting.SectionSettings(section.Id);
						string listings = setting.Key("WebsiteListings");
						if (!string.IsNullOrEmpty(listings))
						{
							SearchExpression se = SearchExpression.GetSearchExpressionById(int.Parse(listings));
							if (se != null)
								searchCriteria = se.Expression;
						}
					}
				}
				string content = string.Empty;

				// NYState, and any type with no case here, leaves content as an empty string, and
				// that is what gets saved.
				switch (feedType)
				{
					case FeedType.ZillowFeed:
						content = ZillowFeedContent(siteId, searchCriteria);
						break;
					case FeedType.FireIslandFeed:
						content = FireIslandFeedContent(siteId, searchCriteria);
						break;
					case FeedType.LuxuryHomes:
						content = LuxuryHomesFeedContent(siteId, searchCriteria);
						break;
					case FeedType.Trulia:
						content = TruliaFeedContent(siteId, searchCriteria);
						break;
					case FeedType.Rss:
						content = RssFeedContent(siteId, searchCriteria);
						break;
					case FeedType.StreetEasy:
						content = StreetEasyFeedContent(siteId, searchCriteria);
						break;
					case FeedType.Xpressdocs:
						content = XpressdocsFeedContent(siteId, searchCriteria);
						break;
				}

				feed.SiteId = siteId;
				feed.FeedType = feedType;
				feed.FeedContent = content;
				feed.LastUpdatedOn = DateTime.Now;
				feed.SaveOrUpdate();

				return feed.FeedContent;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Builds an RSS 2.0 document with an rss root and one channel. The channel holds a title,
		/// a description, a link to Rss.xml under the site's home URL, build and publish times, a
		/// ttl of 1800, and the items from Listing.RssFeed.
		/// </summary>
		private static string RssFeedContent(int siteId, string searchCriteria)
		{
			List<XElement> x = Listing.RssFeed(searchCriteria, siteId, syriVoResourceManager.GetPropertyTypeString, SiteUrl, syriVoResourceManager.GetRoomTypeString);
			XElement channel = new XElement("rss");
			channel.Add(new XAttribute("version", "2.0"));
			XElement channelTitle = new XElement("channel");
			channelTitle.Add(new XElement("title", string.Format("{0} listings", SiteName(siteId))));
			channelTitle.Add(new XElement("description", string.Format("{0} listings", SiteName(siteId))));
			channelTitle.Add(new XElement("link", string.Format("{0}/Rss.xml", SiteUrl(siteId))));
			channelTitle.Add(new XElement("lastBuildDate", DateTime.Now));
			channelTitle.Add(new XElement("pubDate", DateTime.Now));
			channelTitle.Add(new XElement("ttl", "1800"));
			channelTitle.Add(x);
			channel.Add(channelTitle);

			XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", ""), channel);

			// XDocument.ToString omits the XML declaration, so it is prepended by hand.
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + doc.ToString();

		}

		/// <summary>
		/// Produces a Listings document split into JustListed and JustSold parts. Each part comes
		/// from its own Listing.XpressdocsFeed query, and the document is assembled by string
		/// concatenation rather than as an XDocument.
		/// </summary>
		private static string XpressdocsFeedContent(int siteId, string searchCriteria)
		{
			// Listing links use the alias of the site's Property page, or property when there is
			// no such page or alias.
			string detailPageUrl = Page.GetPageByType(siteId, CMS.PageType.Property)?.PageAlias;
			if (string.IsNullOrEmpty(detailPageUrl)) detailPageUrl = "property";

			string justListedSearchCriteria = "(" + searchCriteria + "And(Status@Equal@Active))";
			string justSoldSearchCriteria = "(" + searchCriteria + "And(Status@Equal@Sold))";

			string feedTimeSpan = Setting.SiteSettings(siteId).Key("XpressdocsFeedTimeSpan");
			int timeSpan = 60;

			// The date filter is added only when XpressdocsFeedTimeSpan parses as an integer;
			// otherwise neither query has a date limit and the 60 is not applied. With 30, each
			// query gains And(ListingLastModifiedDate@GreaterThan@...) holding the current time
			// minus 30 days, written in the server culture's date format.
			if (!string.IsNullOrEmpty(feedTimeSpan) && int.TryParse(feedTimeSpan, out timeSpan))
			{
				justListedSearchCriteria = string.Format("({0}And(ListingLastModifiedDate@GreaterThan@{1}))", justListedSearchCriteria, DateTime.Now.AddDays(-timeSpan));
				justSoldSearchCriteria = string.Format("({0}And(ListingLastModifiedDate@GreaterThan@{1}))", justSoldSearchCriteria, DateTime.Now.AddDays(-timeSpan));
			}

			List<XElement> justListed = Listing.XpressdocsFeed(justListedSearchCriteria, siteId, detailPageUrl, SiteUrl, syriVoResourceManager.GetPropertyTypeString, syriVoResourceManager.GetRoomTypeString);
			string justListedString = string.Empty;
			// Each element is serialized on its own new line; an empty result leaves the section
			// holding only whitespace.
			justListed.ForEach(e => justListedString += Environment.NewLine + e.ToString());

			List<XElement> justSold = Listing.XpressdocsFeed(justSoldSearchCriteria, siteId, detailPageUrl, SiteUrl, syriVoResourceManager.GetPropertyTypeString, syriVoResourceManager.GetRoomTypeString);
			string justSoldString = string.Empty;
			justSold.ForEach(e => justSoldString += Environment.NewLine + e.ToString());


			string x = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + Environment.NewLine;
			// The verbatim literal keeps its indentation and line breaks in the output.
			x += @"<Listings>
                        <JustListed>
                            " + justListedString + @"
                        </JustListed>
                        <JustSold>
                            " + justSoldString + @"
                        </JustSold>
                       </Listings>";

			return x;
		}

		/// <summary>
		/// Each flag is true only when its site setting equals On exactly, with case counting.
		/// </summary>
		private static string ZillowFeedContent(int siteId, string searchCriteria)
		{
			bool useDisplayAdddress = "On".Equals(Setting.SiteSettings(siteId).Key("ZillowFeed.UseDisplayAdddress"));
			bool useAgentEmailAddress = "On".Equals(Setting.SiteSettings(siteId).Key("ZillowFeed.UseAgentEmailAddress"));

			List<XElement> x = Listing.ZillowFeed(searchCriteria, siteId, syriVoResourceManager.GetPropertyTypeString, SiteUrl, syriVoResourceManager.GetRoomTypeString, useDisplayAdddress, useAgentEmailAddress);
			XElement channel = new XElement("Listings", x);

			XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", ""), channel);

			// XDocument.ToString leaves out the declaration, so this output starts directly at the
			// root element, as do the FireIsland, Trulia and StreetEasy outputs.
			return doc.ToString();
		}

		private static string FireIslandFeedContent(int siteId, string searchCriteria)
		{
			// Reads the same ZillowFeed settings as the Zillow feed, so one pair of switches
			// controls both feeds.
			bool useDisplayAdddress = "On".Equals(Setting.SiteSettings(siteId).Key("ZillowFeed.UseDisplayAdddress"));
			bool useAgentEmailAddress = "On".Equals(Setting.SiteSettings(siteId).Key("ZillowFeed.UseAgentEmailAddress"));

			List<XElement> x = Listing.FireIslandFeed(searchCriteria, siteId, syriVoResourceManager.GetPropertyTypeString, SiteUrl, syriVoResourceManager.GetRoomTypeString, useDisplayAdddress, useAgentEmailAddress);
			XElement channel = new XElement("Listings", x);

			XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", ""), channel);

			return doc.ToString();
		}

		private static string TruliaFeedContent(int siteId, string searchCriteria)
		{
			List<XElement> x = Listing.TruliaFeed(searchCriteria, siteId, syriVoResourceManager.GetPropertyTypeString, SiteUrl, SiteName, syriVoResourceManager.GetRoomTypeString);
			// Unlike Zillow, the Trulia and StreetEasy builders also receive SiteName as a lookup.
			XElement channel = new XElement("properties", x);

			XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", ""), channel);

			return doc.ToString();
		}

		private static string StreetEasyFeedContent(int siteId, string searchCriteria)
		{
			List<XElement> x = Listing.StreetEasyFeed(searchCriteria, siteId, syriVoResourceManager.GetPropertyTypeString, SiteUrl, SiteName, syriVoResourceManager.GetRoomTypeString);
			XElement properties = new XElement("properties", x);
			// The properties list is wrapped in a streeteasy root carrying version 1.6.
			XElement channel = new XElement("streeteasy",
				new XAttribute("version", "1.6"),
				properties);


			XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", ""), channel);


			return doc.ToString();
		}

		/// <summary>
		/// Builds the document as a formatted string. In it, {0} is the serialized elements, one
		/// per line, and {1} is a newline placed after the declaration and before the closing tag.
		/// Only the property type lookup is passed to Listing.
		/// </summary>
		private static string LuxuryHomesFeedContent(int siteId, string searchCriteria)
		{
			List<XElement> x = Listing.LuxuryHomesFeed(searchCriteria, siteId, syriVoResourceManager.GetPropertyTypeString);
			string elementsString = string.Empty;
			x.ForEach(e => elementsString += Environment.NewLine + e.ToString());
			var content = string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>{1}<properties xmlns=""http://www.luxuryhomes.com/Sync.xsd"" xmlns:xsi=""http://www.luxuryhomes.com/Sync.xsd"" xsi:schemaLocation=""http://www.luxuryhomes.com/Sync.xsd"">{0}{1}</properties>", elementsString, Environment.NewLine);

			return content;
		}

		/// <summary>
		/// Uses a wider status set than the other feeds: Active, UnderContract, Sold, Rented and
		/// Withdrawn, limited to OpenListing, before the same page override. Returns the Listing
		/// result as is, without saving, or null on any exception.
		/// </summary>
		public static object NYStateFeed_ListingsContent(int siteId)
		{
			try
			{
				string filters = Setting.SiteSettings(siteId).Key("AdminEditListings");
				string searchCriteria = string.Format("(((Status@In@Active,UnderContract,Sold,Rented,Withdrawn)And{0})And(ListingType@Equal@OpenListing))", filters);

				CMS.PageType pageType = CMS.PageType.NYStateFeed;

				ralmeVio.CMS.Data.Entities.Page p = ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, pageType);
				if (p != null)
				{
					Section section = p.PageSections.FirstOrDefault();
					if (section != null)
					{
						var setting = Setting.SectionSettings(section.Id);
						string listings = setting.Key("WebsiteListings");
						if (!string.IsNullOrEmpty(listings))
						{
							// WebsiteListings holds the id of a saved SearchExpression, as in
							// FeedContent.
							SearchExpression se = SearchExpression.GetSearchExpressionById(int.Parse(listings));
							if (se != null)
								searchCriteria = se.Expression;
						}
					}
				}

				var result = Listing.NYState_ListingsFeed(searchCriteria, siteId, syriVoResourceManager.GetPropertyTypeString, SiteUrl, SiteName, syriVoResourceManager.GetRoomTypeString);

				return result;
			}

			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Same criteria handling as FeedContent, but returns the office data from
		/// Listing.NYState_OfficesFeed, or null on any exception.
		/// </summary>
		public static object NYStateFeed_OfficesContent(int siteId)
		{
			try
			{
				string filters = Setting.SiteSettings(siteId).Key("AdminEditListings");
				string searchCriteria = string.Format("((Status@Equal@Active)And{0})", filters);

				CMS.PageType pageType = CMS.PageType.NYStateFeed;

				ralmeVio.CMS.Data.Entities.Page p = ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, pageType);
				if (p != null)
				{
					Section section = p.PageSections.FirstOrDefault();
					if (section != null)
					{
						var setting = Setting.SectionSettings(section.Id);
						string listings = setting.Key("WebsiteListings");
						if (!string.IsNullOrEmpty(listings))
						{
							SearchExpression se = SearchExpression.GetSearchExpressionById(int.Parse(listings));
							if (se != null)
								searchCriteria = se.Expression;
						}
					}
				}

				// Logo path under the site's theme: theme Blue gives the home URL followed by
				// /App_Themes/Blue/Images/Logo.png. It is passed to the offices builder as
				// fallbackUrl.
				var fallbackUrl = string.Format("{0}/App_Themes/{1}/Images/Logo.png", SiteUrl(siteId), Setting.SiteSettings(siteId).Key("ApplicationTheme"));

				var result = Listing.NYState_OfficesFeed(searchCriteria, siteId, syriVoResourceManager.GetPropertyTypeString, SiteUrl, SiteName, fallbackUrl);

				return result;
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Agents counterpart of the offices method, with the same Active-plus-filters criteria,
		/// the same page override, and null on any exception.
		/// </summary>
		public static object NYStateFeed_AgentsContent(int siteId)
		{
			try
			{
				string filters = Setting.SiteSettings(siteId).Key("AdminEditListings");
				string searchCriteria = string.Format("((Status@Equal@Active)And{0})", filters);

				CMS.PageType pageType = CMS.PageType.NYStateFeed;

				ralmeVio.CMS.Data.Entities.Page p = ralmeVio.CMS.Data.Entities.Page.GetPageByType(siteId, pageType);
				if (p != null)
				{
					Section section = p.PageSections.FirstOrDefault();
					if (section != null)
					{
						var setting = Setting.SectionSettings(section.Id);
						string listings = setting.Key("WebsiteListings");
						if (!string.IsNullOrEmpty(listings))
						{
							SearchExpression se = SearchExpression.GetSearchExpressionById(int.Parse(listings));
							if (se != null)
								searchCriteria = se.Expression;
						}
					}
				}

				var result = Listing.NYState_AgentsFeed(searchCriteria, siteId, syriVoResourceManager.GetPropertyTypeString, SiteUrl, SiteName, syriVoResourceManager.GetRoomTypeString);

				return result;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Passed as a lookup delegate into the Listing builders, so each call fetches the Site
		/// again. If GetSiteById returns null, reading HomeUrl throws, and the callers' catch
		/// blocks turn that into a message or null.
		/// </summary>
		private static string SiteUrl(int siteId)
		{
			ralmeVio.CMS.Data.Entities.Site s = ralmeVio.CMS.Data.Entities.Site.GetSiteById(siteId);
			return s.HomeUrl;
		}

		private static string SiteName(int siteId)
		{
			ralmeVio.CMS.Data.Entities.Site s = ralmeVio.CMS.Data.Entities.Site.GetSiteById(siteId);
			return s.Name;
		}
	}
}
