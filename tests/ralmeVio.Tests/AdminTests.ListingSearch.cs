/*
 * Tests of the administration's listing screens, each run as requests against the hosted site.
 * Each test takes a cookie from site.InRequest with AdminRequests.Ticket and the id 6001, then
 * posts forms with AdminPostBack or fetches pages with AdminGet. AdminGet's answer is read as
 * status, Location header and body, and the pages' HTML is checked with string and regex asserts.
 * Form fields are named by their full ASP.NET control path, such as
 * "ctl00$Content$control_7001$txtZip", so a renamed control or module breaks these tests.
 */
using System.Linq;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// The administration's listing screens: search, results, export and print, a new listing, the e-mail tools.
    /// </summary>
    public partial class AdminTests
    {
        /// <summary>
        /// Pulls listing names from result tables by their cell text. A cell must hold an optional
        /// "L" and at least four digits: "&lt;td&gt;710005&lt;/td&gt;" gives "710005" and
        /// "&lt;td&gt;L1008&lt;/td&gt;" gives "L1008", while "&lt;td&gt;12&lt;/td&gt;" is skipped.
        /// </summary>
        static string[] ListingNames(string html)
        {
            return System.Text.RegularExpressions.Regex.Matches(html, "<td>(L?\\d{4,})</td>").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void TheListingSearchFindsByAgentZipAndPriceAndEachTabShowsItsPanel()
        {
            // Prefix of every field of the search module (control_7001) on this page.
            const string form = "ctl00$Content$control_7001$";
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            // Agent 2001, zip 01915, no minimum and a maximum of 800000; only listing 710005
            // should match all three.
            var found = AdminPostBack("/administration/WebsiteListings.aspx", ref cookie, new[] { form + "ddlAgents", "2001", form + "txtZip", "01915",
                form + "ddlPrices$ddlMin", "", form + "ddlPrices$ddlMax", "800000", form + "SearchButton", "Search" });
            Assert.Equal(new[] { "710005" }, ListingNames(found));

            // The SelectedTab query alone must mark the MLS search tab selected, with no postback.
            var mls = AdminGet("/administration/WebsiteListings.aspx?SelectedTab=MLSSearch", 6001);
            Assert.Equal("200", mls[0]);
            Assert.Contains("spanMLSSearch\" class=\"TabSelected\"", mls[2]);
            // Setting __EVENTTARGET to the tab's link posts back as if that link was clicked,
            // which shows the search-by-id panel.
            var byId = AdminPostBack("/administration/WebsiteListings.aspx", ref cookie, new[] { "__EVENTTARGET", form + "lnkTabSearchById" });
            Assert.Contains("divSearchById\" style=\"display: inline;\"", byId);
            // This postback is passed the answer of the previous one.
            byId = AdminPostBack("/administration/WebsiteListings.aspx", ref cookie, new[] { form + "txtMLS1", "710002", form + "lnkSearchMLS", "SearchMLS" }, null, byId);
            Assert.Equal(new[] { "710002" }, ListingNames(byId));
        }

        [Fact]
        public void TheExportHoldsTheAddressAndTheListingsPrintToPdfFromThePrintPage()
        {
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            // Clicking the export link of the listing module (control_7002) returns the export in
            // the body, which must hold the full address.
            var excel = AdminPostBack("/administration/WebsiteListings.aspx", ref cookie, new[] { "__EVENTTARGET", "ctl00$Content$control_7002$lnkExportListings" });
            Assert.Contains(">12 Essex Street, Salem, MA 01970<", excel);

            var list = AdminGet("/administration/WebsiteListings.aspx", 6001)[2];
            Assert.Contains("<option value=\"PrintToPdf\">Print to PDF</option>", list);
            Assert.Contains("<option value=\"BulkPDF\">", list);
            // the page PDFService prints: printproperty/<ML#>
            Assert.Contains("MLS# 710001", site.Get("localhost", "/printproperty/710001")[2]);

            // Listings ticked on two postbacks are counted together.
            const string rows = "ctl00$Content$control_7002$rptData$";
            // The checkbox is both the event target and a field posted as "on", the way a ticked
            // auto-postback checkbox posts.
            var ticked = AdminPostBack("/administration/WebsiteListings.aspx", ref cookie, new[] { "__EVENTTARGET", rows + "ctl01$cbListing", rows + "ctl01$cbListing", "on" });
            // Row ctl01 is posted as still ticked while ctl02 is added, so the selected count
            // should be 2, not 1.
            ticked = AdminPostBack("/administration/WebsiteListings.aspx", ref cookie, new[] { "__EVENTTARGET", rows + "ctl02$cbListing", rows + "ctl01$cbListing", "on", rows + "ctl02$cbListing", "on" }, null, ticked);
            Assert.Contains("litTotalListingsSelected\">2<", ticked);
        }

        [Fact]
        public void ANewListingStartsFromItsTypeTakesItsIdAsMlsNumberAndTheSitesOwnListingCanBeDeleted()
        {
            // With ListingId=0 and no listing type, the editor answers with a 302 to the type
            // picker.
            var untyped = AdminGet("/administration/EditListing.aspx?SiteId=1&ListingId=0", 6001);
            Assert.Equal("302", untyped[0]);
            Assert.Contains("/NewListing.aspx?SiteId=1", untyped[1]);
            // The picker links back to the editor with the listing type 1002 in the query.
            Assert.Contains("href=\"EditListing.aspx?SiteId=1&amp;ListingId=0&amp;rblListingType=1002\">For Rent<", AdminGet("/administration/NewListing.aspx", 6001)[2]);

            const string editor = "ctl00$Content$control_7003$";
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            // The price is posted with a thousands separator ("2,000"), as a user would type it.
            var saved = AdminPostBack("/administration/EditListing.aspx?SiteId=1&ListingId=0&rblListingType=1002", ref cookie, new[] { "__EVENTTARGET", editor + "lnkAddListing",
                editor + "txtStreetNumber", "7", editor + "txtStreetName", "Oak Street", editor + "txtListingPrice", "2,000", editor + "ddlStatus", "Active" });
            Assert.Contains("EditListings.aspx?SiteId=1", saved);
            var list = AdminGet("/administration/EditListings.aspx?SiteId=1", 6001);
            Assert.Equal("200", list[0]);
            // The new listing's name is expected to be 1009, its id.
            Assert.Contains("1009", ListingNames(list[2]));

            // Singleline lets ".*?" run across lines to the first select after the L1008 row,
            // giving that row's action list name.
            var row = System.Text.RegularExpressions.Regex.Match(list[2], "ListingName=\"L1008\".*?<select name=\"([^\"]+)\"", System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value;
            // The row's Go button has the select's name with ddlActions replaced by btnAction.
            var deleted = AdminPostBack("/administration/EditListings.aspx?SiteId=1", ref cookie, new[] { row, "Delete", row.Replace("ddlActions", "btnAction"), "Go" });
            Assert.DoesNotContain("L1008", ListingNames(deleted));
            Assert.Contains("1009", ListingNames(deleted));
        }

        [Fact]
        public void TheEmailActionOpensTheEmailToolsWithTheListingsTheirPicturesAndTheWayBack()
        {
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            var list = AdminGet("/administration/WebsiteListings.aspx", 6001)[2];
            // Finds listing 710001's action list the same way as on the edit page.
            var row = System.Text.RegularExpressions.Regex.Match(list, "ListingName=\"710001\".*?<select name=\"([^\"]+)\"", System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value;
            var moved = AdminPostBack("/administration/WebsiteListings.aspx", ref cookie, new[] { row, "Email", row.Replace("ddlActions", "btnAction"), "Go" });
            // The redirect is read from the "Object moved" body rather than the Location header.
            string tools = System.Text.RegularExpressions.Regex.Match(moved, "Object moved to <a href=\"([^\"]+)\"").Groups[1].Value;
            // Listing 710001 is id 1001 here; the editor goes by id, not by ML#.
            Assert.Contains("/EmailTools.aspx?SiteId=1&ListingId=1001&UrlSearch=Main.aspx?", tools);

            var page = AdminGet(tools, 6001)[2];
            Assert.Contains("<span class=\"listing-name\">710001</span>", page);
            Assert.Contains("/Media/Image/1001?", page);
            // The back link must return to Main.aspx for site 1 and page 7001.
            Assert.Matches("lnkBack\" href=\"[^\"]*Main.aspx\\?SiteId=1&amp;[^\"]*PageId=7001&amp;", page);

            // the bulk action's comma list, to the address given
            page = AdminGet("/administration/EmailTools.aspx?SiteId=1&ListingId=1002,1007&SendTo=buyer@example.com", 6001)[2];
            // A comma list of ids shows one listing-name span for each.
            Assert.Contains("<span class=\"listing-name\">710002</span>", page);
            Assert.Contains("<span class=\"listing-name\">710007</span>", page);
            Assert.Contains("value=\"buyer@example.com\"", page);

            // Get Social: the listing by its ML#, to the site's GetSocialEmailTo address
            moved = AdminPostBack("/administration/WebsiteListings.aspx", ref cookie, new[] { row, "GetSocial", row.Replace("ddlActions", "btnAction"), "Go" });
            tools = System.Text.RegularExpressions.Regex.Match(moved, "Object moved to <a href=\"([^\"]+)\"").Groups[1].Value;
            // Get Social names the listing by its ML# (AdvertiseListing) and carries a ReturnUrl.
            Assert.Contains("/EmailTools.aspx?SiteId=1&AdvertiseListing=710001&ReturnUrl=Main.aspx?", tools);
            page = AdminGet(tools, 6001)[2];
            Assert.Contains("<span class=\"listing-name\">710001</span>", page);
            // The send-to address comes from the site's settings and not from the query.
            Assert.Contains("value=\"social@seaside-realty.example\"", page);
        }
    }
}
