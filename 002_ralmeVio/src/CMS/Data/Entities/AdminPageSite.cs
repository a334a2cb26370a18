using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// The administration pages every site gets: those of site 0, copied to a new site with their sections and
    /// settings.
    /// </summary>
    public static class AdminPageSite
    {
        /// <summary>
        /// Gives the site a copy of each site-0 administration page whose alias it does not have yet.
        /// </summary>
        public static void Create_AdminSitePages_ForSiteId(int siteId)
        {
            var aliases = AdminPage.ListBySite(siteId).Select(p => p.PageAlias).ToList();
            foreach (var template in AdminPage.ListBySite(0).Where(p => !aliases.Contains(p.PageAlias)))
            {
                var page = new AdminPage { SiteId = siteId, PageAlias = template.PageAlias, Title = template.Title, ShortDescription = template.ShortDescription, TemplateId = template.TemplateId, PageVersion = template.PageVersion, Position = template.Position, ParentPageId = template.ParentPageId };
                foreach (var section in template.AdminSections)
                {
                    var copy = new AdminSection { AdminPage = page, ModuleTypeId = section.ModuleTypeId, PlaceHolderId = section.PlaceHolderId, Position = section.Position, Title = section.Title, ShowTitle = section.ShowTitle };
                    foreach (var setting in section.AdminSettings)
                        new AdminSetting { AdminSection = copy, SiteId = setting.SiteId, Key = setting.Key, Value = setting.Value, LoadFromSettings = setting.LoadFromSettings };
                }
                Factory<DataCMSDataContext>.Insert(page);
            }
            Factory<DataCMSDataContext>.SubmitChanges();
        }
    }
}
