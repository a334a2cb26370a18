/*
 * Carries a listing search's query string and the listing filter it runs under, turning a
 * SelectedTab query parameter into extra filter conditions taken from the site's settings.
 */
using System;
using System.Linq;

using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.Web
{
    [Serializable]
    public class SearchBaseEventArgs : EventArgs
    {
        private string searchCriteria;
        private string websiteListings;

        public SearchBaseEventArgs(string searchCriteria, int siteId)
        {
            websiteListings = Setting.SiteSettings(siteId).Key("AdminViewListings");

            // SelectedTab values are joined with no separator, so a branch matches only when
            // exactly one such value is present. For example, "City=X&SelectedTab=OfficeListings"
            // yields "(VAndE)", where V and E are the AdminViewListings and AdminEditListings
            // settings, and leaves the criteria "City=X".
            if (string.Join("", searchCriteria.Split('&').Where(qs => qs.Split('=')[0] == "SelectedTab").Select(qs => qs.Split('=')[1]).ToArray()) == "OfficeListings")
            {
                websiteListings = string.Format("({0}And{1})", websiteListings, Setting.SiteSettings(siteId).Key("AdminEditListings"));
            }
            else if (string.Join("", searchCriteria.Split('&').Where(qs => qs.Split('=')[0] == "SelectedTab").Select(qs => qs.Split('=')[1]).ToArray()) == "ManuallyAddedListings")
            {
                websiteListings = string.Format("({0}And(ListingSource@Equal@1))", websiteListings);
            }
            // SelectedTab pairs are dropped so that the stored criteria hold only search
            // parameters.
            searchCriteria = string.Join("&", searchCriteria.Split('&').Where(qs => qs.Split('=')[0] != "SelectedTab").ToArray());
            this.searchCriteria = searchCriteria;
        }

        public string SearchCriteria
        {
            get { return searchCriteria; }
            set { searchCriteria = value; }
        }
        public string WebsiteListings
        {
            get { return websiteListings; }
            set { websiteListings = value; }
        }
    }
}
