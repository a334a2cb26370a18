namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// What the text of a keyword search is taken for. A town is named City, Neighborhood or Location by the
    /// different search forms.
    /// </summary>
    public enum SearchType
    {
        Address = 0,
        City = 1,
        Neighborhood = City,
        Location = City,
        ListingName = 2,
        Zip = 3
    }
}
