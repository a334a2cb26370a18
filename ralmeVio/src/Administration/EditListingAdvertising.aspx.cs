/*
 * Lets an administrator choose which of the current site's portals advertise the listing being
 * edited. A portal that is left unticked is recorded as a listing exception. Page_Load turns away
 * requests that have no listing or that come from a site without advertising. On the first load it
 * binds the portal repeater and ticks every portal that has no exception. Each later tick change
 * writes the new state back through ListingException.ChangeException.
 */
using System;
using System.Web.UI.WebControls;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.Web;

namespace ralmeVio.Administration
{
    public class EditListingAdvertising : AdministrationEditListings
    {
        public override PermissionLevel Role
        {
            get { return PermissionLevel.ListingEditAdvertising; }
        }

        /// <summary>
        /// Marks the request as invalid or denied, then registers a client startup script that
        /// hides the Advertising tab.
        /// </summary>
        private void InvalidRequest()
        {
            InvalidRequestOrAccessDenied();
            Page.ClientScript.RegisterStartupScript(GetType(), "hidePropertyWebsite",
                                                     "hideTab('Advertising');", true);
        }


        protected void Page_Load(object sender, System.EventArgs e)
        {            
            #region Initial Validations

            // A ListingId of 0 means no listing is being edited, and the site itself must also
            // have advertising enabled.
            if (ListingId == 0 || !CurrentSite.EnableAdvertising)
                InvalidRequest();

            #endregion

            #region Page Load

            // Bound once: on a postback the rows come back from view state, so a ticked or
            // unticked portal raises its CheckedChanged.
            if (!IsPostBack)
            {
                LoadPortals();
                LoadValues();
            }

            #endregion
        }

        /// <summary>
        /// Binds one repeater row per portal of the current site. LoadValues reads these rows, so
        /// it must run after this method.
        /// </summary>
        private void LoadPortals()
        {
            Repeater rptPortals = (Repeater)Helper.FindControlRecursive(this, "rptPortals");
            rptPortals.DataSource = Portal.ListBySite(SiteId);
            rptPortals.DataBind();
        }

        private void LoadValues()
        {
            Repeater rptPortals = (Repeater)Helper.FindControlRecursive(this, "rptPortals");
            foreach (RepeaterItem item in rptPortals.Items)
            {
                HiddenField hdPortalId = (HiddenField)Helper.FindControlRecursive(item, "PortalId");
                CheckBox chkPortal = (CheckBox)Helper.FindControlRecursive(item, "chkPortal");

                // Rows that lack either control are skipped. A portal is ticked only when no
                // exception exists for this listing, so an exception for portal 3 leaves portal 3
                // unticked.
                if (chkPortal != null && hdPortalId != null)
                    chkPortal.Checked = ListingException.IsListingException(CurrentListing.Id, int.Parse(hdPortalId.Value)) ? false : true;
            }
        }
        
        /// <summary>
        /// Matches the sender by reference to find its row. It passes true when the box is now
        /// unticked, which matches LoadValues, where an existing exception shows as unticked.
        /// </summary>
        protected void chkPortal_CheckedChanged(object sender, EventArgs e)
        {
            Repeater rptPortals = (Repeater)Helper.FindControlRecursive(this, "rptPortals");
            foreach (RepeaterItem item in rptPortals.Items)
            {
                CheckBox chkPortal = (CheckBox)Helper.FindControlRecursive(item, "chkPortal");
                if (chkPortal == (CheckBox)sender)
                {
                    HiddenField hdPortalId = (HiddenField)Helper.FindControlRecursive(item, "PortalId");
                    ListingException.ChangeException(CurrentListing.Id, int.Parse(hdPortalId.Value), !((CheckBox)sender).Checked);
                }
            }
        }
    }

    /// <summary>
    /// These are string keys for the listing edit pages, and some values differ from their names:
    /// OTHER is "Commercial".
    /// </summary>
    public class EditListingConstants
    {
        public const string LISTING = "Listing";
        public const string FOR_SALE = "ForSale";
        public const string FOR_RENT = "ForRent";
        public const string OTHER = "Commercial";
        public const string FOR_SALE_CONDO = "Condo";
        public const string FOR_SALE_COOP = "Coop";
        public const string FOR_SALE_LAND = "Land";
    }
}
