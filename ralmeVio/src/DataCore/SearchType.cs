namespace ralmeVio.DataCore
{
    /// <summary>
    /// The kinds of keyword of ralmeVio.Data.Entities.SearchType (what Listing.GetKeywordSearchType answers), under
    /// the name the multiple-town search uses for them.
    /// </summary>
    public static class SearchType
    {
        public const ralmeVio.Data.Entities.SearchType Location = ralmeVio.Data.Entities.SearchType.Location;
    }
}
