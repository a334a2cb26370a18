namespace ralmeVio.Data
{
    /// <summary>
    /// The listing feeds a site publishes.
    /// </summary>
    public enum FeedType
    {
        ZillowFeed = 0,
        Zillow = 1,
        FireIslandFeed = 2,
        Firelsland = 3,
        LuxuryHomes = 4,
        LuxuryHomesXML = 5,
        Trulia = 6,
        NYState = 7,
        Rss = 8,
        StreetEasy = 9,
        Xpressdocs = 10
    }
}
