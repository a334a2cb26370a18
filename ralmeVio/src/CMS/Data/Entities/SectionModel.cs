using System.Collections.Generic;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// What PageBase needs of a section to load it: the control to load (ModulePath), the placeholder it goes in,
    /// its settings, title and HTML.
    /// </summary>
    public class SectionModel
    {
        public int Id { get; set; }

        public int PageId { get; set; }

        public string ContentPlaceHolderId { get; set; }

        public string ModulePath { get; set; }

        public int Position { get; set; }

        public string Title { get; set; }

        public bool ShowTitle { get; set; }

        public StaticHtml SectionHtml { get; set; }

        public List<SettingModel> SectionSettings { get; set; }

        /// <summary>
        /// The list templates of a kind that the site has for its design version.
        /// </summary>
        public List<ListTemplate> ListTemplates(ListTemplateType templateType, int siteId, SiteVersion siteVersion)
        {
            return Factory<DataCMSDataContext>.GetEntities<ListTemplate>(t => t.TemplateType == templateType && t.SiteId == siteId && t.SiteVersion == siteVersion);
        }
    }
}
