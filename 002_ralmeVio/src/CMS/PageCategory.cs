namespace ralmeVio.CMS
{
    /// <summary>
    /// The kind of content page the site generator creates.
    /// </summary>
    public enum PageCategory
    {
        HtmlPage,
        Forms,
        HTMLWithForm,
        HTMLWithoutForm
    }
}
