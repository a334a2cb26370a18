namespace ralmeVio.CMS
{
    /// <summary>
    /// The kind of content page the site generator creates. The generator lists its pages as HtmlPage and Forms
    /// and creates the ones chosen as HTMLWithoutForm and HTMLWithForm, so each pair names one kind.
    /// </summary>
    public enum PageCategory
    {
        HtmlPage,
        Forms,
        HTMLWithForm = Forms,
        HTMLWithoutForm = HtmlPage
    }
}
