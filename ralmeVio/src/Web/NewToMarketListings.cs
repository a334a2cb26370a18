/*
 * Abstract base for a "new to market" listings block. Its DataSource, like the featured block,
 * caches one page of listing search results keyed by site, criteria, expression, section, page,
 * page size and ordering. When a Development value is set, it replaces the caller's filter
 * expression. The query itself is given null instead of the search criteria list; searchCriteria
 * only affects the cache key. OpenIn is stored in ViewState and reads "_self" until set.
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
	/// New To Market Listings
	/// </summary>
	/// <remarks>This class replaces the ModulesRealEstate_NewToMarketListings class</remarks>
	public abstract class NewToMarketListings : ListingPage, IListTemplate, ISection
	{
		/// <summary>
		/// Used as the page size in both the query and the cache key.
		/// </summary>
		public abstract int FeaturedListingsNumber
		{
			get;
		}
        public string OpenIn
        {
            get
            {
                if (ViewState["OpenIn"] != null) return (string)ViewState["OpenIn"];
                else return "_self";
            }
            set { ViewState["OpenIn"] = value; }
        }
        /// <summary>
        /// Not virtual, unlike the featured page's TemplateType, so subclasses cannot override it.
        /// </summary>
        public ListTemplateType TemplateType
		{
			get { return ListTemplateType.NewToMarketListings; }
		}
		/// <summary>
		/// Abstract read-write value that DataSource turns into a filter expression when it is not
		/// null or empty.
		/// </summary>
		public abstract string Development
		{
			get;
			set;
		}
		public override CustomDataSource DataSource(MultiTemplateRepeater rptData, List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy, string customOrderString)
		{

			CacheUtil cache = new CacheUtil(Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["CountListingsDependencyFile"]));

			// A Development of "Harbour" replaces defaultExpression with
			// ((Development@In@Harbour)And(PropertyTypeName@In@ForRent,ForSale,Commercial)). A
			// null or empty Development keeps the expression passed in.
			CustomDataSource dataSource = null;
			// This override happens before the cache key is built, so the key holds the
			// development expression and each development gets its own cached entry.
			if (!string.IsNullOrEmpty(Development)) defaultExpression = string.Format(@"((Development@In@{0})And(PropertyTypeName@In@ForRent,ForSale,Commercial))", Development);

			//get from cache
			string key =
					string.Format(
						"Homepage_NewToMarketListings_DataSource_SiteId:{0}_searchCriteria:{1}_defaultExpression:{2}_SectionId:{3}_Page:{4}_PageSize:{5}_OrderBy:{6}_CustomOrder:{7}",
						RewriteUrlHelper.SiteID, searchCriteria.CacheKey(), defaultExpression, SectionId,
						rptData.CurrentPageIndex, FeaturedListingsNumber,
						orderBy == null ? string.Empty : string.Join("|", orderBy.Select(o => o.FieldName + "_" + o.Direction).ToArray()),
						customOrderString);

			// Unlike the featured key, this one also holds the page size, so subclasses with
			// different FeaturedListingsNumber values do not share entries.
			dataSource =
				cache.GetFromCache(
					key,
					() =>
					{
						// Null is passed where the featured block passes searchCriteria, so the
						// query is driven by defaultExpression and the other arguments.
						dataSource = Listing.ListSearchResults(
							null,
							defaultExpression,
							orderBy,
							rptData.CurrentPageIndex, FeaturedListingsNumber,
							RewriteUrlHelper.SiteID, FirstWebsiteListingsExpression,
							string.Empty, false, false, string.Empty, customOrderString, ParentSiteId);
						return dataSource;
					}
					);

			// Logs startDate and the current time in round-trip "o" format.
			Log(string.Format("ModulesRealEstate_NewToMarketListings DataSource: {0:o} - {1:o}", startDate, DateTime.Now));

			return dataSource;
		}
		public override CustomDataSource DataSource(MultiTemplateRepeater rptData, List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy)
		{
			// Defaults the custom order to FeaturedOrderString, matching the featured block's
			// overload.
			return DataSource(rptData, searchCriteria, defaultExpression, orderBy, FeaturedOrderString);
		}
	}
}
