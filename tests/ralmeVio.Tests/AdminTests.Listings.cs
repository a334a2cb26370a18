/*
 * Drives the administration's listing screens the way a browser would. A test signs in with a
 * forms ticket that the site itself makes, reads a page with site.Send or AdminGet, turns it into
 * posted fields with Form, posts them back through AdminPostBack, and reads the page again to see
 * what was stored. Form, Attribute, Box and Portals pick values out of the rendered HTML with
 * regular expressions, so they depend on the exact attribute order and the double quotes the pages
 * render. ListingAdminRequests holds code that site.InRequest runs inside the web program; the
 * tests compare its string result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// The administration's listing screens (the editor, its pictures, advertising, print flyers) as the
    /// administrator uses them.
    /// </summary>
    public partial class AdminTests
    {
        /// <summary>
        /// The fields a browser posts back from the page: its text inputs, checked boxes, selected options and text
        /// areas (hidden inputs are taken by AdminPostBack), name and value by turns, then the fields given.
        /// </summary>
        static string[] Form(string html, params string[] fields)
        {
            // Fields are gathered in page order: inputs first, then selects, then text areas. A
            // name met twice stays twice here, and AdminPostBack keeps the last value it reads for
            // it.
            var form = new List<string>();
            foreach (Match m in Regex.Matches(html, "<input ([^>]*)>"))
            {
                string attributes = m.Groups[1].Value, type = Attribute(attributes, "type") ?? "text";
                // As a browser does, inputs with no name, buttons, file pickers and unchecked
                // boxes or radio buttons are skipped. A file goes through AdminPostBack's own
                // argument, and AdminPostBack reads the hidden inputs itself.
                if (Attribute(attributes, "name") == null || type == "hidden" || type == "submit" || type == "button" || type == "file"
                    || ((type == "checkbox" || type == "radio") && !attributes.Contains("checked")))
                    continue;
                form.Add(Attribute(attributes, "name"));
                // A ticked box with no value attribute posts 'on', as browsers send it; any other
                // input with no value posts an empty string.
                form.Add(Attribute(attributes, "value") ?? (type == "checkbox" ? "on" : ""));
            }
            foreach (Match m in Regex.Matches(html, "<select ([^>]*)>(.*?)</select>", RegexOptions.Singleline))
            {
                var options = Regex.Matches(m.Groups[2].Value, "<option ([^>]*)>").Cast<Match>().Select(o => o.Groups[1].Value).ToList();
                // When no option is marked selected, the first one is posted, as a browser shows
                // and sends it. A select with no options is not posted at all.
                var chosen = options.FirstOrDefault(o => o.Contains("selected")) ?? options.FirstOrDefault();
                if (chosen != null)
                {
                    form.Add(Attribute(m.Groups[1].Value, "name"));
                    form.Add(Attribute(chosen, "value"));
                }
            }
            foreach (Match m in Regex.Matches(html, "<textarea ([^>]*)>(.*?)</textarea>", RegexOptions.Singleline))
            {
                form.Add(Attribute(m.Groups[1].Value, "name"));
                // The content is HTML-decoded, and leading line breaks are dropped, since a
                // browser ignores a line break right after a text area's opening tag.
                form.Add(WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n')));
            }
            // The given fields come last, so in AdminPostBack's dictionary they replace any value
            // read from the page under the same name.
            form.AddRange(fields);
            return form.ToArray();
        }

        static string Attribute(string attributes, string name)
        {
            // Only name="..." in double quotes is found; a missing or differently quoted attribute
            // gives null. The value found is HTML-decoded. The name goes into the pattern
            // unescaped, so it must hold no regex characters.
            var m = Regex.Match(attributes, "\\b" + name + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        /// <summary>
        /// The value of the editor's text box of that id.
        /// </summary>
        static string Box(string html, string id)
        {
            // The pattern follows the editor's rendering: type, then an optional value, then a
            // name ending in '$' and the id. An empty box renders no value attribute, so the
            // unmatched group gives "", which is also what a box that is not on the page gives.
            return Regex.Match(html, "<input type=\"text\" (?:value=\"([^\"]*)\" )?name=\"[^\"]*\\$" + id + "\"").Groups[1].Value;
        }

        [Fact]
        public void SavingASeedListingInTheEditorKeepsItsRooms()
        {
            // The ticket for account 6001 is made inside the web program and sent as the Cookie
            // header.
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            const string editor = "/administration/EditListing.aspx?ListingId=1007";
            // site.Send puts the body at index 3. This same page is later passed as from, so the
            // posted view state is that of the page read here.
            string page = site.Send("localhost", editor, cookie, null, null, null)[3];
            // Reading "2", "2", "1" before the save shows the pattern found the boxes, since a box
            // it cannot find gives an empty string.
            Assert.Equal(new[] { "2", "2", "1" }, new[] { Box(page, "txtBedrooms"), Box(page, "txtBathsFull"), Box(page, "txtKitchens") });
            // Form posts every visible field back unchanged, with the add-listing link as the
            // event target that saves. Passing the page as from means no second GET is made.
            AdminPostBack(editor, ref cookie, Form(page, "__EVENTTARGET", "ctl00$Content$control_7003$lnkAddListing"), null, page);

            // The editor is read again after the save, and the three room counts must be the same.
            page = site.Send("localhost", editor, cookie, null, null, null)[3];
            Assert.Equal(new[] { "2", "2", "1" }, new[] { Box(page, "txtBedrooms"), Box(page, "txtBathsFull"), Box(page, "txtKitchens") });
        }

        [Fact]
        public void AnUploadedPictureIsStoredOnceAndShownFromTheFilesHandler()
        {
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            // A 1x1 GIF without a colour table: its bytes are all ASCII, as the posted body is text.
            const string gif = "GIF89a\u0001\0\u0001\0\0\0\0,\0\0\0\0\u0001\0\u0001\0\0\u0002\u0002D\u0001\0;";
            // No from page is given, so AdminPostBack first GETs the editor of listing 1002 for
            // its hidden fields. The file goes as a multipart part with content type image/gif.
            var page = AdminPostBack("/administration/EditListing.aspx?ListingId=1002", ref cookie, new[] { "ctl00$Content$control_7003$lp$butAddNew", "AddNew" },
                new[] { "ctl00$Content$control_7003$lp$fuNewPicture", "dot.gif", gif, "image/gif" });

            // The answer shows the listing's pictures through the resizing handler at width 320:
            // 8004, a JPEG it already had, and 8013, the GIF just uploaded.
            Assert.Contains("<img src='http://127.0.0.1:8091/GetResizedImage.ashx?Width=320&url=http://127.0.0.1:8091/GetJpeg.ashx?FileId=8004'", page);
            Assert.Contains("<img src='http://127.0.0.1:8091/GetResizedImage.ashx?Width=320&url=http://127.0.0.1:8091/GetGif.ashx?FileId=8013'", page);
            // The files handler serves the upload back, and its body starts with the GIF signature
            // that was posted.
            var served = site.Get("localhost", "/GetGif.ashx?FileId=8013");
            Assert.Equal("200", served[0]);
            Assert.StartsWith("GIF89a", served[2]);
            // No Resource row appears in the CMS store, so the upload was kept only in the files
            // store.
            Assert.Equal("0", site.InRequest("localhost", "/", ListingAdminRequests.CmsResources, ""));
        }

        [Fact]
        public void UntickingAPortalKeepsTheListingOffIt()
        {
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            const string advertising = "/administration/EditListingAdvertising.aspx?ListingId=1002";
            // the listing's editor links its advertising
            Assert.Contains("href=\"EditListingAdvertising.aspx?SiteId=1&amp;ListingId=1002\">Advertising<", AdminGet("/administration/EditListing.aspx?ListingId=1002", 6001)[2]);
            // Both portals start ticked. Portals reads their names from the labels beside the
            // checkboxes.
            Assert.Equal(new[] { "Zillow", "Trulia" }, Portals(site.Send("localhost", advertising, cookie, null, null, null)[3], true));
            // Only the second portal's box is posted as 'on'. A browser leaves out an unticked
            // box, so omitting the first portal's box, with that box as the event target, is how
            // the untick reaches the server. No from page is given, so only the hidden fields of a
            // fresh GET go with it.
            AdminPostBack(advertising, ref cookie, new[] { "__EVENTTARGET", "ctl00$Content$control_7004$rptPortals$ctl00$chkPortal",
                "ctl00$Content$control_7004$rptPortals$ctl01$chkPortal", "on" });

            string page = site.Send("localhost", advertising, cookie, null, null, null)[3];
            // After the post, the first portal is listed unticked and the second is still ticked.
            Assert.Equal(new[] { "Trulia" }, Portals(page, true));
            Assert.Equal(new[] { "Zillow" }, Portals(page, false));
        }

        /// <summary>
        /// The names of the advertising page's portals that are ticked (or not).
        /// </summary>
        static string[] Portals(string html, bool ticked)
        {
            // The id must end in chkPortal_ and a single digit, and the optional checked attribute
            // must come before onclick. Group 1 succeeds only for a ticked box, and group 2 is the
            // label's text.
            return Regex.Matches(html, "<input id=\"[^\"]*chkPortal_\\d\" type=\"checkbox\" [^>]*?(checked=\"checked\" )?onclick=[^>]*><label [^>]*>([^<]*)<")
                .Cast<Match>().Where(m => m.Groups[1].Success == ticked).Select(m => m.Groups[2].Value).ToArray();
        }

        [Fact]
        public void ThePrintFlyersPageListsTheSitesListings()
        {
            var flyers = AdminGet("/administration/PrintFlyers.aspx", 6001)[2];
            // There are eight flyers, each with a town heading followed by ' - MLS# ', the same
            // eight listings the dashboard counts as all listings.
            Assert.Equal(8, Regex.Matches(flyers, "<div class=\"listing-town\">[^<]* - MLS# ").Count);
            Assert.Contains("Beverly - MLS# L1008", flyers);
        }

        [Fact]
        public void TheTownsPageOffersTheTownsOfTheRegionThatTheSiteLacks()
        {
            string cookie = site.InRequest("localhost", "/administration", AdminRequests.Ticket, "6001");
            // The region is chosen in the drop-down and the add-towns link is posted, which
            // answers with the popup of towns to add.
            var popup = AdminPostBack("/administration/AddNewTowns.aspx", ref cookie, new[] { "__EVENTTARGET", "ctl00$Content$control_19501$lnkAddNewTowns",
                "ctl00$Content$control_19501$ddlRegion", "Essex" });
            // Each offered town is a chkNewTown_ box followed by its label; exactly these two
            // towns are offered, in this order.
            Assert.Equal(new[] { "Danvers", "Gloucester" }, Regex.Matches(popup, "chkNewTown_\\d\"[^>]*><label [^>]*>([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
            // The answer carries a script call that names the popup's panel.
            Assert.Contains("'ctl00_Content_control_19501_pnlPopupNewTowns', '', '', true)", popup);
            // The editor's request for a town answers through the update panel of its towns popup.
            Assert.Contains("<div id=\"ctl00_Content_control_7003_upPopupNewTowns\">", AdminGet("/administration/EditListing.aspx?ListingId=1002", 6001)[2]);
        }

        [Fact]
        public void TheCategoriesPageListsTheCategoriesOfTheTypeAsked()
        {
            // The category type comes from the query string, and its name heads the page.
            var page = AdminGet("/administration/CustomCategories.aspx?CategoryTypeId=1001", 6001)[2];
            Assert.Contains("<h3 class=\"category-type\">Useful Links</h3>", page);
            // The pattern trims the white space around each category's text. The counts here read
            // '(2 items)', unlike the '(2 links)' of the links categories page.
            Assert.Equal(new[] { "Town Services (2 items)", "Moving and Mortgages (1 items)" },
                Regex.Matches(page, "<div class=\"category\">\\s*([^<]*?)\\s*</div>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
        }
    }

    /// <summary>
    /// What the listing screens' tests run in the web program's application domain.
    /// </summary>
    static class ListingAdminRequests
    {
        /// <summary>
        /// The number of Resource rows of the CMS store (stored files belong to the files store).
        /// </summary>
        public static string CmsResources(string none)
        {
            // The argument is ignored. The Resource table is counted through the data factory, and
            // the count is returned as text for the test to compare.
            return ralmeVio.DataCore.Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.GetTable<ralmeVio.CMS.Data.Entities.Resource>().Count().ToString();
        }
    }
}
