namespace ralmeVio.CMS
{
    /// <summary>
    /// The kind of stored file a file handler serves (GetDoc, GetFile, GetImageGif, GetImageJpeg, GetVideoWmv).
    /// </summary>
    public enum ContentType
    {
        Document = 1,
        File = 2,
        Gif = 3,
        Jpeg = 4,
        Video = 5
    }
}
