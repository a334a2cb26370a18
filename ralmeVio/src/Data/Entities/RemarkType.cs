namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// What a text of a listing is for. The listing editor saves the description, the advertising text and the
    /// property website's text under one name and reads them back under the other, so each pair is one value.
    /// </summary>
    public enum RemarkType
    {
        ListingDescription = 0,
        Description = ListingDescription,
        EnhancedDescription = 2,
        TitleTag = 3,
        AdvertisingTag = 4,
        AdvertisingData = AdvertisingTag,
        PropertyWebsite = 6,
        PrivateAddress = PropertyWebsite
    }
}
