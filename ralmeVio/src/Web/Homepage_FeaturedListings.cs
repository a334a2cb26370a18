/*
 * Abstract base for a homepage featured-listings block. Subclasses supply the page size, and
 * DataSource returns one page of listing search results through CacheUtil. The four-argument
 * DataSource forwards FeaturedOrderString to the five-argument one. That method builds a cache key
 * and passes a lambda that calls Listing.ListSearchResults with the criteria, expression, ordering
 * and current page. OpenIn is kept in ViewState, so it survives postbacks, and it reads "_self"
 * until set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmeVio.CMS;
using ralmeVio.Components;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.Web
{
	/// <summary>
	/// Feature Listings Home Page
	/// </summary>
	public abstract class Homepage_FeaturedListings : ListingPage, IListTemplate, ISection
	{

        public string OpenIn
        {
            get
            {
                if (ViewState["OpenIn"] != null) return (string)ViewState["OpenIn"];
                else return "_self";
            }
            set { ViewState["OpenIn"] = value; }
        }
        public virtual ListTemplateType TemplateType
		{
			get { return ListTemplateType.FeaturedListings; }
		}
		/// <summary>
		/// The page size for the query, and so the number of listings shown per page of the block.
		/// </summary>
		public abstract int FeaturedListingsNumber
		{
			get;
		}

		public override CustomDataSource DataSource(MultiTemplateRepeater rptData, List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy, string customOrderString)
		{
			// CacheUtil is built over the server path of the file named by the
			// CountListingsDependencyFile app setting.
			CacheUtil cache = new CacheUtil(Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["CountListingsDependencyFile"]));
			CustomDataSource dataSource = null;
			// The key is built from site, criteria, expression, section, page index and ordering,
			// so each page and order is cached separately.
			string key =
					string.Format(
					"Homepage_FeaturedListings_DataSource_SiteId:{0}_searchCriteria:{1}_defaultExpression:{2}_SectionId:{3}_PageIndex:{4}_customOrder:{5}_orderBy:{6}",
					RewriteUrlHelper.SiteID, searchCriteria.CacheKey(), defaultExpression, SectionId, rptData.CurrentPageIndex, customOrderString,
					orderBy == null ? string.Empty : string.Join("|", orderBy.Select(o => o.FieldName + "_" + o.Direction).ToArray()));

			// In the key, ordering entries become FieldName_Direction joined by "|". For example,
			// two fields give "Price_<dir>|Date_<dir>". A null orderBy adds an empty segment, so
			// it shares an entry with any other null ordering.
			dataSource =
				cache.GetFromCache(
					key,
					() =>
					{
						// Queries the repeater's current page with FeaturedListingsNumber as page
						// size, under the current site and ParentSiteId.
						dataSource = Listing.ListSearchResults(searchCriteria,
							defaultExpression,
							orderBy, rptData.CurrentPageIndex, FeaturedListingsNumber, RewriteUrlHelper.SiteID, FirstWebsiteListingsExpression,
							string.Empty, false, false, string.Empty, customOrderString, ParentSiteId);
						return dataSource;
					}
				);

            // Logs startDate and the current time in round-trip "o" format for timing the data
            // load.
            Log(string.Format("ModulesRealEstate_HomepageFeaturedProperties DataSource: {0:o} - {1:o}", startDate, DateTime.Now));
			return dataSource;
		}
		public override CustomDataSource DataSource(MultiTemplateRepeater rptData, List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy)
		{
			// Callers that give no custom order get FeaturedOrderString, so both overloads share
			// cache entries for that order.
			return DataSource(rptData, searchCriteria, defaultExpression, orderBy, FeaturedOrderString);
		}
	}
}
