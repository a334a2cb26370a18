namespace ralmeVio.Data
{
    /// <summary>
    /// Where a media item comes from.
    /// </summary>
    public enum MediaSource
    {
        Upload = 0,
        Url = 1,
        EmbededCode = 2,
        Internal = 3,
        LinkedIn = 4
    }
}
