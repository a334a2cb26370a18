/*
 * Integration tests that request the seed site's listing pages through a shared page host and
 * check the HTML, feeds and postback answers that come back. Each test resets the stores first. It
 * then reads pages with Get, runs code inside a site request with InRequest, or drives Web Forms
 * postbacks with PostBack. PostBack, Cookie and Keep share one cookie dictionary per test, so
 * cookies set at login go with later requests. Prices pulls a page's price texts in page order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// The test classes that request pages share one page host (one ASP.NET application domain a run).
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }

    /// <summary>
    /// The listing pages of the seed site, requested through the site's own page host.
    /// </summary>
    [Collection("Site")]
    public class ListingsSiteTests
    {
        /// <summary>
        /// Comes from the collection fixture and is shared by every test class in the "Site"
        /// collection, so its store is reset per test.
        /// </summary>
        readonly SiteHost site;

        /// <summary>
        /// xunit builds a new instance for each test, so both resets run before every test and
        /// changes such as a currency symbol or a saved search don't carry into the next one.
        /// </summary>
        public ListingsSiteTests(SiteFixture fixture)
        {
            TestStore.Reset();
            site = fixture.Host;
            site.ResetStore();
        }

        string[] Prices(string html)
        {
            // Takes each text between listing-price"> and the next '<'. For <span
            // class="listing-price">$649,000</span> it yields "$649,000".
            return Regex.Matches(html, "listing-price\">([^<]*)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void TheHomePageShowsFeaturedAndNewListings()
        {
            // Get's answer holds the status at index 0 and the body at index 2.
            var home = site.Get("127.0.0.1", "/");
            Assert.Equal("200", home[0]);
            // Cuts the body from the featured marker up to the new-listings marker. The featured
            // section must come first, or the length is negative and Substring throws.
            var featured = home[2].Substring(home[2].IndexOf("featured-listings"), home[2].IndexOf("new-listings") - home[2].IndexOf("featured-listings"));
            Assert.Equal(new[] { "$885,000", "$649,000", "$529,000", "$415,000" }, Prices(featured));
            Assert.Contains("/property?ListingName=710001", featured);
            Assert.Contains("/Media/Image/1001?Width=240", featured);
            Assert.Equal(new[] { "$885,000", "$649,000", "$415,000", "$2,400" }, Prices(home[2].Substring(home[2].IndexOf("new-listings"))));
        }

        [Fact]
        public void PagesShowPricesInTheSitesCurrencyAndTheFeedsKeepDollars()
        {
            site.InRequest("127.0.0.1", "/", _ =>
            {
                // Stores the pound sign as site 1's currency symbol inside a site request, so the
                // change lands in the site's own store.
                ralmeVio.CMS.Data.Entities.Setting.SaveOrUpdateBySiteIdAndKey(1, "CurrencySymbol", "\u00a3");
                return null;
            }, null);
            Assert.Contains("\u00a3649,000", Prices(site.Get("127.0.0.1", "/")[2]));
            Assert.Contains("\u00a3649,000", site.Get("127.0.0.1", "/property?ListingName=710001")[2]);
            // The RSS item title keeps the dollar price after the symbol change.
            Assert.Contains("<title>$649,000", site.Get("127.0.0.1", "/Rss.xml?SiteId=1")[2]);
        }

        [Fact]
        public void SearchResultsFollowTheQueryInOrderAndPages()
        {
            // Two comma-separated towns, a 400000-900000 price range and ascending price. Only the
            // three listings that match both show, cheapest first.
            var results = site.Get("127.0.0.1", "/results?AuxCity=Beverly,Salem&ListingPricingListPrice=400000-900000&orderby=ListingPricingListPrice_ASC")[2];
            Assert.Equal(new[] { "$415,000", "$649,000", "$885,000" }, Prices(results));
            // Without filters, the first page holds the three cheapest of the seven listings.
            Assert.Equal(new[] { "$2,400", "$415,000", "$529,000" }, Prices(site.Get("127.0.0.1", "/results?orderby=ListingPricingListPrice_ASC")[2]));
            Assert.Contains("Showing results 1 - 3 of 7", site.Get("127.0.0.1", "/results?orderby=ListingPricingListPrice_ASC")[2]);
            Assert.Contains("No listings match your search.", site.Get("127.0.0.1", "/results?AuxCity=Lynn")[2]);
            // An encoded "&" stays in its value: the keyword is searched whole.
            Assert.Contains("var MySearch='StreetAddress=Essex Street & Derby Street'", site.Get("127.0.0.1", "/results?Keyword=Essex%20Street%20%26%20Derby%20Street")[2]);
        }

        [Fact]
        public void UnderContractAndSoldListingsHaveDetailsPagesOfTheirOwn()
        {
            // The under-contract listing's result link goes to its own details page, with the
            // street slug after the ListingName parameter.
            Assert.Contains("/under-contract-property?ListingName=710004&/8-Ocean-Avenue\"", site.Get("127.0.0.1", "/results?AuxCity=Marblehead")[2]);
            var underContract = site.Get("127.0.0.1", "/under-contract-property?ListingName=710004&/8-Ocean-Avenue")[2];
            Assert.Contains("8 Ocean Avenue, Marblehead, MA 01945", underContract);
            // The status in words (ListingStatus texts), not its name.
            Assert.Contains("<div class=\"listing-status\">Under contract - MLS# 710004</div>", underContract);
            Assert.Contains("15 Cabot Street, Beverly", site.Get("127.0.0.1", "/sold-property?ListingName=710005")[2]);
        }

        /// <summary>
        /// A postback of the site's public page at path (its form from a GET), with the given fields; the cookies the
        /// answers set are kept in cookies. Returns status, Location header, cookies set, body.
        /// </summary>
        internal static string[] PostBack(SiteHost site, string path, Dictionary<string, string> cookies, params string[] fields)
        {
            // The GET supplies the view state and other hidden fields that the postback must send
            // back, along with any cookies set.
            var page = site.Send("127.0.0.1", path, Cookie(cookies), null, null, null);
            Keep(cookies, page[2]);
            var form = new Dictionary<string, string>();
            // Only hidden inputs written as name, id, value in that order are picked up. Their
            // values are HTML-decoded so they go back as the page meant them.
            foreach (Match m in Regex.Matches(page[3], "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            // fields come as name, value pairs and overwrite hidden fields of the same name. An
            // odd count throws on fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2)
                form[fields[i]] = fields[i + 1];
            // Keys are escaped too, so the '$' in control names goes out as %24.
            string body = string.Join("&", form.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)).ToArray());
            var answer = site.Send("127.0.0.1", path, Cookie(cookies), null, "application/x-www-form-urlencoded", body);
            Keep(cookies, answer[2]);
            return answer;
        }

        static string Cookie(Dictionary<string, string> cookies)
        {
            // Two entries a=1 and b=2 give "a=1; b=2"; an empty dictionary gives an empty header.
            return string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value).ToArray());
        }

        static void Keep(Dictionary<string, string> cookies, string set)
        {
            // "a=1; b=2" stores a as "1" and b as "2", replacing older values. Only the first '='
            // splits, so a value may hold '='.
            foreach (var pair in set.Split(new[] { "; " }, StringSplitOptions.RemoveEmptyEntries))
                cookies[pair.Split('=')[0]] = pair.Substring(pair.IndexOf('=') + 1);
        }

        [Fact]
        public void TheSearchFormSearchesByAgentMlsNumberAndCountyAndABuyerChangesASavedSearch()
        {
            var cookies = new Dictionary<string, string>();
            // Name prefix of the search form's controls; each field appends the control's own
            // name.
            const string form = "ctl00$Content$ctl00$";
            // Naming a link button in __EVENTTARGET raises its click. The answer's Location (index
            // 1) carries the query the search built.
            var byAgent = PostBack(site, "/search", cookies, "__EVENTTARGET", form + "lnkSearch", form + "txtAgentsName", "John");
            Assert.Contains("AgentName=John", byAgent[1]);
            Assert.Equal(new[] { "$1,250,000", "$529,000", "$415,000" }, Prices(site.Get("127.0.0.1", byAgent[1])[2]));
            var byMls = PostBack(site, "/search", cookies, "__EVENTTARGET", form + "lnkSearchMLS", form + "txtMLS1", "710002");
            Assert.Equal(new[] { "$415,000" }, Prices(site.Get("127.0.0.1", byMls[1])[2]));
            // The county's towns, as the county list's callback answers them when another county is chosen.
            Assert.Equal("0|Beverly|Beverly||Marblehead|Marblehead||Salem|Salem||",
                PostBack(site, "/search", cookies, "__CALLBACKID", "ctl00$Content$ctl00", "__CALLBACKPARAM", "essex")[3]);
            Assert.Equal("0|Cambridge|Cambridge||",
                PostBack(site, "/search", cookies, "__CALLBACKID", "ctl00$Content$ctl00", "__CALLBACKPARAM", "middlesex")[3]);

            // The cookies this login sets are kept in cookies and sent with the next Get to reach
            // the account page.
            PostBack(site, "/login", cookies, "__EVENTTARGET", form + "lnkLogin", form + "txtLoginEmail", "buyer@example.com", form + "txtPassword", "20261201");
            // Links are HTML-decoded so &amp; becomes &. Single fails unless exactly one link is
            // for saved search 10001.
            var edit = Regex.Matches(site.Get("127.0.0.1", "/myaccounthome", Cookie(cookies))[2], "class=\"edit-search\" href=\"([^\"]*)\"")
                .Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).Single(u => u.Contains("ContactSavedSearchId=10001"));
            Assert.StartsWith("/myaccount-edit-search?PropertyTypeName=ForSale&AuxCity=Salem,Beverly&", edit);
            // The towns list and its hidden copy both get the new town before the save link fires.
            var saved = PostBack(site, edit, cookies, "__EVENTTARGET", form + "lnkSaveBuyersSearch", form + "ddlTowns", "marblehead", form + "hidTowns", "marblehead");
            Assert.Contains("alert('Your search was saved.');window.location.href = '/myaccounthome';", saved[3]);
            // Read straight from the store in a site request: the saved criteria start with '&'
            // and hold lower-case values.
            Assert.StartsWith("&PropertyTypeName=forsale&AuxCity=marblehead&", site.InRequest("127.0.0.1", "/", _ =>
                ralmeVio.Data.Entities.ContactSavedSearch.GetSavedSearchById(10001).SearchCriteria, null));

            // Another contact's search is not the buyer's to change.
            string other = site.InRequest("127.0.0.1", "/", _ =>
            {
                // A search owned by contact 2; its new id comes back as text for the next steps.
                var search = new ralmeVio.Data.Entities.ContactSavedSearch { ContactId = 2, SearchName = "Rentals", SearchCriteria = "PropertyTypeName=ForRent" };
                search.Save();
                return search.Id.ToString();
            }, null);
            // The same edit page with the other contact's id: the save is refused and the stored
            // criteria stay as created.
            saved = PostBack(site, edit.Replace("ContactSavedSearchId=10001", "ContactSavedSearchId=" + other), cookies, "__EVENTTARGET", form + "lnkSaveBuyersSearch", form + "ddlTowns", "marblehead", form + "hidTowns", "marblehead");
            Assert.Contains("alert('Your search could not be saved.')", saved[3]);
            Assert.Equal("PropertyTypeName=ForRent", site.InRequest("127.0.0.1", "/", id =>
                ralmeVio.Data.Entities.ContactSavedSearch.GetSavedSearchById(int.Parse(id)).SearchCriteria, other));
        }

        [Fact]
        public void AListingsDetailsSearchAndLinksPagesAnswer()
        {
            var details = site.Get("127.0.0.1", "/property?ListingName=710001")[2];
            Assert.Contains("12 Essex Street, Salem, MA 01970", details);
            Assert.Contains("Sunny colonial near Salem Common", details);
            // The listing's three pictures at width 480.
            Assert.Equal(3, Regex.Matches(details, "/Media/Image/100[123]\\?Width=480").Count);
            Assert.Contains("<option value=\"marblehead\">Marblehead</option>", site.Get("127.0.0.1", "/search")[2]);
            Assert.Contains("<a href=\"https://www.salem.example/\">Salem City Hall</a>", site.Get("127.0.0.1", "/useful-links")[2]);
        }

        [Fact]
        public void TheNotificationMailsDetailsLinkShowsItsListing()
        {
            // The path form /property/<MLS#>/ reaches the details page too.
            Assert.Contains("MLS# L1008", site.Get("127.0.0.1", "/property/L1008/")[2]);
        }
    }
}
