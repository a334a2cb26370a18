using System.Linq;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// The administration's listing screens: search, results, export and print, a new listing, the e-mail tools.
    /// </summary>
    public partial class AdminTests
    {
        static string[] ListingNames(string html)
        {
            return System.Text.RegularExpressions.Regex.Matches(html, "<td>(\\d{6}|L\\d+)</td>").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void TheListingSearchFindsByAgentZipAndPriceAndEachTabShowsItsPanel()
        {
            const string form = "ctl00$Content$control_7001$";
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            var found = AdminPostBack("/administration/WebsiteListings.aspx", ref cookie, new[] { form + "ddlAgents", "2001", form + "txtZip", "01915",
                form + "ddlPrices$ddlMin", "", form + "ddlPrices$ddlMax", "800000", form + "SearchButton", "Search" });
            Assert.Equal(new[] { "710005" }, ListingNames(found));

            var mls = AdminGet("/administration/WebsiteListings.aspx?SelectedTab=MLSSearch", 6001);
            Assert.Equal("200", mls[0]);
            Assert.Contains("spanMLSSearch\" class=\"TabSelected\"", mls[2]);
            var byId = AdminPostBack("/administration/WebsiteListings.aspx", ref cookie, new[] { "__EVENTTARGET", form + "lnkTabSearchById" });
            Assert.Contains("divSearchById\" style=\"display: inline;\"", byId);
            byId = AdminPostBack("/administration/WebsiteListings.aspx", ref cookie, new[] { form + "txtMLS1", "710002", form + "lnkSearchMLS", "SearchMLS" }, null, byId);
            Assert.Equal(new[] { "710002" }, ListingNames(byId));
        }

        [Fact]
        public void TheExportHoldsTheAddressAndTheListingsPrintToPdfFromThePrintPage()
        {
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            var excel = AdminPostBack("/administration/WebsiteListings.aspx", ref cookie, new[] { "__EVENTTARGET", "ctl00$Content$control_7002$lnkExportListings" });
            Assert.Contains(">12 Essex Street, Salem, MA 01970<", excel);

            var list = AdminGet("/administration/WebsiteListings.aspx", 6001)[2];
            Assert.Contains("<option value=\"PrintToPdf\">Print to PDF</option>", list);
            Assert.Contains("<option value=\"BulkPDF\">", list);
            // the page PDFService prints: printproperty/<ML#>
            Assert.Contains("MLS# 710001", site.Get("localhost", "/printproperty/710001")[2]);
        }
    }
}
