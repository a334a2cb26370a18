namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// What a text of a listing is for.
    /// </summary>
    public enum RemarkType
    {
        ListingDescription = 0,
        Description = 1,
        EnhancedDescription = 2,
        TitleTag = 3,
        AdvertisingTag = 4,
        AdvertisingData = 5,
        PropertyWebsite = 6,
        PrivateAddress = 7
    }
}
