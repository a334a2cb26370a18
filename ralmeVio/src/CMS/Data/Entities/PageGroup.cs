/*
 * Maps the PageGroup table: a named group of one site's pages, flagged by DisplayedOnPages, with
 * its Menu rows joined by PageGroupId. Groups are read per site.
 */
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A named group of a site's pages (a menu's section of the site) and the menus it shows.
    /// </summary>
    [Table(Name = "PageGroup")]
    public partial class PageGroup : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntitySet<Menu> _Menus = new EntitySet<Menu>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public bool DisplayedOnPages { get; set; }

        [Association(Storage = "_Menus", ThisKey = "Id", OtherKey = "PageGroupId")]
        public EntitySet<Menu> Menus
        {
            get { return _Menus; }
            // Assign refills the tracked set in place rather than replacing it.
            set { _Menus.Assign(value); }
        }

        public static List<PageGroup> GetBySiteId(int siteId)
        {
            // Filters on SiteId only, with no ordering.
            return Factory<DataCMSDataContext>.GetEntities<PageGroup>(g => g.SiteId == siteId);
        }

        public static List<PageGroup> GetBySiteIdNoCache(int siteId)
        {
            // Runs the same query as GetBySiteId, so both return the same rows.
            return GetBySiteId(siteId);
        }
    }
}
