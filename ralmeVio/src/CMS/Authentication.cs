using System;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.CMS
{
    /// <summary>
    /// Finds administration accounts for ralmeVio.Administration.Authentication, which signs them in.
    /// </summary>
    public static class Authentication
    {
        /// <summary>
        /// The account on the site with that user name (in any case) and password, or null.
        /// </summary>
        public static CMSPrincipal AuthenticateUser(string userName, string password, int siteId)
        {
            var userSite = Factory<DataCMSDataContext>.GetTable<UserSite>().FirstOrDefault(us => us.SiteId == siteId && us.User != null
                && string.Equals(us.User.UserName, userName, StringComparison.OrdinalIgnoreCase) && us.User.Password == password);
            return userSite != null ? new CMSPrincipal(new CMSUser(userSite)) : null;
        }

        /// <summary>
        /// The account of that UserSite id, or null.
        /// </summary>
        public static CMSPrincipal AuthenticateUser(int userSiteId)
        {
            var userSite = UserSite.GetUserSiteById(userSiteId);
            return userSite != null ? new CMSPrincipal(new CMSUser(userSite)) : null;
        }
    }
}
