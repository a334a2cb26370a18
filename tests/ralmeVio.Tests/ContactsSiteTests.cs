using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// The contact forms, the buyer's pages and the contact screens of the seed site, requested through the site's own
    /// page host, with the outside services stood in for by stubs/services.
    /// </summary>
    [Collection("Site")]
    public class ContactsSiteTests : IClassFixture<ServicesStandIn>
    {
        static readonly string StandIn = "http://127.0.0.1:" + new System.Uri(System.Configuration.ConfigurationManager.AppSettings["ShareThisUrl"]).Port + "/";

        readonly SiteHost site;

        public ContactsSiteTests(SiteFixture fixture)
        {
            TestStore.Reset();
            site = fixture.Host;
            site.ResetStore();
            // The seed's addresses of the outside services name the stand-in's default port; here it runs on the tests'.
            site.InRequest("127.0.0.1", "/", ContactsSiteRequests.PointSettingsAt, StandIn);
        }

        /// <summary>
        /// The Location the stand-in answers to a GET (its sign-in dialogs redirect with a code).
        /// </summary>
        static string RedirectOf(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.AllowAutoRedirect = false;
            using (var response = request.GetResponse())
                return response.Headers["Location"];
        }

        /// <summary>
        /// The page at path posted back from its form (a GET of it, with the cookie), with the given fields (names
        /// below the form's naming container prefix, but for "__..." and "g-..."); the cookies the answers set are kept in cookie. Returns the
        /// answer: status, Location header, cookies set, body.
        /// </summary>
        string[] PostBack(string path, ref string cookie, string prefix, params string[] fields)
        {
            string[] page = site.Send("127.0.0.1", path, cookie, null, null, null);
            cookie = page[2] == "" ? cookie : (cookie == null ? page[2] : cookie + "; " + page[2]);
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(page[3], "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            for (int i = 0; i < fields.Length; i += 2)
                form[fields[i].StartsWith("__") || fields[i].StartsWith("g-") ? fields[i] : prefix + fields[i]] = fields[i] == "__EVENTTARGET" ? prefix + fields[i + 1] : fields[i + 1];
            string body = string.Join("&", form.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
            string[] answer = site.Send("127.0.0.1", path, cookie, null, "application/x-www-form-urlencoded", body);
            cookie = answer[2] == "" ? cookie : (cookie == null ? answer[2] : cookie + "; " + answer[2]);
            return answer;
        }

        [Fact]
        public void AnInquiryAboutAListingThatIsNotThereIsStoredWithoutTheListing()
        {
            string cookie = null;
            PostBack("/property?ListingName=999999", ref cookie, "ctl00$Content$ctl01$", "txtFirstName", "Ann", "txtLastName", "Lee",
                "txtEmail", "ann@example.com", "txtPhone", "555-0100", "txtSubject", "The house", "__EVENTTARGET", "lnkSend");
            Assert.Equal("ListingContactForm", site.InRequest("127.0.0.1", "/", ContactsSiteRequests.Activities, "ann@example.com"));
        }

        [Fact]
        public void TheCrmsLinkSignsTheContactsAgentInToTheContactsActivities()
        {
            site.InRequest("127.0.0.1", "/", AdminRequests.AssignContact, "2");
            string link = site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1", ContactsSiteRequests.CrmLink, "2");
            var answer = site.Send("127.0.0.1", link.Substring(link.IndexOf("/Fub.ashx")), null, null, null, null);
            Assert.Equal("302", answer[0]);
            Assert.EndsWith("/Administration/ContactActivities.aspx?ContactId=2", answer[1]);
            var page = site.Get("127.0.0.1", "/administration/ContactActivities.aspx?ContactId=2", answer[2]);
            Assert.Equal("200", page[0]);
            Assert.Contains("General Inquiry", page[2]);
        }

        [Fact]
        public void TheActivitiesPageShowsAFormsContactAndPostsBackWithItsAccountMail()
        {
            string cookie = null;
            PostBack("/contact-us", ref cookie, "ctl00$Content$ctl00$", "txtFirstName", "Ann", "txtLastName", "Lee", "txtEmail", "ann@example.com",
                "txtPhone", "555-0100", "txtSubject", "A house", "txtMessage", "Call me", "__EVENTTARGET", "lnkSend");
            string frame = site.Get("127.0.0.1", "/email-template")[2];
            string contactId = site.InRequest("127.0.0.1", "/", ContactsSiteRequests.AddAccountMail, "ann@example.com " + frame);

            string admin = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            var page = PostBack("/administration/ContactActivities.aspx?ContactId=" + contactId, ref admin, "ctl00$Content$control_6103$",
                "txtAddActivityNotes", "Called back", "__EVENTTARGET", "lnkAddNewActivityOk");
            Assert.Equal("200", page[0]);
            Assert.Equal(1, Regex.Matches(page[3], "name=\"__VIEWSTATE\"").Count);
            Assert.Contains("<td class=\"activity\">General inquiry</td>", page[3]);
            Assert.Equal("GeneralInquiry SendAccountDetails Unspecified", site.InRequest("127.0.0.1", "/", ContactsSiteRequests.Activities, "ann@example.com"));
        }

        [Fact]
        public void TheSignedInBuyerUpdatesTheOwnAccountAndAVisitorCannotOverwriteIt()
        {
            string visitor = null;
            var refused = PostBack("/myaccountregister", ref visitor, "ctl00$Content$ctl00$", "txtFirstName", "Eve", "txtLastName", "Visitor",
                "txtEmail", "buyer@example.com", "txtNewPassword", "taken", "__EVENTTARGET", "lnkRegister");
            Assert.Contains("ErrorRegistering();", refused[3]);
            Assert.Equal("Bob Buyer 20261201", site.InRequest("127.0.0.1", "/", ContactsSiteRequests.Account, "buyer@example.com"));

            string buyer = site.InRequest("127.0.0.1", "/", AdminRequests.Ticket, "myaccount1");
            Assert.Contains("href=\"/myaccountregister\"", site.Get("127.0.0.1", "/myaccounthome", buyer)[2]);
            var details = site.Get("127.0.0.1", "/myaccountregister", buyer)[2];
            Assert.Contains("value=\"Bob\"", details);
            Assert.Contains(">Save my details</a>", details);
            // (the account mail that follows the save finds no web server for its frame here)
            PostBack("/myaccountregister", ref buyer, "ctl00$Content$ctl00$", "txtFirstName", "Robert", "txtLastName", "Buyer",
                "txtNewPassword", "new-password", "__EVENTTARGET", "lnkRegister");
            Assert.Equal("Robert Buyer new-password", site.InRequest("127.0.0.1", "/", ContactsSiteRequests.Account, "buyer@example.com"));
        }

        [Fact]
        public void TheOfficesAccountMailsAutoLoginLinkOpensTheBuyersAccount()
        {
            using (new MailStandIn())
            {
                // The mail's frame is fetched from the request's own address: here the mail stand-in's page.
                site.InRequest("127.0.0.1", "/", ContactsSiteRequests.MailPort, "2597");
                string link;
                try
                {
                    link = site.InRequest("127.0.0.1:8098", "/", ContactsSiteRequests.SendAccountDetails, "1");
                }
                finally
                {
                    site.InRequest("127.0.0.1", "/", ContactsSiteRequests.MailPort, "2525");
                }
                var signIn = site.Send("127.0.0.1", link, null, null, null, null);
                Assert.Equal("302", signIn[0]);
                Assert.Equal("http://127.0.0.1:8098//myaccount", signIn[1]);
                Assert.Contains("Welcome, Bob Buyer", site.Get("127.0.0.1", "/myaccount", signIn[2])[2]);
            }
        }

        [Fact]
        public void TheSignInPageLinksToFacebookAndGoogleAndGooglesReturnSignsTheBuyerIn()
        {
            string cookie = null;
            var login = site.Get("127.0.0.1", "/login")[2];
            Assert.Contains("href=\"" + StandIn + "facebook/dialog/oauth?client_id=stand-in-facebook-app&amp;redirect_uri=http://127.0.0.1:8091/FacebookLoginHandler.ashx?fb-data=", login);

            var google = PostBack("/login", ref cookie, "ctl00$Content$ctl00$", "__EVENTTARGET", "lnkGoogle");
            Assert.Equal("302", google[0]);
            Assert.StartsWith(StandIn + "google/o/oauth2/auth?redirect_uri=http://127.0.0.1:8091/login&", google[1]);
            string back = RedirectOf(google[1]);
            var signedIn = site.Send("127.0.0.1", back.Substring(back.IndexOf("/login")), cookie, null, null, null);
            Assert.Equal("/myaccounthome", signedIn[1]);
            Assert.Contains("Welcome, Pat", site.Get("127.0.0.1", "/myaccounthome", cookie + "; " + signedIn[2])[2]);
        }

        [Fact]
        public void WithReCaptchaOnTheFormsShowItAndRefuseAPostWithoutAValidAnswer()
        {
            site.InRequest("127.0.0.1", "/Default.aspx", ContactsSiteRequests.EnableReCaptcha, StandIn + "recaptcha/");
            try
            {
                foreach (var path in new[] { "/contact-us", "/property?ListingName=710001", "/myaccountregister?ActionMyAccount=Register", "/login" })
                {
                    var form = site.Get("127.0.0.1", path)[2];
                    Assert.Contains("data-re-captcha-widget", form);
                    Assert.Contains("<script src=\"/Scripts/jQuery.js\"", form);
                }

                string cookie = null;
                string[] contact = { "txtFirstName", "Ann", "txtLastName", "Lee", "txtEmail", "ann@example.com", "txtPhone", "555-0100", "txtSubject", "A house" };
                Assert.Contains("not a robot", PostBack("/contact-us", ref cookie, "ctl00$Content$ctl00$", contact.Concat(new[] { "__EVENTTARGET", "lnkSend" }).ToArray())[3]);
                PostBack("/contact-us", ref cookie, "ctl00$Content$ctl00$", contact.Concat(new[] { "g-recaptcha-response", "made-up", "__EVENTTARGET", "lnkSend" }).ToArray());
                PostBack("/property?ListingName=710001", ref cookie, "ctl00$Content$ctl01$", contact.Concat(new[] { "__EVENTTARGET", "lnkSend" }).ToArray());
                PostBack("/myaccountregister?ActionMyAccount=Register", ref cookie, "ctl00$Content$ctl00$", contact.Concat(new[] { "txtNewPassword", "pw", "__EVENTTARGET", "lnkRegister" }).ToArray());
                Assert.Equal("", site.InRequest("127.0.0.1", "/", ContactsSiteRequests.Activities, "ann@example.com"));
                var login = PostBack("/login", ref cookie, "ctl00$Content$ctl00$", "txtLoginEmail", "buyer@example.com", "txtPassword", "20261201", "__EVENTTARGET", "lnkLogin");
                Assert.Contains("not a robot", login[3]);
                Assert.Equal("200", login[0]);

                string answer = new WebClient().DownloadString(StandIn + "recaptcha/api/token?k=stand-in-site-key").Split('"')[3];
                PostBack("/contact-us", ref cookie, "ctl00$Content$ctl00$", contact.Concat(new[] { "g-recaptcha-response", answer, "__EVENTTARGET", "lnkSend" }).ToArray());
                Assert.Equal("GeneralInquiry", site.InRequest("127.0.0.1", "/", ContactsSiteRequests.Activities, "ann@example.com"));
            }
            finally
            {
                site.InRequest("127.0.0.1", "/Default.aspx", ContactsSiteRequests.EnableReCaptcha, null);
            }
        }
    }

    /// <summary>
    /// What ContactsSiteTests runs in the web program's application domain.
    /// </summary>
    static class ContactsSiteRequests
    {
        /// <summary>
        /// The site settings that name the stand-in's default address name the given one instead.
        /// </summary>
        public static string PointSettingsAt(string standIn)
        {
            foreach (var setting in ralmeVio.CMS.Data.Entities.Setting.SiteSettings(1).Where(s => s.Value != null && s.Value.StartsWith("http://127.0.0.1:8095/")))
                setting.Value = setting.Value.Replace("http://127.0.0.1:8095/", standIn);
            Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.SubmitChanges();
            return standIn;
        }

        static string reCaptchaUrl;

        /// <summary>
        /// With a service address: the site's EnableReCaptcha On and the control's ReCaptchaUrl that address (in the
        /// appSettings of the pages' path, run in a request for /Default.aspx; made writable for it); with null, both
        /// as they were.
        /// </summary>
        public static string EnableReCaptcha(string url)
        {
            var appSettings = System.Configuration.ConfigurationManager.AppSettings;
            typeof(System.Collections.Specialized.NameObjectCollectionBase).GetProperty("IsReadOnly", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(appSettings, false, null);
            if (url != null)
                reCaptchaUrl = appSettings["ReCaptchaUrl"];
            appSettings["ReCaptchaUrl"] = url ?? reCaptchaUrl;
            ralmeVio.CMS.Data.Entities.Setting.SiteSettings(1).First(s => s.Key == "EnableReCaptcha").Value = url != null ? "On" : "Off";
            Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.SubmitChanges();
            return url;
        }

        /// <summary>
        /// The types of the activities of the contact with that e-mail, in order ("" when there is no such contact).
        /// </summary>
        public static string Activities(string email)
        {
            var contact = Factory<calviNoDataContext>.GetTable<Contact>().ToList().FirstOrDefault(c => c.ContactEmail != null && c.ContactEmail.Email.EmailAddres == email);
            return contact == null ? "" : string.Join(" ", contact.ContactActivities.OrderBy(a => a.Id).Select(a => a.ActivityType.ToString()).ToArray());
        }

        /// <summary>
        /// The name and password of the account with that e-mail.
        /// </summary>
        public static string Account(string email)
        {
            var contact = Factory<calviNoDataContext>.GetTable<Contact>().ToList().First(c => c.ContactEmail != null && c.ContactEmail.Email.EmailAddres == email);
            return contact.Person.FirstName + " " + contact.Person.LastName + " " + contact.ContactPassword;
        }

        /// <summary>
        /// Stores an account-details mail (its body: the text after the first space) among the activities of the
        /// contact with that e-mail (the text before it), as the account-details mail does; returns the contact's id.
        /// </summary>
        public static string AddAccountMail(string emailAndBody)
        {
            string email = emailAndBody.Substring(0, emailAndBody.IndexOf(' '));
            var contact = Factory<calviNoDataContext>.GetTable<Contact>().ToList().First(c => c.ContactEmail != null && c.ContactEmail.Email.EmailAddres == email);
            new ContactActivity
            {
                ActivityDate = System.DateTime.Now, Contact = contact, Status = ralmeVio.Data.ActivityStatus.Created, ActivityType = ralmeVio.Data.ContactActivityType.SendAccountDetails,
                ShortName = "Send Account Details", OtherDetails = new SerializableDictionary<string, string> { { "Subject", "Your account" },
                    { "Message", emailAndBody.Substring(email.Length + 1) } }.XmlToString()
            }.SaveOrUpdate();
            return contact.Id.ToString();
        }

        /// <summary>
        /// The site's mail goes to the mail server on 127.0.0.1 at that port.
        /// </summary>
        public static string MailPort(string port)
        {
            ((System.Net.Configuration.SmtpSection)System.Configuration.ConfigurationManager.GetSection("system.net/mailSettings/smtp")).Network.Port = int.Parse(port);
            return port;
        }

        /// <summary>
        /// The office sends the contact with that id the account's details (the contact list's bulk action); returns
        /// the path of the auto-login link of the mail, as its activity keeps it.
        /// </summary>
        public static string SendAccountDetails(string contactId)
        {
            ralmeVio.Web.ContactBase.SendAccountDetails_AddActivity(int.Parse(contactId), 1, 0);
            var mail = Contact.GetContactById(int.Parse(contactId)).ContactActivities.Last(a => a.ActivityType == ralmeVio.Data.ContactActivityType.SendAccountDetails);
            return Regex.Match(mail.OtherDetails, "/siterequest\\.ashx\\?k=[^\"&]+").Value;
        }

        /// <summary>
        /// The CRM's link into the administration that opens the activities of the contact with that id.
        /// </summary>
        public static string CrmLink(string contactId)
        {
            return ralmeVio.Web.Contacts.elreRelServices.LocalEvent.CreateUrl(Contact.GetContactById(int.Parse(contactId)), "http://127.0.0.1",
                "/Administration/ContactActivities.aspx?ContactId=" + contactId);
        }
    }
}
