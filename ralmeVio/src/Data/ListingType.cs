namespace ralmeVio.Data
{
    /// <summary>
    /// Where a listing comes from as an offer: an open listing of the agency or a sister MLS listing.
    /// </summary>
    public enum ListingType
    {
        OpenListing = 0,
        MLSSister = 1
    }
}
