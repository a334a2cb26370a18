using System.Linq;
using ralmeVio.CMS.Data.Entities;

namespace ralmeVio.Web
{
    public partial class PageBase
    {
        /// <summary>
        /// Builds the requested page into the master page: its title (which the first module that sets PageTitle
        /// replaces), its page stylesheet, every section's module in its placeholder in section order (a section
        /// whose placeholder the master lacks is skipped), then the buyers box.
        /// </summary>
        private void LoadPage(PageModel page)
        {
            Title = page.Title;
            LoadCss(page.Id);
            foreach (var section in page.Sections.OrderBy(s => s.Position))
                LoadSection(section);
            LoadBuyersBox();
        }
    }
}
