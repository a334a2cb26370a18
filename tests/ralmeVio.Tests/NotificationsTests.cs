/*
 * Runs the notification sender against a local mail server process and a small HTTP listener, then
 * checks the mail files that server writes. MailStandIn is the class fixture. Its constructor
 * starts the Python services script with mail ports and a mail folder passed in environment
 * variables, and waits for the script's pid file. It then points the SMTP configuration section at
 * that server and serves one fixed HTML page from the listener. Dispose undoes each of these. Each
 * test's constructor empties the mail folder and sets site 1's HomeUrl to the listener, so the
 * sender fetches its e-mail page from it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Configuration;
using System.Text;
using System.Threading;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// The mail server of stubs/services (its HTTP side on another port than ServicesStandIn's) with its mail folder in
    /// a temporary folder, and the site's e-mail template page served here; SmtpClient is pointed at the mail server
    /// while the tests run (the other tests have no mail host).
    /// </summary>
    public sealed class MailStandIn : IDisposable
    {
        public const string HomeUrl = "http://127.0.0.1:8098";
        /// <summary>
        /// A fresh temporary folder per fixture instance: the script gets it as SERVICES_RUN and
        /// writes services.pid into it, and Dispose deletes it recursively.
        /// </summary>
        public readonly string Run = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
        readonly HttpListener site = new HttpListener();
        /// <summary>
        /// Host and Port are changed on this section object in the constructor and set back to no
        /// host and port 25 in Dispose.
        /// </summary>
        readonly SmtpSection smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
        readonly Process process;

        public MailStandIn()
        {
            // UseShellExecute must be false for the EnvironmentVariables below to be passed to the
            // script; the script path is quoted so a repository path with spaces stays one
            // argument.
            var start = new ProcessStartInfo("python3", "\"" + Path.Combine(TestStore.RepoRoot, "stubs", "services", "server.py") + "\"") { UseShellExecute = false };
            start.EnvironmentVariables["SERVICES_PORT"] = "8097";
            start.EnvironmentVariables["SERVICES_RUN"] = Run;
            start.EnvironmentVariables["SMTP_PORT"] = "2597";
            start.EnvironmentVariables["MAIL_DIR"] = MailDir;
            process = Process.Start(start);
            // Waits at most 30 seconds in 100 ms steps for the pid file; on timeout nothing is
            // thrown, and the tests then fail on their mail counts instead.
            for (var until = DateTime.Now.AddSeconds(30); !File.Exists(Path.Combine(Run, "services.pid")) && DateTime.Now < until; )
                Thread.Sleep(100);
            // Port 2597 matches SMTP_PORT given to the script above.
            smtp.Network.Host = "127.0.0.1";
            smtp.Network.Port = 2597;
            site.Prefixes.Add(HomeUrl + "/");
            site.Start();
            // A background thread, so it cannot keep the test process alive. It answers every
            // request, whatever its path, with the same page, whose title is what the campaign
            // test looks for. The loop ends once site.Close in Dispose stops the listener.
            new Thread(() =>
            {
                var page = Encoding.ASCII.GetBytes("<html><head><title>Seaside Realty</title><style></style></head><body><!--MESSAGE--><!--REPEATERCONTENT--></body></html>");
                while (site.IsListening)
                {
                    try
                    {
                        // GetContext blocks until a request arrives; it throws once the listener
                        // is closed, and the catch keeps that, or a failed write, from ending the
                        // thread.
                        var context = site.GetContext();
                        context.Response.OutputStream.Write(page, 0, page.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public string MailDir => Path.Combine(Run, "mail");

        /// <summary>
        /// The mails received, oldest first, each as its text.
        /// </summary>
        public List<string> Mails()
        {
            // Files are sorted by name, which the tests take as arrival order when they index
            // mails by position; a missing folder gives an empty list.
            return Directory.Exists(MailDir) ? Directory.GetFiles(MailDir).OrderBy(f => f).Select(File.ReadAllText).ToList() : new List<string>();
        }

        public void Dispose()
        {
            smtp.Network.Host = null;
            smtp.Network.Port = 25;
            site.Close();
            // WaitForExit is bounded at 10 seconds so the folder is not deleted while the server
            // may still be writing to it.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(10000);
            Directory.Delete(Run, true);
        }
    }

    /// <summary>
    /// Joins the Services collection, so it runs serially with the other classes there, which also
    /// reset the shared TestStore.
    /// </summary>
    [Collection("Services")]
    public class NotificationsTests : IClassFixture<MailStandIn>, IDisposable
    {
        readonly MailStandIn mail;

        /// <summary>
        /// Order matters: the store is reset and the mail folder removed so counts start at zero,
        /// then HomeUrl is saved and sessions closed so the sender reads the saved site.
        /// </summary>
        public NotificationsTests(MailStandIn mail)
        {
            this.mail = mail;
            TestStore.Reset();
            if (Directory.Exists(mail.MailDir))
                Directory.Delete(mail.MailDir, true);
            var site = Factory<DataCMSDataContext>.GetEntity<Site, int>(1);
            site.HomeUrl = MailStandIn.HomeUrl;
            site.Save();
            TestStore.CloseSessions();
        }

        public void Dispose()
        {
            TestStore.CloseSessions();
        }

        [Fact]
        public void TheScheduledRunMailsEachDueNotificationOnceWithASummary()
        {
            Notifications.Notifications.SendAll();
            TestStore.CloseSessions();
            var mails = mail.Mails();
            // Three mails from the seed data; position 1 is the buyer's listing mail and position
            // 2 the run's summary.
            Assert.Equal(3, mails.Count);
            var salemAndBeverly = mails[1];
            Assert.Contains("Mailto: buyer@example.com;", salemAndBeverly);
            Assert.Contains("<h1>New Listings</h1>", salemAndBeverly);
            // Splitting on the ML# label and skipping the part before the first one leaves one
            // piece per listing, each cut at its first '<'; e.g. "ML# : 710002</b>" gives
            // "710002". 710001 is expected twice.
            Assert.Equal(new[] { "L1008", "710001", "710002", "710001" },
                salemAndBeverly.Split(new[] { "ML# : " }, StringSplitOptions.None).Skip(1).Select(s => s.Substring(0, s.IndexOf('<'))));
            Assert.Contains("<td>10001</td>", mails[2]);
            Assert.Contains("<td>4 listings Daily</td>", mails[2]);
            Assert.Equal(DateTime.Today, ContactNotification.GetNotificationById(10001).LastSent);

            // A second run the same day: only one more mail, the summary, and it has no row for
            // the buyer, because LastSent is already today.
            Notifications.Notifications.SendAll();
            var again = mail.Mails();
            Assert.Equal(4, again.Count);
            Assert.DoesNotContain("<td>buyer@example.com</td>", again[3]);
        }

        [Fact]
        public void TheManualFormsOfTheStartIgnoringTheFrequencySendAgain()
        {
            var notification = ContactNotification.GetNotificationById(10001);
            // With LastSent at today, a plain "all" run mails only 1, the summary;
            // "--ignore-period" adds 2 (total 3), and "contacts 1 2" with it adds 2 more (total
            // 5).
            notification.LastSent = DateTime.Today;
            notification.Save();
            TestStore.CloseSessions();
            Assert.Equal(0, Notifications.Program.Main(new[] { "all" }));
            Assert.Single(mail.Mails());
            Assert.Equal(0, Notifications.Program.Main(new[] { "all", "--ignore-period" }));
            Assert.Equal(3, mail.Mails().Count);
            Assert.Equal(0, Notifications.Program.Main(new[] { "contacts", "1", "2", "--ignore-period" }));
            Assert.Equal(5, mail.Mails().Count);
            Assert.All(mail.Mails(), m => Assert.Contains("Open Houses", m));
        }

        [Fact]
        public void ABuyerWithATextAddressGetsALinkToTheSavedSearchesByText()
        {
            // The text option needs both the site setting, saved through the CMS context, and the
            // notification's own SendText flag.
            Setting.SiteSettings(1).First(s => s.Key == "EnableTextNotification").Value = "true";
            Factory<DataCMSDataContext>.SubmitChanges();
            var notification = ContactNotification.GetNotificationById(10001);
            notification.SendText = true;
            Contact.GetContactById(1).ContactEmails.Add(new PersonEmail { Email = new Email { EmailAddres = "978-555-0100@sms.example.com", EmailType = EmailType.SMS } });
            notification.Save();
            TestStore.CloseSessions();
            Notifications.Notifications.SendAll();
            // The expected recipient is the SMS address with its dashes removed.
            var text = mail.Mails().Single(m => m.Contains("Mailto: 9785550100@sms.example.com;"));
            Assert.Contains("Hello Bob Buyer, view new listings that match your criteria:<br/>", text);
            Assert.Contains("http://127.0.0.1:8096/s/", text);
        }

        [Fact]
        public void ASiteWithoutAHomeUrlMailsFromItsAlias()
        {
            var site = Factory<DataCMSDataContext>.GetEntity<Site, int>(1);
            // With no HomeUrl, the site's first alias URL is set to the listener, and the run
            // still mails all 3.
            site.HomeUrl = null;
            site.SiteAlias.First().Url = MailStandIn.HomeUrl;
            site.Save();
            TestStore.CloseSessions();
            Notifications.Notifications.SendAll();
            Assert.Equal(3, mail.Mails().Count);
        }

        [Fact]
        public void WithoutTheSitesTemplateNothingIsMailedButTheSummaryNamesIt()
        {
            var site = Factory<DataCMSDataContext>.GetEntity<Site, int>(1);
            // This port is the mail server's HTTP side, which does not serve the template page at
            // this path, so only the summary is mailed and notification 1 keeps a null LastSent.
            site.HomeUrl = "http://127.0.0.1:8097/no-site";
            site.Save();
            TestStore.CloseSessions();
            Notifications.Notifications.SendAll();
            TestStore.CloseSessions();
            var summary = mail.Mails().Single();
            Assert.Contains("Could not retrieve Email HTML Body for website: Seaside Realty", summary);
            Assert.Null(ContactNotification.GetNotificationById(1).LastSent);
        }

        [Fact]
        public void EverySeedListingMakesItsItemOfANotificationMail()
        {
            var site = Factory<DataCMSDataContext>.GetEntity<Site, int>(1);
            // Every listing in the listings table is rendered with null optional arguments and
            // must carry its own ML# label.
            foreach (var listing in Factory<ralmeVio.Data.DataContext.calviNoDataContext>.GetTable<Listing>().ToList())
                Assert.Contains("ML# : " + listing.ListingName + "<", Notifications.Notifications.CreateRepeaterItem(site, listing, null, null, "/property", false, false));
        }

        [Fact]
        public void EachCampaignContactGetsTheMailInTheSitesFrame()
        {
            // Three mails: one per campaign contact in order, then a summary naming both
            // recipients.
            Notifications.Notifications.SendCampaignEmails();
            var mails = mail.Mails();
            Assert.Equal(3, mails.Count);
            Assert.Contains("<title>Seaside Realty</title>", mails[0]);
            Assert.Contains("Dear Bob Buyer,", mails[0]);
            Assert.Contains("Mailto: buyer@example.com;", mails[0]);
            Assert.Contains("Mailto: lead@example.com;", mails[1]);
            Assert.Contains("Sent To: buyer@example.com, lead@example.com", mails[2]);
        }
    }
}
