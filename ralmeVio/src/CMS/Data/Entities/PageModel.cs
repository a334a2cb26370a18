using System.Collections.Generic;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// What PageBase needs of the requested page: its alias, type, title, theme, master page and sections.
    /// </summary>
    public class PageModel
    {
        public int Id { get; set; }

        public string PageAlias { get; set; }

        public PageType PageType { get; set; }

        public string Title { get; set; }

        public string Theme { get; set; }

        public string MasterPageFile { get; set; }

        public List<SectionModel> Sections { get; set; }
    }
}
