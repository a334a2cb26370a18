using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A category of links (useful links, guides), in a tree: a category has child categories and items.
    /// </summary>
    [Table(Name = "Category")]
    public partial class Category : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Category> _Parent;
        private EntitySet<Category> _Childs = new EntitySet<Category>();
        private EntitySet<Item> _Items = new EntitySet<Item>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public int? ParentCategoryID { get; set; }

        [Column]
        public int? SiteID { get; set; }

        [Column]
        public int Weight { get; set; }

        [Column]
        public bool? IsAdminPageCategory { get; set; }

        [Association(Storage = "_Parent", ThisKey = "ParentCategoryID", OtherKey = "Id", IsForeignKey = true)]
        public Category Parent
        {
            get { return _Parent.Entity; }
            set { _Parent.Entity = value; ParentCategoryID = value == null ? (int?)null : value.Id; }
        }

        [Association(Storage = "_Childs", ThisKey = "Id", OtherKey = "ParentCategoryID")]
        public EntitySet<Category> Childs
        {
            get { return _Childs; }
            set { _Childs.Assign(value); }
        }

        [Association(Storage = "_Items", ThisKey = "Id", OtherKey = "CategoryID")]
        public EntitySet<Item> Items
        {
            get { return _Items; }
            set { _Items.Assign(value); }
        }

        public static Category GetCategoriesByID(int id)
        {
            return Factory<calviNoDataContext>.GetTable<Category>().FirstOrDefault(c => c.Id == id);
        }

        /// <summary>
        /// One page of the child categories of a category for a site (by weight), filtered by the criteria text.
        /// </summary>
        public static CustomDataSource GetCategories(int siteId, int parentCategoryId, string criteria, int startIndex, int count)
        {
            return Factory<calviNoDataContext>.GetTable<Category>()
                .Where(c => c.ParentCategoryID == parentCategoryId && (c.SiteID == null || c.SiteID == siteId))
                .Page(criteria, new[] { new OrderByStruct("Weight", OrderDirection.Ascending) }, startIndex, count);
        }

        public static List<Category> List()
        {
            return Factory<calviNoDataContext>.GetTable<Category>().ToList();
        }

        public static List<Category> GetCategories()
        {
            return List();
        }

        /// <summary>
        /// The categories at the top (no parent): the category types.
        /// </summary>
        public static List<Category> GetMainList()
        {
            return Factory<calviNoDataContext>.GetEntities<Category>(c => c.ParentCategoryID == null);
        }

        /// <summary>
        /// Stores the category of that id (0: a new one) under parentCategoryId, and gives its id; rootCategoryId
        /// (the category type it is made for) is not stored.
        /// </summary>
        public static int SaveChanges(int parentCategoryId, string name, int weight, int id, int siteId, int rootCategoryId)
        {
            var category = Factory<calviNoDataContext>.GetEntityOrNewNotForPersistence<Category, int>(id);
            category.ParentCategoryID = parentCategoryId;
            category.Name = name;
            category.Weight = weight;
            category.SiteID = siteId;
            category.Save();
            return category.Id;
        }

        public void SaveOrUpdate()
        {
            Save();
        }
    }
}
