namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Where an imported contact came from (Contact.UploadSource; 0 is a contact the site created).
    /// </summary>
    public enum ContactUploadSource
    {
        ExcelFile = 1
    }
}
