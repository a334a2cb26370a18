/*
 * Signs site contacts in and out using forms authentication cookies and the current HttpContext.
 * Both login paths look up a Contact and build a username of the form "myaccount" plus the contact
 * id. They set a ticket valid for one month, carrying the id as user data, and store the encrypted
 * ticket in the forms cookie. They also set the request user to a DummyUser so the rest of the
 * current request already sees the user as signed in. The sign-out methods end the forms session,
 * abandon the session state, and either redirect to a page chosen by PageType or leave redirecting
 * to the caller.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Security.Principal;
using ralmeVio.Data;
using ralmeVio.Data.Entities;

using ralmeVio.CMS;
using ralmeVio.Web;


public class MyAccount : MyAccountPageBase
{
    /// <summary>
    /// Returns true on success. On failure it returns false and puts a localized error in message,
    /// which is empty on success.
    /// </summary>
    public bool UserLogin(string email, string password, bool cookieSave, out string message, int siteId, SocialLoginData socialLoginData = null)
    {
        message = "";
        Contact contact = null;
        // With no social data, the contact is found by email within siteId. With social data, the
        // contact is saved or updated through SavePerson using this.SiteId, not the siteId
        // argument.
        if (socialLoginData == null)
        {
            contact = Contact.GetContactByEmail(siteId, email);
        }
        else
        {

            int tempPersonId = SavePerson(this.SiteId,
                socialLoginData.Email, socialLoginData.FirstName, socialLoginData.LastName, "", "", "", "", "",
                "", "", true, false, false, false, null, out _, true);

            contact = Contact.GetContactById(tempPersonId);
            // The social token fields are stored and saved only when a real contact with a nonzero
            // id came back.
            if (contact != null && contact.Id != 0)
            {
                contact.FBLoginToken = socialLoginData.AccessToken;
                contact.FBLoginTokenExpireId = socialLoginData.ExpiresIn.ToString();
                contact.FBLoginTokenType = socialLoginData.TokenType;
                contact.FBLoginUserId = socialLoginData.Id;
                contact.Save();
            }
        }
        if (contact == null)
        {
            message = syriVoResourceManager.GetString("Error", "Invalid_Contact");
            return false;
        }
        // The password is checked only on the email path. Social logins skip the check, and a
        // contact with no password can't log in by email.
        if (socialLoginData == null && (contact.ContactPassword == null || contact.ContactPassword != password))
        {
            message = syriVoResourceManager.GetString("Error", "Invalid_credentials_provided");
            return false;
        }

        // For contact id 42 the username is "myaccount42" and the ticket's user data is "42".
        string username = string.Format("myaccount{0}", contact.Id);
        Context.User = new DummyUser(new DummyIdentity(username, true));
        FormsAuthenticationTicket ticket =
                        new FormsAuthenticationTicket(1,
                                                      username,
                                                      DateTime.Now,
                                                      DateTime.Now.AddMonths(1),
                                                      cookieSave,
                                                      string.Format("{0}", contact.Id),
                                                      FormsAuthentication.FormsCookiePath);
        string encryptedTicket = FormsAuthentication.Encrypt(ticket);

        HttpCookie authCookie =
            new HttpCookie(FormsAuthentication.FormsCookieName, encryptedTicket);
        System.Web.HttpContext.Current.Response.Cookies.Add(authCookie);
        // A cookie with no Expires is a session cookie, so only "remember me" logins last past the
        // browser session, up to the ticket's one-month expiry.
        if (cookieSave) authCookie.Expires = ticket.Expiration;

        return true;
    }

    /// <summary>
    /// Signs in a contact by id without a password. It refuses contacts that have no password or
    /// belong to another site, and it always issues a persistent cookie.
    /// </summary>
    public static bool UserLogin(int contactId, int siteId)
    {
        Contact contact = Contact.GetContactById(contactId);
        if (contact.ContactPassword == null || contact.SiteId != siteId) return false;

        string username = string.Format("myaccount{0}", contact.Id);
        FormsAuthenticationTicket ticket =
                        new FormsAuthenticationTicket(1,
                                                      username,
                                                      DateTime.Now,
                                                      DateTime.Now.AddMonths(1),
                                                      true,
                                                      string.Format("{0}", contact.Id),
                                                      FormsAuthentication.FormsCookiePath);

        string encryptedTicket = FormsAuthentication.Encrypt(ticket);

        HttpCookie authCookie =
            new HttpCookie(FormsAuthentication.FormsCookieName, encryptedTicket);
        System.Web.HttpContext.Current.Response.Cookies.Add(authCookie);
        authCookie.Expires = ticket.Expiration;

        System.Web.HttpContext.Current.User = new DummyUser(new DummyIdentity(username, true));

        return true;
    }

    public static void SignOut()
    {
        SignOut(PageType.BuyersLogin);
    }

    public static void BuyersSignOut()
    {
        SignOut(PageType.BuyersControlsFavorites);
    }

    public static void AgentSubsiteBuyersSignOut()
    {
        SignOut(PageType.BuyersControlsFavoritesForSubsiteAgents);
    }

    /// <summary>
    /// The forms ticket and session state are cleared first. The auth cookie is then overwritten
    /// with one that expired a day ago, so the browser drops it.
    /// </summary>
    public static void SignOut(PageType redirectTo)
    {
        FormsAuthentication.SignOut();
        System.Web.HttpContext.Current.Session.Abandon();

        HttpCookie logon = System.Web.HttpContext.Current.Request.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName];
        // The expired cookie is sent only if the request carried the forms cookie. The existing
        // response cookie of that name is removed first so the response holds just the expired
        // one.
        if (logon != null)
        {
            HttpCookie cookie = new HttpCookie(System.Web.Security.FormsAuthentication.FormsCookieName);
            cookie.HttpOnly = true;
            cookie.Expires = DateTime.Now.AddDays(-1d);
            System.Web.HttpContext.Current.Response.Cookies.Remove(System.Web.Security.FormsAuthentication.FormsCookieName);
            System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
        }
        // The redirect target is the SEO form of the page registered for the given PageType.
        System.Web.HttpContext.Current.Response.Redirect(RewriterUrlUtil.ToSeoUrl(RewriteUrlHelper.GetPage(redirectTo)));
    }

    /// <summary>
    /// No redirecting. Make the caller responsible for redirecting
    /// </summary>
    public static void SignOutNoRedirect()
    {
        // Unlike SignOut, this does not send an expired auth cookie beyond what
        // FormsAuthentication.SignOut does.
        System.Web.HttpContext.Current.Session.Abandon();
        FormsAuthentication.SignOut();
    }
}
