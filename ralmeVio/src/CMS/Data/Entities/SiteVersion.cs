namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// The generation of a site's design, named by its "SiteVersion" setting (an empty setting means V1,
    /// which the administration names Version1).
    /// </summary>
    public enum SiteVersion
    {
        V1 = 1,
        V2 = 2,
        V25 = 25,
        Version1 = V1
    }
}
