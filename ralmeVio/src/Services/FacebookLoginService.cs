/*
 * Runs Facebook sign-in for a site. LoginWithSocialMediaUrl builds the authorisation address and
 * packs the site, base URL, redirect and action into an encrypted fb-data value on the callback
 * address. On the callback, FetchUserSocialDetailAndGetLoginUrl unpacks fb-data, exchanges the
 * code for an access token, reads the profile, and finds or creates the contact by email. It then
 * returns an address on SiteLoginRequestHandler.ashx whose encrypted k value signs that contact
 * in. Each step reads the site's Facebook settings, and any missing input or token makes it return
 * "~/".
 */
using System;
using System.Data.SqlTypes;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using System.Web;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;
using Newtonsoft.Json;
using RestSharp;

namespace ralmeVio.Services
{
    public class FacebookLoginService : ISocialMediaLogin
    {
        /// <summary>
        /// Query parameter that carries the encrypted state through the Facebook round trip.
        /// </summary>
        private const string QueryStringKey = "fb-data";

        public static string EncodeFacebookReturnUrl(string url)
        {
            // URL-encodes the text, then swaps each '%' for "_-_", so "a b/c" becomes "a+b_-_2fc"
            // and the result contains no '%'.
            return Regex.Replace(HttpUtility.UrlEncode(url), "%", "_-_");
        }

        public static string DecodeFacebookReturnUrl(string url)
        {
            return HttpUtility.UrlDecode(Regex.Replace(url, "_-_", "%"));
        }

        private string EncryptQueryString(int siteId, string baseUrl, string redirectUrl, string action)
        {
            // redirectUrl and action are each encrypted and encoded on their own. The whole pair
            // list, with baseUrl and siteId, is then encrypted and encoded again;
            // FetchUserSocialDetailAndGetLoginUrl undoes both layers.
            return EncodeFacebookReturnUrl(EncryptDecrypt.Encrypt(string.Format("baseUrl={0}&redirectUrl={1}&action={2}&siteId={3}", baseUrl, EncodeFacebookReturnUrl(EncryptDecrypt.Encrypt(redirectUrl, true)), EncodeFacebookReturnUrl(EncryptDecrypt.Encrypt(action, true)), siteId), true));
        }

        public string LoginWithSocialMediaUrl(int siteId, string baseUrl, string redirectUrl, string action)
        {
            var returnEncryptQueryString = EncryptQueryString(siteId, baseUrl, redirectUrl, action);

            // FacebookUrl is a format template whose {0}, {1} and {2} receive the app id, the
            // callback address with fb-data, and the scope.
            return string.Format(Setting.SiteSettings(siteId).Key("FacebookUrl"),
                Setting.SiteSettings(siteId).Key("FacebookAppId"),
                Setting.SiteSettings(siteId).Key("FacebookRedirectUrl") + "?" + QueryStringKey + "=" + returnEncryptQueryString, Setting.SiteSettings(siteId).Key("FacebookScope"));
        }

        /// <summary>
        /// This function fetches User Detail from Facebook Api.
        /// </summary>
        public string FetchUserSocialDetailAndGetLoginUrl(string queryString)
        {
            var code = RewriteUrlHelper.GetQueryString(queryString, "code");

            var facebookData = DecodeFacebookReturnUrl(RewriteUrlHelper.GetQueryString(queryString, QueryStringKey));

            // Both code and fb-data must be present; otherwise the caller is sent to "~/".
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(facebookData))
                return "~/";

            // Outer layer: restore the '+' characters lost to query decoding, decrypt, and prefix
            // '?' so the pairs can be read.
            var returnUrlQueryString = "?" + EncryptDecrypt.Decrypt(facebookData.Replace(" ", "+"), true);
                // Inner layer for redirectUrl and action: undo the "_-_" encoding, decrypt, then
                // URL-decode.
                var redirectUrl = HttpUtility.UrlDecode(EncryptDecrypt.Decrypt(DecodeFacebookReturnUrl(RewriteUrlHelper.GetQueryString(returnUrlQueryString, "redirectUrl")), true));
                var action = HttpUtility.UrlDecode(EncryptDecrypt.Decrypt(DecodeFacebookReturnUrl(RewriteUrlHelper.GetQueryString(returnUrlQueryString, "action")), true));
                var baseUrl = HttpUtility.UrlDecode(RewriteUrlHelper.GetQueryString(returnUrlQueryString, "baseUrl"));
                int siteId;
                // A missing siteId becomes 0, and the settings below are then read for site 0.
                int.TryParse(RewriteUrlHelper.GetQueryString(returnUrlQueryString, "siteId"), out siteId);

                if (string.IsNullOrEmpty(redirectUrl))
                    redirectUrl = "~/";

