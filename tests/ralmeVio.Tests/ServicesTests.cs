/*
 * Starts the Python services script as a shared collection fixture, then has the site's service
 * classes talk to it and reads back what it stored over HTTP. ServicesStandIn launches the script
 * on the port of the ShareThisUrl setting and starts it again while it exits early. If no pid file
 * appears within 60 seconds, it throws with the script's captured error output. Each test resets
 * the store and sets HttpContext.Current to a fake request for site 1, and clears it again in
 * Dispose. RedirectOf reads a Location header without following it; several tests use it to get
 * the sign-in codes the script issues.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Newtonsoft.Json;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Services;
using ralmeVio.Web;
using ralmeVio.Web.Contacts;
using ralmeVio.Web.Contacts.elreRelServices;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// Starts the outside-services stand-in (stubs/services/server.py) on the port of the tests' App.config addresses,
    /// with its store in a temporary folder, and stops it after the tests.
    /// </summary>
    public sealed class ServicesStandIn : IDisposable
    {
        readonly string run = Path.Combine(Path.GetTempPath(), "services-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled from the error-output event on another thread, hence the lock; it becomes the
        /// message when start-up fails.
        /// </summary>
        readonly System.Text.StringBuilder log = new System.Text.StringBuilder();
        /// <summary>
        /// Not readonly: each start-up attempt replaces it.
        /// </summary>
        Process process;

        public ServicesStandIn()
        {
            // Error output is redirected so BeginErrorReadLine can capture it into the log.
            var start = new ProcessStartInfo("python3", "\"" + Path.Combine(TestStore.RepoRoot, "stubs", "services", "server.py") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            // The port is taken from ShareThisUrl, so every configured address on that port
            // reaches the script.
            start.EnvironmentVariables["SERVICES_PORT"] = new Uri(ConfigurationManager.AppSettings["ShareThisUrl"]).Port.ToString();
            start.EnvironmentVariables["SERVICES_RUN"] = run;
            // The port may still be held for a while by another test run on this machine: then the server exits and
            // is started again.
            for (var until = DateTime.Now.AddSeconds(60); !File.Exists(PidFile) && DateTime.Now < until; )
            {
                // Each pass starts one process and waits until the pid file appears, the process
                // exits or the deadline passes. After an exit it pauses 500 ms before the outer
                // loop starts it again.
                process = Process.Start(start);
                // The handler runs once more with null Data at end of stream; AppendLine(null)
                // then adds only a line break.
                process.ErrorDataReceived += (sender, e) => { lock (log) log.AppendLine(e.Data); };
                process.BeginErrorReadLine();
                while (!File.Exists(PidFile) && !process.HasExited && DateTime.Now < until)
                    Thread.Sleep(100);
                if (process.HasExited)
                    Thread.Sleep(500);
            }
            if (!File.Exists(PidFile))
                throw new InvalidOperationException("The stand-in did not start: " + log);
        }

        string PidFile => Path.Combine(run, "services.pid");

        public void Dispose()
        {
            // The pid file names the server itself, which a launcher (a version shim) may not be. Both are waited for,
            // so that the port is free for the next test class's stand-in.
            var server = File.Exists(PidFile) ? Process.GetProcessById(int.Parse(File.ReadAllText(PidFile).Trim())) : process;
            // When both entries are the same process, the second pass finds it exited and only
            // waits.
            foreach (var p in new[] { server, process })
            {
                if (!p.HasExited)
                    p.Kill();
                p.WaitForExit(10000);
            }
            // Deleted only after both processes are waited for.
            Directory.Delete(run, true);
        }
    }

    /// <summary>
    /// The test classes that use the outside-services stand-in on the port of App.config share one.
    /// </summary>
    [CollectionDefinition("Services")]
    public class ServicesCollection : ICollectionFixture<ServicesStandIn>
    {
    }

    /// <summary>
    /// In the Services collection, so ServicesStandIn runs for it even though the constructor does
    /// not take it.
    /// </summary>
    [Collection("Services")]
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// The base address of the script, built from the same configured port.
        /// </summary>
        static readonly string StandIn = "http://127.0.0.1:" + new Uri(ConfigurationManager.AppSettings["ShareThisUrl"]).Port + "/";

        public ServicesTests()
        {
            TestStore.Reset();
            // A request of site 1 in an application at "/" (the CRM event takes the page's address from it).
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, "about-us", "SiteId=1", new StringWriter()));
        }

        public void Dispose()
        {
            // Cleared so that later code on this thread does not see the fake request.
            HttpContext.Current = null;
            TestStore.CloseSessions();
        }

        /// <summary>
        /// The Location the stand-in answers to a GET (its sign-in dialogs redirect with a code).
        /// </summary>
        static string RedirectOf(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            // With redirects off, the 3xx answer itself is returned, so its Location header is
            // readable.
            request.AllowAutoRedirect = false;
            using (var response = request.GetResponse())
                return response.Headers["Location"];
        }

        [Fact]
        public void ContactEventReachesTheCrmThenItsNoteAndTags()
        {
            var contact = Contact.GetContactById(1);
            var crm = FollowUpBossService.Create(1);
            // The event is built from contact 1's first activity. The note and tag calls below act
            // on the same contact, identified by the event or by e-mail.
            var registration = FollowUpBoss.CreateEvent(contact, contact.ContactActivities.First(), "http://127.0.0.1", "");
            crm.SubmitEvent(registration);
            crm.AddNote(registration, "Call", "Called back", false);
            crm.UpdateTags("buyer@example.com", new List<string> { "Hot" }, new List<string>());
            Assert.Equal("Alex Agent", crm.GetUser("nobody@example.com", null).Name);

            // The CRM API is read with the key as user name and an empty password.
            using (var client = new WebClient { Credentials = new NetworkCredential("stand-in-fub-key", "") })
            {
                // Single also checks that submitting the event made exactly one person for that
                // e-mail.
                var person = JsonConvert.DeserializeObject<FollowUpBossPersonList>(client.DownloadString(StandIn + "followupboss/v1/people?email=buyer%40example.com")).Collection.Single();
                Assert.Equal("Bob", person.FirstName);
                Assert.Equal(new[] { "Hot" }, person.Tags);
                Assert.Contains("Called back", client.DownloadString(StandIn + "followupboss/v1/notes?personId=" + person.Id));
                var lead = JsonConvert.DeserializeObject<FollowUpBossEventsList>(client.DownloadString(StandIn + "followupboss/v1/events?personId=" + person.Id)).Collection.Single();
                Assert.Equal("Seaside Realty", lead.Source);
            }
        }

        [Fact]
        public void RelayFilesPageViewsAndRefusesAContactWithoutAddress()
        {
            var relay = new elreRelFollowUpBossService(1);
            var pageView = LocalEvent.CreatePageViewEvent(Contact.GetContactById(1), ContactActivityType.VISITED_WEBSITE, "http://127.0.0.1", "Page View", "http://127.0.0.1/about-us", "About us");
            // The relay reports success; the page address then shows up in the script's record for
            // site 1.
            Assert.True(relay.ProcessActivity(pageView));
            Assert.True(relay.UpdateTags("buyer@example.com", new List<string> { "Buyer" }, null));
            using (var client = new WebClient())
                Assert.Contains("http://127.0.0.1/about-us", client.DownloadString(StandIn + "crm-relay/api/ContactBroker?siteId=1"));

            // The relay answers 400 to a contact it can't match (no e-mail, no phone).
            var nobody = LocalEvent.CreatePageViewEvent(new Contact { SiteId = 1 }, ContactActivityType.VISITED_WEBSITE, "http://127.0.0.1", "Page View", "http://127.0.0.1/", "Home");
            // The contact has neither e-mail nor phone, so the relay answers 400 and
            // ProcessActivity returns false.
            Assert.False(relay.ProcessActivity(nobody));
        }

        [Fact]
        public void FacebookSignInFindsOrMakesTheContactAndSignsItIn()
        {
            // The seed's sign-in addresses name the stand-in's default port; here it runs on the tests' port.
            foreach (var setting in Setting.SiteSettings(1).Where(s => s.Value != null && s.Value.StartsWith("http://127.0.0.1:8095/")))
                setting.Value = setting.Value.Replace("http://127.0.0.1:8095/", StandIn);
            // Saves the rewritten settings before the sign-in service reads them.
            Factory<DataCMSDataContext>.SubmitChanges();

            var service = new FacebookLoginService();
            // The script's dialog redirects straight back with a code in the query; that query is
            // URL-decoded and passed on with a leading "?".
            var back = new Uri(RedirectOf(service.LoginWithSocialMediaUrl(1, "http://127.0.0.1", "/myaccounthome", "")));
            var next = service.FetchUserSocialDetailAndGetLoginUrl("?" + HttpUtility.UrlDecode(back.Query.TrimStart('?')));

            Assert.StartsWith("http://127.0.0.1/SiteLoginRequestHandler.ashx?k=", next);
            // Sessions are closed so the contact is read as the sign-in stored it.
            TestStore.CloseSessions();
            var contact = Contact.GetContactByEmail(1, "pat.buyer@example.com");
            Assert.Equal("Buyer", contact.Person.LastName);
            Assert.Equal(ContactType.Registered, contact.ContactType);
        }

        [Fact]
        public void InstagramMediaAndTokenRenewalWithACodeUsedOnce()
        {
            var instagram = new InstagramRecentMediaService();
            Assert.Equal("Open house this Sunday", instagram.GetRecentMedia("stand-in-instagram-token", "openhouse", 5).RecentMedia.Single().Caption.Text);

            // The code is the part of the Location after its last '='.
            var code = RedirectOf(StandIn + "instagram/oauth/authorize/?client_id=stand-in-instagram-client&redirect_uri=http://127.0.0.1/instagramtoken.ashx&response_type=code").Split('=').Last();
            Assert.True(instagram.GetAndUpdateToken(code, 1, "http://127.0.0.1/instagramtoken.ashx"));
            var token = Setting.SiteSettings(1).Key("InstagramAccessToken");
            // The renewed token is read back from the site settings where GetAndUpdateToken stored
            // it.
            Assert.Equal(2, instagram.GetSelfMedia(token, 5).RecentMedia.Length);

            // A used code is refused: the token is marked expired, then staff are mailed for a new code (the tests have
            // no mail host, so that last step fails in SmtpClient).
            Assert.Throws<InvalidOperationException>(() => instagram.GetAndUpdateToken(code, 1, "http://127.0.0.1/instagramtoken.ashx"));
            // The expired flag is stored as the text "True".
            Assert.Equal("True", Setting.SiteSettings(1).Key("InstagramExpiredToken"));
        }

        [Fact]
        public void YouTubePlaylistItemsOrTheServiceError()
        {
            var youtube = new YoutubePlaylistItemsService();
            var items = youtube.GetYouTubePlaylistItems("PLstandin", YoutubePlaylistItemDetailsLevel.snippet);
            Assert.Equal("Waterfront home tour", items.Items.First().Snippet.Title);
            // An unknown playlist comes back as an Error with code 404, not as an exception.
            Assert.Equal(404, youtube.GetYouTubePlaylistItems("PLunknown", YoutubePlaylistItemDetailsLevel.snippet).Error.Code);
        }

        [Fact]
        public void ZillowReviewsOfTheAgentScreenName()
        {
            var reviews = new ZillowReviewsService().GetZillowTestimonials("AlexAgent");
            // A Message code of 0 is the success case the review lookup is expected to give.
            Assert.Equal(0, reviews.Message.Code);
            Assert.Equal("Highly likely to recommend", reviews.Response.Results.ProReviews.Review.First().RatingText);
        }

        [Fact]
        public void ShareLinkSharesThePageOnTheNamedService()
        {
            var share = new ShareThisService { name = "facebook" };
            using (var client = new WebClient())
            {
                // The escaped page address is appended directly to ShareUrl.
                var answer = client.DownloadString(share.ShareUrl + Uri.EscapeDataString("http://127.0.0.1/property/1"));
                Assert.Contains("http://127.0.0.1/property/1</a> on facebook", answer);
            }
        }

        [Fact]
        public void GoogleSignInCodeGivesTokenAndProfileOnce()
        {
            // As MyAccountPageBase does: the dialog's code is posted for a GoogleToken, whose token reads the GoogleInfo.
            var code = RedirectOf(StandIn + "google/o/oauth2/auth?redirect_uri=http://127.0.0.1/myaccount&client_id=app").Split('=')[1];
            var form = "grant_type=authorization_code&code=" + code + "&client_id=app&client_secret=secret&redirect_uri=http://127.0.0.1/myaccount";
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                // The form is posted once for a token, whose access token then reads the profile.
                var token = JsonConvert.DeserializeObject<GoogleToken>(client.UploadString(StandIn + "google/oauth2/token", form));
                var info = JsonConvert.DeserializeObject<GoogleInfo>(client.DownloadString(StandIn + "google/oauth2/v1/userinfo?access_token=" + token.AccessToken));
                Assert.Equal("pat.buyer@example.com", info.Email);
                Assert.Equal("Pat Buyer", info.FirstName);
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                // Posting the same code a second time is refused with 400; the WebException
                // carries that response.
                var refused = Assert.Throws<WebException>(() => client.UploadString(StandIn + "google/oauth2/token", form));
                Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)refused.Response).StatusCode);
            }
        }
    }
}
