/*
 * Backs an administration page that lists listings for flyer printing in a paged repeater. On
 * first load it sets the page size and paging from ViewState or the query string and then binds;
 * each later page change binds again. DataSource joins the default expression with an open-house
 * expression when an UpcomingOpenHouse criterion is present, fetches one page of flyer data,
 * switches between the repeater and the no-results table, and logs how long the query took. The
 * remaining members build filter strings out of "@Equal@" terms joined by "And" and "Or".
 */
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Components;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using AuditType = ralmeVio.Data.AuditType;

namespace ralmeVio.Web.Administration {
	public class AdministrationPrintFlyer : ListingPage, IListTemplate {
		#region Controls
		/// <summary>
		/// Looked up by id on every access; gives null when the control is missing or is of another
		/// type.
		/// </summary>
		private MultiTemplateRepeater rptData {
			get { return FindControl("rptData") as MultiTemplateRepeater; }
		}

		private System.Web.UI.HtmlControls.HtmlTable divNoResults {
			get { return FindControl("divNoResults") as System.Web.UI.HtmlControls.HtmlTable; }
		}
		#endregion
		/// <summary>
		/// Binding happens only on the first request; postbacks rely on ViewState and on the
		/// page-change handler.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e) {
			if (!IsPostBack) {
				InitializePagerText();
				BindData(rptData);
			}
		}

		protected void rptData_OnPageIndexChanged(object sender, PagingRepeaterPageChangedEventArgs e) {
			BindData(rptData);
		}

		/// <summary>
		/// With DefaultCriteria "D", WebsiteListings "W" and FeaturedListings "F" this yields
		/// "((DAndW)AndF)". When WebsiteListings is empty, a non-empty SearchType replaces D rather
		/// than joining it.
		/// </summary>
		protected override string SearchFor {
			get {
				var strSearch = DefaultCriteria;

				if (!string.IsNullOrEmpty(WebsiteListings)) {
					strSearch = WebsiteListings;
				}
				else {
					if (!string.IsNullOrEmpty(SearchType)) {
						strSearch = SearchType;
					}
				}

				if (!string.IsNullOrEmpty(DefaultCriteria) && !string.IsNullOrEmpty(WebsiteListings)) {
					strSearch = string.Format("({0}And{1})", DefaultCriteria, WebsiteListings);
				}
				if (!string.IsNullOrEmpty(FeaturedListings)) {
					if (!string.IsNullOrEmpty(strSearch))
						strSearch = $"({strSearch}And{FeaturedListings})";
					else
						strSearch = FeaturedListings;
				}
				return strSearch;
			}
		}

		/// <summary>
		/// Receives the repeater's criteria, default expression and ordering, and returns only the
		/// page given by CurrentPageIndex and PageSize.
		/// </summary>
		public override CustomDataSource DataSource(MultiTemplateRepeater rptData, List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy) {
			var startTimes = DateTime.Now;
			var strExpression = defaultExpression;
			var openHouseExpression = defaultExpression;
			// Open-house filtering turns on when any criterion's key has the query-string value
			// "UpcomingOpenHouse".
			if (searchCriteria.Where(sc => sc.ObjectKey.QSValue.Equals("UpcomingOpenHouse")).Any()) {

				// Falls back to the AdminEditListings site setting when no OpenHouseListings
				// setting exists.
				openHouseExpression = CMS.SiteExtensions.Key(Setting.SiteSettings(RewriteUrlHelper.SiteID), "OpenHouseListings");
				if (string.IsNullOrEmpty(openHouseExpression))
					openHouseExpression = CMS.SiteExtensions.Key(Setting.SiteSettings(RewriteUrlHelper.SiteID), "AdminEditListings");

				// Default "D" with open-house "O" gives "(DAndO)"; an empty default leaves just
				// "O".
				strExpression = string.IsNullOrEmpty(defaultExpression) ? openHouseExpression : $"({defaultExpression}And{openHouseExpression})";
			}

			// A non-empty agent-level first expression takes precedence over the website-level
			// one.
			var firstExpression = FirstWebsiteListingsExpression;
			if (!string.IsNullOrEmpty(FirstAgentListingsExpression))
				firstExpression = FirstAgentListingsExpression;


			var listingData = Listing.AdministrationFlyerListDetails(searchCriteria,
				strExpression,
				orderBy,
				rptData.CurrentPageIndex,
				rptData.PageSize,
				RewriteUrlHelper.SiteID,
				firstExpression,
				CMS.SiteExtensions.Key(Setting.SiteSettings(RewriteUrlHelper.SiteID), "AdminEditListings"),
				"On".Equals(ShowAddressForListings),
				"On".Equals(ShowAddressForBRSListings),
				openHouseExpression,
				FeaturedOrderString,
				CustomAgentPOC,
				ParentSiteId);

			// With no results, the no-results table shows only when ShowNoResults allows it.
			if (listingData.TotalItems > 0) {
				divNoResults.Visible = false;
				rptData.Visible = true;
			}
			else {
				divNoResults.Visible = ShowNoResults;
				rptData.Visible = false;
			}


			var endTime = DateTime.Now;
			Log(string.Format("Select Listing For Listings Search Page Duration: {0:o} - {1:o} = {2}", endTime, startTimes, endTime - startTimes));
			return listingData;
		}

