using System.Collections.Generic;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// The administration pages every site gets: those of site 0, copied to a new site with their sections, their
    /// settings and their sections' events.
    /// </summary>
    public static class AdminPageSite
    {
        /// <summary>
        /// Gives the site a copy of each site-0 administration page whose alias it does not have yet.
        /// </summary>
        public static void Create_AdminSitePages_ForSiteId(int siteId)
        {
            var aliases = AdminPage.ListBySite(siteId).Select(p => p.PageAlias).ToList();
            var copies = new Dictionary<AdminSection, AdminSection>();
            foreach (var template in AdminPage.ListBySite(0).Where(p => !aliases.Contains(p.PageAlias)))
            {
                var page = new AdminPage { SiteId = siteId, PageAlias = template.PageAlias, Title = template.Title, ShortDescription = template.ShortDescription, TemplateId = template.TemplateId, PageVersion = template.PageVersion, Position = template.Position, ParentPageId = template.ParentPageId };
                foreach (var section in template.AdminSections)
                {
                    var copy = new AdminSection { AdminPage = page, ModuleTypeId = section.ModuleTypeId, PlaceHolderId = section.PlaceHolderId, Position = section.Position, Title = section.Title, ShowTitle = section.ShowTitle };
                    copies[section] = copy;
                    foreach (var setting in section.AdminSettings)
                        new AdminSetting { AdminSection = copy, SiteId = setting.SiteId, Key = setting.Key, Value = setting.Value, LoadFromSettings = setting.LoadFromSettings };
                }
                Factory<DataCMSDataContext>.Insert(page);
            }
            Factory<DataCMSDataContext>.SubmitChanges();
            // A search names the section of its results: the copy's search names the copy of that section.
            foreach (var copy in copies)
                foreach (var e in AdminSectionEvent.ListBySection(copy.Key.Id))
                    Factory<DataCMSDataContext>.Insert(new AdminSectionEvent { SectionId = copy.Value.Id, EventName = e.EventName, DelegateName = e.DelegateName, DelegateType = e.DelegateType, ArgumentTypes = e.ArgumentTypes,
                        SearchResultsSectionId = e.SearchResultsSectionId == null ? null : copies.Where(c => c.Key.Id == e.SearchResultsSectionId).Select(c => (int?)c.Value.Id).FirstOrDefault() });
            Factory<DataCMSDataContext>.SubmitChanges();
        }
    }
}
