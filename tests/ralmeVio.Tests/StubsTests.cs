/*
 * Checks that the program's callers get working results from outside tools and services: HTML
 * rendered to a PDF, the home page's scripts and mobile redirect, search defaults and the HTML
 * editor on hand-built pages, a contact form that shortens a listing link, and a picture upload.
 * Every test shares one site host from the fixture, whose store the constructor resets, and tests
 * that change that store reset it again in a finally block. Work that must happen inside the web
 * application goes to site.InRequest as a static delegate plus one string argument, and the string
 * the delegate returns comes back to the test. Hand-built pages run their whole life cycle through
 * ProcessRequest, while the upload test calls a private click handler through reflection.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using ralmeVio.Administration;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.Web;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// The stand-ins of stubs/ doing their jobs through the program's callers.
    /// </summary>
    [Collection("Site")]
    public class StubsTests
    {
        /// <summary>
        /// The page host shared by every test in the "Site" collection, so all of them see the same
        /// store and must leave it as they found it.
        /// </summary>
        readonly SiteHost site;

        public StubsTests(SiteFixture fixture)
        {
            site = fixture.Host;
            // Runs before each test, so a test starts from the host's reset store even if an
            // earlier test failed before it could reset.
            site.ResetStore();
        }

        [Fact]
        public void HtmlTurnsIntoALetterPdfThroughWkhtmltopdf()
        {
            // AsPdf converts the HTML string and returns the PDF bytes, which are checked below
            // with poppler's pdftotext and pdfinfo.
            byte[] pdf = "<html><body><h1>Listing 4711</h1><p>3 bedrooms in Smithtown</p></body></html>".AsPdf();
            // a picture that fails to load: wkhtmltopdf exits with 1, the PDF it wrote is the answer
            byte[] withMissingPicture = "<html><body><h1>Listing 4712</h1><img src=\"missing.png\" /></body></html>".AsPdf();

            // Each PDF goes through one temporary file, because both tools read from a path and
            // not from a byte array.
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, pdf);
                // The trailing "-" makes pdftotext write the extracted text to standard output,
                // which Run returns.
                Assert.Contains("Listing 4711", Run("pdftotext", "\"" + file + "\" -"));
                // pdfinfo reports the page size in points, 72 to the inch, so a US Letter page of
                // 8.5 by 11 inches shows as 612 x 792.
                Assert.Contains("612 x 792", Run("pdfinfo", "\"" + file + "\""));
                File.WriteAllBytes(file, withMissingPicture);
                Assert.Contains("Listing 4712", Run("pdftotext", "\"" + file + "\" -"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PagesWriteTheirCompositeScripts()
        {
            // Get answers with an array holding the status, the Location header and the body, in
            // that order, so index 2 is the page's HTML.
            string html = site.Get("127.0.0.1", "/")[2];

            Assert.Contains("<script src=\"/Scripts/outdatedbrowser.js\"", html);
        }

        [Fact]
        public void PhonesOnTheHomePageGoToTheMobileSite()
        {
            site.InRequest("127.0.0.1", "/", url =>
            {
                var seaside = Site.GetSiteById(1);
                seaside.MobileSiteEnabled = true;
                seaside.MobileSiteURL = url;
                seaside.Save();
                return url;
            }, "http://m.seaside.test/");
            try
            {
                // A phone user agent is redirected to the stored mobile address, while a tablet
                // gets the page itself, with an empty Location.
                Assert.Equal("302 http://m.seaside.test/", Browse("Mozilla/5.0 (iPhone; CPU iPhone OS 16_0 like Mac OS X) Mobile/15E148"));
                Assert.Equal("200 ", Browse("Mozilla/5.0 (iPad; CPU OS 16_0 like Mac OS X) Mobile/15E148"));
            }
            finally
            {
                // Site 1 was changed above, so the store is reset even when an assertion fails.
                site.ResetStore();
            }
        }

        /// <summary>
        /// Status and Location of the answer to a request for the home page from a browser of that user agent.
        /// </summary>
        string Browse(string userAgent)
        {
            var answer = site.Get("127.0.0.1", "/", null, userAgent);
            // Status and Location joined by a space, so a plain page with no Location gives "200 "
            // with a trailing space.
            return answer[0] + " " + answer[1];
        }

        [Fact]
        public void SearchDefaultsOpenTheFoldedPanelOfTheFieldTheyFill()
        {
            // "Keyword=pool" becomes the default criteria that FillControls spreads over the
            // page's controls.
            string html = site.InRequest("127.0.0.1", "/search.aspx", defaults => new SearchPage().Render(defaults), "Keyword=pool");

            Assert.Contains("value=\"pool\"", html);
            // The extender was created with Collapsed = true, so false in its startup script shows
            // that filling the keyword field also unfolded its panel.
            Assert.Contains("('pnlKeyword', 'lblKeyword', 'lblKeyword', false)", html);
        }

        /// <summary>
        /// A search form with a folded panel around its keyword field, filled from default criteria by the program's
        /// UrlFunctions (run in the web application's domain).
        /// </summary>
        class SearchPage : System.Web.UI.Page
        {
            /// <summary>
            /// Set by Render before the page runs, so OnLoad can read it.
            /// </summary>
            string defaults;

            public string Render(string defaultValues)
            {
                defaults = defaultValues;
                var output = new StringWriter();
                // The worker request writes the response into the StringWriter, and
                // HttpContext.Current is set because the page and its controls read the current
                // context while processing.
                var context = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("search.aspx", "", output));
                HttpContext.Current = context;
                ((IHttpHandler)this).ProcessRequest(context);
                // Flush moves the buffered response into the writer before its text is read.
                context.Response.Flush();
                return output.ToString();
            }

            protected override void OnInit(System.EventArgs e)
            {
                // The controls are added before base.OnInit so they exist for every later stage,
                // and the script manager comes first because toolkit extenders need one on the
                // page to render their scripts.
                var form = new HtmlForm { ID = "form1" };
                Controls.Add(form);
                form.Controls.Add(new ToolkitScriptManager { ID = "sm" });
                form.Controls.Add(new Label { ID = "lblKeyword", Text = "Keyword" });
                var panel = new Panel { ID = "pnlKeyword" };
                panel.Controls.Add(new TextBox { ID = "txtKeyword" });
                form.Controls.Add(panel);
                // The label is both the collapse and the expand control, and that pair of IDs is
                // what the script call asserted in the test repeats.
                form.Controls.Add(new CollapsiblePanelExtender { ID = "cpeKeyword", TargetControlID = "pnlKeyword", CollapseControlID = "lblKeyword", ExpandControlID = "lblKeyword", Collapsed = true });
                base.OnInit(e);
            }

            protected override void OnLoad(System.EventArgs e)
            {
                // FillControls runs after the base load, on the page's whole control tree, and
                // finds its fields by ID from there.
                base.OnLoad(e);
                UrlFunctions.FillControls(Controls, defaults);
            }
        }

        [Fact]
        public void TheHtmlEditorShowsItsHtmlInATextAreaAndTakesBackWhatIsPosted()
        {
            // The first call only shows the HTML; the second posts a different HTML and gets back
            // what the editor reads from the post.
            string shown = site.InRequest("127.0.0.1", "/edit.aspx", html => new EditorPage().Render(html, null), "<p>Sea view</p>");
            string posted = site.InRequest("127.0.0.1", "/edit.aspx", html => new EditorPage().Render(null, html), "<p>Pool &amp; dock</p>");

            Assert.Contains("<textarea id=\"txtDescription\" name=\"txtDescription\"", shown);
            // The editor's HTML is HTML-encoded inside the textarea, so "<p>" appears as
            // "&lt;p&gt;".
            Assert.Contains("&lt;p&gt;Sea view&lt;/p&gt;</textarea>", shown);
            // The posted value comes back exactly as sent, entity included, so the round trip
            // neither encodes nor decodes it.
            Assert.Equal("<p>Pool &amp; dock</p>", posted);
        }

        /// <summary>
        /// A form with an HTML editor, set and read by the program's Extensions (run in the web application's domain).
        /// </summary>
        class EditorPage : System.Web.UI.Page
        {
            /// <summary>
            /// shown is written into the editor on a GET, and posted holds what OnLoad reads back
            /// on a POST.
            /// </summary>
            string shown, posted;

            /// <summary>
            /// The page shown with the HTML, or, given a posted HTML, the editor's value after the post.
            /// </summary>
            public string Render(string html, string postedHtml)
            {
                shown = html;
                var output = new StringWriter();
                var context = new HttpContext(new FormRequest(postedHtml, output));
                HttpContext.Current = context;
                ((IHttpHandler)this).ProcessRequest(context);
                context.Response.Flush();
                // A GET returns the rendered page and a POST returns the editor's value, so each
                // call checks one direction.
                return postedHtml == null ? output.ToString() : posted;
            }

            protected override void OnInit(System.EventArgs e)
            {
                var form = new HtmlForm { ID = "form1" };
                Controls.Add(form);
                form.Controls.Add(new FredCK.FCKeditorV2.FCKeditor { ID = "txtDescription" });
                base.OnInit(e);
            }

            protected override void OnLoad(System.EventArgs e)
            {
                base.OnLoad(e);
                // IsPostBack is true only for the POST, whose body carries the event fields the
                // page looks for.
                if (IsPostBack)
                    posted = "txtDescription".GetValue<string>(Form);
                else
                    "txtDescription".SetValue(Form, shown);
            }
        }

        /// <summary>
        /// A GET of the form, or a POST of its editor's field when there is posted HTML.
        /// </summary>
        class FormRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            /// <summary>
            /// Stays null for a GET, and the verb, the headers and the preloaded body all follow
            /// from that.
            /// </summary>
            readonly byte[] body;

            public FormRequest(string postedHtml, TextWriter output)
                : base("edit.aspx", "", output)
            {
                // The empty __EVENTTARGET and __EVENTARGUMENT fields make the page treat the POST
                // as a postback. The HTML is URL-encoded, because the "&" in "&amp;" would
                // otherwise end the field and start a new one named "amp; dock</p>".
                if (postedHtml != null)
                    body = System.Text.Encoding.UTF8.GetBytes("__EVENTTARGET=&__EVENTARGUMENT=&txtDescription=" + HttpUtility.UrlEncode(postedHtml));
            }

            public override string GetHttpVerbName()
            {
                return body == null ? "GET" : "POST";
            }

            public override string GetKnownRequestHeader(int index)
            {
                // The content type and length are given only for a POST; a GET falls back to the
                // base request's headers.
                if (body != null && index == HeaderContentType)
                    return "application/x-www-form-urlencoded";
                if (body != null && index == HeaderContentLength)
                    return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody()
            {
                // Null for a GET, the encoded form fields for a POST.
                return body;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                // The whole body is in GetPreloadedEntityBody, so the runtime asks for nothing
                // more.
                return true;
            }
        }

        [Fact]
        public void AContactFormAboutAListingShortensTheListingsLink()
        {
            // The using block stops the shortener's processes and deletes its folder after the
            // assertion has read the stored links.
            using (var shortener = new ShortenerStandIn())
            {
                try
                {
                    // The request names site 1, alias 3 and page 1003, the page that
                    // SendAbout710001 turns into the property details page, and the delegate gets
                    // the shortener's base address.
                    site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&CurrentSiteAliasId=3&PageId=1003", ContactForm.SendAbout710001, shortener.BaseUri);
                }
                finally
                {
                    // The listing, the page and the new contact were all saved to the store, so it
                    // is reset whether or not the send threw.
                    site.ResetStore();
                }

                // The shortener keeps every long URL it was asked to shorten, and one of them must
                // be the link to listing 710001.
                Assert.Contains(shortener.LongUrls(), url => url.Contains("ListingName=710001"));
            }
        }

        /// <summary>
        /// A contact form about a listing (run in the web application's domain).
        /// </summary>
        static class ContactForm
        {
            /// <summary>
            /// Sends the form about listing 710001, made an active listing whose details the site's property page
            /// shows, with its text message, the URL shortener at the base address given; the mail, last, finds no
            /// mail server and fails.
            /// </summary>
            public static string SendAbout710001(string shortenerBaseUri)
            {
                // The configured shortener address is swapped for the one given and restored in
                // the finally block, so later requests use the configured service again.
                string setting = ConfigurationManager.AppSettings["UrlshortenerService.BaseUri"];
                ConfigurationManager.AppSettings["UrlshortenerService.BaseUri"] = shortenerBaseUri;
                try
                {
                    // The listing is made active and page 1003 becomes a property details page, so
                    // the contact can build a link to the listing's details.
                    var listing = Listing.GetByListingName("710001", 0);
                    listing.Status = ListingStatus.ActiveListing;
                    listing.Save();
                    var details = ralmeVio.CMS.Data.Entities.Page.GetPageById(1003);
                    details.PageType = ralmeVio.CMS.PageType.VisitorPropertyDetails;
                    details.Save();
                    // SaveContact sends the text message, which shortens the link, before the mail
                    // that fails.
                    new ContactToSave
                    {
                        SiteId = 1, Email = "bea@example.com", FirstName = "Bea", LastName = "Buyer", ContactPhone = "978-555-0401",
                        ActivityType = ContactActivityType.GeneralInquiry, ContactType = ContactType.Contact, ActivityDescription = "Listing Inquiry",
                        Message = "Is it still for sale?", ContactActivityDate = System.DateTime.Now, SendTextTo = "9785550100@text.example",
                        OtherDetails = new SerializableDictionary<string, string> { { "ListingName", "710001" } }
                    }.SaveContact();
                }
                catch (System.Net.Mail.SmtpException)
                {
                }
                finally
                {
                    ConfigurationManager.AppSettings["UrlshortenerService.BaseUri"] = setting;
                }
                // InRequest needs a string result, and this test only looks at the shortener's
                // store.
                return null;
            }
        }

        /// <summary>
        /// The outside-services stand-in (stubs/services/server.py) on a free port, with its store in a temporary folder.
        /// </summary>
        sealed class ShortenerStandIn : System.IDisposable
        {
            /// <summary>
            /// A folder named with a new GUID in "N" format (32 hex digits, no hyphens), so two
            /// runs never share a store or pid file.
            /// </summary>
            readonly string run = Path.Combine(Path.GetTempPath(), "shortener-" + System.Guid.NewGuid().ToString("N"));
            readonly Process process;

            public ShortenerStandIn()
            {
                // Port 0 makes the system pick a free port; the listener is stopped straight away
                // so the server can bind that port itself.
                var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                free.Start();
                int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                BaseUri = string.Format("http://127.0.0.1:{0}/urlshortener/v1/", port);
                var start = new ProcessStartInfo("python3", "\"" + Path.Combine(TestStore.RepoRoot, "stubs", "services", "server.py") + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                // The server gets its port and its run folder through the environment.
                start.EnvironmentVariables["SERVICES_PORT"] = port.ToString();
                start.EnvironmentVariables["SERVICES_RUN"] = run;
                process = Process.Start(start);
                // Both redirected streams are read asynchronously and thrown away, so the server
                // never blocks on a full pipe.
                process.OutputDataReceived += (sender, e) => { };
                process.ErrorDataReceived += (sender, e) => { };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // Waits for the pid file the server writes when it is up, at most 100 times 100
                // ms, about 10 seconds, and goes on even if the file never appears.
                for (int i = 0; i < 100 && !File.Exists(PidFile); i++)
                    System.Threading.Thread.Sleep(100);
            }

            public string BaseUri { get; private set; }

            string PidFile => Path.Combine(run, "services.pid");

            /// <summary>
            /// The long URLs of the short links it holds.
            /// </summary>
            public IEnumerable<string> LongUrls()
            {
                string store = Path.Combine(run, "store.json");
                if (!File.Exists(store))
                    return new string[0];
                // store.json holds a "short_links" object whose property values are the long URLs;
                // a missing file or key gives an empty list.
                var links = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(store))["short_links"];
                return links == null ? new string[0] : links.Properties().Select(p => (string)p.Value).ToList();
            }

            public void Dispose()
            {
                // The process named in the pid file is killed, then python3 itself if it still
                // runs, and only then is the run folder deleted.
                if (File.Exists(PidFile))
                    Process.GetProcessById(int.Parse(File.ReadAllText(PidFile).Trim())).Kill();
                if (!process.HasExited)
                    process.Kill();
                Directory.Delete(run, true);
            }
        }

        [Fact]
        public void APictureUploadedForAListingBecomesItsLastPicture()
        {
            // This test works in the tests' own domain, so it resets the store here and not
            // through the site host.
            TestStore.Reset();
            byte[] picture = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
            // The editor control gets children with the IDs its handler looks up: the picture
            // list, the file field, the description box and 7 buttons.
            var pictures = new EditListingPictures();
            UploadPage(picture).Controls.Add(pictures);
            pictures.Controls.Add(new Repeater { ID = "rptPictures" });
            pictures.Controls.Add(new darrenjohnstone.net.FileUpload.DJFileUpload { ID = "fuNewPicture" });
            pictures.Controls.Add(new TextBox { ID = "txtDescription", Text = "Porch" });
            foreach (var button in "butChangeExistent butChangeDescription butMoveForward butMoveBackward butDelete butSetAsDefault butShowOnline".Split(' '))
                pictures.Controls.Add(new Button { ID = button });
            // The private butAddNew_Click handler is called through reflection with a null sender,
            // as if the add button had been clicked.
            typeof(EditListingPictures).GetMethod("butAddNew_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pictures, new object[] { null, System.EventArgs.Empty });
            // Clears the context UploadPage set, so later code does not see the fake request or
            // user.
            HttpContext.Current = null;

            // New sessions make the reads below come from the store and not from cached entities.
            TestStore.CloseSessions();
            // The new picture must sort last by ListingMediaOrder among listing 1001's pictures.
            var added = Listing.GetByListingId(1001).ListingMedias.OrderBy(lm => lm.ListingMediaOrder).Last();
            var resource = ralmeVio.CMS.Data.Entities.Resource.GetById(added.Media.ResourceId.Value);
            // The file name comes from the multipart part's filename, the bytes from its content
            // and the description from txtDescription.
            Assert.Equal("porch.jpg", resource.FileName);
            Assert.Equal(picture, resource.FileContent.ToArray());
            Assert.Equal("Porch", added.Media.MediaDescription);
        }

        /// <summary>
        /// The listing editor's page with the picture posted in its file field by an administrator of the seed site.
        /// </summary>
        static System.Web.UI.Page UploadPage(byte[] picture)
        {
            // Group, user and user-site link are created so the handler runs as an administrator
            // of site 1.
            var group = new ralmeVio.CMS.Data.Entities.Group { Name = "Uploaders", PermissionLevel = PermissionLevel.Administrator | PermissionLevel.NoAccess };
            var userSite = new ralmeVio.CMS.Data.Entities.UserSite { User = new ralmeVio.CMS.Data.Entities.User { UserName = "uploader", FirstName = "Up", LastName = "Loader", Email = "up@example.com" }, SiteId = 1 };
            Factory<DataCMSDataContext>.Insert(group);
            Factory<DataCMSDataContext>.Insert(userSite);
            // The group and the user site are saved first so that their Ids are assigned before
            // the UserGroup refers to them.
            Factory<DataCMSDataContext>.SubmitChanges();
            Factory<DataCMSDataContext>.Insert(new UserGroup { UserSiteId = userSite.Id, GroupId = group.Id, InsertDate = System.DateTime.Now, LastUpdated = System.DateTime.Now });
            Factory<DataCMSDataContext>.SubmitChanges();
            CriteriaDictionary.GetCriteriaStruct("ddlTowns");

            var page = new System.Web.UI.Page();
            // The request carries the picture, and the user is a CMSPrincipal for the new user
            // site.
            HttpContext.Current = new HttpContext(new UploadRequest(picture));
            HttpContext.Current.User = new CMSPrincipal(new CMSUser(userSite));
            // Mono's Page takes its request and response when it processes one.
            foreach (var field in new[] { "_context", "_request", "_response" })
                typeof(System.Web.UI.Page).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page,
                    field == "_context" ? (object)HttpContext.Current : field == "_request" ? (object)HttpContext.Current.Request : HttpContext.Current.Response);
            return page;
        }

        /// <summary>
        /// A multipart POST to the listing editor of listing 1001 with a picture in the field fuNewPicture.
        /// </summary>
        class UploadRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            /// <summary>
            /// The same boundary separates the body's parts and is named in the Content-Type
            /// header.
            /// </summary>
            const string Boundary = "picture-boundary";
            readonly byte[] body;

            /// <summary>
            /// The application is rooted at "/" in the tests' base folder, and the query names site
            /// 1 and listing 1001; the response goes to a writer that is never read.
            /// </summary>
            public UploadRequest(byte[] picture)
                : base("/", System.AppDomain.CurrentDomain.BaseDirectory, "administration/EditListing.aspx", "SiteId=1&ListingId=1001", new StringWriter())
            {
                var head = System.Text.Encoding.ASCII.GetBytes("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"fuNewPicture\"; filename=\"porch.jpg\"\r\nContent-Type: image/jpeg\r\n\r\n");
                var tail = System.Text.Encoding.ASCII.GetBytes("\r\n--" + Boundary + "--\r\n");
                // Body is the part's headers, the picture bytes, then the closing boundary, whose
                // trailing "--" ends the multipart body.
                body = head.Concat(picture).Concat(tail).ToArray();
            }

            public override string GetHttpVerbName()
            {
                return "POST";
            }

            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderContentType)
                    return "multipart/form-data; boundary=" + Boundary;
                if (index == HeaderContentLength)
                    return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return body;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                return true;
            }
        }

        /// <summary>
        /// What a Debian program prints for the arguments.
        /// </summary>
        static string Run(string program, string arguments)
        {
            // Standard output is read to its end before WaitForExit, so a program printing more
            // than the pipe holds cannot block.
            var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
