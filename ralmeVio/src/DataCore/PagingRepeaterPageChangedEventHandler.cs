namespace ralmeVio.DataCore
{
    /// <summary>
    /// Handles a MultiTemplateRepeater's change of page (its CurrentPageIndex is already the new page).
    /// </summary>
    public delegate void PagingRepeaterPageChangedEventHandler(object sender, ralmeVio.Components.PagingRepeaterPageChangedEventArgs e);
}
