namespace ralmeVio.Data
{
    /// <summary>
    /// The listing feeds a site publishes. The feed handlers and the editor name three of them another way than
    /// the feed builder does (Zillow, Firelsland, LuxuryHomesXML): those names are the same feeds.
    /// </summary>
    public enum FeedType
    {
        ZillowFeed = 0,
        Zillow = ZillowFeed,
        FireIslandFeed = 2,
        Firelsland = FireIslandFeed,
        LuxuryHomes = 4,
        LuxuryHomesXML = LuxuryHomes,
        Trulia = 6,
        NYState = 7,
        Rss = 8,
        StreetEasy = 9,
        Xpressdocs = 10
    }
}
