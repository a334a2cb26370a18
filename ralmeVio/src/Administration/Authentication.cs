/*
 * Signs administration users in and out with forms authentication, keeping the CMS principal both
 * in an encrypted ticket cookie and in session state. Every sign-in path ends in the private
 * AuthenticateUser, which writes the ticket, sets HttpContext.User and caches the principal in
 * session. TryAuthenticate restores a user from session first and from the cookie second,
 * reissuing the ticket either way. Logout undoes all three.
 */
using System;
using System.Web;
using System.Web.Security;

using ralmeVio.CMS;
using ralmeVio.DataCore;
using ralmeVio.Web;

namespace ralmeVio.Administration
{
    public class Authentication
    {
        private static string CurrentUserSessionKey = "CurrentUser";
        private static string UserDefinedPersistFor = "UserDefinedPersistFor";

        public static bool AuthenticateUser(string userName, string password, int siteId, bool persistAuthentication, out bool isGeneralAdministration)
        {
            CMSPrincipal user = ralmeVio.CMS.Authentication.AuthenticateUser(userName, password, siteId);
            // With no principal, the flag is set to true and the method returns true without
            // issuing a ticket or changing session. When a user is found, it is signed in and the
            // flag is false.
            if (user == null)
            {
                isGeneralAdministration = true;
                return true;
            }

            isGeneralAdministration = false;
            AuthenticateUser(user, persistAuthentication);

            return true;
        }

        /// <summary>
        /// Always issues a persistent ticket for the looked-up user.
        /// </summary>
        public static bool AuthenticateUser(int userSiteId)
        {
            CMSPrincipal user = ralmeVio.CMS.Authentication.AuthenticateUser(userSiteId);

            AuthenticateUser(user, true);

            return true;
        }

        private static void SaveTicket(CMSPrincipal principal, bool persistAuthentication)
        {
            //Read the persist interval in days from the user's settings, otherwise defaultPersistFor hours will be used
            double defaultPersistFor = 24;
            int userDefinedPersistFor = 0;
            string userSettingPersistFor = principal.CurrentUser.Setting(UserDefinedPersistFor);
            if (int.TryParse(userSettingPersistFor, out userDefinedPersistFor))
            {
                // A setting of 7 gives 7 * 24 = 168 hours; a missing or non-numeric setting keeps
                // 24 hours.
                defaultPersistFor = userDefinedPersistFor * 24;
            }

            // The identity name is stored as the ticket name, which AuthenticateFromCookie later
            // parses back as an integer user id.
            FormsAuthenticationTicket currentTicket = new FormsAuthenticationTicket(1, principal.Identity.Name, DateTime.Now, DateTime.Now.AddHours(defaultPersistFor), persistAuthentication, principal.Identity.Name, FormsAuthentication.FormsCookiePath);
            string encryptedTicket = FormsAuthentication.Encrypt(currentTicket);
            // An incoming auth cookie is reused if present, so its value is replaced rather than a
            // second cookie being added.
            HttpCookie authCookie = HttpContext.Current.Request.Cookies[FormsAuthentication.FormsCookieName] ?? new HttpCookie(FormsAuthentication.FormsCookieName, encryptedTicket);
            authCookie.Value = encryptedTicket;
            // Without persistence no Expires is set, so the browser keeps the cookie only for its
            // session.
            if (persistAuthentication) authCookie.Expires = DateTime.Now.AddHours(defaultPersistFor);
            HttpContext.Current.Response.AppendCookie(authCookie);
        }

        public static void Logout()
        {
            FormsAuthentication.SignOut();
            HttpContext.Current.Session[CurrentUserSessionKey] = null;
            HttpContext.Current.Session["SiteId"] = null;
            HttpContext.Current.Session["chkSaveLogin"] = null;

            HttpCookie aCookie = HttpContext.Current.Request.Cookies[FormsAuthentication.FormsCookieName];
            if (aCookie != null)
            {
                HttpCookie myCookie = new HttpCookie(FormsAuthentication.FormsCookieName);
                myCookie.HttpOnly = true;
                // A cookie dated a day in the past makes the browser discard the ticket.
                myCookie.Expires = DateTime.Now.AddDays(-1d);
                myCookie.Value = string.Empty;

                HttpContext.Current.Response.Cookies.Add(myCookie);

                // Blanking the request copy stops later code in this request from reading the old
                // ticket.
                aCookie.Value = string.Empty;
            }

            HttpContext.Current.Response.Redirect(RewriterUrlUtil.GetFullBasePath() + "/" + RewriterUrlUtil.ADMINISTRATION_FOLDER.ToLower());
        }

        /// <summary>
        /// The ticket is written first; the principal is then made current for this request and
        /// cached in session for TryAuthenticate.
        /// </summary>
        private static void AuthenticateUser(CMSPrincipal user, bool persistAuthentication)
        {
            SaveTicket(user, persistAuthentication);

            HttpContext.Current.User = user;
            HttpContext.Current.Session[CurrentUserSessionKey] = user;
        }

        public static void ValidateUser()
        {
            var user = HttpContext.Current.User as CMSPrincipal;
            if (user.CurrentUser.SiteId != RewriteUrlHelper.SiteID)
            {
                Logout();
            }
        }

        /// <summary>
        /// If the session holds no principal, or restoring it throws, the error is logged and the
        /// ticket cookie is tried instead.
        /// </summary>
        public static void TryAuthenticate()
        {
            var authenticated = false;
            if (HttpContext.Current.Session != null && HttpContext.Current.Session[CurrentUserSessionKey] != null)
            {
                try
                {
                    AuthenticateFromSession();
                    authenticated = true;
                }
                catch (Exception ex)
                {
                    ObjectDumper.Error(ex);
                    authenticated = false;
                }
            }

            if (!authenticated) AuthenticateFromCookie();
        }

        private static void AuthenticateFromSession()
        {
            var user = (CMSPrincipal)HttpContext.Current.Session[CurrentUserSessionKey];

            user.CurrentUser.ReinitializeRolesAndSettings();

            var authCookie = HttpContext.Current.Request.Cookies[FormsAuthentication.FormsCookieName];
            var ticket = authCookie != null ? DecryptTicket(authCookie.Value) : null;
            // The reissued ticket keeps the persistence of the current one; a missing or
            // undecryptable cookie makes it non-persistent.
            AuthenticateUser(user, ticket != null && ticket.IsPersistent);
        }

        /// <summary>
        /// Logs the exception and returns null when the value cannot be decrypted.
        /// </summary>
        private static FormsAuthenticationTicket DecryptTicket(string value)
        {
            try
            {
                return FormsAuthentication.Decrypt(value);
            }
            catch (Exception ex)
            {
                ObjectDumper.Error(ex);
                return null;
            }
        }

        private static void AuthenticateFromCookie()
        {
            var authCookie = HttpContext.Current.Request.Cookies[FormsAuthentication.FormsCookieName];
            if (authCookie != null) {
                var ticket = DecryptTicket(authCookie.Value);
                // Only a decryptable, unexpired ticket restores the user; any failure in the
                // lookup or sign-in is logged and swallowed.
                if (ticket != null && ticket.Expiration > DateTime.Now)
                {
                    try
                    {
                        int id;
                        // A non-numeric ticket name is looked up as id 0.
                        var user = ralmeVio.CMS.Authentication.AuthenticateUser(int.TryParse(ticket.Name, out id) ? id : 0);
                        AuthenticateUser(user, ticket.IsPersistent);
                    }
                    catch (Exception ex)
                    {
                        ObjectDumper.Error(ex);
                    }
                }
            }
        }
    }
}