                // The state is re-encrypted so the token request carries a callback address with
                // fb-data, as the authorisation step did.
                var returnEncryptQueryString = EncryptQueryString(siteId, baseUrl, redirectUrl, action);

                // FacebookOAuthUrl is filled with the app id, callback address, scope, received
                // code and app secret as {0} to {4}.
                var fbAuthUrl = string.Format(Setting.SiteSettings(siteId).Key("FacebookOAuthUrl"), Setting.SiteSettings(siteId).Key("FacebookAppId"), Setting.SiteSettings(siteId).Key("FacebookRedirectUrl") + "?" + QueryStringKey + "=" + returnEncryptQueryString, Setting.SiteSettings(siteId).Key("FacebookScope"),
                code, Setting.SiteSettings(siteId).Key("FacebookAppSecret"));

                // MakeWebRequest returns null on a non-200 status and the exception message on a
                // WebException, so this text is not always JSON.
                var fbLoginResult = MakeWebRequest(fbAuthUrl, Method.GET.ToString());
                var accessToken = JsonConvert.DeserializeObject<FacebookToken>(fbLoginResult);
                // Without an access token nothing is created or signed in, and "~/" is returned.
                if (accessToken != null && !string.IsNullOrEmpty(accessToken.AccessToken))
                {
                    // The token is appended directly onto FacebookAccessUrl to fetch the profile.
                    var fbInfoResult = MakeWebRequest(Setting.SiteSettings(siteId).Key("FacebookAccessUrl") + accessToken.AccessToken, Method.GET.ToString());
                    var facebookInfo = JsonConvert.DeserializeObject<FacebookInfo>(fbInfoResult);
                    var socialLoginData = CreateLoginData(accessToken, facebookInfo);
                    
                    var userId = UserLogin(siteId, socialLoginData);
                    var redirectUrlQueryString = baseUrl + redirectUrl;
                    // action is added with '&' when the address already has a query part,
                    // otherwise with '?', so "/listings?id=5" gets "&action=...".
                    if (redirectUrlQueryString.IndexOf('?') > 0)
                        redirectUrlQueryString += "&";
                    else
                        redirectUrlQueryString += "?";

                    redirectUrlQueryString += "action=" + EncryptDecrypt.Encrypt(action, true);
                    
                    // redirectUrl is URL-encoded so its own '?' and '&' stay inside one value of
                    // this pair list.
                    var userQueryString = string.Format("userId={0}&siteId={1}&redirectUrl={2}", userId, siteId, HttpUtility.UrlEncode(redirectUrlQueryString));

                    // SiteLoginRequestHandler decrypts k, signs the user in and redirects to
                    // redirectUrl; FacebookLoginHandler URL-decodes this address before
                    // redirecting to it.
                    return baseUrl + "/SiteLoginRequestHandler.ashx?k=" + EncryptDecrypt.Encrypt(userQueryString, true);
                }

            return "~/";
        }

        /// <summary>
        /// This function login user
        /// </summary>
        public int UserLogin(int siteId, SocialLoginData socialLoginData)
        {
            var contact = Contact.GetContactByEmail(siteId, socialLoginData.Email);

            // An Id of 0 is taken to mean that no contact has this email for the site.
            return contact.Id != 0 ? (contact.Id) : (CreateContact(siteId,
                socialLoginData.Email, socialLoginData.FirstName, socialLoginData.LastName));
        }