		/// <summary>
		/// Must run before the first BindData so that the page size and paging flag apply to it.
		/// </summary>
		private void InitializePagerText() {
			rptData.PageSize = ListingsDefaultPageSize;
			rptData.AllowPaging = ShowPagination;
		}

		/// <summary>
		/// ViewState wins if set; otherwise only the exact query value "Off" turns paging off, and
		/// a missing value leaves it on.
		/// </summary>
		public bool ShowPagination {
			get {
				if (ViewState["ShowPagination"] != null) return (bool)ViewState["ShowPagination"];
				return !"Off".Equals(Request.QueryString["ShowPagination"]);
			}
		}

		/// <summary>
		/// Order is ViewState, then the query string, then 10; a query value that isn't numeric
		/// makes int.Parse throw.
		/// </summary>
		public int ListingsDefaultPageSize {
			get {
				if (ViewState["ListingsDefaultPageSize"] != null) return (int)ViewState["ListingsDefaultPageSize"];
				if (!string.IsNullOrEmpty(Request.QueryString["ListingsDefaultPageSize"]))
					return int.Parse(Request.QueryString["ListingsDefaultPageSize"]);
				return 10;
			}
			set { ViewState["ListingsDefaultPageSize"] = value; }
		}


		public virtual ListTemplateType TemplateType {
			get { return ListTemplateType.FeaturedListingList; }
		}

		/// <summary>
		/// For member 42, site setting "S" and user setting "U" this yields
		/// "(((AgentId@Equal@42)AndS)OrU)", so the user setting can widen access beyond the agent's
		/// own listings.
		/// </summary>
		protected string CanEditCondition() {
			int memberId = MemberUser.GetMemberId(LoggedUser.Id);

			var condition = string.Format("(AgentId@Equal@{0})", memberId);
			var adminEditListingsCondition = CMS.SiteExtensions.Key(Setting.SiteSettings(SiteId), "AdminEditListings");
			var admincondition = LoggedUser.Setting("EditListings");
			if (!string.IsNullOrEmpty(adminEditListingsCondition))
				condition = string.Format("({0}And{1})", condition,
				adminEditListingsCondition);
			if (!string.IsNullOrEmpty(admincondition))
				condition = string.Format("({0}Or{1})", condition,
				admincondition);
			return condition;
		}

		/// <summary>
		/// Same as the edit condition but without the site-level restriction; only the user's
		/// ViewListings setting widens it.
		/// </summary>
		protected string CanViewCondition() {
			int memberId = MemberUser.GetMemberId(LoggedUser.Id);

			var condition = string.Format("(AgentId@Equal@{0})", memberId);
			var admincondition = LoggedUser.Setting("ViewListings");
			if (!string.IsNullOrEmpty(admincondition))
				condition = string.Format("({0}Or{1})", condition,
				admincondition);
			return condition;
		}

		/// <summary>
		/// Null when the request principal is not a CMSPrincipal, in which case LoggedUser cannot
		/// resolve a user.
		/// </summary>
		public static CMSPrincipal CurrentUser {
			get { return HttpContext.Current.User as CMSPrincipal; }
		}
		public static CMSUser LoggedUser {
			get { return CurrentUser.CurrentUser; }
		}

		public int SiteId {
			get { return RewriteUrlHelper.SiteID; }
		}
	}
}
