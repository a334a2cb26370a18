/*
 * Maps the Menu table: a named menu that belongs to one page group through PageGroupId, with its
 * MenuItem rows joined by MenuId.
 */
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A menu of a page group and its items.
    /// </summary>
    [Table(Name = "Menu")]
    public partial class Menu : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntitySet<MenuItem> _MenuItems = new EntitySet<MenuItem>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PageGroupId { get; set; }

        [Column]
        public string Name { get; set; }

        [Association(Storage = "_MenuItems", ThisKey = "Id", OtherKey = "MenuId")]
        public EntitySet<MenuItem> MenuItems
        {
            get { return _MenuItems; }
            // Assign refills the tracked set instead of swapping the instance, so the association
            // keeps working after a new set is assigned.
            set { _MenuItems.Assign(value); }
        }

        public static List<Menu> ListByPageGroup(int pageGroupId)
        {
            // Filters on PageGroupId only; the site follows from the group.
            return Factory<DataCMSDataContext>.GetEntities<Menu>(m => m.PageGroupId == pageGroupId);
        }
    }
}
