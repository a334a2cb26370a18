namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// Module types the generator adds to pages by number (the ModuleType row's id).
    /// </summary>
    public enum ModuleTypeEnum
    {
        FeaturedListings = 1001
    }
}
