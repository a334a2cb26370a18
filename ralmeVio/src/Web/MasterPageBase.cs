/*
 * Base master page that gives derived pages role checks, access to the logged-in user, and
 * sign-out. The user is read from HttpContext as a CMSPrincipal.
 */
namespace ralmeVio.Web
{
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    using ralmeVio.Administration;
    using ralmeVio.CMS;
    using ralmeVio.CMS.Data.Entities;
    using ralmeVio.Data.Entities;

    /// <summary>
    /// Summary description for MasterPageBase.
    /// </summary>
    public class MasterPageBase : MasterPage
    {
        protected virtual bool HasAccess(PermissionLevel role)
        {
            return CurrentUser.IsInRole(role);
        }

        public static void SignOut()
        {
            ralmeVio.Administration.Authentication.Logout();
            // Response.End stops the request right after logout, so in ASP.NET the caller's code
            // after SignOut does not run.
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// Null when the request user is not a CMSPrincipal, in which case HasAccess and LoggedUser
        /// throw.
        /// </summary>
        private static CMSPrincipal CurrentUser
        {
            get
            {
                return HttpContext.Current.User as CMSPrincipal;
            }
        }

        protected static CMS.CMSUser LoggedUser
        {
            get
            {
                return CurrentUser.CurrentUser;
            }
        }
    }
}
