using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// The administration's listing screens: search, results, export and print, a new listing, the e-mail tools.
    /// </summary>
    public partial class AdminTests
    {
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
