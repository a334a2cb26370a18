/*
 * Maps ResourceCategory rows into a folder tree for a site. RootFolderId points at the parent row,
 * and the Subfolders set, keyed the other way on the same column, lists the rows that point here.
 * SelResourceCategoryByType finds a site's top-level folder of one CategoryType by requiring a
 * null RootFolderId.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A folder of a site's stored files: a root folder of a kind (CategoryType) holds subfolders (one per agent, per
    /// listing).
    /// </summary>
    [Table(Name = "ResourceCategory")]
    public partial class ResourceCategory : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<ResourceCategory> _RootFolder;
        private EntitySet<ResourceCategory> _Subfolders = new EntitySet<ResourceCategory>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public int? RootFolderId { get; set; }

        [Column]
        public string CategoryName { get; set; }

        [Column]
        public CategoryType CategoryType { get; set; }

        [Column]
        public bool IsLocked { get; set; }

        [Column]
        public int CreatedById { get; set; }

        [Association(Storage = "_RootFolder", ThisKey = "RootFolderId", OtherKey = "Id", IsForeignKey = true)]
        public ResourceCategory RootFolder
        {
            get { return _RootFolder.Entity; }
            // Unlike the other association setters, this one also handles null: assigning null
            // clears RootFolderId and makes the folder a top-level one.
            set { _RootFolder.Entity = value; RootFolderId = value == null ? (int?)null : value.Id; }
        }

        [Association(Storage = "_Subfolders", ThisKey = "Id", OtherKey = "RootFolderId")]
        public EntitySet<ResourceCategory> Subfolders
        {
            get { return _Subfolders; }
            set { _Subfolders.Assign(value); }
        }

        /// <summary>
        /// The site's root folder of that kind, or null.
        /// </summary>
        public static ResourceCategory SelResourceCategoryByType(CategoryType type, int siteId)
        {
            // There is no ordering, so if a site has two top-level folders of one type, which of
            // them comes back is not fixed.
            return Factory<DataCMSDataContext>.GetTable<ResourceCategory>().FirstOrDefault(c => c.CategoryType == type && c.SiteId == siteId && c.RootFolderId == null);
        }
    }
}
