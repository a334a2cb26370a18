using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A property offered for sale or rent: its MLS number (ListingName), status, price, dates, the property, its
    /// pictures, texts and open houses. Listings of an MLS (no SiteId) are shown by every site; a site's own
    /// listings only by that site (and its child sites). The searches take the criteria text of DataCore; besides
    /// the members below, the criteria fields NewInLastDays, WithPhotos, WithMorePhotos, WithVirtualTours,
    /// UpcomingOpenHouse, AgentId, AuxCity, AuxCounty and AuxZip are the methods of the same name.
    /// </summary>
    [Table(Name = "Listing")]
    public partial class Listing : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Property> _Property;
        private EntityRef<Taxes> _Taxes;
        private EntitySet<ListingMedia> _ListingMedias = new EntitySet<ListingMedia>();
        private EntitySet<ListingRemark> _ListingRemarks = new EntitySet<ListingRemark>();
        private EntitySet<ListingEvent> _ListingEvents = new EntitySet<ListingEvent>();
        private EntitySet<Income> _Incomes = new EntitySet<Income>();
        private EntityRef<Business> _Business;
        private EntityRef<Approval> _Approval;
        private EntityRef<ContractInformation> _ContractInformation;
        private EntityRef<MortgageInformation> _MortgageInformation;
        private EntityRef<Remark> _Remark;
        private EntityRef<Office> _Office;
        private EntitySet<Participant> _ListingParticipants = new EntitySet<Participant>();
        private EntitySet<EnhancedListing> _EnhancedListings = new EntitySet<EnhancedListing>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// The MLS number.
        /// </summary>
        [Column]
        public string ListingName { get; set; }

        [Column]
        public int? SiteId { get; set; }

        [Column]
        public int? MlsId { get; set; }

        [Column]
        public ListingStatus Status { get; set; }

        [Column]
        public ListingType ListingType { get; set; }

        [Column]
        public ListingSource ListingSource { get; set; }

        [Column]
        public int? ListingOfficeId { get; set; }

        [Column]
        public int? PropertyId { get; set; }

        [Column]
        public int? TaxesId { get; set; }

        [Column]
        public decimal? ListingPricingListPrice { get; set; }

        [Column]
        public decimal? ListingPricingOldListPrice { get; set; }

        [Column]
        public decimal? ListingPricingListPriceLow { get; set; }

        [Column]
        public decimal? ListingPricingListPriceHigh { get; set; }

        [Column]
        public bool? ListingPriceHasPriceRange { get; set; }

        [Column]
        public bool CallForPrice { get; set; }

        [Column]
        public bool? ShowOnline { get; set; }

        [Column]
        public bool? IsForeclose { get; set; }

        [Column]
        public bool? IsShortsale { get; set; }

        [Column]
        public DateTime? ListingDatesListDateTime { get; set; }

        [Column]
        public DateTime? ListingDatesExpirationDateTime { get; set; }

        [Column]
        public DateTime? PriceChangedDate { get; set; }

        [Column]
        public DateTime? ListingLastModifiedDate { get; set; }

        /// <summary>
        /// The member ids of the listing's agents, comma-separated, listing agent first.
        /// </summary>
        [Column]
        public string ContactablePersons { get; set; }

        /// <summary>
        /// The listing broker's courtesy line.
        /// </summary>
        [Column]
        public string BrsRltr { get; set; }

        /// <summary>
        /// The development the property belongs to.
        /// </summary>
        [Column]
        public string Development { get; set; }

        [Association(Storage = "_Property", ThisKey = "PropertyId", OtherKey = "Id", IsForeignKey = true)]
        public Property Property
        {
            get { return _Property.Entity; }
            set { _Property.Entity = value; PropertyId = value == null ? (int?)null : value.Id; }
        }

        [Association(Storage = "_Taxes", ThisKey = "TaxesId", OtherKey = "Id", IsForeignKey = true)]
        public Taxes Taxes
        {
            get { return _Taxes.Entity; }
            set { _Taxes.Entity = value; TaxesId = value == null ? (int?)null : value.Id; }
        }

        [Association(Storage = "_ListingMedias", ThisKey = "Id", OtherKey = "ListingId")]
        public EntitySet<ListingMedia> ListingMedias
        {
            get { return _ListingMedias; }
            set { _ListingMedias.Assign(value); }
        }

        [Association(Storage = "_ListingRemarks", ThisKey = "Id", OtherKey = "ListingId")]
        public EntitySet<ListingRemark> ListingRemarks
        {
            get { return _ListingRemarks; }
            set { _ListingRemarks.Assign(value); }
        }

        [Association(Storage = "_ListingEvents", ThisKey = "Id", OtherKey = "ListingId")]
        public EntitySet<ListingEvent> ListingEvents
        {
            get { return _ListingEvents; }
            set { _ListingEvents.Assign(value); }
        }

        [Association(Storage = "_Incomes", ThisKey = "Id", OtherKey = "ListingId")]
        public EntitySet<Income> Incomes
        {
            get { return _Incomes; }
            set { _Incomes.Assign(value); }
        }

        // What the listing editor reads and writes.
        [Column] public int? BusinessId { get; set; }
        [Column] public int? ApprovalId { get; set; }
        [Column] public int? ContractInformationId { get; set; }
        [Column] public int? MortgageInformationId { get; set; }
        [Column] public int? RemarkId { get; set; }
        [Column] public ListingStatus? SubStatus { get; set; }
        [Column] public bool? AlsoForRent { get; set; }
        [Column] public bool? HideFromZillow { get; set; }
        [Column] public bool? ShowPriceOnline { get; set; }
        [Column] public bool? Supersedes { get; set; }
        [Column] public string SupersedesMLnr { get; set; }
        [Column] public string CashDown { get; set; }
        [Column] public string Excluded { get; set; }
        [Column] public string Exclusions { get; set; }
        [Column] public string Foreclosure { get; set; }
        [Column] public DateTime? ForeclosureChangedDateTime { get; set; }
        [Column] public string PrivateAddress { get; set; }
        [Column] public string RentalType { get; set; }
        [Column] public string SaleOrRent { get; set; }
        [Column] public string ShowingAccessLockbox { get; set; }
        [Column] public int? RentPerSqFt { get; set; }
        [Column] public decimal? DaysOnMarket { get; set; }
        [Column] public decimal? ContractInformationAdditionalTaxes { get; set; }
        [Column] public decimal? ListRentIncome { get; set; }
        [Column] public decimal? ListingPriceRentalPrice { get; set; }
        [Column] public decimal? ListingPricingClosePrice { get; set; }
        [Column] public decimal? ListingPricingListPricePerUnit { get; set; }
        [Column] public DateTime? ListingDatesCloseDateTime { get; set; }
        [Column] public DateTime? ListingDatesStatusChangeDateTime { get; set; }

        [Association(Storage = "_Business", ThisKey = "BusinessId", OtherKey = "Id", IsForeignKey = true)]
        public Business Business { get { return _Business.Entity; } set { _Business.Entity = value; BusinessId = value == null ? (int?)null : value.Id; } }

        [Association(Storage = "_Approval", ThisKey = "ApprovalId", OtherKey = "Id", IsForeignKey = true)]
        public Approval Approval { get { return _Approval.Entity; } set { _Approval.Entity = value; ApprovalId = value == null ? (int?)null : value.Id; } }

        [Association(Storage = "_ContractInformation", ThisKey = "ContractInformationId", OtherKey = "Id", IsForeignKey = true)]
        public ContractInformation ContractInformation { get { return _ContractInformation.Entity; } set { _ContractInformation.Entity = value; ContractInformationId = value == null ? (int?)null : value.Id; } }

        [Association(Storage = "_MortgageInformation", ThisKey = "MortgageInformationId", OtherKey = "Id", IsForeignKey = true)]
        public MortgageInformation MortgageInformation { get { return _MortgageInformation.Entity; } set { _MortgageInformation.Entity = value; MortgageInformationId = value == null ? (int?)null : value.Id; } }

        /// <summary>
        /// The showing instructions.
        /// </summary>
        [Association(Storage = "_Remark", ThisKey = "RemarkId", OtherKey = "Id", IsForeignKey = true)]
        public Remark Remark { get { return _Remark.Entity; } set { _Remark.Entity = value; RemarkId = value == null ? (int?)null : value.Id; } }

        [Association(Storage = "_Office", ThisKey = "ListingOfficeId", OtherKey = "Id", IsForeignKey = true)]
        public Office Office { get { return _Office.Entity; } set { _Office.Entity = value; ListingOfficeId = value == null ? (int?)null : value.Id; } }

        [Association(Storage = "_ListingParticipants", ThisKey = "Id", OtherKey = "ListingId")]
        public EntitySet<Participant> ListingParticipants { get { return _ListingParticipants; } set { _ListingParticipants.Assign(value); } }

        [Association(Storage = "_EnhancedListings", ThisKey = "Id", OtherKey = "ListingId")]
        public EntitySet<EnhancedListing> EnhancedListings { get { return _EnhancedListings; } set { _EnhancedListings.Assign(value); } }

        #region Values the lists and the criteria read

        public string PropertyTypeName
        {
            get { return Property != null && Property.PropertyType != null ? Property.PropertyType.Name : null; }
        }

        public string PropertySubTypeName
        {
            get { return Property != null && Property.PropertySubType != null ? Property.PropertySubType.Name : null; }
        }

        /// <summary>
        /// The name of the property's style.
        /// </summary>
        public string PropertyStyle
        {
            get { return Property != null && Property.PropertyStyle != null ? Property.PropertyStyle.Name : null; }
        }

        public int? Beds
        {
            get { return Property == null ? null : Property.TotalBeds; }
        }

        public decimal? Baths
        {
            get { return Property == null ? null : Property.TotalBaths; }
        }

        /// <summary>
        /// A part of the property's address ("City", "Zip", "County", ...), or null.
        /// </summary>
        internal string AddressPart(string name)
        {
            object value = ralmeVio.DataCore.QueryExtensions.Value(this, "Property.Address." + name);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Number and street, e.g. "12 Essex Street".
        /// </summary>
        public string StreetAddress
        {
            get { return string.Join(" ", new[] { AddressPart("StreetNumber"), AddressPart("StreetName") }.Where(p => !string.IsNullOrEmpty(p)).ToArray()); }
        }

        /// <summary>
        /// The street address, town, state and zip, e.g. "12 Essex Street, Salem, MA 01970".
        /// </summary>
        public string FullAddress
        {
            get
            {
                string state = string.Join(" ", new[] { AddressPart("StateOrProvince"), AddressPart("Zip") }.Where(p => !string.IsNullOrEmpty(p)).ToArray());
                return string.Join(", ", new[] { StreetAddress, AddressPart("City"), state }.Where(p => !string.IsNullOrEmpty(p)).ToArray());
            }
        }

        /// <summary>
        /// The pictures shown online, main picture first, then in the listing's order.
        /// </summary>
        public List<Media> Pictures
        {
            get
            {
                return ListingMedias.Where(lm => lm.ShowOnline != false && lm.Media != null
                        && (lm.Media.MediaType == MediaType.Picture || lm.Media.MediaType == MediaType.Image))
                    .OrderByDescending(lm => lm.Media.IsMainPicture).ThenBy(lm => lm.ListingMediaOrder)
                    .Select(lm => lm.Media).ToList();
            }
        }

        /// <summary>
        /// The text of a kind for a site: the site's own one before the one for all sites.
        /// </summary>
        public string RemarkText(RemarkType type, int siteId)
        {
            var remark = ListingRemarks.Where(r => r.RemarkType == type && r.Remark != null && (r.SiteId == null || r.SiteId == siteId))
                .OrderBy(r => r.SiteId == null ? 1 : 0).FirstOrDefault();
            return remark == null ? null : remark.Remark.Value;
        }

        #endregion

        #region Criteria fields

        static bool Truth(string value)
        {
            return "true".Equals((value ?? "").Trim(), StringComparison.OrdinalIgnoreCase) || (value ?? "").Trim() == "1";
        }

        static bool Answer(string operand, bool actual, string value)
        {
            return "NotEqual".Equals(operand, StringComparison.OrdinalIgnoreCase) ? actual != Truth(value) : actual == Truth(value);
        }

        /// <summary>
        /// Listed within the last (value) days.
        /// </summary>
        public bool NewInLastDays(string operand, string value)
        {
            int days;
            if (!int.TryParse(value, out days))
                return true;
            return ListingDatesListDateTime.HasValue && ListingDatesListDateTime.Value >= DateTime.Now.Date.AddDays(-days);
        }

        public bool WithPhotos(string operand, string value)
        {
            return Answer(operand, Pictures.Count > 0, value);
        }

        public bool WithMorePhotos(string operand, string value)
        {
            return Answer(operand, Pictures.Count > 1, value);
        }

        public bool WithVirtualTours(string operand, string value)
        {
            return Answer(operand, ListingMedias.Any(lm => lm.Media != null && (lm.Media.MediaType == MediaType.VirtualTour || lm.Media.MediaType == MediaType.VirtualTourLink)), value);
        }

        /// <summary>
        /// The open houses to come (or going on today).
        /// </summary>
        public List<Event> UpcomingOpenHouses
        {
            get
            {
                return ListingEvents.Select(le => le.Event)
                    .Where(e => e != null && (e.Type == EventType.OpenHouse || e.Type == EventType.OpenHouses || e.Type == EventType.ListingConsumerOpenHouse)
                        && (e.EndDate ?? e.StartDate) >= DateTime.Now.Date)
                    .OrderBy(e => e.StartDate).ToList();
            }
        }

        public bool UpcomingOpenHouse(string operand, string value)
        {
            return Answer(operand, UpcomingOpenHouses.Count > 0, value);
        }

        /// <summary>
        /// The listing is one of the agent's (or, with In, of one of the agents').
        /// </summary>
        public bool AgentId(string operand, string value)
        {
            var agents = (ContactablePersons ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).ToList();
            bool any = (value ?? "").Split(',').Select(v => v.Trim()).Any(agents.Contains);
            return "NotEqual".Equals(operand, StringComparison.OrdinalIgnoreCase) ? !any : any;
        }

        /// <summary>
        /// The listing is one of an agent whose full name matches the text (Like: holds it).
        /// </summary>
        public bool AgentName(string operand, string value)
        {
            return (ContactablePersons ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => { int id; return int.TryParse(a.Trim(), out id) ? Member.GetByMemberId(id) : null; })
                .Any(m => m != null && m.Person != null && MatchesText(m.Person.FullName, operand, value));
        }

        static bool MatchesText(string actual, string operand, string value)
        {
            actual = actual ?? "";
            switch (operand)
            {
                case "Like":
                    return actual.IndexOf((value ?? "").Trim('%', '*', ' '), StringComparison.OrdinalIgnoreCase) >= 0;
                case "NotEqual":
                    return !string.Equals(actual, (value ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
                case "In":
                    return (value ?? "").Split(',').Any(v => string.Equals(actual, v.Trim(), StringComparison.OrdinalIgnoreCase));
                default:
                    return string.Equals(actual, (value ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// The town of the property is (one of) the named towns.
        /// </summary>
        public bool AuxCity(string operand, string value)
        {
            return MatchesText(AddressPart("City"), operand, value);
        }

        public bool AuxCounty(string operand, string value)
        {
            return MatchesText(AddressPart("County"), operand, value);
        }

        public bool AuxZip(string operand, string value)
        {
            return MatchesText(AddressPart("Zip"), operand, value);
        }

        #endregion

        #region Finders

        static IEnumerable<Listing> Rows
        {
            get { return Factory<calviNoDataContext>.GetTable<Listing>(); }
        }

        public static Listing GetByListingId(int id)
        {
            return Rows.FirstOrDefault(l => l.Id == id);
        }

        /// <summary>
        /// The listing with that MLS number in the MLS system.
        /// </summary>
        public static Listing GetByListingName(string listingName, int mlsId)
        {
            return Rows.Where(l => string.Equals(l.ListingName, listingName, StringComparison.OrdinalIgnoreCase))
                .OrderBy(l => l.MlsId == mlsId ? 0 : 1).FirstOrDefault();
        }

        /// <summary>
        /// What the text typed in a keyword box is: a zip (five digits), an MLS number (digits, or starting with
        /// '*'), a town of the site, or else a street address.
        /// </summary>
        public static SearchType GetKeywordSearchType(string keyword, int siteId)
        {
            string text = (keyword ?? "").Trim();
            if (text.Length == 5 && text.All(char.IsDigit))
                return SearchType.Zip;
            if (text.StartsWith("*") || (text.Length > 0 && text.All(char.IsDigit)))
                return SearchType.ListingName;
            if (text.Length > 0 && Aux.GetEntityByName<City>(text, siteId) != null)
                return SearchType.City;
            return SearchType.Address;
        }

        /// <summary>
        /// Whether the map of a listing is shown: not when the listing matches the criteria that hide it.
        /// </summary>
        public static bool DisplayMap(int listingId, string hideMapCriteria)
        {
            var listing = GetByListingId(listingId);
            return listing == null || !QueryExtensions.Evaluate(hideMapCriteria, listing, typeof(Listing));
        }

        /// <summary>
        /// The listings a site may show: the MLS ones, its own and its parent site's, not hidden from the web.
        /// </summary>
        static IEnumerable<Listing> Visible(int siteId, int? parentSiteId)
        {
            return Rows.Where(l => l.ShowOnline != false && (l.SiteId == null || l.SiteId == siteId || (parentSiteId.HasValue && l.SiteId == parentSiteId.Value)));
        }

        /// <summary>
        /// The listings of a site matching the criteria text, sorted, with those matching firstExpression (when
        /// given) before the others.
        /// </summary>
        internal static List<Listing> Search(string expression, IEnumerable<OrderByStruct> orderBy, int siteId, string firstExpression, int? parentSiteId)
        {
            var sorted = Visible(siteId, parentSiteId).Filter(expression).Sort(orderBy).ToList();
            if (string.IsNullOrEmpty(firstExpression))
                return sorted;
            var first = sorted.Where(l => QueryExtensions.Evaluate(firstExpression, l, typeof(Listing))).ToList();
            return first.Concat(sorted.Except(first)).ToList();
        }

        /// <summary>
        /// One page (0-based) of the search, as rows for the list templates, with the count of all matches.
        /// </summary>
        internal static CustomDataSource Page(List<Listing> found, int pageIndex, int pageSize, int siteId)
        {
            long start = (long)Math.Max(pageIndex, 0) * Math.Max(pageSize, 0);
            var rows = found.Skip(start > int.MaxValue ? int.MaxValue : (int)start).Take(pageSize < 0 ? int.MaxValue : pageSize)
                .Select(l => new ListingSearchResult(l, siteId)).ToList();
            return new CustomDataSource(rows, found.Count);
        }

        /// <summary>
        /// One page (0-based) of a site's listings matching the search criteria and the page's criteria text,
        /// sorted by the page's order (customOrderString, e.g. "ListingPricingListPrice_DESC") and then orderBy;
        /// listings matching firstWebsiteListingsExpression, then firstAgentListingsExpression, come first. The
        /// rows tell the templates whether to show the address (ShowAddress): only when showAddressForListings is
        /// set and, unless showAddressForBRSListings is, the listing matches brsListingsExpression.
        /// </summary>
        public static CustomDataSource ListSearchResults(List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy,
            int pageIndex, int pageSize, int siteId, string firstWebsiteListingsExpression, string firstAgentListingsExpression,
            bool showAddressForListings, bool showAddressForBRSListings, string brsListingsExpression, string customOrderString, int? parentSiteId)
        {
            var found = Search(Join(searchCriteria, defaultExpression), Orderings(customOrderString, orderBy), siteId, firstAgentListingsExpression, parentSiteId);
            if (!string.IsNullOrEmpty(firstWebsiteListingsExpression))
                found = found.Where(l => QueryExtensions.Evaluate(firstWebsiteListingsExpression, l, typeof(Listing)))
                    .Concat(found.Where(l => !QueryExtensions.Evaluate(firstWebsiteListingsExpression, l, typeof(Listing)))).ToList();
            var page = Page(found, pageIndex, pageSize, siteId);
            foreach (ListingSearchResult row in page)
                row.ShowAddress = showAddressForListings && (showAddressForBRSListings || QueryExtensions.Evaluate(brsListingsExpression, row.Listing, typeof(Listing), true));
            return page;
        }

        /// <summary>
        /// The criteria of a search form joined with the page's own criteria text.
        /// </summary>
        static string Join(List<Criteria> searchCriteria, string defaultExpression)
        {
            string search = searchCriteria == null ? "" : searchCriteria.ToExpression();
            if (string.IsNullOrEmpty(search))
                return defaultExpression;
            if (string.IsNullOrEmpty(defaultExpression))
                return search;
            return "(" + search + "And" + defaultExpression + ")";
        }

        /// <summary>
        /// A page's own order ("Field_DESC,...") before the asked one; the listing id only breaks ties, wherever
        /// the list puts it.
        /// </summary>
        static List<OrderByStruct> Orderings(string customOrderString, List<OrderByStruct> orderBy)
        {
            var orderings = string.IsNullOrEmpty(customOrderString) ? new List<OrderByStruct>() : OrderByStruct.DecodeOrderBy(customOrderString);
            orderings.AddRange(orderBy ?? new List<OrderByStruct>());
            return orderings.Where(o => o.FieldName != "Id").Concat(orderings.Where(o => o.FieldName == "Id")).ToList();
        }

        /// <summary>
        /// One page of the listings of a site for the administration (shown online or not) matching the search;
        /// each row tells whether the user may edit it (canEditCondition) and see it (canViewCondition). With
        /// agentListingsFirst, the ones the user may edit come first.
        /// </summary>
        public static CustomDataSource AdminListSearchResults(List<Criteria> searchCriteria, string defaultExpression, string canEditCondition, string canViewCondition,
            List<OrderByStruct> orderBy, int pageIndex, int pageSize, int siteId, string featuredOrderString, bool agentListingsFirst, int? parentSiteId)
        {
            var found = Rows.Where(l => l.SiteId == null || l.SiteId == siteId || (parentSiteId.HasValue && l.SiteId == parentSiteId.Value))
                .Filter(Join(searchCriteria, defaultExpression)).Sort(Orderings(featuredOrderString, orderBy)).ToList();
            if (agentListingsFirst && !string.IsNullOrEmpty(canEditCondition))
                found = found.Where(l => QueryExtensions.Evaluate(canEditCondition, l, typeof(Listing)))
                    .Concat(found.Where(l => !QueryExtensions.Evaluate(canEditCondition, l, typeof(Listing)))).ToList();
            var page = Page(found, pageIndex, pageSize, siteId);
            foreach (ListingSearchResult row in page)
            {
                row.CanEdit = QueryExtensions.Evaluate(canEditCondition, row.Listing, typeof(Listing), true);
                row.CanView = QueryExtensions.Evaluate(canViewCondition, row.Listing, typeof(Listing), true);
            }
            return page;
        }

        public static CustomDataSource AdminListSearchResults(List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy,
            int pageIndex, int pageSize, int siteId, bool agentListingsFirst, int? parentSiteId)
        {
            return AdminListSearchResults(searchCriteria, defaultExpression, null, null, orderBy, pageIndex, pageSize, siteId, null, agentListingsFirst, parentSiteId);
        }

        /// <summary>
        /// How many of a site's listings match the criteria text; the notification asking is not needed.
        /// </summary>
        public static int CountListingByCriteria(ContactNotification notification, string criteria, int siteId)
        {
            return Search(criteria, null, siteId, null, null).Count;
        }

        /// <summary>
        /// Since when a notification reports: its last mailing, else when its search was saved.
        /// </summary>
        static DateTime Since(ContactNotification notification)
        {
            return (notification == null ? null : notification.LastSent ?? notification.DateSaved) ?? DateTime.MinValue;
        }

        /// <summary>
        /// The first (count) listings of a search for a notification, those matching firstExpression first.
        /// </summary>
        static List<Listing> ForNotification(string criteria, List<OrderByStruct> orderBy, int count, int siteId, string firstExpression, Func<Listing, bool> which)
        {
            return Search(criteria, orderBy, siteId, firstExpression, null).Where(which).Take(count).ToList();
        }

        /// <summary>
        /// The listings of a saved search listed since the notification was last sent (or, with
        /// getUpdatedListings, changed since then).
        /// </summary>
        public static List<Listing> ListForNotification(ContactNotification notification, string criteria, List<OrderByStruct> orderBy, int count, int siteId, string showWebsiteListingsFirst, bool getUpdatedListings)
        {
            DateTime since = Since(notification);
            return ForNotification(criteria, orderBy, count, siteId, showWebsiteListingsFirst,
                l => l.ListingDatesListDateTime > since || (getUpdatedListings && l.ListingLastModifiedDate > since));
        }

        /// <summary>
        /// The listings of a saved search whose price went down since the notification was last sent.
        /// </summary>
        public static List<Listing> ListPriceReductionForNotification(ContactNotification notification, string criteria, List<OrderByStruct> orderBy, int count, int siteId, string showWebsiteListingsFirst)
        {
            DateTime since = Since(notification);
            return ForNotification(criteria, orderBy, count, siteId, showWebsiteListingsFirst,
                l => l.PriceChangedDate > since && l.ListingPricingListPrice < l.ListingPricingOldListPrice);
        }

        /// <summary>
        /// The listings of a saved search with an open house to come.
        /// </summary>
        public static List<Listing> ListOpenHousesForNotification(ContactNotification notification, string criteria, List<OrderByStruct> orderBy, int count, int siteId, string showWebsiteListingsFirst)
        {
            return ForNotification(criteria, orderBy, count, siteId, showWebsiteListingsFirst, l => l.UpcomingOpenHouses.Count > 0);
        }

        /// <summary>
        /// The details of one listing for a site (the row a property website's modules read), or null when the site
        /// may not show it.
        /// </summary>
        public static ListingSearchResult ListDetails(int listingId, int siteId)
        {
            var found = Visible(siteId, null).Where(l => l.Id == listingId).ToList();
            return Page(found, 0, 1, siteId).Cast<ListingSearchResult>().FirstOrDefault();
        }

        /// <summary>
        /// The text of a listing's property website: its own text for the site, else its description.
        /// </summary>
        public static string PropertyWebsiteDescription(int listingId, int siteId)
        {
            var listing = GetByListingId(listingId);
            if (listing == null)
                return null;
            return listing.RemarkText(RemarkType.PropertyWebsite, siteId) ?? listing.RemarkText(RemarkType.ListingDescription, siteId);
        }

        /// <summary>
        /// The price text of a list row: "Call For Price", a range "low - high", or the list price.
        /// </summary>
        public static string ListingPrice(object dataItem)
        {
            if (Utils.GetBoolValue(dataItem, "CallForPrice") || Utils.GetBoolValue(dataItem, "Listing.CallForPrice"))
                return "Call For Price";
            if (Utils.GetBoolValue(dataItem, "ListingPricingHasPriceRange"))
                return string.Format("{0} - {1}", Utils.FormatListingPrice(Utils.GetValue(dataItem, "ListingPricingPriceLow")), Utils.FormatListingPrice(Utils.GetValue(dataItem, "ListingPricingPriceHigh")));
            return Utils.FormatListingPrice(Utils.GetValue(dataItem, "ListingPricingListPrice"));
        }

        #endregion

        #region Feeds

        /// <summary>
        /// The active listings of a site for a feed, newest first.
        /// </summary>
        static List<Listing> FeedListings(string criteria, int siteId)
        {
            return Search(criteria, new[] { new OrderByStruct("ListingDatesListDateTime", OrderDirection.Descending) }, siteId, null, null);
        }

        static string Text(object value)
        {
            return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        string DetailsUrl(string siteUrl, string detailPageUrl)
        {
            return string.Format("{0}/{1}/{2}", (siteUrl ?? "").TrimEnd('/'), detailPageUrl, Uri.EscapeDataString(ListingName ?? ""));
        }

        IEnumerable<string> PictureUrls(string siteUrl)
        {
            return Pictures.Select(m => string.Format("{0}/Media/Image/{1}", (siteUrl ?? "").TrimEnd('/'), m.Id));
        }

        /// <summary>
        /// The address, rooms, price and pictures of a listing as feed elements.
        /// </summary>
        IEnumerable<XElement> Details(Func<string, string> propertyTypeString, string siteUrl)
        {
            yield return new XElement("MlsId", ListingName);
            yield return new XElement("Status", Status.ToString());
            yield return new XElement("Price", Text(ListingPricingListPrice));
            yield return new XElement("PropertyType", propertyTypeString(PropertyTypeName ?? ""));
            yield return new XElement("PropertySubType", propertyTypeString(PropertySubTypeName ?? ""));
            yield return new XElement("Bedrooms", Text(Beds));
            yield return new XElement("Bathrooms", Text(Baths));
            yield return new XElement("StreetAddress", StreetAddress);
            yield return new XElement("City", AddressPart("City"));
            yield return new XElement("State", AddressPart("StateOrProvince"));
            yield return new XElement("Zip", AddressPart("Zip"));
            yield return new XElement("Description", RemarkText(RemarkType.ListingDescription, 0));
            yield return new XElement("Pictures", PictureUrls(siteUrl).Select(u => new XElement("Picture", new XElement("PictureUrl", u))));
        }

        public static List<XElement> RssFeed(string criteria, int siteId, Func<string, string> propertyTypeString, Func<int, string> siteUrl, Func<string, string> roomTypeString)
        {
            string url = siteUrl(siteId);
            return FeedListings(criteria, siteId).Select(l => new XElement("item",
                new XElement("title", string.Format("{0} {1} {2}", Utils.FormatListingPrice(l.ListingPricingListPrice), propertyTypeString(l.PropertySubTypeName ?? ""), l.AddressPart("City")).Trim()),
                new XElement("link", l.DetailsUrl(url, "property")),
                new XElement("guid", l.DetailsUrl(url, "property")),
                new XElement("description", l.RemarkText(RemarkType.ListingDescription, siteId)),
                new XElement("pubDate", (l.ListingDatesListDateTime ?? DateTime.Now).ToString("r")))).ToList();
        }

        public static List<XElement> XpressdocsFeed(string criteria, int siteId, string detailPageUrl, Func<int, string> siteUrl, Func<string, string> propertyTypeString, Func<string, string> roomTypeString)
        {
            string url = siteUrl(siteId);
            return FeedListings(criteria, siteId).Select(l => new XElement("Listing",
                l.Details(propertyTypeString, url), new XElement("DetailsUrl", l.DetailsUrl(url, detailPageUrl)))).ToList();
        }

        public static List<XElement> ZillowFeed(string criteria, int siteId, Func<string, string> propertyTypeString, Func<int, string> siteUrl, Func<string, string> roomTypeString, bool useDisplayAddress, bool useAgentEmailAddress)
        {
            string url = siteUrl(siteId);
            return FeedListings(criteria, siteId).Select(l => new XElement("Listing",
                new XElement("Location", new XElement("StreetAddress", l.StreetAddress), new XElement("City", l.AddressPart("City")),
                    new XElement("State", l.AddressPart("StateOrProvince")), new XElement("Zip", l.AddressPart("Zip")),
                    new XElement("DisplayAddress", useDisplayAddress ? "Yes" : "No")),
                new XElement("ListingDetails", new XElement("Status", l.Status.ToString()), new XElement("Price", Text(l.ListingPricingListPrice)),
                    new XElement("ListingUrl", l.DetailsUrl(url, "property")), new XElement("MlsId", l.ListingName)),
                new XElement("BasicDetails", new XElement("PropertyType", propertyTypeString(l.PropertySubTypeName ?? "")),
                    new XElement("Description", l.RemarkText(RemarkType.ListingDescription, siteId)),
                    new XElement("Bedrooms", Text(l.Beds)), new XElement("Bathrooms", Text(l.Baths))),
                new XElement("Pictures", l.PictureUrls(url).Select(u => new XElement("Picture", new XElement("PictureUrl", u)))))).ToList();
        }

        public static List<XElement> FireIslandFeed(string criteria, int siteId, Func<string, string> propertyTypeString, Func<int, string> siteUrl, Func<string, string> roomTypeString, bool useDisplayAddress, bool useAgentEmailAddress)
        {
            return ZillowFeed(criteria, siteId, propertyTypeString, siteUrl, roomTypeString, useDisplayAddress, useAgentEmailAddress);
        }

        public static List<XElement> TruliaFeed(string criteria, int siteId, Func<string, string> propertyTypeString, Func<int, string> siteUrl, Func<int, string> siteName, Func<string, string> roomTypeString)
        {
            string url = siteUrl(siteId);
            return FeedListings(criteria, siteId).Select(l => new XElement("property",
                new XElement("location", new XElement("street-address", l.StreetAddress), new XElement("city-name", l.AddressPart("City")),
                    new XElement("state-code", l.AddressPart("StateOrProvince")), new XElement("zipcode", l.AddressPart("Zip"))),
                new XElement("details", new XElement("listing-title", l.ListingName), new XElement("price", Text(l.ListingPricingListPrice)),
                    new XElement("property-type", propertyTypeString(l.PropertySubTypeName ?? "")), new XElement("num-bedrooms", Text(l.Beds)),
                    new XElement("num-bathrooms", Text(l.Baths)), new XElement("description", l.RemarkText(RemarkType.ListingDescription, siteId))),
                new XElement("landing-page", new XElement("lp-url", l.DetailsUrl(url, "property"))),
                new XElement("site", new XElement("site-url", url), new XElement("site-name", siteName(siteId))),
                new XElement("pictures", l.PictureUrls(url).Select(u => new XElement("picture", new XElement("picture-url", u)))))).ToList();
        }

        public static List<XElement> StreetEasyFeed(string criteria, int siteId, Func<string, string> propertyTypeString, Func<int, string> siteUrl, Func<int, string> siteName, Func<string, string> roomTypeString)
        {
            string url = siteUrl(siteId);
            return FeedListings(criteria, siteId).Select(l => new XElement("property",
                new XAttribute("type", l.PropertyTypeName == "ForRent" ? "rental" : "sale"), new XAttribute("status", l.Status.ToString().ToLowerInvariant()),
                new XAttribute("id", l.Id), new XAttribute("url", l.DetailsUrl(url, "property")),
                new XElement("location", new XElement("address", l.StreetAddress), new XElement("city", l.AddressPart("City")),
                    new XElement("state", l.AddressPart("StateOrProvince")), new XElement("zipcode", l.AddressPart("Zip"))),
                new XElement("details", new XElement("price", Text(l.ListingPricingListPrice)), new XElement("bedrooms", Text(l.Beds)),
                    new XElement("bathrooms", Text(l.Baths)), new XElement("propertyType", propertyTypeString(l.PropertySubTypeName ?? "")),
                    new XElement("description", l.RemarkText(RemarkType.ListingDescription, siteId))),
                new XElement("media", l.PictureUrls(url).Select(u => new XElement("photo", new XAttribute("url", u)))),
                new XElement("agents", new XElement("agent", new XElement("name", siteName(siteId)))))).ToList();
        }

        public static List<XElement> LuxuryHomesFeed(string criteria, int siteId, Func<string, string> propertyTypeString)
        {
            return FeedListings(criteria, siteId).Select(l => new XElement("property",
                new XElement("mls-id", l.ListingName), new XElement("status", l.Status.ToString()), new XElement("price", Text(l.ListingPricingListPrice)),
                new XElement("property-type", propertyTypeString(l.PropertySubTypeName ?? "")), new XElement("bedrooms", Text(l.Beds)),
                new XElement("bathrooms", Text(l.Baths)), new XElement("address", l.StreetAddress), new XElement("city", l.AddressPart("City")),
                new XElement("state", l.AddressPart("StateOrProvince")), new XElement("zip", l.AddressPart("Zip")),
                new XElement("description", l.RemarkText(RemarkType.ListingDescription, siteId)))).ToList();
        }

        /// <summary>
        /// The listings of the state feed, one row of plain values each (written as CSV).
        /// </summary>
        public static object NYState_ListingsFeed(string criteria, int siteId, Func<string, string> propertyTypeString, Func<int, string> siteUrl, Func<int, string> siteName, Func<string, string> roomTypeString)
        {
            string url = siteUrl(siteId);
            return FeedListings(criteria, siteId).Select(l => new
            {
                ListingId = l.ListingName,
                Status = l.Status.ToString(),
                Price = Text(l.ListingPricingListPrice),
                PropertyType = propertyTypeString(l.PropertySubTypeName ?? ""),
                Bedrooms = Text(l.Beds),
                Bathrooms = Text(l.Baths),
                Address = l.StreetAddress,
                City = l.AddressPart("City"),
                State = l.AddressPart("StateOrProvince"),
                Zip = l.AddressPart("Zip"),
                Url = l.DetailsUrl(url, "property"),
                Office = siteName(siteId)
            }).ToList();
        }

        /// <summary>
        /// The offices of the listings of the state feed, one row each.
        /// </summary>
        public static object NYState_OfficesFeed(string criteria, int siteId, Func<string, string> propertyTypeString, Func<int, string> siteUrl, Func<int, string> siteName, string fallbackUrl)
        {
            return FeedListings(criteria, siteId).Where(l => l.ListingOfficeId.HasValue).Select(l => l.ListingOfficeId.Value).Distinct()
                .Select(Office.GetByOfficeId).Where(o => o != null).Select(o => new
                {
                    OfficeId = o.Id,
                    Name = o.OfficeName,
                    Address = o.DisplayAddress == null ? "" : string.Join(" ", new[] { o.DisplayAddress.StreetNumber, o.DisplayAddress.StreetName }),
                    City = o.DisplayAddress == null ? "" : o.DisplayAddress.City,
                    State = o.DisplayAddress == null ? "" : o.DisplayAddress.StateOrProvince,
                    Zip = o.DisplayAddress == null ? "" : o.DisplayAddress.Zip,
                    Email = o.DisplayEmail == null ? "" : o.DisplayEmail.EmailAddres,
                    Url = siteUrl(siteId),
                    Logo = fallbackUrl
                }).ToList();
        }

        /// <summary>
        /// The agents of the listings of the state feed, one row each.
        /// </summary>
        public static object NYState_AgentsFeed(string criteria, int siteId, Func<string, string> propertyTypeString, Func<int, string> siteUrl, Func<int, string> siteName, Func<string, string> roomTypeString)
        {
            return FeedListings(criteria, siteId)
                .SelectMany(l => (l.ContactablePersons ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                .Select(a => { int id; return int.TryParse(a.Trim(), out id) ? Member.GetByMemberId(id) : null; })
                .Where(m => m != null).GroupBy(m => m.Id).Select(g => g.First()).Select(m => new
                {
                    AgentId = m.Id,
                    FirstName = m.Person == null ? "" : m.Person.FirstName,
                    LastName = m.Person == null ? "" : m.Person.LastName,
                    OfficeId = m.OfficeId,
                    Office = siteName(siteId)
                }).ToList();
        }

        #endregion

        #region Listing editor

        /// <summary>
        /// The stored listing, or a new one (Id 0) that nothing stores unless it is inserted.
        /// </summary>
        public static Listing GetByListingIdNotForPersistence(int id)
        {
            return Factory<calviNoDataContext>.GetEntityOrNewNotForPersistence<Listing, int>(id);
        }

        /// <summary>
        /// Stores a new listing of the site with all it reaches (property, building, rooms, remarks, ...).
        /// </summary>
        public static void Insert(Listing listing, int siteId)
        {
            if (!listing.SiteId.HasValue)
                listing.SiteId = siteId;
            listing.Save(siteId);
            // A listing with no MLS number (the editor writes the "0" it showed before the listing had an id) is
            // numbered by its id.
            if (string.IsNullOrEmpty(listing.ListingName) || listing.ListingName == "0")
            {
                listing.ListingName = listing.Id.ToString();
                listing.Save(siteId);
            }
        }

        /// <summary>
        /// Stores the listing's changes, stamping the time it was last modified. The agents to contact follow the
        /// agents the editor made its participants (listing agent first); a listing with none keeps its own.
        /// </summary>
        public void Save(int siteId)
        {
            ListingLastModifiedDate = DateTime.Now;
            var agents = ListingParticipants.Where(p => p.MemberId.HasValue).OrderBy(p => p.ParticipantRole).Select(p => p.MemberId.Value.ToString()).Distinct().ToList();
            if (agents.Count > 0)
                ContactablePersons = string.Join(",", agents);
            Save();
        }

        /// <summary>
        /// The participant in that role, or a new empty one (Id 0) when there is none.
        /// </summary>
        public Participant GetParticipantByRole(ParticipantRole role)
        {
            return ListingParticipants.FirstOrDefault(p => p.ParticipantRole == role) ?? new Participant { ParticipantRole = role };
        }

        public EnhancedListing GetEnhancedListing(int siteId)
        {
            return EnhancedListing.GetEnhancedListingBySiteId(this, siteId);
        }

        /// <summary>
        /// A page of the print-flyer list: the search of the public lists, with the agent's or the website's
        /// first listings first and the address shown as the site's settings say.
        /// </summary>
        public static CustomDataSource AdministrationFlyerListDetails(List<Criteria> searchCriteria, string defaultExpression, List<OrderByStruct> orderBy,
            int pageIndex, int pageSize, int siteId, string firstListingsExpression, string brsListingsExpression, bool showAddressForListings,
            bool showAddressForBRSListings, string openHouseExpression, string customOrderString, int customAgentPoc, int? parentSiteId)
        {
            return ListSearchResults(searchCriteria, defaultExpression, orderBy, pageIndex, pageSize, siteId, firstListingsExpression, null,
                showAddressForListings, showAddressForBRSListings, brsListingsExpression, customOrderString, parentSiteId);
        }

        /// <summary>
        /// The listing's MLS number (its name), or its id when it has none.
        /// </summary>
        public static string FindListingName(int listingId)
        {
            var listing = GetByListingId(listingId);
            if (listing == null)
                return null;
            return string.IsNullOrEmpty(listing.ListingName) || listing.ListingName == "0" ? listing.Id.ToString() : listing.ListingName;
        }

        /// <summary>
        /// Whether the listing meets the edit rule of the site and the user (a criteria text).
        /// </summary>
        public static bool CanEditListing(int listingId, string canEditCondition, int siteId)
        {
            var listing = GetByListingId(listingId);
            return listing != null && ListingExtenssions.EvaluateListing<Listing>(canEditCondition, listing, false, siteId);
        }

        /// <summary>
        /// Gives a listing of the site a new status; false when there is no such listing.
        /// </summary>
        public static bool ChangeStatus(int siteId, int listingId, ListingStatus status)
        {
            var listing = GetByListingId(listingId);
            if (listing == null || (listing.SiteId.HasValue && listing.SiteId != siteId))
                return false;
            if (listing.Status != status)
                listing.ListingDatesStatusChangeDateTime = DateTime.Now;
            listing.Status = status;
            listing.Save(siteId);
            return true;
        }

        /// <summary>
        /// Deletes a listing; 1 when it was deleted, 0 when there was none.
        /// </summary>
        public static int DeleteListing(int listingId)
        {
            var listing = GetByListingId(listingId);
            if (listing == null)
                return 0;
            listing.Delete();
            return 1;
        }

        /// <summary>
        /// Removes a picture (the listing medium and its medium) from the listing; false when the listing has
        /// no such medium.
        /// </summary>
        public bool RemovePicture(long listingMediaId)
        {
            var listingMedia = ListingMedias.FirstOrDefault(lm => lm.Id == listingMediaId);
            if (listingMedia == null)
                return false;
            ListingMedias.Remove(listingMedia);
            Factory<calviNoDataContext>.Remove(listingMedia);
            Factory<calviNoDataContext>.Remove(listingMedia.Media);
            Factory<calviNoDataContext>.SubmitChanges();
            return true;
        }

        /// <summary>
        /// Shows a picture of the listing online or hides it; false when the listing has no such medium.
        /// </summary>
        public bool ChangePictureVisibilty(long listingMediaId, bool showOnline)
        {
            var listingMedia = ListingMedias.FirstOrDefault(lm => lm.Id == listingMediaId);
            if (listingMedia == null)
                return false;
            listingMedia.ShowOnline = showOnline;
            Factory<calviNoDataContext>.SubmitChanges();
            return true;
        }

        #endregion
    }
}
