namespace ralmeVio.CMS
{
    /// <summary>
    /// The version of an administration page's layout (AdminPageModel.PageVersion).
    /// </summary>
    public enum PageVersion
    {
        Version1 = 1,
        Version2 = 2,
        V3 = 3
    }
}
