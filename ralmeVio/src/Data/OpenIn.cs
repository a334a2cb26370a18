namespace ralmeVio.Data
{
    /// <summary>
    /// Where a link item opens: in the same window (the links slideshow's "_self") or in a new one (Blank, "_blank").
    /// </summary>
    public enum OpenIn
    {
        Self,
        Blank
    }
}
