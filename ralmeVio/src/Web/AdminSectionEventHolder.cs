/*
 * Event handlers for the admin listing search controls. Each quick-search handler treats the
 * sender as an AdminListingsSearchBase, takes its SearchResultsControl, copies the event's
 * criteria onto that control and has it rebind. All eight search handlers run the same steps and
 * differ only in name, and each does nothing when no results control is attached. The remaining
 * handler redirects to EmailSignatures.aspx on cancel. A sender of any other type makes the cast
 * throw InvalidCastException instead of being ignored.
 */
using System;
using System.Web;
using ralmeVio.Administration;

namespace ralmeVio.Web
{
    public class AdminSectionEventHolder
    {
        #region Search for Add Files Listings

        /// <summary>
        /// The direct cast means only AdminListingsSearchBase senders can raise this handler, and a
        /// null sender throws NullReferenceException when the property is read.
        /// </summary>
        public void qs_Search_AddFilesListing(object sender, SearchBaseEventArgs e)
        {
            AdminSearchResultsPage ctrl = ((AdminListingsSearchBase)sender).SearchResultsControl;
            if (ctrl != null)
            {
                // The criteria are stored on the control before BindData runs, so the stored value
                // matches the search being bound. BindData also receives the whole event args, not
                // just the criteria.
                ctrl.QuickSearchCriteria = e.SearchCriteria;
                ctrl.BindData(e);
            }
        }

        #endregion

        #region Search for Add Photos Listings

        /// <summary>
        /// Same steps as the Add Files handler: cast the sender, skip if no results control, store
        /// the criteria, then bind.
        /// </summary>
        public void qs_Search_AddPhotosListings(object sender, SearchBaseEventArgs e)
        {
            AdminSearchResultsPage ctrl = ((AdminListingsSearchBase)sender).SearchResultsControl;
            if (ctrl != null)
            {
                ctrl.QuickSearchCriteria = e.SearchCriteria;
                ctrl.BindData(e);
            }
        }

        #endregion

        #region Search for DraftList

        public void qs_Search_DraftListings(object sender, SearchBaseEventArgs e)
        {
            AdminSearchResultsPage ctrl = ((AdminListingsSearchBase)sender).SearchResultsControl;
            if (ctrl != null)
            {
                ctrl.QuickSearchCriteria = e.SearchCriteria;
                ctrl.BindData(e);
            }
        }

        #endregion

        #region Search for Edit Listings

        /// <summary>
        /// Same steps as the other search handlers; only the handler name ties it to the
        /// edit-listings search.
        /// </summary>
        public void qs_Search_EditListings(object sender, SearchBaseEventArgs e)
        {
            AdminSearchResultsPage ctrl = ((AdminListingsSearchBase)sender).SearchResultsControl;
            if (ctrl != null) 
            {
                ctrl.QuickSearchCriteria = e.SearchCriteria;
                ctrl.BindData(e);
            }
        }


        #endregion

        #region EmialSignatures Cancel

        public void EmailSignature_Cancel(object sender, EventArgs e)
        {
            // The relative URL resolves against the current request's folder. The one-argument
            // Redirect also ends the response, so nothing after it would run.
            HttpContext.Current.Response.Redirect("EmailSignatures.aspx");
        }

        #endregion

        #region Search for Enhanced Listings

        public void qs_Search_EnhanceListings(object sender, SearchBaseEventArgs e)
        {
            AdminSearchResultsPage ctrl = ((AdminListingsSearchBase)sender).SearchResultsControl;
            if (ctrl != null)
            {
                ctrl.QuickSearchCriteria = e.SearchCriteria;
                ctrl.BindData(e);
            }
        }

        #endregion

        #region Search for Online Listings

        public void qs_Search_OnlineListings(object sender, SearchBaseEventArgs e)
        {
            AdminSearchResultsPage ctrl = ((AdminListingsSearchBase)sender).SearchResultsControl;
            if (ctrl != null)
            {
                ctrl.QuickSearchCriteria = e.SearchCriteria;
                ctrl.BindData(e);
            }
        }

        #endregion

        #region Search for Website Listings

        public void qs_Search_WebsiteListings(object sender, SearchBaseEventArgs e)
        {
            AdminSearchResultsPage ctrl = ((AdminListingsSearchBase)sender).SearchResultsControl;
            if (ctrl != null)
            {
                ctrl.QuickSearchCriteria = e.SearchCriteria;
                ctrl.BindData(e);
            }
        }

        #endregion

        #region Search for SearchResults

        /// <summary>
        /// Same steps again; the general search-results page reuses the shared results-control
        /// pattern.
        /// </summary>
        public void qs_Search_SearchResults(object sender, SearchBaseEventArgs e)
        {
            AdminSearchResultsPage ctrl = ((AdminListingsSearchBase)sender).SearchResultsControl;
            if (ctrl != null)
            {
                ctrl.QuickSearchCriteria = e.SearchCriteria;
                ctrl.BindData(e);
            }
        }

        #endregion
    }

}