        /// <summary>
        /// This function creates the contact or updates the existing one
        /// </summary>
        protected int CreateContact(int siteId, string email, string firstName, string lastName)
        {
            // The contact is fetched by email again; Person and Email are created only when null,
            // and then the names and address are overwritten.
            var contactForExisting = Contact.GetContactByEmail(siteId, email);
            contactForExisting.SiteId = siteId;
            contactForExisting.Person = contactForExisting.Person ?? new Person();
            contactForExisting.Person.FirstName = firstName;
            contactForExisting.Person.LastName = lastName;
            contactForExisting.ContactEmail.Email = contactForExisting.ContactEmail.Email ?? new Email { EmailType = EmailType.Primary };
            contactForExisting.ContactEmail.Email.EmailAddres = email;

            // An 8-character generated password is set in both branches below and replaces any
            // existing one.
            string _password = PasswordGenerator.Generate(8);

            if (contactForExisting.ContactActivities == null)
                contactForExisting.ContactActivities = new System.Data.Linq.EntitySet<ContactActivity>();

            // An AccountCreation activity is added only if none exists yet, so repeated calls add
            // no second one.
            if (contactForExisting.ContactActivities.Count > 0)
            {
                bool flag = false;
                foreach (var cActivities in contactForExisting.ContactActivities)
                {
                    if (cActivities.ActivityType == ContactActivityType.AccountCreation)
                    {
                        flag = true;
                    }
                }
                if (!flag)
                    contactForExisting.ContactActivities.Add(new ContactActivity() { ActivityDate = DateTime.Now, ActivityType = ContactActivityType.AccountCreation, ShortName = syriVoResourceManager.GetContactActivityString(ContactActivityType.AccountCreation.ToString()) });

                contactForExisting.ContactPassword = _password;
            }
            else
            {
                contactForExisting.ContactActivities.Add(new ContactActivity() { ActivityDate = DateTime.Now, ActivityType = ContactActivityType.AccountCreation, ShortName = syriVoResourceManager.GetContactActivityString(ContactActivityType.AccountCreation.ToString()) });

                contactForExisting.ContactPassword = _password;
            }

            contactForExisting.LastActivity = DateTime.Now;
            contactForExisting.ContactUsername = email;
            contactForExisting.ContactType = ContactType.Registered;

            // An existing RegistrationDate is kept; only a first registration gets today's date.
            if (!contactForExisting.RegistrationDate.HasValue)
            {
                contactForExisting.RegistrationDate = DateTime.Today;
            }

            try
            {
                // Save failures are logged and rethrown, so they reach
                // FetchUserSocialDetailAndGetLoginUrl and its caller.
                contactForExisting.Save();
                return contactForExisting.Id;
            }
            catch (Exception exception)
            {
                ObjectDumper.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// This function creates login data
        /// </summary>
        private SocialLoginData CreateLoginData(IToken accessToken, ISocialMediaInfo socialMediaInfo)
        {
            // Copies the token fields and the profile id, names and email into one object;
            // UserLogin matches on the email.
            return new SocialLoginData { AccessToken = accessToken.AccessToken, ExpiresIn = accessToken.ExpiresIn, TokenType = accessToken.TokenType, Id = socialMediaInfo.Id, FirstName = socialMediaInfo.FirstName, LastName = socialMediaInfo.LastName, Email = socialMediaInfo.Email };
        }

        /// <summary>
        /// This function makes web request 
        /// </summary>
        private string MakeWebRequest(string destinationUrl)
        {
            // Posts with a form content type and no body, does not follow redirects, times out
            // after 10 seconds, and uses a new cookie container for each call.
            var httpRequestState = (HttpWebRequest)WebRequest.Create(destinationUrl);
            var myContainer = new CookieContainer();
            httpRequestState.Method = "POST";
            httpRequestState.AllowAutoRedirect = false;
            httpRequestState.MaximumAutomaticRedirections = 1;
            httpRequestState.ContentType = "application/x-www-form-urlencoded";
            httpRequestState.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.1; en-US; rv:1.9.2.13) Gecko/20101203 Firefox/3.6.13";
            httpRequestState.KeepAlive = true;
            httpRequestState.Timeout = 10000;
            httpRequestState.CookieContainer = myContainer;
            using (var httpWebResponse = (HttpWebResponse)httpRequestState.GetResponse())
            {
                using (var responseStream = httpWebResponse.GetResponseStream())
                {
                        // A null response stream raises InvalidOperationException instead of
                        // reaching the reader.
                        using (var streamReader = new StreamReader(responseStream ?? throw new InvalidOperationException()))
                        {
                            var result = streamReader.ReadToEnd();
                            return result;
                        }
                }
            }
        }

        /// <summary>
        /// This function makes a web request, posting json when the method is POST
        /// </summary>
        private string MakeWebRequest(string destinationUrl, string methodName, string contentType = "", string requestJson = "")
        {
            try
            {
                var httpRequestState = (HttpWebRequest)WebRequest.Create(destinationUrl);
                httpRequestState.Method = methodName;
                // Only POST sends a body: requestJson is encoded as ASCII, and its byte length
                // sets ContentLength.
                if (methodName == Method.POST.ToString())
                {
                    var data = Encoding.ASCII.GetBytes(requestJson);
                    httpRequestState.ContentType = contentType;
                    httpRequestState.ContentLength = data.Length;
                    using (var stream = httpRequestState.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
                using (var httpWebResponse = (HttpWebResponse)httpRequestState.GetResponse())
                {
                    // GetResponse throws WebException for error statuses, so this check catches
                    // other non-200 results and returns null.
                    if (httpWebResponse.StatusCode != HttpStatusCode.OK) return null;
                    using (var streamReader = new StreamReader(httpWebResponse.GetResponseStream() ?? throw new InvalidOperationException()))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
            }
            catch (WebException webException)
            {
                // The exception message is returned in place of a response body.
                return webException.Message;
            }
        }
    }
}
