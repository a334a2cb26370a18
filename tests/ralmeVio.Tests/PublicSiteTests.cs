using System.Configuration;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// The public site's listing details, requested through the site's own page host, with the outside services
    /// (Google's Street View) stood in for by stubs/services on the port of the tests' App.config.
    /// </summary>
    [Collection("Site")]
    public class PublicSiteTests : IClassFixture<ServicesStandIn>
    {
        static readonly string Maps = "http://127.0.0.1:" + new System.Uri(ConfigurationManager.AppSettings["ShareThisUrl"]).Port + "/maps/api/";
        readonly SiteHost site;

        public PublicSiteTests(SiteFixture fixture)
        {
            TestStore.Reset();
            site = fixture.Host;
            site.ResetStore();
        }

        [Fact]
        public void TheDetailsShowTheListingsAgentsMetaTagsGalleryWithStreetViewToursFloorPlansAndANoPhotoPicture()
        {
            string before = site.InRequest("127.0.0.1", "/Default.aspx", PublicSiteRequests.SetMapsApi, Maps);
            try
            {
                var details = site.Get("127.0.0.1", "/property?ListingName=710001")[2].Replace("\r", "");
                Assert.Contains("<title>\n\t12 Essex Street - MLS# 710001 - Seaside Realty\n</title>", details);
                Assert.Contains("<meta name=\"description\" content=\"Sunny colonial near Salem Common", details);
                Assert.Contains("<meta name=\"keywords\" content=\"12 Essex Street - MLS# 710001 - ", details);
                Assert.Contains("<meta property=\"og:image\" content=\"http://127.0.0.1/Media/Image/1001\"", details);
                Assert.Contains("<div class=\"listing-agent\">Jane Doe</div>", details);
                Assert.Contains("agent2001@northshore-realty.example, info@northshore-realty.example", details);

                // One photo: Street View of the place (the stand-in's metadata has imagery there) joins the gallery.
                var onePhoto = site.Get("127.0.0.1", "/property?ListingName=710002")[2];
                Assert.Contains("/Media/Image/1004?Width=480&amp;height=360\" /><img alt=\"\" src=\"" + Maps + "streetview?size=480x360&amp;location=42.5459,-70.8787&amp;key=stand-in-maps-key\"", onePhoto);

                // A listing with a virtual tour and a floor plan (a picture on the photo host): both below its pictures.
                var toursAndPlans = site.Get("127.0.0.1", "/property?ListingName=710003")[2];
                Assert.Contains("<a href=\"https://tours.example/710003\" target=\"_blank\">Virtual tour</a>", toursAndPlans);
                Assert.Contains("<img alt=\"First floor\" src=\"http://127.0.0.1/Media/Image/65002?Width=480&amp;height=360\" />", toursAndPlans);

                // No photo (and no Street View there): the site's no-photo picture, also in the results row.
                var noPhoto = site.Get("127.0.0.1", "/property?ListingName=710006")[2];
                Assert.Contains("<meta property=\"og:image\" content=\"http://127.0.0.1:8095/images/photos_listings/photo-not-available.jpg\"", noPhoto);
                Assert.Contains("<img alt=\"\" src=\"http://127.0.0.1:8095/images/photos_listings/photo-not-available.jpg\" />", noPhoto);
                Assert.Contains("src=\"http://127.0.0.1:8095/images/photos_listings/photo-not-available.jpg?Width=240", site.Get("127.0.0.1", "/results?ListingName=710006")[2]);
            }
            finally
            {
                site.InRequest("127.0.0.1", "/Default.aspx", PublicSiteRequests.SetMapsApi, before);
            }
        }

        [Fact]
        public void BothUsefulLinksModulesShowTheSubCategoriesWithTheirLinks()
        {
            // syriVoGuideUsefulLinksBase (/useful-links) and UsefulLinksBase (/links), each under its category.
            foreach (var path in new[] { "/useful-links", "/links" })
            {
                var links = System.Text.RegularExpressions.Regex.Replace(site.Get("127.0.0.1", path)[2], "\\s+", " ");
                Assert.Contains("<h3>Town Services</h3> <div class=\"link-item\"><a href=\"https://library.beverly.example/\">Beverly Public Library</a></div>"
                    + "<div class=\"link-item\"><a href=\"https://www.salem.example/\">Salem City Hall</a></div> <h4>Schools</h4> "
                    + "<div class=\"link-item\"><a href=\"https://schools.salem.example/\">Salem Public Schools</a></div> <h3>Moving and Mortgages</h3>", links);
            }
        }

        [Fact]
        public void HighlightSheetsShowTheNamedListingsAndPrintOneAsAPdf()
        {
            var sheets = site.Get("127.0.0.1", "/HighlightSheets?ListingName=710001,710002")[2];
            Assert.Contains("<h2>12 Essex Street, Salem, MA 01970</h2>", sheets);
            Assert.Contains("<h2>40 Rantoul Street, Beverly, MA 01915</h2>", sheets);
            Assert.Contains("Print all as PDF", sheets);
            // A browser posts a print back to the form's action: the sheets' own address (Default.aspx?PageId=0 showed the home page).
            Assert.Contains("action=\"/HighlightSheets?ListingName=710001,710002\"", sheets);

            // The print of a sheet (the site's EnablePrintToPdf is true) answers that listing's sheet as a PDF.
            var target = System.Text.RegularExpressions.Regex.Match(sheets, "__doPostBack\\(&#39;([^&]*lnkPrint)&#39;[^>]*>Print as PDF").Groups[1].Value;
            var pdf = ListingsSiteTests.PostBack(site, "/HighlightSheets?ListingName=710001,710002", new System.Collections.Generic.Dictionary<string, string>(), "__EVENTTARGET", target);
            Assert.StartsWith("%PDF", pdf[3]);
        }
    }

    /// <summary>
    /// Calls run in the site's application domain.
    /// </summary>
    static class PublicSiteRequests
    {
        /// <summary>
        /// The base address of the Google Maps pictures (GoogleMapsApiUri) set; returns the one before.
        /// </summary>
        public static string SetMapsApi(string uri)
        {
            string before = ConfigurationManager.AppSettings["GoogleMapsApiUri"];
            ConfigurationManager.AppSettings["GoogleMapsApiUri"] = uri;
            return before;
        }
    }
}
