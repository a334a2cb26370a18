namespace ralmeVio.CMS
{
    /// <summary>
    /// The kind of list a section shows (IListTemplate.TemplateType); PageBase loads the section's list templates of
    /// that kind.
    /// </summary>
    public enum ListTemplateType
    {
        FeaturedListingList = 1,
        FeaturedListings = 2,
        NewToMarketListings = 3
    }
}
