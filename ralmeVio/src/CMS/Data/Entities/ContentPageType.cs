namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// What a page's content is (Page.ContentPageType): the generator sets it on the pages it makes and turns
    /// results, content and details pages into placeholders when it exports a site as a scaffold.
    /// </summary>
    public enum ContentPageType
    {
        Content,
        Home,
        Listings,
        ListingsIndex,
        Local,
        PropertyDetails,
        Registration,
        Results,
        Simple,
        SimpleTextPage,
        TextPage
    }
}
