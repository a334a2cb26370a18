/*
 * Base class for the account pages: it signs people in through Google or Facebook, works out which
 * contact is signed in, saves registration and profile data, and sends the notification emails
 * that follow a registration. Social sign-in takes two requests. GetSocialCredentials sends the
 * browser to the provider, and FetchUserSocialDetail, on the return request, trades the returned
 * code for an access token and a profile, storing both in SocialLoginData. SavePerson then writes
 * the contact and, on request, calls the three email methods. URLs, credentials and addresses all
 * come from SiteSettings(SiteId). The static members read HttpContext.Current, so they work only
 * inside a web request.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.UI;
using ralmeVio.CMS;
using static ralmeVio.CMS.Data.Entities.Setting;
using Contact = ralmeVio.Data.Entities.Contact;

namespace ralmeVio.Web
{
    /// <summary>
    /// Has all the logic for the Myaccount pages to centralize the logic.
    /// </summary>
    public class MyAccountPageBase : ContactBase
    {
        /// <summary>
        /// Gets or sets the social login data.
        /// </summary>
        /// <value>
        /// The social login data.
        /// </value>
        protected SocialLoginData SocialLoginData { get; set; }

        /// <summary>
        /// Gets or sets the access token.
        /// </summary>
        /// <value>
        /// The access token.
        /// </value>
        IToken AccessToken { get; set; }

        /// <summary>
        /// Gets or sets the facebook info.
        /// </summary>
        /// <value>
        /// The facebook info.
        /// </value>
        FacebookInfo FacebookInfo { get; set; }

        /// <summary>
        /// Gets or sets the google info.
        /// </summary>
        /// <value>
        /// The google info.
        /// </value>
        GoogleInfo GoogleInfo { get; set; }

        /// <summary>
        /// Gets the social credentials.
        /// </summary>
        /// <param name="provider">The provider.</param>
        protected void GetSocialCredentials(string provider)
        {
            // A null or empty provider does nothing. Any provider other than "google" or
            // "facebook" leaves url empty and still reaches the redirect.
            if (!string.IsNullOrEmpty(provider))
            {
                var url = "";
                switch (provider)
                {
                    // The GoogleUrl setting is a format template: {0} receives the redirect URL
                    // and {1} the client id, so the placeholders in the setting must follow that
                    // order.
                    case "google":
                        url = string.Format(SiteSettings(SiteId).Key("GoogleUrl"),
                            SiteSettings(SiteId).Key("GoogleRedirectUrl"),
                            SiteSettings(SiteId).Key("GoogleClientId"));

                        break;
                    case "facebook":
                        // The FacebookUrl template gets {0} app id, {1} redirect URL and {2}
                        // scope. FacebookOAuthUrl on the return trip takes the same three first.
                        url = string.Format(SiteSettings(SiteId).Key("FacebookUrl"),
                            SiteSettings(SiteId).Key("FacebookAppId"),
                            SiteSettings(SiteId).Key("FacebookRedirectUrl"),
                            SiteSettings(SiteId).Key("FacebookScope"));

                        break;

                }

                // Response.Redirect with one argument ends the current response, so no code after
                // this call runs on this request.
                Response.Redirect(url);
            }
        }

        /// <summary>
        /// Fetches the social media details for logged in user.
        /// </summary>
        /// <param name="provider">The provider.</param>
        protected void FetchUserSocialDetail(string provider)
        {
            try
            {
                // The new object carries only the provider name. It stays that way when no code is
                // present or no access token comes back.
                if (SocialLoginData == null)
                    SocialLoginData = new SocialLoginData { Service = provider };
                switch (provider)
                {
                    case "google":
                        // The Google step runs only when the request has a query string at all.
                        var googleUrlParts = Request.Url.Query;
                        if (!string.IsNullOrEmpty(googleUrlParts))
                        {
                            // The code by its name: the rewritten address's query begins with the page's own pairs.
                            var code = Request.QueryString["code"];

                            if (!string.IsNullOrEmpty(code))
                            {
                                string responseFromServer;
                                // The form body joins five pairs with the values inserted as they
                                // stand. For example, code "abc" gives
                                // "grant_type=authorization_code&code=abc&client_id=…" followed by
                                // the secret and the redirect URL.
                                var JSON_Data = "grant_type=authorization_code&code=" + code +
                                                "&client_id=" + SiteSettings(SiteId).Key("GoogleClientId") +
                                                "&client_secret=" + SiteSettings(SiteId).Key("GoogleClientSecret") +
                                                "&redirect_uri=" + SiteSettings(SiteId).Key("GoogleRedirectUrl");

                                // POST to the token endpoint. The reply text, or whatever
                                // MakeWebRequest returns on failure, is handed straight to the
                                // JSON deserializer.
                                responseFromServer = MakeWebRequest(SiteSettings(SiteId).Key("GoogleOAuthUrl"), "POST", "application/x-www-form-urlencoded", JSON_Data);
                                AccessToken = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleToken>(responseFromServer);
                                // The token counts only if deserialization gave an object with a
                                // non-empty AccessToken. It is appended directly to
                                // GoogleAccessUrl, so that setting must end with the text that
                                // comes before the token.
                                if (AccessToken != null && !string.IsNullOrEmpty(AccessToken.AccessToken))
                                {
                                    responseFromServer = MakeWebRequest(SiteSettings(SiteId).Key("GoogleAccessUrl") + AccessToken.AccessToken, "GET");
                                    GoogleInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleInfo>(responseFromServer);
                                    // CreateLoginData builds a new object without Service, so
                                    // Service is set again on the next line.
                                    SocialLoginData = CreateLoginData(AccessToken, GoogleInfo);
                                    SocialLoginData.Service = provider;
                                }
                            }
                        }

                        break;

                    case "facebook":
                        // Request["code"] searches the query string, form, cookies and server
                        // variables, while the Google branch reads only the query string.
                        if (Request["code"] != null)
                        {
                            // The FacebookOAuthUrl template receives {0} app id, {1} redirect URL,
                            // {2} scope, {3} the returned code and {4} the app secret.
                            var facebookUrl = string.Format(SiteSettings(SiteId).Key("FacebookOAuthUrl"),
                            SiteSettings(SiteId).Key("FacebookAppId"),
                            SiteSettings(SiteId).Key("FacebookRedirectUrl"),
                            SiteSettings(SiteId).Key("FacebookScope"), Request["code"], SiteSettings(SiteId).Key("FacebookAppSecret"));
                            var fbResponseFromServer = MakeWebRequest(facebookUrl, "GET");
                            // The Facebook reply is read as a FacebookToken into the shared IToken
                            // property. The profile is fetched only if it has a non-empty token.
                            AccessToken = Newtonsoft.Json.JsonConvert.DeserializeObject<FacebookToken>(fbResponseFromServer);
                            if (AccessToken != null && !string.IsNullOrEmpty(AccessToken.AccessToken))
                            {
                                var responseFromFbServer = MakeWebRequest(SiteSettings(SiteId).Key("FacebookAccessUrl") + AccessToken.AccessToken, "GET");
                                FacebookInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<FacebookInfo>(responseFromFbServer);
                                SocialLoginData = CreateLoginData(AccessToken, FacebookInfo);
                                SocialLoginData.Service = provider;
                            }

                        }

                        break;

                }
            }
            catch (Exception)
            {
                // Any exception in either branch sends the browser to error.aspx, including a
                // deserialization failure on a reply that isn't the expected JSON. SocialLoginData
                // keeps whatever was assigned before the failure.
                Response.Redirect("error.aspx");
            }
        }

        /// <summary>
        /// Creates the data that will be stored in the social login junction table fecthing all the social details for that contact.
        /// </summary>
        /// <param name="accessToken">The access token.</param>
        /// <param name="socialMediaInfo">The social media information.</param>
        /// <returns></returns>
        private SocialLoginData CreateLoginData(IToken accessToken, ISocialMediaInfo socialMediaInfo)
        {
            // Copies three token fields and four profile fields. A null argument throws
            // NullReferenceException, which FetchUserSocialDetail's catch turns into the
            // error-page redirect.
            return new SocialLoginData
            {
                AccessToken = accessToken.AccessToken,
                ExpiresIn = accessToken.ExpiresIn,
                TokenType = accessToken.TokenType,
                Id = socialMediaInfo.Id,
                FirstName = socialMediaInfo.FirstName,
                LastName = socialMediaInfo.LastName,
                Email = socialMediaInfo.Email
            };
        }

        /// <summary>
        /// Makes the web request.
        /// </summary>
        /// <param name="destinationUrl">The destination URL.</param>
        /// <returns></returns>
        private string MakeWebRequest(string destinationUrl)
        {
            // Sends a POST with no body. Redirects are not followed, so a 3xx reply is read as it
            // stands. Each call has a 10-second timeout and a new cookie container, so no cookies
            // carry over between calls. WebException from GetResponse is not caught here.
            var webRequest = (HttpWebRequest)WebRequest.Create(destinationUrl);
            var container = new CookieContainer();

            webRequest.Method = "POST";
            webRequest.AllowAutoRedirect = false;
            webRequest.MaximumAutomaticRedirections = 1;
            webRequest.ContentType = "application/x-www-form-urlencoded";
            webRequest.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.1; en-US; rv:1.9.2.13) Gecko/20101203 Firefox/3.6.13";
            webRequest.KeepAlive = true;
            webRequest.Timeout = 10000;
            webRequest.CookieContainer = container;

            // The using chain disposes the reader, stream and response in reverse order. A null
            // response stream throws InvalidOperationException instead of letting StreamReader
            // fail.
            using (var response = (HttpWebResponse)webRequest.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var reader = new StreamReader(stream ?? throw new InvalidOperationException()))
            {
                var responseFromServer = reader.ReadToEnd();
                return responseFromServer;
            }
        }


        /// <summary>
        /// Makes the web request.
        /// </summary>
        /// <param name="destinationUrl">The destination URL.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="contentType">Type of the content.</param>
        /// <param name="requestJson">The request json.</param>
        /// <returns></returns>
        string MakeWebRequest(string destinationUrl, string methodName, string contentType = "", string requestJson = "")
        {
            try
            {
                // Only POST writes a body; every other method sends the request bare.
                var webRequest = (HttpWebRequest)WebRequest.Create(destinationUrl);
                webRequest.Method = methodName;
                if (methodName == "POST")
                {
                    // Create POST data and convert it to a byte array.
                    var byteArray = Encoding.ASCII.GetBytes(requestJson);
                    webRequest.ContentType = contentType;
                    // ContentLength must be set before GetRequestStream. The using block closes
                    // the stream before GetResponse, which completes the upload.
                    webRequest.ContentLength = byteArray.Length;

                    // Write the data
                    using (var dataStream = webRequest.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);
                    }
                }
                using (var httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    // HttpWebRequest throws WebException for 4xx and 5xx replies, so this null
                    // return covers only other non-200 answers such as 201 or 204.
                    if (httpWebResponse.StatusCode != HttpStatusCode.OK)
                        return null;
                    using (var streamReader = new StreamReader(httpWebResponse.GetResponseStream() ?? throw new InvalidOperationException()))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
            }
            catch (WebException exception)
            {
                // On a WebException, the exception's message text is returned in place of a body.
                // Callers that deserialize it then throw and take their own error path. Other
                // exception types propagate.
                return exception.Message;
            }
        }

        #region Properties

        /// <summary>
        /// Only identities whose name contains "myaccount" count as account sign-ins. The rest of
        /// the name is the contact id that CurrentContact reads.
        /// </summary>
        private static bool IsValid => HttpContext.Current.User.Identity.Name.Contains("myaccount");

        /// <summary>
        /// Gets a value indicating whether this <see cref="MyAccountPageBase"/> is authenticated.
        /// </summary>
        /// <value>
        /// <c>true</c> if authenticated; otherwise, <c>false</c>.
        /// </value>
        public static bool Authenticated => HttpContext.Current.User != null && HttpContext.Current.User.Identity.IsAuthenticated && IsValid && CurrentContact != null;

        /// <summary>
        /// Gets the current contact.
        /// </summary>
        /// <value>
        /// The current contact.
        /// </value>
        public static Contact CurrentContact
        {
            get
            {
                if (IsValid)
                {
                    try
                    {
                        // Name "myaccount42" becomes "42" and loads contact 42. Replace removes
                        // every occurrence, not just a prefix. Each property read runs a new
                        // lookup through Contact.GetContactById.
                        var contactId = HttpContext.Current.User.Identity.Name.Replace("myaccount", "");

                        return Contact.GetContactById(int.Parse(contactId));
                    }
                    catch (Exception e)
                    {
                        // If the remainder isn't an integer, int.Parse throws. The error is logged
                        // and null is returned, which also makes Authenticated false.
                        DataCore.ObjectDumper.Error(e);
                        return null;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <value>
        /// The action.
        /// </value>
        protected string Action
        {
            get
            {
                // The "action" pair holds encrypted query text. The result is "?" plus the
                // decrypted text, or empty when the pair is missing.
                if (!string.IsNullOrEmpty(Request.QueryString["action"]))
                {
                    var querystringActionVal = HttpUtility.UrlDecode(Request.QueryString["action"]);
                    // UrlDecode turns '+' into a space, which would change encrypted text
                    // containing '+', so spaces are turned back into '+' before Decrypt.
                    querystringActionVal = querystringActionVal.Replace(" ", "+");

                    querystringActionVal = EncryptDecrypt.Decrypt(querystringActionVal, true);
                    return "?" + querystringActionVal;
                }

                return string.Empty;
            }
        }

        public static string GetNumberOfSavedListings()
        {
            // Needs a signed-in contact, because CurrentContact.Id is read without a null check. A
            // count of 3 gives "(3)" and 0 gives an empty string.
            var num = Data.Entities.ContactSavedListings.GetSavedListingsCountForContact(CurrentContact.Id);
            return num != 0 ? string.Format("({0})", num.ToString()) : string.Empty;
        }

        public static string GetNumberOfSavedSearches()
        {
            // Same rule and format as the saved-listings count: "(n)" for a non-zero count,
            // otherwise empty.
            var num = Data.Entities.ContactSavedSearch.GetSavedSearchesCountForContact(CurrentContact.Id);
            return num != 0 ? string.Format("({0})", num.ToString()) : string.Empty;
        }

        public static string GetNumberOfNotifications()
        {
            // Same rule and format for notifications. This runs another CurrentContact lookup,
            // separate from the other counters.
            var num = Data.Entities.ContactNotification.GetNotificationsCountForContact(CurrentContact.Id);
            return num != 0 ? string.Format("({0})", num.ToString()) : string.Empty;
        }

        #endregion

        #region private methods

        protected int SavePerson(
            int siteId,
            string email,
            string firstName,
            string lastName,
            string phone,
            string phoneProvider,
            string address,
            string city,
            string state,
            string zip,
            string newPassword,
            bool enableTextNotification,
            bool enableTextNotificationChecked,
            bool sendContactRegisteredEmails,
            bool sendEmailsToManagingAgent,
            int? memberSiteId, out bool preventLogin, bool isSocialLogin = false)
        {
            // preventLogin is set true only in the refusal branch. That branch saves nothing and
            // still returns the looked-up contact's Id.
            preventLogin = false;
            // The lookup result is dereferenced at once, so GetContactByEmail must return an
            // object even for an unknown address. SiteId is overwritten so the save uses the
            // caller's site.
            var existingContact = Contact.GetContactByEmail(siteId, email);
            existingContact.SiteId = siteId;

            // An e-mail that has an account is refused, but for the signed-in buyer updating the own account.
            if (!isSocialLogin && !string.IsNullOrEmpty(existingContact.ContactPassword) && (Request.QueryString["ActionMyAccount"] == "Register" || !Authenticated || CurrentContact.Id != existingContact.Id))
            {
                // Example: signed-in contact 42 saving a profile with contact 42's email passes.
                // An email owned by contact 57 with a password, or any email with a password on a
                // Register request, runs the page's ErrorRegistering() script instead.
                ScriptManager.RegisterStartupScript(this, typeof(Page), "RegisterBAD", "ErrorRegistering();", true);
                preventLogin = true;
            }
            else
            {
                // Person is created if missing before its names are written. ContactEmail is used
                // without a check, so it must be non-null.
                if (existingContact.Person == null)
                    existingContact.Person = new Data.Entities.Person();

                existingContact.Person.FirstName = firstName;
                existingContact.Person.LastName = lastName;
                var contactEmail = existingContact.ContactEmail;
                contactEmail.Email = contactEmail.Email ?? new Data.Entities.Email { EmailType = Data.EmailType.Personal };
                contactEmail.Email.EmailAddres = email;

                // The text-message address is written only when the feature is on, the box is
                // checked, and both phone and provider are non-empty. It is stored as the phone
                // immediately followed by phoneProvider.
                if (enableTextNotification)
                {
                    if (enableTextNotificationChecked)
                    {
                        if (!string.IsNullOrEmpty(phone) && !string.IsNullOrEmpty(phoneProvider))
                        {
                            var textEmail = existingContact.TextEmail;
                            textEmail.Email = textEmail.Email ?? new Data.Entities.Email { EmailType = Data.EmailType.Text };
                            textEmail.Email.EmailAddres = phone + phoneProvider;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(phone))
                {
                    // The first existing phone record is reused; otherwise a new PersonPhone is
                    // built, tied to the first contactable person. An empty phone leaves existing
                    // numbers untouched.
                    var personPhone = (existingContact.ContactPhoneNumbers.FirstOrDefault()) ?? new Data.Entities.PersonPhone
                    {
                        Person = existingContact.Person.ContactablePerson.FirstOrDefault(),
                        Phone = new Data.Entities.Phone()
                    };
                    personPhone.Phone = personPhone.Phone ?? new Data.Entities.Phone();
                    personPhone.Phone.PhoneType = Data.PhoneType.Phone;
                    personPhone.Phone.LocalNumber = phone;
                }

                // Any of address, city or state triggers this block; zip alone does not. Once it
                // runs, all four fields are overwritten, empty values included.
                if (!string.IsNullOrEmpty(address) || !string.IsNullOrEmpty(city) || !string.IsNullOrEmpty(state))
                {
                    var personAddress = existingContact.ContactAddress;
                    personAddress.Address = personAddress.Address ?? new Data.Entities.Address();
                    personAddress.Address.AddressCategory = Data.AddressType.HomeAddress;
                    personAddress.Address.City = city;
                    personAddress.Address.StateOrProvince = state;
                    personAddress.Address.StreetName = address;
                    personAddress.Address.Zip = zip;
                }

                // Registration path: social login, a Register action, or template arguments
                // containing "Register" (ordinal, so case-sensitive). Only this path replaces the
                // password, so a plain profile save keeps the old one.
                if (isSocialLogin || (Request.QueryString["ActionMyAccount"] == "Register") || TemplateArguments.IndexOf("Register", StringComparison.Ordinal) != -1)
                {
                    if (existingContact.ContactActivities == null)
                        existingContact.ContactActivities = new System.Data.Linq.EntitySet<Data.Entities.ContactActivity>();
                    // Both branches set the new password. The loop only stops a second Registered
                    // activity from being added when the contact registers again.
                    if (existingContact.ContactActivities.Count > 0)
                    {
                        var alreadyRegistered = false;
                        foreach (var contactActivity in existingContact.ContactActivities)
                        {
                            if (contactActivity.ActivityType == Data.ContactActivityType.Registered)
                            {
                                alreadyRegistered = true;
                            }
                        }
                        if (!alreadyRegistered)
                            existingContact.ContactActivities.Add(new Data.Entities.ContactActivity
                            {
                                ActivityDate = DateTime.Now,
                                ActivityType = Data.ContactActivityType.Registered,
                                ShortName = syriVoResourceManager.GetContactActivityString(Data.ContactActivityType.Registered.ToString())
                            });
                        existingContact.ContactPassword = newPassword;
                    }
                    else
                    {
                        existingContact.ContactActivities.Add(new Data.Entities.ContactActivity
                        {
                            ActivityDate = DateTime.Now,
                            ActivityType = Data.ContactActivityType.Registered,
                            ShortName = syriVoResourceManager.GetContactActivityString(Data.ContactActivityType.Registered.ToString())
                        });
                        existingContact.ContactPassword = newPassword;
                    }

                    existingContact.LastActivity = DateTime.Now;
                }

                // Runs for every save that isn't refused. The username follows the email, the type
                // is forced to Registered, and RegistrationDate gets today's date only when empty,
                // so the first date is kept.
                existingContact.ContactUsername = email;
                //Setting default contact type to registered contact
                existingContact.ContactType = Data.ContactType.Registered;
                //Assign Registration date if empty
                if (!existingContact.RegistrationDate.HasValue)
                {
                    existingContact.RegistrationDate = DateTime.Today;
                }

                if (memberSiteId.HasValue)
                {
                    // MemberSite is replaced only when an id is given; null leaves the current
                    // assignment.
                    existingContact.MemberSite = Data.Entities.MemberSite.GetById(memberSiteId.Value);
                }
                try
                {
                    // Emails go out only after Save succeeds. A failure in Save or in any email is
                    // logged and rethrown, and an email failure leaves the contact already saved.
                    existingContact.Save();

                    if (sendContactRegisteredEmails)
                    {
                        EmailAccountDetailsToContact(existingContact);
                        EmailAccountDetailsToBroker(existingContact);
                    }

                    if (sendEmailsToManagingAgent)
                        EmailAccountDetailsToManagingAgent(existingContact, enableTextNotification);
                }
                catch (Exception e)
                {
                    DataCore.ObjectDumper.Error(e);
                    throw;
                }
            }

            return existingContact.Id;
        }

        protected void EmailAccountDetailsToContact(Contact existingContact)
        {
            var site = CMS.Data.Entities.Site.GetSiteById(SiteId);
            var subject = string.Empty;
            var body = string.Empty;
            var emailXWrapper = string.Empty;
            var from = string.Empty;
            var to = string.Empty;
            var fullBasePath = RewriterUrlUtil.GetFullBasePath();
            // The template stored for this SiteId overrides the general one stored under site 0.
            // Nothing is sent when neither exists or the base path is empty.
            var generalAutoResponder = Data.Entities.EmailAutoresponder.GetEmailAutoresponder(Data.ContactActivityType.Registered, 0);
            var siteAutoRespondeer = Data.Entities.EmailAutoresponder.GetEmailAutoresponder(Data.ContactActivityType.Registered, SiteId);
            var emailSignature = Data.Entities.EmailSignature.GetEmailSignatures(SiteId).FirstOrDefault(sig => sig.IsDefault.HasValue && sig.IsDefault.Value);

            if (siteAutoRespondeer != null) generalAutoResponder = siteAutoRespondeer;

            if (generalAutoResponder != null && !string.IsNullOrEmpty(fullBasePath))
            {
                // The body is two line breaks followed by the template, with the AUTORESPONDER
                // markers removed.
                body = "<br /><br />" + generalAutoResponder.Body;
                if (!string.IsNullOrEmpty(generalAutoResponder.Body))
                {
                    body = body.Replace("<!--AUTORESPONDER-->", "");
                    body = body.Replace("<!--!AUTORESPONDER-->", "");
                }

                if (emailSignature != null && !string.IsNullOrEmpty(emailSignature.Body))
                {
                    // The signature block is found in the template body. Example: start marker at
                    // 100 and end marker at 250 give strEndSignature 267, since
                    // "<!--!SIGNATURE-->" is 17 characters. The 167-character block spans both
                    // markers and is swapped for the default signature. A missing end marker gives
                    // 16, and 16 − 17 is not greater than the start, so nothing is swapped.
                    var strOriginalSignature = generalAutoResponder.Body.IndexOf("<!--SIGNATURE-->", System.StringComparison.Ordinal);
                    var strEndSignature = generalAutoResponder.Body.IndexOf("<!--!SIGNATURE-->", System.StringComparison.Ordinal) + "<!--!SIGNATURE-->".Length;

                    if (strOriginalSignature != -1 && strEndSignature - "<!--!SIGNATURE-->".Length > strOriginalSignature)
                    {
                        var signature = generalAutoResponder.Body.Substring(strOriginalSignature, strEndSignature - strOriginalSignature);
                        body = body.Replace(signature, "<br /><br />" + emailSignature.Body);
                    }
                    // Leftover signature markers are stripped even when no block matched. Without
                    // a default signature, this whole step is skipped and the markers stay.
                    body = body.Replace("<!--SIGNATURE-->", "");
                    body = body.Replace("<!--!SIGNATURE-->", "");
                }

                body = body.Replace("<!--USERNAME-->", existingContact.ContactUsername);
                // The password is inserted exactly as stored on the contact; after a registration
                // save, that is newPassword.
                body = body.Replace("<!--PASSWORD-->", existingContact.ContactPassword);
                body = body.Replace("<!--REALTORNAME-->", site.Name);
                var pathToPage = string.Empty;
                // The buyers' signup path wins when non-empty. If both paths are empty, the link
                // is the base path plus "/" plus ToSeoUrl of an empty string.
                if (RewriteUrlHelper.MyAccountSignup() != string.Empty)
                    pathToPage = RewriteUrlHelper.MyAccountSignup();
                if (RewriteUrlHelper.BuyersMyAccountSignup(CMS.PageType.BuyersMyAccountSignup) != string.Empty)
                    pathToPage = RewriteUrlHelper.BuyersMyAccountSignup(CMS.PageType.BuyersMyAccountSignup);
                var myAccountPage = fullBasePath + "/" + RewriterUrlUtil.ToSeoUrl(pathToPage);
                // Auto-login needs the setting to be exactly "On". The link then leads to
                // siterequest.ashx with k holding the encrypted contact id, site id and
                // URL-encoded home page. The home page prefers the buyers' home, then the general
                // home, and otherwise keeps the signup path.
                var autoLogin = "On".Equals(SiteSettings(SiteId).Key("MyAccountAutoLogin"));
                if (autoLogin)
                {
                    if (RewriteUrlHelper.BuyersMyAccountHomePage(CMS.PageType.BuyersMyAccountHome) != string.Empty)
                        pathToPage = RewriteUrlHelper.BuyersMyAccountHomePage(CMS.PageType.BuyersMyAccountHome);
                    else if (RewriteUrlHelper.MyAccountHomePage() != string.Empty)
                        pathToPage = RewriteUrlHelper.MyAccountHomePage();
                    myAccountPage = fullBasePath + "/" + RewriterUrlUtil.ToSeoUrl(pathToPage);
                    myAccountPage = EncryptDecrypt.Encrypt(string.Format("userId={0}&siteId={1}&redirectUrl={2}", existingContact.Id, SiteId, HttpUtility.UrlEncode(myAccountPage)), true);
                    myAccountPage = fullBasePath + "/siterequest.ashx?k=" + myAccountPage;
                    body = body.Replace("<!--MYACCOUNTPAGE-->", myAccountPage);
                }
                else
                {
                    body = body.Replace("<!--MYACCOUNTPAGE-->", myAccountPage);
                }

                body = body.Replace("<!--SENDEMAILTO-->", SiteSettings(SiteId).Key("SendEmailTo"));
                emailXWrapper = EmailUtilities.EmailMainHtml(fullBasePath, body, string.Empty);
                // The SITE marker in the subject becomes the site name. The mail goes to the
                // contact's address from the SendEmailTo setting, which also fills the SENDEMAILTO
                // marker.
                subject = generalAutoResponder.Subject.Replace("<!--SITE-->", site.Name);
                to = existingContact.ContactEmail.Email.EmailAddres;
                from = SiteSettings(SiteId).Key("SendEmailTo");
                EmailUtilities.SendEmail(from, to, subject, emailXWrapper);
            }
        }

        protected void EmailAccountDetailsToBroker(Contact existingContact)
        {
            var subject = string.Empty;
            var to = string.Empty;
            var from = string.Empty;
            var mailBody = string.Empty;
            var emailXWrapper = string.Empty;
            var emailCc = string.Empty;

            // Contact fields are HTML-encoded. The phone and address lines appear only when those
            // records exist and are non-empty.
            mailBody = "<strong>" + syriVoResourceManager.GetString("MyAccountResources", "ContactRegister") + ":</strong>";
            mailBody += "<br /><br />Name: <strong>" + HttpUtility.HtmlEncode(existingContact.Person.FirstName) + " " + HttpUtility.HtmlEncode(existingContact.Person.LastName) + "</strong>";
            if (existingContact.ContactPhoneNumber != null && !string.IsNullOrEmpty(existingContact.ContactPhoneNumber.Phone.FullPhoneNumber))
                mailBody += "<br />Phone: <strong>" + HttpUtility.HtmlEncode(existingContact.ContactPhoneNumber.Phone.FullPhoneNumber) + "</strong>";
            mailBody += "<br />Email: <strong>" + HttpUtility.HtmlEncode(existingContact.ContactEmail.Email.EmailAddres) + "</strong>";
            if (existingContact.ContactAddress != null && !string.IsNullOrEmpty(existingContact.ContactAddress.Address.GetFullAddress))
                mailBody += "<br />Full Address: <strong>" + HttpUtility.HtmlEncode(existingContact.ContactAddress.Address.GetFullAddress) + "</strong>";

            // The notice is sent from the contact's own address to SendEmailTo, with
            // SendEmailCcRegister as CC.
            from = existingContact.ContactEmail.Email.EmailAddres;
            to = SiteSettings(SiteId).Key("SendEmailTo");
            emailCc = SiteSettings(SiteId).Key("SendEmailCcRegister");

            // For a contact with a member site, the recipient becomes the first online Email-type
            // address of the member's contactable person for this site. If there is none, the
            // setting's address is kept.
            if (existingContact.MemberSite != null && existingContact.MemberSite.Member.Person.ContactablePerson != null)
            {
                var contactable = existingContact.MemberSite.Member.Person.ContactablePerson.FirstOrDefault(b => b.SiteId == SiteId);
                if (contactable != null && contactable.PersonEmails != null && contactable.PersonEmails.Count > 0)
                {
                    var emailObj = contactable.PersonEmails.Where(b => b.Email.EmailType == Data.EmailType.Email && b.Email.ShowOnline == true)
                        .Select(b => b.Email).FirstOrDefault();
                    if (emailObj != null)
                        to = emailObj.EmailAddres;
                }
            }

            subject = syriVoResourceManager.GetString("MyAccountResources", "ContactRegister");

            emailXWrapper = EmailUtilities.EmailMainHtml(RewriterUrlUtil.GetFullBasePath(), mailBody, string.Empty);

            EmailUtilities.SendEmail(from, to, emailCc, subject, emailXWrapper);
        }

        /// <summary>
        /// Emails the account details to managing agent.
        /// </summary>
        /// <param name="existingContact">The existing contact.</param>
        /// <param name="enableTextNotification">sendTextCopy.</param>
        protected void EmailAccountDetailsToManagingAgent(Contact existingContact, bool enableTextNotification)
        {
            var subject = string.Empty;
            var body = string.Empty;
            var emailXWrapper = string.Empty;
            var from = string.Empty;
            var to = string.Empty;
            var emailsCc = string.Empty;
            var textTo = string.Empty;
            var textCopyBody = string.Empty;

            from = existingContact.ContactEmail.Email.EmailAddres;
            // CC comes from GlobalEmailCc and falls back to the site setting when that is empty.
            emailsCc = GlobalEmailCc;
            if (string.IsNullOrEmpty(emailsCc))
                emailsCc = SiteSettings(SiteId).Key("GlobalEmailCc");
            if (existingContact.MemberSite != null)
            {
                // Without a MemberSite, to and textTo stay empty and nothing is sent. With one,
                // ContactablePersonForSite must return an object, since PersonEmails is read from
                // it directly.
                to = existingContact.MemberSite.Member.ContactablePersonForSite(SiteId)
                    .PersonEmails.Where(pe => pe.Email.EmailType == Data.EmailType.Email && pe.Email.ShowOnline == true)
                    .Select(pe => pe.Email.EmailAddres).FirstOrDefault();

                // Text recipients are every online Text-type address with '-', '(', ')' and spaces
                // removed, then trimmed and joined with commas. For example, "(555) 123-4567"
                // becomes "5551234567".
                var uniqueCc = existingContact.MemberSite.Member.ContactablePersonForSite(SiteId)
                    .PersonEmails.Where(pe => pe.Email.EmailType == Data.EmailType.Text && pe.Email.ShowOnline == true)
                    .Select(pe => pe.Email.EmailAddres.Replace("-", "").Replace("(", "").Replace(")", "").Replace(" ", "").Trim()).ToList();
                textTo = string.Join(",", uniqueCc);
            }

            body = "<b>" + syriVoResourceManager.GetString("MyAccountResources", "ContactRegister") + ":</b>";
            body += "<br /><br />Name: <b>" + HttpUtility.HtmlEncode(existingContact.Person.FirstName) + " " + HttpUtility.HtmlEncode(existingContact.Person.LastName) + "</b>";
            if (existingContact.ContactPhoneNumber != null && !string.IsNullOrEmpty(existingContact.ContactPhoneNumber.Phone.FullPhoneNumber))
                body += "<br />Phone: <b>" + HttpUtility.HtmlEncode(existingContact.ContactPhoneNumber.Phone.FullPhoneNumber) + "</b>";
            body += "<br />Email: <b>" + HttpUtility.HtmlEncode(existingContact.ContactEmail.Email.EmailAddres) + "</b>";
            if (existingContact.ContactAddress != null && !string.IsNullOrEmpty(existingContact.ContactAddress.Address.GetFullAddress))
                body += "<br />Full Address: <b>" + HttpUtility.HtmlEncode(existingContact.ContactAddress.Address.GetFullAddress) + "</b>";

            subject = syriVoResourceManager.GetString("MyAccountResources", "ContactRegister");

            emailXWrapper = EmailUtilities.EmailMainHtml(RewriterUrlUtil.GetFullBasePath(), body, string.Empty);

            // The email goes out only when an online Email-type address was found for the member.
            if (!string.IsNullOrEmpty(to))
                EmailUtilities.SendEmail(from, to, emailsCc, subject, emailXWrapper);

            if (enableTextNotification && !string.IsNullOrEmpty(textTo))
            {
                // The text copy is plain lines separated by CRLF, not HTML-encoded. It reuses the
                // subject and is sent without CC.
                textCopyBody = "A newly registered contact has been assigned to you: \r\n" + existingContact.Person.FirstName + " " + existingContact.Person.LastName + "\r\n" + "Email " + existingContact.ContactEmail.Email.EmailAddres + " ";
                EmailUtilities.SendEmail(from, textTo, subject, textCopyBody);
            }
        }

        #endregion

        #region Save Contact Info

        /// <summary>
        /// These overrides fill ContactBase's members for account pages: contact type Registered,
        /// activity Login, empty message and address strings, and an activity date taken at the
        /// moment of reading.
        /// </summary>
        protected override Data.ContactType ContactType => Data.ContactType.Registered;

        protected override Data.ContactActivityType ActivityType => Data.ContactActivityType.Login;

        protected override string Message => string.Empty;

        protected override string ExtraContent => string.Empty;

        protected override string Subject => string.Empty;

        protected override string From => string.Empty;

        protected override string To => string.Empty;

        protected override string TextTo => string.Empty;

        protected override void AddOtherDetails(SerializableDictionary<string, string> otherDetails)
        {
        }

        protected override string FirstName => string.Empty;

        protected override string LastName => string.Empty;

        protected override string Phone => string.Empty;

        /// <summary>
        /// MemberId comes from GetValueByKey("MemberId") instead of a fixed value.
        /// </summary>
        protected override string MemberId => GetValueByKey("MemberId");

        public override bool UseForLeadRotation
        {
            get
            {
                // "True" gives true, "yes" gives false because TryParse fails, and a missing or
                // empty value falls back to base. The setter writes to base, which the getter uses
                // only when no key value is present.
                var notUse = base.UseForLeadRotation;
                string val = GetValueByKey("UseForLeadRotation");
                return !string.IsNullOrEmpty(val) ? (bool.TryParse(val, out var parsed) && parsed) : notUse;
            }
            set => base.UseForLeadRotation = value;
        }

        protected override DateTime ContactActivityDate => DateTime.Now;

        #endregion
    }
}
