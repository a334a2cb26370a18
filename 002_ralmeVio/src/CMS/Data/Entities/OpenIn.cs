namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// Where a link item opens (Item.OpenIn): Blank is a new window.
    /// </summary>
    public enum OpenIn
    {
        Blank
    }
}
