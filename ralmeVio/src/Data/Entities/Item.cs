/*
 * Maps one row of the Item table to a link that belongs to a category and has attached documents,
 * using LINQ to SQL associations backed by private EntityRef and EntitySet storage. The slide-show
 * finder narrows the table by site and picture before the criteria text and ordering are applied.
 * GetItemByID loads a single row, and SaveOrUpdate stores changes through Save.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Created up front so ItemDocuments never returns null, even on a new item that was never
        /// loaded.
        /// </summary>
        private EntitySet<ItemDocument> _ItemDocuments = new EntitySet<ItemDocument>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string Description { get; set; }

        /// <summary>
        /// The address the link goes to.
        /// </summary>
        [Column]
        public string Link { get; set; }

        /// <summary>
        /// The file id of the link's picture.
        /// </summary>
        [Column]
        public int? Picture { get; set; }

        [Column]
        public bool ShowLink { get; set; }

        [Column]
        public int CategoryID { get; set; }

        [Column]
        public int? SiteID { get; set; }

        [Column]
        public int Weight { get; set; }

        [Column]
        public OpenIn OpenIn { get; set; }

        [Association(Storage = "_Category", ThisKey = "CategoryID", OtherKey = "Id", IsForeignKey = true)]
        public Category Category
        {
            get { return _Category.Entity; }
            // Setting a non-null category copies its Id into CategoryID, so the key column and the
            // reference agree before saving.
            set { _Category.Entity = value; if (value != null) CategoryID = value.Id; }
        }

        [Association(Storage = "_ItemDocuments", ThisKey = "Id", OtherKey = "ItemID")]
        public EntitySet<ItemDocument> ItemDocuments
        {
            get { return _ItemDocuments; }
            // Assign replaces the contents in place, so LINQ to SQL keeps tracking the same
            // EntitySet instance.
            set { _ItemDocuments.Assign(value); }
        }

        /// <summary>
        /// The first (maxItems) links of a site matching the criteria text, in order, for a slide show; with
        /// includeItemsWithNoPhotos unset, only links with a picture.
        /// </summary>
        public static CustomDataSource GetItemsSlideShow(string expression, List<OrderByStruct> orderBy, int siteId, int maxItems, bool includeItemsWithNoPhotos)
        {
            // A null SiteID marks a link shared by every site, so those rows join the site's own
            // ones; for example, siteId 3 takes SiteID null and 3 but not 4.
            var items = Factory<calviNoDataContext>.GetTable<Item>()
                .Where(i => (i.SiteID == null || i.SiteID == siteId) && (includeItemsWithNoPhotos || i.Picture != null));
            // Page index 0 with page size maxItems keeps only the first page of the rows that
            // match the criteria.
            return items.Page(expression, orderBy, 0, maxItems);
        }

        public static Item GetItemByID(int id)
        {
            // Returns null when no row has that id.
            return Factory<calviNoDataContext>.GetTable<Item>().FirstOrDefault(i => i.Id == id);
        }

        [Column] public string Street { get; set; }
        [Column] public string Town { get; set; }
        [Column] public string State { get; set; }
        [Column] public string Zip { get; set; }
        [Column] public string Phone { get; set; }
        [Column] public string Fax { get; set; }
        [Column] public string Cell { get; set; }
        [Column] public string Email { get; set; }
        [Column] public bool Feature { get; set; }
        [Column] public DateTime? Date { get; set; }

        /// <summary>
        /// Delegates to Save with no further steps.
        /// </summary>
        public void SaveOrUpdate()
        {
            Save();
        }
    }
}
