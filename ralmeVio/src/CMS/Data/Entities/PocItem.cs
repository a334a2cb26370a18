using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A point of contact of a site's POC rules: the person shown for the listings its Expression finds (by
    /// Weight; an exclusive one is the only contact).
    /// </summary>
    [Table(Name = "PocItem")]
    public partial class PocItem : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Poc> _POC;
        private EntityRef<ContactablePerson> _ContactablePerson;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PocId { get; set; }

        [Column]
        public int? ContactablePersonId { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string Title { get; set; }

        [Column]
        public string Expression { get; set; }

        [Column]
        public string OverwriteExpression { get; set; }

        [Column]
        public int? Weight { get; set; }

        [Column]
        public bool? IsExclusive { get; set; }

        [Column]
        public bool IsMember { get; set; }

        [Column]
        public string Website { get; set; }

        [Association(Storage = "_POC", ThisKey = "PocId", OtherKey = "Id", IsForeignKey = true)]
        public Poc POC
        {
            get { return _POC.Entity; }
            set { _POC.Entity = value; if (value != null) PocId = value.Id; }
        }

        [Association(Storage = "_ContactablePerson", ThisKey = "ContactablePersonId", OtherKey = "Id", IsForeignKey = true)]
        public ContactablePerson ContactablePerson
        {
            get { return _ContactablePerson.Entity; }
            set { _ContactablePerson.Entity = value; if (value != null) ContactablePersonId = value.Id; }
        }

        /// <summary>
        /// The site's items in the given order (none: as stored).
        /// </summary>
        public static IQueryable<PocItem> QueryableForSiteId(int siteId, List<OrderByStruct> orderBy)
        {
            var items = Factory<calviNoDataContext>.GetTable<PocItem>().Where(i => i.POC != null && i.POC.SiteId == siteId);
            return (orderBy == null ? items : items.Sort(orderBy)).AsQueryable();
        }

        /// <summary>
        /// The site's items by weight; DataSource is a List&lt;PocItem&gt;.
        /// </summary>
        public static CustomDataSource List(int siteId)
        {
            var items = QueryableForSiteId(siteId, new List<OrderByStruct> { new OrderByStruct("Weight", OrderDirection.Ascending) }).ToList();
            return new CustomDataSource(items, items.Count);
        }
    }
}
