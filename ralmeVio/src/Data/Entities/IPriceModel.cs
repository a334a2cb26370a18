namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// What the price of a listing row is shown from.
    /// </summary>
    public interface IPriceModel
    {
        bool CallForPrice { get; }
        Listing Listing { get; }
        bool? ListingPricingHasPriceRange { get; }
        decimal? ListingPricingListPrice { get; }
        decimal? ListingPricingPriceLow { get; }
        decimal? ListingPricingPriceHigh { get; }
    }
}
