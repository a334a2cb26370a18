using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A link of a category, for a site, with its picture and attached documents.
    /// </summary>
    [Table(Name = "Item")]
    public partial class Item : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Category> _Category;
        private EntitySet<ItemDocument> _ItemDocuments = new EntitySet<ItemDocument>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string Picture { get; set; }

        [Column]
        public bool? ShowLink { get; set; }

        [Column]
        public int CategoryID { get; set; }

        [Column]
        public int? SiteID { get; set; }

        [Column]
        public int Weight { get; set; }

        [Association(Storage = "_Category", ThisKey = "CategoryID", OtherKey = "Id", IsForeignKey = true)]
        public Category Category
        {
            get { return _Category.Entity; }
            set { _Category.Entity = value; if (value != null) CategoryID = value.Id; }
        }

        [Association(Storage = "_ItemDocuments", ThisKey = "Id", OtherKey = "ItemID")]
        public EntitySet<ItemDocument> ItemDocuments
        {
            get { return _ItemDocuments; }
            set { _ItemDocuments.Assign(value); }
        }

        public static Item GetItemByID(int id)
        {
            return Factory<calviNoDataContext>.GetTable<Item>().FirstOrDefault(i => i.Id == id);
        }
    }
}
