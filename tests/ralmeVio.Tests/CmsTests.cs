using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.eResourceManager;
using ralmeVio.Web;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// The web program in an ASP.NET application domain of its own, over a copy of ralmeVio/web (with this test
    /// assembly in its bin and a store filled from the seed): requests go through Global, the rewriting and PageBase as
    /// on the site.
    /// </summary>
    public class SiteHost : MarshalByRefObject, IDisposable
    {
        string webCopy;

        public static SiteHost Start()
        {
            string web = Path.Combine(TestStore.RepoRoot, "ralmeVio", "web");
            string copy = Path.Combine(Path.GetTempPath(), "ralmeVio-site-" + Guid.NewGuid().ToString("N"));
            Copy(web, copy, Path.Combine(web, "App_Data", "live"));
            File.Copy(typeof(SiteHost).Assembly.Location, Path.Combine(copy, "bin", Path.GetFileName(typeof(SiteHost).Assembly.Location)), true);
            // The store lies beside the application's folder: ASP.NET restarts an application whose files change.
            string config = Path.Combine(copy, "web.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"~/App_Data/live\"", "\"../" + Path.GetFileName(copy) + "-store\""));
            var host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", copy);
            host.webCopy = copy;
            host.ResetStore();
            return host;
        }

        static void Copy(string from, string to, string skip)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (var dir in Directory.GetDirectories(from).Where(d => d != skip))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)), skip);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// The live store back to the seed, with new sessions.
        /// </summary>
        public void ResetStore()
        {
            TestStore.CloseSessions();
            string store = DataContextBase.StoreFolder;
            if (Directory.Exists(store))
                Directory.Delete(store, true);
            Copy(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "seed"), store, null);
        }

        /// <summary>
        /// The answer to a GET of pathAndQuery on the host (with a Cookie and a User-Agent header when given): status,
        /// Location header, body.
        /// </summary>
        public string[] Get(string host, string pathAndQuery, string cookie = null, string userAgent = null)
        {
            var answer = Send(host, pathAndQuery, cookie, userAgent, null, null);
            return new[] { answer[0], answer[1], answer[3] };
        }

        /// <summary>
        /// The answer to a request for pathAndQuery on the host: a GET, or a POST of the body when a content type is
        /// given. Returns the status, the Location header, the cookies the answer sets ("name=value; ...") and the body.
        /// </summary>
        public string[] Send(string host, string pathAndQuery, string cookie, string userAgent, string contentType, string body)
        {
            var output = new StringWriter();
            var request = new Request(host, pathAndQuery, output) { Cookie = cookie, UserAgent = userAgent };
            if (contentType != null)
            {
                request.ContentType = contentType;
                request.Body = System.Text.Encoding.UTF8.GetBytes(body);
            }
            // On a thread of its own: Mono aborts the thread that ran a request (Response.End, its timeout) at times
            // after the request, which on a thread of the test runner ends the whole run.
            new System.Threading.Thread(() => HttpRuntime.ProcessRequest(request)).Start();
            request.Done.WaitOne(TimeSpan.FromSeconds(60));
            return new[] { request.Status.ToString(), request.Location, string.Join("; ", request.SetCookies), output.ToString() };
        }

        /// <summary>
        /// call(argument) run in the web application, inside a request for pathAndQuery on the host; the store's
        /// sessions are closed afterwards, so what it saved is read afresh.
        /// </summary>
        public string InRequest(string host, string pathAndQuery, Func<string, string> call, string argument)
        {
            HttpContext.Current = new HttpContext(new Request(host, pathAndQuery, new StringWriter()));
            try
            {
                return call(argument);
            }
            finally
            {
                HttpContext.Current = null;
                TestStore.CloseSessions();
            }
        }

        /// <summary>
        /// Removes the host's store. The copy of the web root stays: deleting it under the running application
        /// makes ASP.NET unload the application's domain, and Mono's domain unloader can crash the test run.
        /// </summary>
        public void Dispose()
        {
            string store = webCopy + "-store";
            if (webCopy != null && Directory.Exists(store))
                Directory.Delete(store, true);
        }

        class Request : SimpleWorkerRequest
        {
            readonly string host;
            public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
            public int Status = 200;
            public string Location;
            public string Cookie;
            public string UserAgent;
            public string ContentType;
            public byte[] Body;
            public readonly List<string> SetCookies = new List<string>();

            public Request(string host, string pathAndQuery, TextWriter output)
                : base(pathAndQuery.Split('?')[0].TrimStart('/'), pathAndQuery.Contains("?") ? pathAndQuery.Substring(pathAndQuery.IndexOf('?') + 1) : "", output)
            {
                this.host = host;
            }

            public override string GetServerName()
            {
                return host;
            }

            public override string GetKnownRequestHeader(int index)
            {
                if (Body != null && index == HeaderContentType)
                    return ContentType;
                if (Body != null && index == HeaderContentLength)
                    return Body.Length.ToString();
                if (index == HeaderCookie && !string.IsNullOrEmpty(Cookie))
                    return Cookie;
                if (index == HeaderUserAgent && UserAgent != null)
                    return UserAgent;
                return base.GetKnownRequestHeader(index);
            }

            public override string GetHttpVerbName()
            {
                return Body != null ? "POST" : "GET";
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return Body;
            }

            public override int GetPreloadedEntityBodyLength()
            {
                return Body != null ? Body.Length : 0;
            }

            public override int GetTotalEntityBodyLength()
            {
                return GetPreloadedEntityBodyLength();
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                return true;
            }

            public override void SendStatus(int statusCode, string statusDescription)
            {
                Status = statusCode;
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                if (index == HeaderLocation)
                    Location = value;
                if (index == HeaderSetCookie)
                    SetCookies.Add(value.Split(';')[0]);
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                if (name == "Location")
                    Location = value;
                if (name == "Set-Cookie")
                    SetCookies.Add(value.Split(';')[0]);
            }

            // A static file's answer (StaticFileHandler), which SimpleWorkerRequest drops.
            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                var bytes = File.ReadAllBytes(filename);
                SendResponseFromMemory(bytes.Skip((int)offset).Take(length < 0 ? bytes.Length : (int)length).ToArray(), length < 0 ? bytes.Length - (int)offset : (int)length);
            }

            public override void EndOfRequest()
            {
                base.EndOfRequest();
                Done.Set();
            }
        }
    }

    public class SiteFixture : IDisposable
    {
        public readonly SiteHost Host = SiteHost.Start();

        public void Dispose()
        {
            // Mono may have unloaded the host's application domain already; then there is nothing left to close.
            try { Host.Dispose(); }
            catch (AppDomainUnloadedException) { }
        }
    }

    [Collection("Site")]
    public class CmsTests
    {
        readonly SiteHost site;

        public CmsTests(SiteFixture fixture)
        {
            TestStore.Reset();
            site = fixture.Host;
            site.ResetStore();
        }

        string FromSeoUrl(string url, string host = "127.0.0.1")
        {
            return site.InRequest(host, url, u => RewriterUrlUtil.FromSeoUrl(HttpContext.Current.Request), url);
        }

        /// <summary>
        /// The SEO form of an address, as a page of site 1 writes it.
        /// </summary>
        string ToSeoUrl(string url)
        {
            return site.InRequest("127.0.0.1", "/Default.aspx?SiteId=1&CurrentSiteAliasId=3", RewriterUrlUtil.ToSeoUrl, url);
        }

        [Fact]
        public void PagesAreServedAtTheirSeoAddresses()
        {
            var home = site.Get("127.0.0.1", "/");
            Assert.Equal("200", home[0]);
            Assert.Contains("<title>\n\tSeaside Realty - Homes on the coast\n</title>", home[2].Replace("\r", ""));
            Assert.Contains("Welcome to Seaside Realty", home[2]);
            Assert.Contains("12 Harbour Road", home[2]);
            // Stored links to Default.aspx?SiteId=..&PageId=.. are written in their SEO form.
            Assert.Contains("<a href=\"/about-us\">About us</a>", home[2]);

            var about = site.Get("localhost", "/about-us");
            Assert.Contains("About Seaside Realty", about[2]);
            Assert.DoesNotContain("Welcome to Seaside Realty", about[2]);

            // An address that names no page shows the site's default page.
            Assert.Contains("Welcome to Seaside Realty", site.Get("127.0.0.1", "/no-such-page")[2]);

            var moved = site.Get("127.0.0.1", "/about.aspx");
            Assert.Equal("301", moved[0]);
            Assert.EndsWith("/about-us", moved[1]);

            // A site without a syriVo_RETSConnectionString value serves its pages too.
            site.InRequest("127.0.0.1", "/", _ =>
            {
                Setting.SiteSettings(1).Single(s => s.Key == "syriVo_RETSConnectionString").Value = null;
                Factory<DataCMSDataContext>.SubmitChanges();
                return null;
            }, null);
            Assert.Equal("200", site.Get("127.0.0.1", "/about-us")[0]);
        }

        [Fact]
        public void SectionsGoToTheirPlaceholdersInOrderAndThoseTheMasterLacksAreLeftOut()
        {
            site.InRequest("127.0.0.1", "/", _ =>
            {
                var about = Page.GetPageById(2);
                about.PageSections.Add(new Section { PlaceHolderId = 3, ModuleTypeId = 252, Position = 0, SectionHtml = new StaticHtml { Content = "<p>First in Content</p>" } });
                about.PageSections.Add(new Section { PlaceHolderId = 2, ModuleTypeId = 252, Position = 2, SectionHtml = new StaticHtml { Content = "<p>In Right</p>" } });
                about.Save();
                return null;
            }, null);

            string html = site.Get("127.0.0.1", "/about-us")[2];
            Assert.True(html.IndexOf("First in Content") < html.IndexOf("A family agency"));
            // The about page's master (Secondary.master) has no "Right" placeholder.
            Assert.DoesNotContain("In Right", html);
        }

        [Fact]
        public void SeoAddressesAreRewrittenToThePageAndItsQuery()
        {
            // The application path ("/") and "/" come before the page, as FromSeoUrl joins them.
            const string site1 = "//Default.aspx?SiteId=1&CurrentSiteAliasId=3";
            Assert.Equal(site1, FromSeoUrl("/"));
            Assert.Equal(site1 + "&PageId=2", FromSeoUrl("/about-us.aspx"));
            Assert.Equal(site1 + "&PageId=2", FromSeoUrl("/about-us.html"));
            Assert.Equal(site1 + "&PageId=2", FromSeoUrl("/about-us.htm"));
            // Longest alias, then "key_value", a rule segment (its stored value) and the site's state as AuxState.
            Assert.Equal(site1 + "&PageId=2&Page=3&PropertyType=1&AuxState=NY", FromSeoUrl("/about-us/Page_3/residential/NY"));
            Assert.Equal(site1 + "&PageId=2&OpenHouse=True", FromSeoUrl("/about-us/OpenHouse"));
            // Segments no rule takes are dropped; the original query comes last.
            Assert.Equal(site1 + "&PageId=1&Ref=mail", FromSeoUrl("/home/unknown?Ref=mail"));
            Assert.Equal(site1 + "&PageId=0", FromSeoUrl("/HighlightSheets"));
            Assert.Equal("//Administration/Main.aspx?SiteId=1&CurrentSiteAliasId=4&PageId=6001", FromSeoUrl("/administration", "localhost"));
            Assert.Equal("/login.aspx?ReturnUrl=x&SiteId=1&CurrentSiteAliasId=3", FromSeoUrl("/login.aspx?ReturnUrl=x"));
            // A host no site answers to gets no site.
            Assert.Equal("//Default.aspx", FromSeoUrl("/about-us", "www.elsewhere.example"));

            Assert.Equal("/about-us/residential?Zip=01970&", ToSeoUrl("Default.aspx?SiteId=1&PageId=2&PropertyType=1&Zip=01970"));
            Assert.Equal("/about-us/OpenHouse", ToSeoUrl("Default.aspx?SiteId=1&PageId=2&OpenHouse=True"));

            // A fixed folder of the rules file holds for every site: its pair is written as the folder.
            Func<string, string> rules = text =>
            {
                string file = HttpContext.Current.Server.MapPath("~/App_Data/RewriteRules.xml"), given = File.ReadAllText(file);
                File.WriteAllText(file, text ?? given.Replace("</RewriteRules>", "<StaticRule Folder=\"waterfront\" Pair=\"Keyword=Water Street\" /></RewriteRules>"));
                HttpRuntime.Cache.Remove("ralmeVio.DataCore.StoreWritten");
                return given;
            };
            string shipped = site.InRequest("127.0.0.1", "/", rules, null);
            try
            {
                Assert.Equal("/about-us/waterfront", ToSeoUrl("Default.aspx?SiteId=1&PageId=2&Keyword=Water Street"));
            }
            finally
            {
                site.InRequest("127.0.0.1", "/", rules, shipped);
            }
        }

        [Fact]
        public void QueriesStoredForASiteTravelAsQsSegments()
        {
            site.InRequest("127.0.0.1", "/", _ =>
            {
                var setting = Setting.SelSettingBySiteIdSettingsKey(1, "SEORewriteQS");
                setting.Value = "true";
                setting.Save();
                return null;
            }, null);
            string seo = ToSeoUrl("Default.aspx?SiteId=1&PageId=2&Zip=01970");
            Assert.Equal("/about-us/QS-1", seo);
            Assert.EndsWith("&PageId=2&Zip=01970&", FromSeoUrl(seo));
        }

        [Fact]
        public void RedirectRulesAndStaticFiles()
        {
            Assert.Equal("/", site.InRequest("127.0.0.1", "/", RedirectUtils.CheckRequestedURL, "/index.html"));
            Assert.Equal("/about-us?x=1", site.InRequest("127.0.0.1", "/", RedirectUtils.CheckRequestedURL, "/about.aspx?x=1"));
            Assert.Equal("/about-us", site.InRequest("127.0.0.1", "/", RedirectUtils.CheckRequestedURL, "/about-us"));
            // The auto-login links' and the CRM's addresses join the base address and a path with "/" between.
            Assert.Equal("/myaccounthome?x=1", site.InRequest("127.0.0.1", "/", RedirectUtils.CheckRequestedURL, "//myaccounthome?x=1"));
            Assert.Equal("/imageProxy.ashx?url=http://images.example/a.jpg", site.InRequest("127.0.0.1", "/", RedirectUtils.CheckRequestedURL, "/imageProxy.ashx?url=http://images.example/a.jpg"));
            Assert.Equal("True", site.InRequest("127.0.0.1", "/", u => RewriterUrlUtil.IsStaticFile(u).ToString(), "/App_Themes/Agency/Agency.css"));
            Assert.Equal("False", site.InRequest("127.0.0.1", "/", u => RewriterUrlUtil.IsStaticFile(u).ToString(), "/about-us"));
        }

        [Fact]
        public void NewRowsGetTheirKeysAndThoseOfTheRowsTheyHold()
        {
            var site = new Site { Name = "Harbour Homes", HomeUrl = "http://harbour.example" };
            var page = new Page { PageAlias = "home", PageType = PageType.HomePage, Title = "Harbour Homes" };
            var section = new Section { PlaceHolderId = 1, ModuleTypeId = 252, SectionHtml = new StaticHtml { Name = "Welcome", Content = "<p>Hi</p>" } };
            section.Settings.Add(new Setting { Key = "ShowTitle", Value = "true" });
            page.PageSections.Add(section);
            site.SitePages.Add(page);
            site.SiteAlias.Add(new SiteAlias { Url = "http://harbour.example/" });
            site.Save();

            Assert.Equal(2, site.Id);
            Assert.Equal(site.Id, page.SiteId);
            Assert.NotEqual(0, page.Id);
            Assert.Equal(page.Id, section.PageId);
            Assert.Equal(section.SectionHtml.Id, section.StaticHtmlId);
            Assert.NotEqual(Guid.Empty, section.Settings.Single().Id);

            TestStore.CloseSessions();
            var stored = Site.GetSiteById(2);
            Assert.Equal("home", stored.SitePages.Single().PageAlias);
            var model = Section.GetSections(page.Id).Single();
            Assert.Equal("Content", model.ContentPlaceHolderId);
            Assert.Equal("ModulesCustomTools/StaticHtml.ascx", model.ModulePath);
            Assert.Equal("true", model.SectionSettings.Key("ShowTitle"));
            Assert.Contains(SiteAlias.SitesAliasCollection(), a => a.Key == "HTTP://HARBOUR.EXAMPLE" && a.Value.Key == site.SiteAlias.Single().Id && a.Value.Value == 2);
            Assert.Equal(page.Id, Page.PagesAlias(2)["HOME"]);
        }

        [Fact]
        public void ChangedAndRemovedRowsAreStored()
        {
            var about = Page.GetPageById(2);
            about.Title = "Our story";
            Factory<DataCMSDataContext>.Remove(SiteAlias.GetSitesAliasByID(4));
            Factory<DataCMSDataContext>.SubmitChanges();

            TestStore.CloseSessions();
            Assert.Equal("Our story", Page.GetPageById(2).Title);
            Assert.Null(SiteAlias.GetSitesAliasByID(4));
            Assert.DoesNotContain(Site.GetSiteById(1).SiteAlias, a => a.Id == 4);
            Assert.Null(Setting.SiteSettings(1).Key("NoSuchSetting"));
        }

        [Fact]
        public void ResourceTextsComeFromTheSiteThenFromEverySiteAndAMissingOneIsAnError()
        {
            Factory<ralmeVio.eResourceManager.DataContext.ResourceManagerDataContext>.Insert(new ralmeVio.eResourceManager.Data.Entities.StringResource { SiteId = 1, ResourceType = "Listing", ResourceKey = "Price", CultureCode = "en-US", ResourceValue = "Asking price" });
            Factory<ralmeVio.eResourceManager.DataContext.ResourceManagerDataContext>.SubmitChanges();

            var provider = new syriVoResourceProviderFactory().CreateGlobalResourceProvider("Listing");
            ResourceProvider.SiteId = 1;
            Assert.Equal("Asking price", provider.GetObject("Price", new CultureInfo("en-US")));
            Assert.Equal("Price", provider.GetObject("Price", new CultureInfo("fr-FR")));
            ResourceProvider.SiteId = 2;
            Assert.Equal("Price", provider.GetObject("Price", new CultureInfo("en-US")));
            Assert.Throws<KeyNotFoundException>(() => provider.GetObject("No such text", new CultureInfo("en-US")));
        }
    }
}
