namespace ralmeVio.DataCore
{
    /// <summary>
    /// What the text typed in a keyword search names, as Listing.GetKeywordSearchType tells it.
    /// </summary>
    public enum SearchType
    {
        Location,
        Neighborhood,
        ListingName,
        Zip
    }
}
