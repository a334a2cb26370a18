/*
 * Runs the site's HTTP handlers and checks what they send back. HandlersTests calls the image
 * handlers' ProcessRequest directly through Run. Run wraps a HandlerAnswer in an HttpContext, so
 * the body bytes and headers end up in memory and can be decoded as a Bitmap. HttpContext.Current
 * is set only for the duration of each call. HandlersSiteTests instead send requests through the
 * shared SiteHost of the "Site" collection and parse its XML or text answers. Both classes reset
 * the test store in their constructors, and HandlersSiteTests frees the call-context slot of site
 * 1 when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;
using ralmeVio.Web.Handlers;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// A request whose answer is kept as bytes, with its headers.
    /// </summary>
    class HandlerAnswer : SimpleWorkerRequest
    {
        /// <summary>
        /// Holds every byte the response writes, whether it arrives from memory or from a file;
        /// Picture decodes it.
        /// </summary>
        public readonly MemoryStream Body = new MemoryStream();
        /// <summary>
        /// Lookups ignore case, so "Content-Type" is found whatever casing the known-header table
        /// uses. A header that is sent twice keeps its last value.
        /// </summary>
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A request of the tests' application at "/" (outside a hosted application).
        /// </summary>
        public HandlerAnswer(string page, string query)
            : base("/", AppDomain.CurrentDomain.BaseDirectory, page, query, new StringWriter())
        {
        }

        /// <summary>
        /// A request of the hosted application whose domain this runs in.
        /// </summary>
        public HandlerAnswer(string page, string query, bool hosted)
            : base(page, query, new StringWriter())
        {
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            var bytes = File.ReadAllBytes(filename);
            // A negative length means "to the end of the file". For example, a 1000-byte file with
            // offset 200 and length -1 writes 800 bytes.
            Body.Write(bytes, (int)offset, length < 0 ? bytes.Length - (int)offset : (int)length);
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            Body.Write(data, 0, length);
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            // Maps the known-header index to its name, so known and unknown headers are kept in
            // the same dictionary.
            Headers[GetKnownResponseHeaderName(index)] = value;
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            Headers[name] = value;
        }

        public Bitmap Picture
        {
            // Each read decodes a new Bitmap from a copy of the body. An empty or non-image body
            // makes the Bitmap constructor throw.
            get { return new Bitmap(new MemoryStream(Body.ToArray())); }
        }
    }

    /// <summary>
    /// The image handlers through ProcessRequest on a request of the tests' application, with the photo hosts of the
    /// tests' App.config stood in for by stubs/services (images.py).
    /// </summary>
    public class HandlersTests : IClassFixture<ServicesStandIn>, IDisposable
    {
        static readonly string Photos = "http://127.0.0.1:" + new Uri(System.Configuration.ConfigurationManager.AppSettings["ShareThisUrl"]).Port + "/images/photos/";

        public HandlersTests()
        {
            // xUnit creates a new instance for every test, so every test starts from a reset
            // store.
            TestStore.Reset();
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            // Closes the store's sessions so the next test's Reset starts from nothing open.
            TestStore.CloseSessions();
        }

        static HandlerAnswer Run(IHttpHandler handler, string page, string query = "")
        {
            var answer = new HandlerAnswer(page, query);
            // The context writes through the worker request, so Response output ends up in
            // answer.Body and answer.Headers.
            var context = new HttpContext(answer);
            // Code that reads HttpContext.Current sees the same context. The finally block clears
            // it even when the handler throws, as the WebException case in the MLS test does.
            HttpContext.Current = context;
            try
            {
                handler.ProcessRequest(context);
                // Without Flush, buffered headers and body might not yet have reached the worker
                // request, and Body could be empty.
                context.Response.Flush();
            }
            finally
            {
                HttpContext.Current = null;
            }
            return answer;
        }

        /// <summary>
        /// How many pixels of two pictures of one size differ clearly (more than JPEG's own noise).
        /// </summary>
        static int Differing(Bitmap a, Bitmap b)
        {
            int count = 0;
            // Checks every second pixel along each axis. A 320x240 pair therefore compares 160 ×
            // 120 = 19,200 pixels, and brightness runs from 0 to 1. The loops use a's size, so b
            // must be at least as large.
            for (int x = 0; x < a.Width; x += 2)
                for (int y = 0; y < a.Height; y += 2)
                    if (Math.Abs(a.GetPixel(x, y).GetBrightness() - b.GetPixel(x, y).GetBrightness()) > 0.15)
                        count++;
            return count;
        }

        [Fact]
        public void AListingPhotoComesFromItsStoredFileResizedAndMarkedWithItsStatus()
        {
            var photo = Run(new GetMedia(), "Media/Image/1001", "Width=160&height=120");
            Assert.Equal("image/jpeg", photo.Headers["Content-Type"]);
            Assert.Equal("160", photo.Headers["X-Image-Width"]);
            Assert.Equal(new Size(160, 120), photo.Picture.Size);

            var plain = Run(new GetMedia(), "GetMedia.ashx", "MediaId=1001").Picture;
            Assert.Equal(new Size(320, 240), plain.Size);
            // The "Sold" mark must change more than 500 of the 19,200 sampled pixels, while
            // "Active" must change none of them.
            Assert.True(Differing(plain, Run(new GetMedia(), "GetMedia.ashx", "MediaId=1001&status=Sold").Picture) > 500);
            Assert.Equal(0, Differing(plain, Run(new GetMedia(), "GetMedia.ashx", "MediaId=1001&status=Active").Picture));

            // A site that hides the sign gets no status mark.
            Factory<DataCMSDataContext>.Insert(new Setting { Id = Guid.NewGuid(), SiteId = 1, Key = "HideWatermarkSign", Value = "On" });
            // Commits the Insert. The siteId=1 in the next query is what lets the handler find
            // this site's setting.
            Factory<DataCMSDataContext>.SubmitChanges();
            Assert.Equal(0, Differing(plain, Run(new GetMedia(), "GetMedia.ashx", "MediaId=1001&status=Sold&siteId=1").Picture));

            // No such photo: the default picture of the setting DefaultImageUrl.
            Assert.Equal("180", Run(new GetMedia(), "Media/Image/9999").Headers["X-Image-Height"]);
        }

        [Fact]
        public void RemoteImagesAreResizedOrPassedOnAndOneThatIsMissingIsReplaced()
        {
            // A 640x480 photo asked for at width 200 keeps its 4:3 shape and comes back as
            // 200x150.
            var resized = Run(new GetResizedImage(), "GetResizedImage.ashx", "Width=200&url=" + Photos + "house-640x480.jpg");
            Assert.Equal("image/jpeg", resized.Headers["Content-Type"]);
            Assert.Equal(new Size(200, 150), resized.Picture.Size);
            // An 800x600 image in a 200x100 box is limited by its height. The scale is 100/600, so
            // the width is 800/6 ≈ 133.
            Assert.Equal(new Size(133, 100), Run(new GetResizedImage(), "GetResizedImage.ashx", "Width=200&height=100&url=" + Photos + "house-800x600.png").Picture.Size);

            // A URL that does not answer gives the grey "photo not available" picture of PhotoNotAvailableUrl.
            var missing = Run(new GetResizedImage(), "GetResizedImage.ashx", "Width=120&url=" + Photos + "nothere.jpg").Picture;
            Assert.Equal(new Size(120, 90), missing.Size);
            // Pixel (100, 80) lies inside the 120x90 picture. A saturation below 0.1 means that
            // pixel is grey.
            Assert.True(missing.GetPixel(100, 80).GetSaturation() < 0.1);

            // The proxy passes the remote bytes on unresized, together with their own content
            // type.
            var proxied = Run(new ImageProxy(), "imageProxy.ashx", "url=" + Photos + "house-800x600.png");
            Assert.Equal("image/png", proxied.Headers["Content-Type"]);
            Assert.Equal(new Size(800, 600), proxied.Picture.Size);
            // A file: address does not return that file's content; the answer is a 240x180 picture
            // instead.
            Assert.Equal(new Size(240, 180), Run(new ImageProxy(), "imageProxy.ashx", "url=file:///etc/hostname").Picture.Size);
        }

        [Fact]
        public void MlsPhotoAddressesArePassedOnToTheirHosts()
        {
            // The path after the handler's prefix names the photo, and it ends in a "/v=3"
            // segment. The answer is the host's 640x480 original.
            var sibor = Run(new SIBORPhotosHandler(), "SIBORPhotos/Photos/2026/house-640x480.jpg/v=3");
            Assert.Equal("image/jpeg", sibor.Headers["Content-Type"]);
            Assert.Equal(new Size(640, 480), sibor.Picture.Size);
            Assert.Equal(new Size(640, 480), Run(new YGLPhotosHandler(), "ygl-photos/12345/house-640x480.jpg").Picture.Size);
            // A missing YGL photo produces no replacement picture: the WebException escapes
            // ProcessRequest.
            Assert.Throws<System.Net.WebException>(() => Run(new YGLPhotosHandler(), "ygl-photos/12345/nothere.jpg"));
        }

        [Fact]
        public void StoredFilesAreServedByIdOrNameAndJpegsAtTheAskedSize()
        {
            Assert.Equal(new Size(100, 75), Run(new GetImageJpeg(), "GetImageJpeg.ashx", "FileId=8001&Width=100&height=75").Picture.Size);
            // Looked up by file name, the stored JPEG is served at its stored 320x240 size.
            Assert.Equal(new Size(320, 240), Run(new GetImageJpeg(), "GetImageJpeg.ashx", "FileName=1001-2.jpg").Picture.Size);
            var file = Run(new GetFile(), "GetFile.ashx", "FileId=8002");
            Assert.Equal("inline; filename=1001-2.jpg", file.Headers["Content-Disposition"]);
            // An unknown FileId yields an empty body, not an exception.
            Assert.Equal(0, Run(new GetImageJpeg(), "GetImageJpeg.ashx", "FileId=9999").Body.Length);
        }

        [Fact]
        public void APictureIsScaledDownUntilBothSidesFitTheBox()
        {
            var photo = new Bitmap(640, 480);
            // With a box of 800 by 0 and a photo that already fits, the same object comes back
            // rather than a copy.
            Assert.Same(photo, ResizeImageUtils.ResizeImage(800, 0, photo));
            // The scale is the smaller of 800/640 and 100/480, which is 0.208, so the result is
            // 133x100.
            Assert.Equal(new Size(133, 100), ResizeImageUtils.ResizeImage(800, 100, photo).Size);
            // The width limits here: 100/640 = 0.156 gives 100x75.
            Assert.Equal(new Size(100, 75), ResizeImageUtils.ResizeImage(100, 480, photo).Size);
            // A side of 0 is not set.
            Assert.Equal(new Size(200, 150), ResizeImageUtils.ResizeImage(200, 0, photo).Size);
            Assert.Equal(new Size(160, 120), ResizeImageUtils.ResizeImage(0, 120, photo).Size);
            // In a 100x100 box the width limits first, giving 100x75.
            Assert.Equal(new Size(100, 75), ResizeImageUtils.ResizeImage(100, 100, photo).Size);
        }
    }

    /// <summary>
    /// The handlers that read the site's pages, sections and files, through the in-process page host.
    /// </summary>
    [Collection("Site")]
    public class HandlersSiteTests : IDisposable
    {
        /// <summary>
        /// Shared through the "Site" collection, whose tests xUnit runs one after another rather
        /// than in parallel.
        /// </summary>
        readonly SiteHost site;

        public HandlersSiteTests(SiteFixture fixture)
        {
            TestStore.Reset();
            site = fixture.Host;
            // Resets the host's store as well as the test process's own store.
            site.ResetStore();
        }

        /// <summary>
        /// The host runs each request on the test's thread, where RewriteUrlHelper.CurrentSite keeps the site it read
        /// (in the thread's call context) for the requests of later tests: it is dropped.
        /// </summary>
        public void Dispose()
        {
            site.InRequest("127.0.0.1", "/", siteId =>
            {
                // The slot name is built from the "1" passed as the lambda's argument.
                System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot("THREAD_CONTEXT_" + siteId);
                return null;
            }, "1");
        }

        XDocument Xml(string pathAndQuery)
        {
            // Index 0 of the answer is the status and index 2 is the body. A non-XML body makes
            // Parse throw and fails the test.
            var answer = site.Get("127.0.0.1", pathAndQuery);
            Assert.Equal("200", answer[0]);
            return XDocument.Parse(answer[2]);
        }

        static string[] Values(XDocument xml, string name)
        {
            return xml.Descendants(name).Select(e => e.Value).ToArray();
        }

        [Fact]
        public void SlideshowsShowTheListingsAndLinksTheirSectionsSelect()
        {
            // Section 8005: the site's listings with photos, dearest first, each linked to the listing page.
            var listings = Xml("/ListingsSlideShowXml.ashx?SiteId=1&SectionId=8005");
            Assert.Equal(new[] { "710004", "L1008", "710005", "710001", "710007", "710002", "710003" },
                Values(listings, "linkURL").Select(u => u.Split('=')[1].TrimEnd('&')).ToArray());
            // Every thumbnail points to the GetMedia route with a four-digit id that begins with
            // 10.
            Assert.All(Values(listings, "thumbURL"), u => Assert.Matches("^http://127.0.0.1/Media/Image/10\\d\\d$", u));
            Assert.Equal("http://127.0.0.1/listing?ListingName=710004&", Values(listings, "linkURL")[0]);

            // An agent subsite shows the agent's active listings, or the website's featured ones.
            Assert.Equal(3, Xml("/AgentSubsiteListingsSlideShowXml.ashx?SiteId=1&SectionId=8006&CustomAgentPOC=2001").Descendants("thumb").Count());
            Assert.Equal(5, Xml("/AgentSubsiteListingsSlideShowXml.ashx?SiteId=1&SectionId=8006&ShowWebsiteFeatured=On").Descendants("thumb").Count());

            var coverFlow = Xml("/SlideShowCoverFlowXml.ashx?SiteId=1&SectionId=8007");
            // The cover flow shows the same seven listings as the listings slideshow above.
            Assert.Equal(7, coverFlow.Descendants("albuminfo").Count());
            Assert.Contains("Single Family For Sale, 3 Beds, 2.5 Baths, Salem, MA", Values(coverFlow, "artist"));

            // The four links fill the 600px strip of 200px thumbs and one more: none is repeated.
            var links = Values(Xml("/LinksSlideshowXml.ashx?SiteId=1&SectionId=8008"), "linkURL");
            Assert.Equal(4, links.Length);
            // Four distinct values show that no link was repeated to fill the strip.
            Assert.Equal(4, links.Distinct().Count());

            // An unknown section id makes the handler answer with status 500.
            Assert.Equal("500", site.Get("127.0.0.1", "/ListingsSlideShowXml.ashx?SiteId=1&SectionId=9999")[0]);
        }

        [Fact]
        public void CachedSlideshowsShowASavedListingAndASavedLinkOnTheNextRequest()
        {
            // Joins the text of every caption and albumName element in the answer, in document
            // order.
            Func<string, string> captions = url => string.Join(" ", Xml(url).Descendants().Where(e => e.Name == "caption" || e.Name == "albumName").Select(e => e.Value));
            string listings = "/ListingsSlideShowXml.ashx?SiteId=1&SectionId=8005", coverFlow = "/SlideShowCoverFlowXml.ashx?SiteId=1&SectionId=8007", links = "/LinksSlideshowXml.ashx?SiteId=1&SectionId=8008";
            Assert.Contains("$649,000", captions(listings));
            Assert.Contains("$649,000", captions(coverFlow));
            Assert.DoesNotContain("Town hall", captions(links));

            // A listing saved as the listing editor saves it, and a link item saved.
            site.InRequest("127.0.0.1", "/", id =>
            {
                // The id "1001" comes from InRequest's argument. The save runs inside the host,
                // where the handlers read their data.
                var listing = ralmeVio.Data.Entities.Listing.GetByListingId(int.Parse(id));
                listing.ListingPricingListPrice = 611000;
                listing.Save(1);
                var item = ralmeVio.Data.Entities.Item.GetItemByID(1001);
                item.Description = "Town hall";
                item.SaveOrUpdate();
                return null;
            }, "1001");

            // The very next requests already show the new price and description, so these saves
            // must reach whatever the cached slideshows serve.
            Assert.Contains("$611,000", captions(listings));
            Assert.Contains("$611,000", captions(coverFlow));
            Assert.Contains("Town hall", captions(links));
        }

        [Fact]
        public void FeedsTakeTheFeedPagesListingsAndTheStateFeedIsPipeSeparated()
        {
            // The RSS page's section names the criteria: active and under-contract listings.
            var rss = site.Get("127.0.0.1", "/Rss.xml")[2];
            Assert.Contains("710004", rss);
            // 710005 is left out of the RSS feed while 710004 appears in it.
            Assert.DoesNotContain("710005", rss);

            // Splitting on both CR and LF and dropping empty entries gives one entry per line,
            // whichever line ending the feed uses.
            var listings = site.Get("127.0.0.1", "/NYStateFeedHandler.ashx")[2].Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("ListingId|Status|Price|PropertyType|Bedrooms|Bathrooms|Address|City|State|Zip|Url|Office", listings[0]);
            // The first data row after the header row is L1008.
            Assert.StartsWith("L1008|Active|885000|Single Family|3|1.5|27 Hale Street|Beverly|MA|01915|", listings[1]);
            Assert.Contains("2001|Jane|Doe|2001|", site.Get("127.0.0.1", "/NYStateFeedAgentsHandler.ashx")[2]);
            Assert.Contains("2001|Salem Office|12 Washington St|Salem|MA|01970|", site.Get("127.0.0.1", "/NYStateFeedOfficesHandler.ashx")[2]);

            // A state feed page whose section names a saved search: the feed lists that search's listings.
            site.InRequest("127.0.0.1", "/", _ =>
            {
                var search = new SearchExpression { Expression = "(ListingName@Equal@710002)" };
                search.Save();
                // The section's WebsiteListings setting holds the saved search's id, and that is
                // how the feed finds its criteria.
                var section = new Section { ModuleTypeId = 252 };
                section.Settings.Add(new Setting { Key = "WebsiteListings", Value = search.Id.ToString() });
                var page = new Page { SiteId = 1, PageType = ralmeVio.CMS.PageType.NYStateFeed, PageAlias = "ny-state-feed", TemplateId = 2 };
                page.PageSections.Add(section);
                page.Save();
                return null;
            }, null);
            listings = site.Get("127.0.0.1", "/NYStateFeedHandler.ashx")[2].Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // The expected two lines are the header and the single row of the saved search's
            // listing, 710002.
            Assert.Equal(2, listings.Length);
            Assert.StartsWith("710002|", listings[1]);
        }

        [Fact]
        public void SitemapsAreTheFirstSectionOfTheSitesSitemapPages()
        {
            Assert.Contains("<li><a href=\"/about-us\">About us</a></li>", site.Get("127.0.0.1", "/SiteMapHTMHttpHandler.ashx")[2]);
            Assert.Contains("http://127.0.0.1:8091/search\n", site.Get("127.0.0.1", "/SiteMapTXTHttpHandler.ashx")[2]);
            XNamespace sitemap = "http://www.sitemaps.org/schemas/sitemap/0.9";
            // The loc elements are in the sitemap namespace; without that namespace Descendants
            // would find none.
            Assert.Equal(7, Xml("/SiteMapXMLHttpHandler.ashx").Descendants(sitemap + "loc").Count());
            // A host of no site gets nothing.
            Assert.Equal("", site.Get("nosuchsite.example", "/SiteMapXMLHttpHandler.ashx")[2]);
        }

        [Fact]
        public void ThemeStyleSheetsAreServedAndNothingElse()
        {
            // The file goes out by TransmitFile, which the host's text output leaves out: a request of its own keeps it.
            Func<string, string> css = query =>
            {
                // Built inside the host's domain with the hosted constructor, so the request
                // belongs to that application.
                var answer = new HandlerAnswer("GetCss.ashx", query, true);
                var context = new HttpContext(answer);
                new GetCss().ProcessRequest(context);
                context.Response.Flush();
                // Returns the content type, a space, then the body. A refused file has an empty
                // body, which gives "text/html ".
                return context.Response.ContentType + " " + System.Text.Encoding.UTF8.GetString(answer.Body.ToArray());
            };
            Assert.StartsWith("text/css body {", site.InRequest("127.0.0.1", "/", css, "cssFile=/App_Themes/Agency/Agency.css"));
            // Neither web.config nor a stylesheet that does not exist is sent; only the content
            // type remains.
            Assert.Equal("text/html ", site.InRequest("127.0.0.1", "/", css, "cssFile=/web.config"));
            Assert.Equal("text/html ", site.InRequest("127.0.0.1", "/", css, "cssFile=/App_Themes/Agency/none.css"));
        }

        [Fact]
        public void WithLoggingOnTheLogTellsEachEntrysPageAndIp()
        {
            // A file id that is no number is logged as an error by the image handler (which keeps no session).
            string query = "FileId=x" + Guid.NewGuid().ToString("N");
            // Mono keeps the settings of each request path apart: the setting is changed for the handler's path.
            Func<string, string> setting = value => System.Configuration.ConfigurationManager.AppSettings["EnableLogging"] = value;
            // Turned on for the handler's path only. The finally block turns it off again even if
            // the request throws.
            site.InRequest("127.0.0.1", "/GetImageJpeg.ashx", setting, "On");
            try
            {
                site.Get("127.0.0.1", "/GetImageJpeg.ashx?" + query);
            }
            finally
            {
                site.InRequest("127.0.0.1", "/GetImageJpeg.ashx", setting, "Off");
            }
            Func<string, string> entry = text =>
            {
                // Takes the first appender as the log file. FileShare.ReadWrite allows reading
                // while log4net still holds the file open.
                var file = (log4net.Appender.FileAppender)log4net.LogManager.GetRepository().GetAppenders().First();
                using (var reader = new StreamReader(new FileStream(file.File, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    return reader.ReadToEnd().Split('\n').Last(l => l.Contains(text));
            };
            // The random query makes the last matching line belong to this test's request and not
            // to an earlier run's. The expected entry shows the full URL, the IP and "(null)" for
            // the absent session.
            Assert.Contains(" ERROR ralmeVio.DataCore.ObjectDumper [http://127.0.0.1/GetImageJpeg.ashx?" + query + " 127.0.0.1 (null)] - Input string was not in a correct format.",
                site.InRequest("127.0.0.1", "/", entry, query));
        }

        [Fact]
        public void DemoReferrersAreKnownByTheirAddressOrElseByTheQuery()
        {
            Func<string, string> isDemo = args =>
            {
                // The argument is "referrer|query"; an empty referrer part becomes a null Uri.
                var parts = args.Split('|');
                return DemoWatermarkRules.IsDemo(parts[0] == "" ? null : new Uri(parts[0]), parts[1]).ToString();
            };
            Assert.Equal("True", site.InRequest("127.0.0.1", "/", isDemo, "http://demo.seaside.example/home|"));
            // With no referrer, the query is checked, and "DEMO" in capitals still counts.
            Assert.Equal("True", site.InRequest("127.0.0.1", "/", isDemo, "|http://DEMO.seaside.example"));
            // When a referrer is given, a demo query does not make the request a demo.
            Assert.Equal("False", site.InRequest("127.0.0.1", "/", isDemo, "http://www.seaside.example/|http://demo.seaside.example"));
            // With neither a referrer nor a query, the request is not a demo.
            Assert.Equal("False", site.InRequest("127.0.0.1", "/", isDemo, "|"));
        }
    }
}
