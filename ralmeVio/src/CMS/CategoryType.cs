namespace ralmeVio.CMS
{
    /// <summary>
    /// The kind of a folder of stored files (ResourceCategory.CategoryType).
    /// </summary>
    public enum CategoryType
    {
        Generic,
        Image,
        Listings,
        System
    }
}
