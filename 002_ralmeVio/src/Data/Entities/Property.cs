using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The property a listing offers: its type, rooms and place.
    /// </summary>
    [Table(Name = "Property")]
    public partial class Property : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<PropertyType> _PropertyType;
        private EntityRef<PropertySubType> _PropertySubType;
        private EntityRef<Community> _Community;
        private EntityRef<Address> _Address;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int? PropertyTypeId { get; set; }

        [Column]
        public int? PropertySubTypeId { get; set; }

        /// <summary>
        /// The Aux row of the property's style.
        /// </summary>
        [Column]
        public int? PropertyStyleId { get; set; }

        [Column]
        public int? AddressId { get; set; }

        [Column]
        public int? CommunityId { get; set; }

        [Column]
        public int? TotalBeds { get; set; }

        [Column]
        public decimal? TotalBaths { get; set; }

        [Column]
        public int? FullBaths { get; set; }

        [Column]
        public int? HalfBaths { get; set; }

        [Association(Storage = "_PropertyType", ThisKey = "PropertyTypeId", OtherKey = "Id", IsForeignKey = true)]
        public PropertyType PropertyType
        {
            get { return _PropertyType.Entity; }
            set { _PropertyType.Entity = value; PropertyTypeId = value == null ? (int?)null : value.Id; }
        }

        [Association(Storage = "_PropertySubType", ThisKey = "PropertySubTypeId", OtherKey = "Id", IsForeignKey = true)]
        public PropertySubType PropertySubType
        {
            get { return _PropertySubType.Entity; }
            set { _PropertySubType.Entity = value; PropertySubTypeId = value == null ? (int?)null : value.Id; }
        }

        [Association(Storage = "_Address", ThisKey = "AddressId", OtherKey = "Id", IsForeignKey = true)]
        public Address Address
        {
            get { return _Address.Entity; }
            set { _Address.Entity = value; AddressId = value == null ? (int?)null : value.Id; }
        }

        [Association(Storage = "_Community", ThisKey = "CommunityId", OtherKey = "Id", IsForeignKey = true)]
        public Community Community
        {
            get { return _Community.Entity; }
            set { _Community.Entity = value; CommunityId = value == null ? (int?)null : value.Id; }
        }

        /// <summary>
        /// The property's style (an Aux row).
        /// </summary>
        public PropertyStyle PropertyStyle
        {
            get { return PropertyStyleId == null ? null : Aux.GetEntityById(PropertyStyleId.Value) as PropertyStyle; }
        }
    }
}
