/*
 * Base page for listing editors. It reads the listing id and related values from the query string
 * and decides whether the logged user may edit or view that listing, caching each answer in a
 * nullable field. CanEdit and CanView combine role checks with a condition string evaluated
 * against the listing. CheckInitialized, reached through CurrentListing, loads the listing,
 * rejects users with neither right, and hides the add and save controls from view-only users.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using ralmeVio.CMS;
using ralmeVio.Data.Entities;
using ralmeVio.Web;

namespace ralmeVio.Administration
{
	public class AdministrationEditListings:AdministrationModule
	{
		private int? listingId;
		/// <summary>
		/// Get ListingId from the QueryString
		/// </summary>
		public int ListingId
		{
			// Parsed once and cached. A missing or non-numeric ListingId yields 0, which the
			// permission checks treat as a new listing.
			get
			{
				if (!listingId.HasValue)
				{
					int parsedListingId = 0;
					if (!String.IsNullOrEmpty( Request.QueryString["ListingId"] ))
					{
						if (Int32.TryParse( Request.QueryString["ListingId"], out parsedListingId ))
							listingId = parsedListingId;
					}
					listingId = parsedListingId;
				}
				return listingId.Value;
			}
		}

		protected int PropertyWebsiteId
		{
			get
			{
				int id = 0;
				// Not cached; an absent or unparseable value gives 0.
				if (Request.QueryString["PropertyWebsiteId"] != null)
					int.TryParse( Request.QueryString["PropertyWebsiteId"], out id );
				return id;
			}
		}

		private Listing currentListing;

		protected Listing CurrentListing
		{
			get
			{
				CheckInitialized();
				return currentListing;
			}
		}

		protected virtual void CheckInitialized()
		{
			if (currentListing == null)
			{
				// The listing is stored before the access check. A user with neither right goes to
				// InvalidRequestOrAccessDenied, and view-only users lose the add, save-draft,
				// lfp1, lf and lp controls.
				currentListing = Listing.GetByListingIdNotForPersistence( ListingId );
				if(!CanEdit && !CanView)
					InvalidRequestOrAccessDenied();
				if (!CanEdit)
				{
					Extensions.Hide( "lnkAddListing", this );
					Extensions.Hide( "lnkSaveDraft", this );
					Extensions.Hide( "lfp1", this );
					Extensions.Hide( "lf", this );
					Extensions.Hide( "lp", this );
				}
			}
		}

		private bool? canEdit;

		protected virtual bool CanEdit
		{
			get
			{
				if (!canEdit.HasValue)
				{
					//Default Only an author can process his own listings
					canEdit = LoggedUser.IsInRole( PermissionLevel.Author );
					// The Author role is only the default: new listings need Employee access
					// instead. For an existing listing, a passing condition grants edit, while a
					// failing one denies only non-authors, so an author keeps edit rights either
					// way.
					if (ListingId == 0) //new listings
					{
						canEdit = HasAccess(PermissionLevel.Employee);
					}
					else
					{
						Listing currentListing = Listing.GetByListingIdNotForPersistence( ListingId );
						//First Check if this agent has access by his ID
						//or this type of user has extra permission
						string condition = this.CanEditCondition();
						if ( ListingExtenssions.EvaluateListing<Listing>( condition, currentListing, false, SiteId ) )
						{
						   
							canEdit = true;
						}
						else
						if(!LoggedUser.IsInRole( PermissionLevel.Author ) ) 
						{
							canEdit = false;
						}
					}
				}
				return canEdit.Value;
			}
		}

		private string CanEditCondition()
		{
			int currentMemberId = MemberUser.GetMemberId(LoggedUser.Id );
			// With member id 42, site setting X and user setting Y, the result is
			// (((AgentId@Equal@42)AndX)OrY). The site condition narrows the own-listing rule, and
			// the user's EditListings condition widens it.
			string agentCondition = String.Format( "(AgentId@Equal@{0})", currentMemberId );
			string editListings = SiteExtensions.Key( CMS.Data.Entities.Setting.SiteSettings( SiteId ), "AdminEditListings" );
			string editTypeCondition = LoggedUser.Setting( "EditListings" );
			if(!string.IsNullOrEmpty(editListings))
				agentCondition = String.Format("({0}And{1})",agentCondition,editListings);
			if(!string.IsNullOrEmpty(editTypeCondition))
				agentCondition = String.Format("({0}Or{1})",agentCondition,editTypeCondition);
			return agentCondition;
		}

		private string CanViewCondition()
		{
			int currentMemberId = MemberUser.GetMemberId(LoggedUser.Id );
			// Same shape as CanEditCondition but with no site-wide restriction, widened by the
			// user's ViewListings setting.
			string agentCondition = String.Format( "(AgentId@Equal@{0})", currentMemberId );
			string editTypeCondition = LoggedUser.Setting( "ViewListings" );
			if(!string.IsNullOrEmpty(editTypeCondition))
				agentCondition = String.Format("({0}Or{1})",agentCondition,editTypeCondition);
			return agentCondition;
		}

		private bool? canView;

		protected virtual bool CanView
		{
			get
			{
				if(!canView.HasValue)
				{
					//Default Only an author can process his own listings
					canView = LoggedUser.IsInRole( PermissionLevel.Author );
					// Follows the same rules as CanEdit, using the view condition.
					if (ListingId == 0) //new listings
					{
						canView = HasAccess( PermissionLevel.Employee ) ;
					}
					else
					{
						Listing currentListing = Listing.GetByListingIdNotForPersistence( ListingId );
						//First Check if this agent has access by his ID
						//or this type of user has extra permission
						string condition = this.CanViewCondition();
						if ( ListingExtenssions.EvaluateListing<Listing>( condition, currentListing, false, SiteId ) )
						{
							
							canView = true;
						}
						else if(!LoggedUser.IsInRole( PermissionLevel.Author ) ) 
						{
							canView = false;
						}
					}
				}
				return canView.Value;
			}
		}

		public override PermissionLevel Role
		{
			get
			{
				return PermissionLevel.EmployeeEdit;
			}
		}

		public string UrlSearch
		{
			get 
			{
				// Returns an empty string, never null, when the parameter is absent.
				if (!String.IsNullOrEmpty(Request.QueryString["UrlSearch"]))
					return Request.QueryString["UrlSearch"];
				return String.Empty;
			}
		}
	}
}
