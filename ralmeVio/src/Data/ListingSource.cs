namespace ralmeVio.Data
{
    /// <summary>
    /// How a listing came into the store; the criteria "ListingSource@Equal@1" selects manually added ones.
    /// </summary>
    public enum ListingSource
    {
        RETS = 0,
        MyListings = 1,
        Local = 2,
        CsvUpload = 3,
        Building_CsvUpload = 4
    }
}
