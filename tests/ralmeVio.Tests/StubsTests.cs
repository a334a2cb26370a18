using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using ralmeVio.CMS.Data.Entities;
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
        readonly SiteHost site;

        public StubsTests(SiteFixture fixture)
        {
            site = fixture.Host;
            site.ResetStore();
        }

        [Fact]
        public void HtmlTurnsIntoALetterPdfThroughWkhtmltopdf()
        {
            byte[] pdf = "<html><body><h1>Listing 4711</h1><p>3 bedrooms in Smithtown</p></body></html>".AsPdf();

            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, pdf);
                Assert.Contains("Listing 4711", Run("pdftotext", "\"" + file + "\" -"));
                Assert.Contains("612 x 792", Run("pdfinfo", "\"" + file + "\""));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PagesWriteTheirCompositeScripts()
        {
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
                Assert.Equal("302 http://m.seaside.test/", site.InRequest("127.0.0.1", "/", BrowserRequest.Browse, "Mozilla/5.0 (iPhone; CPU iPhone OS 16_0 like Mac OS X) Mobile/15E148"));
                Assert.Equal("200 ", site.InRequest("127.0.0.1", "/", BrowserRequest.Browse, "Mozilla/5.0 (iPad; CPU OS 16_0 like Mac OS X) Mobile/15E148"));
            }
            finally
            {
                site.ResetStore();
            }
        }

        /// <summary>
        /// A request for the home page from a browser of a user agent.
        /// </summary>
        class BrowserRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            /// <summary>
            /// Status and Location of the answer (run in the web application's domain).
            /// </summary>
            public static string Browse(string userAgent)
            {
                var request = new BrowserRequest(userAgent);
                HttpRuntime.ProcessRequest(request);
                request.Done.WaitOne(System.TimeSpan.FromSeconds(60));
                return request.Status + " " + request.Location;
            }

            readonly string userAgent;
            public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
            public int Status = 200;
            public string Location;

            public BrowserRequest(string userAgent)
                : base("", "", new StringWriter())
            {
                this.userAgent = userAgent;
            }

            public override string GetServerName()
            {
                return "127.0.0.1";
            }

            public override string GetKnownRequestHeader(int index)
            {
                return index == HeaderUserAgent ? userAgent : base.GetKnownRequestHeader(index);
            }

            public override void SendStatus(int statusCode, string statusDescription)
            {
                Status = statusCode;
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                if (index == HeaderLocation)
                    Location = value;
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                if (name == "Location")
                    Location = value;
            }

            public override void EndOfRequest()
            {
                base.EndOfRequest();
                Done.Set();
            }
        }

        [Fact]
        public void SearchDefaultsOpenTheFoldedPanelOfTheFieldTheyFill()
        {
            string html = site.InRequest("127.0.0.1", "/search.aspx", defaults => new SearchPage().Render(defaults), "Keyword=pool");

            Assert.Contains("value=\"pool\"", html);
            Assert.Contains("('pnlKeyword', 'lblKeyword', 'lblKeyword', false)", html);
        }

        /// <summary>
        /// A search form with a folded panel around its keyword field, filled from default criteria by the program's
        /// UrlFunctions (run in the web application's domain).
        /// </summary>
        class SearchPage : System.Web.UI.Page
        {
            string defaults;

            public string Render(string defaultValues)
            {
                defaults = defaultValues;
                var output = new StringWriter();
                var context = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("search.aspx", "", output));
                HttpContext.Current = context;
                ((IHttpHandler)this).ProcessRequest(context);
                context.Response.Flush();
                return output.ToString();
            }

            protected override void OnInit(System.EventArgs e)
            {
                var form = new HtmlForm { ID = "form1" };
                Controls.Add(form);
                form.Controls.Add(new ToolkitScriptManager { ID = "sm" });
                form.Controls.Add(new Label { ID = "lblKeyword", Text = "Keyword" });
                var panel = new Panel { ID = "pnlKeyword" };
                panel.Controls.Add(new TextBox { ID = "txtKeyword" });
                form.Controls.Add(panel);
                form.Controls.Add(new CollapsiblePanelExtender { ID = "cpeKeyword", TargetControlID = "pnlKeyword", CollapseControlID = "lblKeyword", ExpandControlID = "lblKeyword", Collapsed = true });
                base.OnInit(e);
            }

            protected override void OnLoad(System.EventArgs e)
            {
                base.OnLoad(e);
                UrlFunctions.FillControls(Controls, defaults);
            }
        }

        [Fact]
        public void TheHtmlEditorShowsItsHtmlInATextAreaAndTakesBackWhatIsPosted()
        {
            string shown = site.InRequest("127.0.0.1", "/edit.aspx", html => new EditorPage().Render(html, null), "<p>Sea view</p>");
            string posted = site.InRequest("127.0.0.1", "/edit.aspx", html => new EditorPage().Render(null, html), "<p>Pool &amp; dock</p>");

            Assert.Contains("<textarea id=\"txtDescription\" name=\"txtDescription\"", shown);
            Assert.Contains("&lt;p&gt;Sea view&lt;/p&gt;</textarea>", shown);
            Assert.Equal("<p>Pool &amp; dock</p>", posted);
        }

        /// <summary>
        /// A form with an HTML editor, set and read by the program's Extensions (run in the web application's domain).
        /// </summary>
        class EditorPage : System.Web.UI.Page
        {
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
            readonly byte[] body;

            public FormRequest(string postedHtml, TextWriter output)
                : base("edit.aspx", "", output)
            {
                if (postedHtml != null)
                    body = System.Text.Encoding.UTF8.GetBytes("__EVENTTARGET=&__EVENTARGUMENT=&txtDescription=" + HttpUtility.UrlEncode(postedHtml));
            }

            public override string GetHttpVerbName()
            {
                return body == null ? "GET" : "POST";
            }

            public override string GetKnownRequestHeader(int index)
            {
                if (body != null && index == HeaderContentType)
                    return "application/x-www-form-urlencoded";
                if (body != null && index == HeaderContentLength)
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
