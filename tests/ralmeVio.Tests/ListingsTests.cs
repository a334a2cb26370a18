/*
 * Tests call the listings data layer directly against the seed store, which is reset before each
 * test: details, prices, searches with paging and order, notifications, counts by criteria,
 * keywords, towns, categories and feeds. Criteria are strings of the form
 * "(Field@Operator@Value)", nested and joined with And and Or, and most calls take a site id that
 * limits which listings that site sees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using Xunit;
using SearchType = ralmeVio.Data.Entities.SearchType;

namespace ralmeVio.Tests
{
    public class ListingsTests
    {
        /// <summary>
        /// The reset keeps a listing saved by one test out of the counts of the others.
        /// </summary>
        public ListingsTests()
        {
            TestStore.Reset();
        }

        [Fact]
        public void ListingDetailsAreShownOnlyToSitesThatMayShowTheListing()
        {
            // Details are fetched by listing id and site id.
            var row = Listing.ListDetails(1001, 1);
            Assert.Equal("$649,000", Listing.ListingPrice(row));
            Assert.Equal("Single Family", Utils.GetValue(row, "PropertySubTypeName"));
            Assert.Equal("3 Beds", Utils.GetValue(row, "Listing.Property.TotalBeds", "{0} Beds", true, 0, null));
            Assert.Equal(", 1 half", Utils.GetValue(row, "HalfBaths", ", {0} half", true, 0, null));
            // Listing 1002 gives an empty string instead of the formatted ", {0} half" text.
            Assert.Equal("", Utils.GetValue(Listing.ListDetails(1002, 1), "HalfBaths", ", {0} half", true, 0, null));
            Assert.StartsWith("Sunny colonial", (string)Utils.GetValue(row, "Description"));
            Assert.EndsWith("/Media/Image/1001", Utils.GetMediaImage(row, "DefaultListingMediaImage"));

            Assert.Equal("Call For Price", Listing.ListingPrice(Listing.ListDetails(1006, 1)));
            Assert.NotNull(Listing.ListDetails(1008, 1));
            // Listing 1008 is visible to site 1 but not to site 2, matching the counts of 8 and 7
            // in ASiteSeesTheMlsListingsButNotAnotherSitesOwn.
            Assert.Null(Listing.ListDetails(1008, 2));
        }

        [Fact]
        public void SearchResultsComeFromTheQueryCriteriaInOrderAndByPage()
        {
            var criteria = Criteria.DecodeCriteria("AuxCity=Salem,Beverly&ListingPricingListPrice=400000-900000", null);
            var orderBy = OrderByStruct.DecodeOrderBy("orderby=ListingPricingListPrice_DESC");
            // An Id descending order is put ahead of the price order decoded from the query
            // string.
            orderBy.Insert(0, new OrderByStruct("Id", OrderDirection.DESC));
            // Page 0 of size 2 gives two of the three matches; page 1 gives the remaining one.
            var first = Listing.ListSearchResults(criteria, "(Status@Equal@Active)", orderBy, 0, 2, 1, null, "", false, false, "", "", null);
            Assert.Equal(3, first.TotalItems);
            Assert.Equal(new object[] { "L1008", "710001" }, first.Cast<object>().Select(r => Utils.GetValue(r, "ListingName")));
            var second = Listing.ListSearchResults(criteria, "(Status@Equal@Active)", orderBy, 1, 2, 1, null, "", false, false, "", "", null);
            Assert.Equal(new object[] { "710002" }, second.Cast<object>().Select(r => Utils.GetValue(r, "ListingName")));

            // The extra agent criterion is applied on top of the others, so agent 2002's listing
            // comes first.
            var agentFirst = Listing.ListSearchResults(criteria, "(Status@Equal@Active)", orderBy, 0, 3, 1, "(AgentId@Equal@2002)", "", false, false, "", "", null);
            Assert.Equal("710002", Utils.GetValue(agentFirst[0], "ListingName"));
            // With no query criteria, a town outside the seed data matches nothing.
            Assert.Equal(0, Listing.ListSearchResults(null, "(AuxCity@In@Lynn)", orderBy, 0, 10, 1, null, "", false, false, "", "", null).TotalItems);
        }

        [Fact]
        public void SavedSearchNotificationsListNewReducedAndOpenHouseListings()
        {
            // Only listings dated after LastSent count as new for the notification.
            var notification = new ContactNotification { LastSent = new DateTime(2026, 1, 6) };
            var newestFirst = new List<OrderByStruct> { new OrderByStruct("ListingDatesListDateTime", OrderDirection.Descending) };
            Assert.Equal(new[] { "L1008", "710001" },
                Listing.ListForNotification(notification, "(AuxCity@In@Salem,Beverly)", newestFirst, 10, 1, null, false).Select(l => l.ListingName));
            Assert.Equal(new[] { "710007" }, Listing.ListPriceReductionForNotification(notification, "", newestFirst, 10, 1, null).Select(l => l.ListingName));
            Assert.Equal(new[] { "710001" }, Listing.ListOpenHousesForNotification(notification, "(Status@Equal@Active)", newestFirst, 10, 1, null).Select(l => l.ListingName));
        }

        [Theory]
        [InlineData("(Status@Equal@Active)", 6)]
        [InlineData("(Status@NotEqual@Active)", 2)]
        [InlineData("(AuxCity@In@Salem,Marblehead)", 5)]
        [InlineData("(ListingName@Like@7100)", 7)]
        [InlineData("((ListingPricingListPrice@GreaterThanOrEqual@415000)And(ListingPricingListPrice@LessThan@780000))", 3)]
        [InlineData("(Beds@GreaterThan@3)", 2)]
        [InlineData("(Baths@LessThanOrEqual@1)", 2)]
        [InlineData("((PropertyTypeName@Equal@ForRent)Or(PropertyTypeName@Equal@Commercial))", 2)]
        [InlineData("(((Status@Equal@Active)And(WithPhotos@Equal@True))And(AuxZip@Equal@01915))", 2)]
        [InlineData("(WithPhotos@Equal@False)", 1)]
        [InlineData("(UpcomingOpenHouse@Equal@True)", 1)]
        [InlineData("(AgentId@In@2002)", 3)]
        public void SearchCriteriaSelectTheListingsOfTheSite(string criteria, int count)
        {
            // Every count is taken for site 1.
            Assert.Equal(count, Listing.CountListingByCriteria(null, criteria, 1));
        }

        [Fact]
        public void NewInLastDaysCountsFromToday()
        {
            Assert.Equal(0, Listing.CountListingByCriteria(null, "(NewInLastDays@Equal@14)", 1));
            // The listing is dated three days back from today; closing the sessions makes the next
            // count read the store.
            new Listing { ListingName = "710009", Status = ListingStatus.Active, ListingDatesListDateTime = DateTime.Today.AddDays(-3) }.Save();
            TestStore.CloseSessions();
            Assert.Equal(1, Listing.CountListingByCriteria(null, "(NewInLastDays@Equal@14)", 1));
            // A window of 2 days excludes a listing dated 3 days back, while a window of 14 days
            // includes it.
            Assert.Equal(0, Listing.CountListingByCriteria(null, "(NewInLastDays@Equal@2)", 1));
        }

        [Fact]
        public void ASiteSeesTheMlsListingsButNotAnotherSitesOwn()
        {
            Assert.Equal(8, Listing.CountListingByCriteria(null, "", 1));
            Assert.Equal(7, Listing.CountListingByCriteria(null, "", 2));
        }

        [Fact]
        public void UsefulLinksListTheCategoriesOfASiteAndTheirItemsByWeight()
        {
            var categories = Category.GetCategories(1, 1001, string.Empty, 0, int.MaxValue);
            Assert.Equal(new[] { "Town Services", "Moving and Mortgages" }, categories.AsIEnumerable().Select(c => (string)c.Name));
            var items = Category.GetCategoriesByID(1002).Items.Where(i => i.SiteID.Equals(1)).AsQueryable()
                .AddOrder(new List<OrderByStruct> { new OrderByStruct("Weight", OrderDirection.Ascending) }).AddCriteriaTree(null, true).ToList();
            Assert.Equal(new[] { "Beverly Public Library", "Salem City Hall" }, items.Select(i => i.Name));
            Assert.Empty(Category.GetCategoriesByID(1002).Items.AsQueryable().AddCriteriaTree("(Name@Like@Mortgage)", true));
        }

        [Fact]
        public void KeywordTextIsTakenForAZipAnMlsNumberATownOrAStreet()
        {
            Assert.Equal(ralmeVio.Data.Entities.SearchType.Zip, Listing.GetKeywordSearchType("01970", 1));
            Assert.Equal(ralmeVio.Data.Entities.SearchType.ListingName, Listing.GetKeywordSearchType("710004", 1));
            // A leading "*" with digits is taken as a partial MLS number.
            Assert.Equal(ralmeVio.Data.Entities.SearchType.ListingName, Listing.GetKeywordSearchType("*100", 1));
            Assert.Equal(ralmeVio.Data.Entities.SearchType.Location, Listing.GetKeywordSearchType("salem", 1));
            Assert.Equal(ralmeVio.Data.Entities.SearchType.Address, Listing.GetKeywordSearchType("12 Essex Street", 1));
        }

        [Fact]
        public void TownListsFollowTheCountyAndThePageChoice()
        {
            var essex = Aux.GetEntityByName<County>("Essex", 1);
            Assert.Equal(new[] { "Beverly", "Marblehead", "Salem" }, Aux.List<City>(essex, 1, "", 0).Select(c => c.Name));
            // The page's town choice narrows the county's towns; Lynn, not being one of them, is
            // dropped.
            Assert.Equal(new[] { "Salem" }, Aux.List<City>(essex, 1, "Salem,Lynn", 0).Select(c => c.Name));
            Assert.IsType<County>(Aux.GetEntityById(essex.Id));
            Assert.Equal(new[] { "Apartment", "Condo" }, PropertyTypeSubtype.List("ForRent", 1, "", new System.Collections.Generic.List<int> { 1001 }).Select(s => s.Name));
        }

        [Fact]
        public void TheMapIsHiddenForListingsMatchingTheSiteCriteria()
        {
            // The map is hidden when the listing matches the given criteria, as active listing
            // 1001 does.
            Assert.False(Listing.DisplayMap(1001, "(Status@Equal@Active)"));
            Assert.True(Listing.DisplayMap(1005, "(Status@Equal@Active)"));
        }

        [Fact]
        public void ASitesFeedIsBuiltFromItsActiveListingsAndKept()
        {
            string zillow = ralmeVio.Web.ListingFeeds.FeedContent(1, FeedType.Zillow);
            Assert.Contains("<MlsId>710001</MlsId>", zillow);
            Assert.DoesNotContain("<MlsId>710005</MlsId>", zillow);
            Assert.Equal(3, XElement.Parse(zillow).Elements("Listing").Single(l => l.Descendants("MlsId").First().Value == "710001").Element("Pictures").Elements().Count());
            // Closing the sessions before reading the stored feed shows that FeedContent saved the
            // same text it returned.
            TestStore.CloseSessions();
            Assert.Equal(zillow, Feed.GetFeedBySiteIdFeedType(1, FeedType.ZillowFeed).FeedContent);

            // The Xpressdocs feed lists the sold listing under JustSold.
            Assert.Contains("710005", XDocument.Parse(ralmeVio.Web.ListingFeeds.FeedContent(1, FeedType.Xpressdocs)).Root.Element("JustSold").ToString());
        }
    }
}
