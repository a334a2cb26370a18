/*
 * Maps the MenuItem table. Each entry belongs to one menu by MenuId, points at a site page through
 * PageId (loaded via Page), and carries a title, an optional Weight and an ExternalLink string.
 */
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// An entry of a menu: a page of the site or an outside link.
    /// </summary>
    [Table(Name = "MenuItem")]
    public partial class MenuItem : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<Page> _Page;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int MenuId { get; set; }

        [Column]
        public int PageId { get; set; }

        [Column]
        public string Title { get; set; }

        /// <summary>
        /// Nullable, so an item may carry no weight at all.
        /// </summary>
        [Column]
        public int? Weight { get; set; }

        [Column]
        public string ExternalLink { get; set; }

        [Association(Storage = "_Page", ThisKey = "PageId", OtherKey = "Id", IsForeignKey = true)]
        public Page Page
        {
            get { return _Page.Entity; }
            // Assigning a page writes its Id to PageId. Assigning null leaves PageId unchanged.
            set { _Page.Entity = value; if (value != null) PageId = value.Id; }
        }

        /// <summary>
        /// Returns the items of one menu, filtered on MenuId, with no ordering applied here.
        /// </summary>
        public static List<MenuItem> List(int menuId)
        {
            return Factory<DataCMSDataContext>.GetEntities<MenuItem>(i => i.MenuId == menuId);
        }
    }
}
