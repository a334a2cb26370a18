namespace ralmeVio.Data
{
    /// <summary>
    /// The state of a listing on the market; the number is what media strings and criteria carry.
    /// </summary>
    public enum ListingStatus
    {
        Active = 0,
        UnderContract = 1,
        Sold = 2,
        Rented = 3,
        Withdrawn = 4,
        Pending = 5,
        Closed = 6,
        Draft = 7,
        ForRent = 8,
        PreMarket = 9,
        Commercial = 10,
        Received = 11,
        ActiveListing = 12,
        SoldListing = 13,
        All = 14
    }
}
