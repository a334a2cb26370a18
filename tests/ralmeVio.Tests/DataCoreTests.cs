/*
 * Exercises the data layer against a store kept in files. The tests cover saving and reloading
 * rows, sessions that drop edits made without SubmitChanges, associated entities that get their
 * keys on insert, and the per-site cache. They also cover the date and price range controls, the
 * multi-template repeater and geocoding. Criteria and ordering text decoded from a results URL are
 * fed to Filter, Sort and Page on the listing table. TestStore.CloseSessions is called between
 * writing and reading, so that each read sees what was stored rather than objects still held by
 * the session that wrote them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.Components.Geocoding;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Log.Data.DataContext;
using ralmeVio.Log.DAO;
using ralmeVio.Web;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the constructor's reset gives every test the
    /// same seed rows and the same key counters.
    /// </summary>
    public class DataCoreTests
    {
        public DataCoreTests()
        {
            TestStore.Reset();
        }

        [Fact]
        public void SavedRowsGetKeysAndComeBackFromTheFiles()
        {
            // The later cache test also writes its rules file into this folder.
            Assert.EndsWith("store", DataContextBase.StoreFolder);
            var first = new TransactionLogDAO { PageName = "/administration/main.aspx", TransactionDate = new DateTime(2026, 12, 1) };
            first.Save();
            // DAO.SaveTransaction is a second way into the same table, and its row takes the next
            // key, 2.
            DAO.SaveTransaction(new TransactionLogDAO { PageName = "/administration/listings.aspx" });
            // After the reset, keys start at 1, so the first saved row gets 1.
            Assert.Equal(1, first.Id);

            // Without closing the sessions, the read below could return the same objects that were
            // just saved, and the date would not be shown to survive the round trip through the
            // files.
            TestStore.CloseSessions();
            var rows = Factory<LogDataContext>.GetTable<TransactionLogDAO>().OrderBy(t => t.Id).ToList();
            Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.Id));
            Assert.Equal(new DateTime(2026, 12, 1), rows[0].TransactionDate);
        }

        [Fact]
        public void ASessionClosedWithoutSubmitChangesWritesNothing()
        {
            // Save commits at once, so "kept" is stored before the session is closed.
            new TransactionLogDAO { PageName = "kept" }.Save();
            TestStore.CloseSessions();
            // Single also proves that the store holds exactly one row after the reset.
            var row = Factory<LogDataContext>.GetTable<TransactionLogDAO>().Single();
            // This edit to a loaded row and the pending insert below both exist only in the
            // session, and closing it without SubmitChanges discards them.
            row.PageName = "changed";
            Factory<LogDataContext>.Insert(new TransactionLogDAO { PageName = "new" });
            TestStore.CloseSessions();
            Assert.Equal("kept", Factory<LogDataContext>.GetTable<TransactionLogDAO>().Single().PageName);
        }

        [Fact]
        public void AssociatedRowsAreInsertedWithTheirKeysThenUpdatedAndRemoved()
        {
            // A new lead and its inquiry, saved through the lead.
            var lead = new Contact { SiteId = 1, ContactType = ContactType.Contact };
            var inquiry = new ContactActivity { ActivityDate = new DateTime(2026, 12, 3), ActivityType = ContactActivityType.GeneralInquiry };
            lead.ContactActivities.Add(inquiry);
            // Saving the lead also inserts the activity in its collection. Keys continue after the
            // seed rows, so both get 3, and the inquiry's ContactID is set from the lead's new
            // key.
            lead.Save();
            Assert.Equal(new[] { 3, 3, 3 }, new[] { lead.Id, inquiry.Id, inquiry.ContactID });

            // An activity whose new contact is reached only through its reference.
            var login = new ContactActivity { ActivityType = ContactActivityType.GeneralInquiry, Contact = new Contact { SiteId = 1 } };
            // Only the activity is inserted, yet its referenced contact is stored too. The contact
            // gets key 4, and the activity's ContactID ends up equal to that key.
            Factory<calviNoDataContext>.Insert(login);
            Factory<calviNoDataContext>.SubmitChanges();
            Assert.Equal(new[] { 4, 4 }, new[] { login.Contact.Id, login.ContactID });

            TestStore.CloseSessions();
            var stored = Factory<calviNoDataContext>.GetEntity<Contact, int>(3);
            Assert.Equal(3, stored.ContactActivities.Single().Id);
            // The note edit and the removal below are committed together by the single
            // SubmitChanges that follows.
            stored.ContactNotes = "Called back.";
            // Removed while its contact's activities still hold it: it is not stored again through them.
            Factory<calviNoDataContext>.Remove(stored.ContactActivities.Single());
            Factory<calviNoDataContext>.SubmitChanges();

            TestStore.CloseSessions();
            stored = Factory<calviNoDataContext>.GetEntity<Contact, int>(3);
            Assert.Equal("Called back.", stored.ContactNotes);
            Assert.Empty(stored.ContactActivities);
            // Only activity 3 is gone. The seed activities 1 and 2 and the activity saved with
            // contact 4 remain.
            Assert.Equal(new[] { 1, 2, 4 }, Factory<calviNoDataContext>.GetTable<ContactActivity>().Select(a => a.Id).ToArray());
        }

        /// <summary>
        /// The results URL a search pod builds (page, the controls' criteria, the order), decoded as the listing
        /// pages and the notification sender decode it.
        /// </summary>
        const string ResultsUrl = "Default.aspx?PageId=12&AuxCity=Huntington,Babylon&ListingPricingListPrice=-500000&Beds=3-&PropertyTypeName=Residential&Keyword=11743&AuxZip=&orderby=ListingPricingListPrice_Desc";

        [Fact]
        public void SearchQueryStringsDecodeToCriteriaText()
        {
            // Each query-string pair the criteria dictionary knows becomes (Field@Operand@Value),
            // and the terms are joined with And. PageId, orderby and the empty AuxZip give no
            // term, and "-500000" is a Between with an open low end.
            Assert.Equal("((AuxCity@In@Huntington,Babylon)And(ListingPricingListPrice@Between@-500000)And(Beds@Between@3-)And(PropertyTypeName@Equal@Residential)And(Keyword@Equal@11743))",
                Criteria.DecodeCriteriaToExpression(ResultsUrl));
            // A URL with no criteria pairs gives an empty string, not a pair of empty parentheses.
            Assert.Equal("", Criteria.DecodeCriteriaToExpression("Default.aspx?PageId=12&orderby=Id_Asc"));

            // The listing page's handler puts the field the keyword names in place of the keyword.
            var criteria = Criteria.DecodeCriteria(ResultsUrl, c =>
            {
                if (c.ObjectKey.QSValue == "Keyword")
                    c.ObjectKey = new CriteriaStruct { DBObject = "Property.Address.Zip", Operand = Operand.Equal, QSValue = "Property.Address.Zip", IsChanged = true };
            });
            // Keyword was the last term, so the last criterion now names the address field while
            // keeping the keyword's value 11743.
            Assert.Equal("(Property.Address.Zip@Equal@11743)", criteria.Last().ToExpression());
            // ToQueryString rebuilds the pairs from the replaced keys, leaving out PageId, orderby
            // and the empty AuxZip.
            Assert.Equal("AuxCity=Huntington,Babylon&ListingPricingListPrice=-500000&Beds=3-&PropertyTypeName=Residential&Property.Address.Zip=11743", criteria.ToQueryString());

            // Criteria that callers build themselves keep their own field and operand.
            Assert.Equal("(Contact.Email@Like@ann)", new[] { new Criteria { Key = "Contact.Email", Operand = Operand.Like, Value = "ann" } }.ToExpression());
            // A dictionary entry maps a control name to a database field whose name can differ
            // from it.
            Assert.Equal("MemberId", CriteriaDictionary.GetCriteriaStruct("AgentPageAgentId").DBObject);
            // ddlSortBy gets a default CriteriaStruct, so no criterion field comes from it.
            Assert.Equal(new CriteriaStruct(), CriteriaDictionary.GetCriteriaStruct("ddlSortBy"));
        }

        [Fact]
        public void OrderingsDecodeFromQueryStringsAndSettings()
        {
            // Of a results URL, only the orderby pair is read, and the suffix _Desc gives
            // Descending.
            var order = OrderByStruct.DecodeOrderBy(ResultsUrl).Single();
            Assert.Equal("ListingPricingListPrice", order.FieldName);
            Assert.Equal(OrderDirection.Descending, order.Direction);

            // A setting is a comma list. "_DESC" still matches in upper case, and a field with no
            // suffix sorts ascending.
            var setting = OrderByStruct.DecodeOrderBy("Member.Person.FirstName_DESC,Weight");
            Assert.Equal(new[] { "Member.Person.FirstName", "Weight" }, setting.Select(o => o.FieldName));
            Assert.Equal(new[] { OrderDirection.Descending, OrderDirection.Ascending }, setting.Select(o => o.Direction).ToArray());

            // A listing page: the URL's ordering of a field beats the page's own; the page default goes in front.
            var page = OrderByStruct.DecodeOrderBy(ResultsUrl);
            // CombineWith keeps the URL's direction for ListingPricingListPrice and appends Id
            // from the page's own list. AddFirst then puts IsFeatured in front, giving IsFeatured,
            // price, Id, all descending.
            page.CombineWith(OrderByStruct.DecodeOrderBy("ListingPricingListPrice_Asc,Id_Desc"));
            page.AddFirst(OrderByStruct.DecodeOrderBy("IsFeatured_Desc"));
            Assert.Equal(new[] { "IsFeatured", "ListingPricingListPrice", "Id" }, page.Select(o => o.FieldName));
            Assert.All(page, o => Assert.Equal(OrderDirection.Descending, o.Direction));

            // When there is no orderby, DecodeOrderByNullIfNone returns null, while DecodeOrderBy
            // returns an empty list.
            Assert.Null(OrderByStruct.DecodeOrderByNullIfNone("Default.aspx?PageId=12&AuxCity=Babylon"));
            Assert.Empty(OrderByStruct.DecodeOrderBy("PageId=12"));
            Assert.Null(default(OrderByStruct).FieldName);
        }

        [Fact]
        public void CacheKeepsValuesPerSiteUntilRemovedOrTheFileChanges()
        {
            // Each call to load returns a new number, so the number counts how often the cache
            // missed.
            int calls = 0;
            Func<string> load = () => "value " + ++calls;
            // SiteId is static and part of the key, so switching to site 2 misses the entry made
            // for site 1.
            CacheUtil.SiteId = 1;
            var cache = new CacheUtil();
            Assert.Equal("value 1", cache.GetFromCache("key", load));
            Assert.Equal("value 1", cache.GetFromCache("key", load));
            CacheUtil.SiteId = 2;
            Assert.Equal("value 2", cache.GetFromCache("key", load));
            // Removal applies to the key for the current site, and the next read loads again,
            // giving value 3.
            cache.RemoveFromCache("key");
            Assert.Equal("value 3", cache.GetFromCache("key", load));
            // The CMS code's name of the cache is the same cache: what one removes, the other loads again.
            ralmeVio.CMS.Data.CacheUtil.SiteId = 2;
            new ralmeVio.CMS.Data.CacheUtil().RemoveFromCache("key");
            Assert.Equal("value 4", cache.GetFromCache("key", load));

            // A cache built on a file drops its entries when the file changes.
            string file = Path.Combine(DataContextBase.StoreFolder, "rules.xml");
            File.WriteAllText(file, "<a/>");
            var fileCache = new CacheUtil(file);
            Assert.Equal("value 5", fileCache.GetFromCache("file", load));
            File.WriteAllText(file, "<b/>");
            // The write time is moved a minute ahead so that the change shows even if both writes
            // fall within one clock tick.
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(1));
            // The loop polls with a loader that returns null, for up to 50 × 100 ms. It stops once
            // the entry is gone, and the next call shows the null was not kept.
            for (int i = 0; i < 50 && fileCache.GetFromCache("file", () => (string)null) != null; i++)
                Thread.Sleep(100);
            Assert.Equal("value 6", fileCache.GetFromCache("file", load));
        }

        [Fact]
        public void CriteriaTextFiltersSortsAndPagesListingsThroughTheirAssociations()
        {
            // Homes for sale, 3 bedrooms or more, 400,000 to 900,000, the dearest first; the page adds "active".
            const string search = "Default.aspx?PageId=12&PropertyTypeName=ForSale&ListingPricingListPrice=400000-900000&Beds=3-&orderby=ListingPricingListPrice_Desc";
            var listings = Factory<calviNoDataContext>.GetTable<Listing>();
            // Page takes criteria text, orderings, a page index and a page size. TotalItems counts
            // both matching listings, not only the single row on the page, and the dearest (1001)
            // comes first.
            var page = listings.Page("(" + Criteria.DecodeCriteriaToExpression(search) + "And(Status@Equal@Active))", OrderByStruct.DecodeOrderBy(search), 1, 1);
            Assert.Equal(2, page.TotalItems);
            Assert.Equal(1001, ((Listing)page[0]).Id);

            // Parentheses group the Or inside the And, and NotEqual removes listings under
            // contract from both branches.
            Assert.Equal(new[] { 1002, 1007, 1008 }, listings.Filter("((ListingName@Like@l10)Or(AgentId@In@2002))And(Status@NotEqual@UnderContract)").Select(l => l.Id).OrderBy(id => id).ToArray());
            // A step through a collection matches when any of its rows does.
            Assert.Equal(new[] { 1001 }, listings.Filter("(ListingEvents.Event.StartDate@GreaterThanOrEqual@01/01/2026)").Select(l => l.Id).ToArray());
            // Sort follows the dotted path through Property, so ordering by beds descending puts
            // 1004 before 1001.
            Assert.Equal(new[] { 1004, 1001 }, listings.Filter("(Property.TotalBeds@Between@3-4)And(ListingDatesListDateTime@LessThan@01/11/2026)")
                .Sort(OrderByStruct.DecodeOrderBy("Property.TotalBeds_Desc")).Select(l => l.Id).ToArray());
        }

        [Fact]
        public void RangesOfTheDualSearchControlsBecomeTheCriteriaOfTheirFields()
        {
            var listings = Factory<calviNoDataContext>.GetTable<Listing>();
            // A highest price typed with group separators; the lowest is left open.
            var prices = new DualPrice();
            "txtMax".SetValue(prices, string.Format("{0:n0}", 600000));
            // The ddlPrices entry names ListingPricingListPrice with Between, as the expression
            // below shows.
            var price = new Criteria { ObjectKey = CriteriaDictionary.GetCriteriaStruct("ddlPrices"), Value = prices.GetValue() };
            Assert.Equal("(ListingPricingListPrice@Between@-600000)", price.ToExpression());
            Assert.Equal(new[] { 1002, 1003, 1007 }, listings.Filter(price.ToExpression()).Select(l => l.Id).OrderBy(id => id).ToArray());

            // Dates typed where short dates hold dashes ("28-12-2025") still give one range.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Dutch short dates hold dashes, so the range's own separator must not split a date.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("nl-NL");
            try
            {
                var dates = new DualDates();
                "txtFrom".SetValue(dates, new DateTime(2025, 12, 28));
                "txtTo".SetValue(dates, new DateTime(2026, 1, 10));
                var listed = new Criteria { Key = "ListingDatesListDateTime", Operand = Operand.Between, Value = dates.GetValue() };
                Assert.Equal(new[] { 1001, 1002, 1006 }, listings.Filter(listed.ToExpression()).Select(l => l.Id).OrderBy(id => id).ToArray());
            }
            finally
            {
                // The thread's culture is restored so that later tests on this thread parse
                // numbers and dates as before.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// A row template that shows which template and which row it is.
        /// </summary>
        class Marker : ITemplate
        {
            readonly string name;

            public Marker(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// Renders one literal, "template:page name", so the test can tell which template each
            /// row got.
            /// </summary>
            public void InstantiateIn(Control container)
            {
                var item = (RepeaterItem)container;
                container.Controls.Add(new Literal { Text = name + ":" + ((TransactionLogDAO)item.DataItem).PageName });
            }
        }

        [Fact]
        public void RepeaterPicksEachRowsTemplateAndShowsOnePage()
        {
            // SiteId alternates 1, 0, 1, 0, 1 for page1 to page5, so the odd-numbered pages match
            // the custom template.
            var rows = Enumerable.Range(1, 5).Select(i => new TransactionLogDAO { PageName = "page" + i, SiteId = i % 2 }).ToList();
            // With PageSize 2, the zero-based page index 1 holds rows 3 and 4.
            var repeater = new MultiTemplateRepeater { PageSize = 2, CurrentPageIndex = 1, ItemTemplate = new Marker("plain") };
            repeater.CustomItemTemplates.Add(new CustomItemTemplate { Expression = "(SiteId@Equal@1)", ItemTemplate = new Marker("odd") });
            repeater.DataSource = rows;
            repeater.DataBind();
            // page3 has SiteId 1 and takes the "odd" template, while page4 falls back to the
            // ItemTemplate.
            Assert.Equal(new[] { "odd:page3", "plain:page4" }, repeater.Items.Cast<RepeaterItem>().Select(i => ((Literal)i.Controls[0]).Text));

            // A CustomDataSource is one page already: all its rows are shown, and the pager counts its total.
            repeater.DataSource = new CustomDataSource(rows.Take(2).ToList(), 5);
            repeater.DataBind();
            Assert.Equal(2, repeater.Items.Count);
            // The repeater is placed on a Page before rendering, because the pager's links are
            // __doPostBack calls.
            new Page().Controls.Add(repeater);
            var html = new StringWriter();
            repeater.RenderControl(new HtmlTextWriter(html));
            Assert.Contains("Showing results 3 - 4 of 5", html.ToString());
            Assert.Contains("__doPostBack", html.ToString());

            int changedTo = -1;
            repeater.PageIndexChanged += (sender, e) => changedTo = repeater.CurrentPageIndex;
            // The postback argument is the new page index, and the handler already sees
            // CurrentPageIndex set to it.
            repeater.RaisePostBackEvent("2");
            Assert.Equal(2, changedTo);
        }
    }

    /// <summary>
    /// IClassFixture makes xUnit create one fixture instance, which this class's tests share.
    /// </summary>
    public class GeocodingTests : IClassFixture<ServicesStandIn>
    {
        [Fact]
        public void AnAddressIsPlacedByTheGeocodingServiceTheSettingNames()
        {
            // The service URI is read from the googleUri app setting.
            string uri = ConfigurationManager.AppSettings["googleUri"];
            // The last argument picks the response format, and both json and xml yield
            // coordinates.
            var point = GoogleMapGeocode.GetCoordinates("12 Main St, Southampton, NY 11968", "key", uri, "json");
            Assert.Equal(40.884342, point.Latitude);
            Assert.Equal(-72.623407, GoogleMapGeocode.GetCoordinates("45 Dune Road, Westhampton Beach", "key", uri, "xml").Longitude);
            // An address the service cannot place throws InvalidOperationException instead of
            // returning a point.
            Assert.Throws<InvalidOperationException>(() => GoogleMapGeocode.GetCoordinates("1 Nowhere Road, Babylon", "key", uri, "json"));
        }
    }
}
