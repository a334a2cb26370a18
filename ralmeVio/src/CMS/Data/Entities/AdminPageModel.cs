namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// What AdministrationPageBase needs of the requested administration page: its title, layout and version.
    /// </summary>
    public class AdminPageModel
    {
        public int PageId { get; set; }

        public int TemplateId { get; set; }

        public string Title { get; set; }

        public PageVersion PageVersion { get; set; }

        public AdminTemplate PageTemplate { get; set; }
    }
}
