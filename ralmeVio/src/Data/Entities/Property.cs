/*
 * Maps one Property row and its many-to-one links to type, sub type, community, address, building,
 * lot, total area and two contact records. Each association pairs a private EntityRef with a
 * nullable key column, and every setter writes the key from the object, clearing it to null when
 * null is assigned. The style is the exception: it has no association, only PropertyStyleId, and
 * the PropertyStyle property looks its Aux row up on each read.
 */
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
        /// <summary>
        /// Backing stores for the association properties below; the Storage names in their
        /// attributes must match these field names.
        /// </summary>
        private EntityRef<PropertyType> _PropertyType;
        private EntityRef<PropertySubType> _PropertySubType;
        private EntityRef<Community> _Community;
        private EntityRef<Address> _Address;
        private EntityRef<Building> _Building;
        private EntityRef<Lot> _Lot;
        private EntityRef<AreaTotal> _AreaTotal;
        /// <summary>
        /// Owner and Occupant both refer to ContactablePerson rows through separate keys, so one
        /// contact can fill both roles or each a different one.
        /// </summary>
        private EntityRef<ContactablePerson> _Owner;
        private EntityRef<ContactablePerson> _Occupant;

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

        /// <summary>
        /// Decimal so totals such as 2.5 fit; it is stored apart from FullBaths and HalfBaths, and
        /// nothing here derives one from the others.
        /// </summary>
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
            // Writing the key to null on a null value means detaching the type also clears
            // PropertyTypeId, so the link is gone from the row.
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

        // What the listing editor reads and writes.
        [Column] public int? BuildingId { get; set; }
        /// <summary>
        /// Keys of the one-line associations further down; setting a key directly does not update
        /// an already loaded EntityRef object.
        /// </summary>
        [Column] public int? LotId { get; set; }
        [Column] public int? AreaTotalId { get; set; }
        [Column] public int? OwnerId { get; set; }
        [Column] public int? OccupantId { get; set; }
        [Column] public int? NumberOfFamilies { get; set; }
        [Column] public int? NumberOfUnits { get; set; }
        [Column] public int? GeographicDataExposure { get; set; }
        [Column] public decimal? PriceAnnualTax { get; set; }
        [Column] public bool? AreAnimalsPermitted { get; set; }
        [Column] public string AnimalPolicyPermittedTypes { get; set; }
        [Column] public string DetachedAttached { get; set; }
        [Column] public string TypeOwnership { get; set; }
        [Column] public string ModelName { get; set; }
        [Column] public string TypeSale { get; set; }
        [Column] public string PresentUse { get; set; }
        [Column] public string PropertyTypeOther { get; set; }
        [Column] public string Occupancy { get; set; }
        /// <summary>
        /// Transit fields are free text columns; nothing here splits or validates them.
        /// </summary>
        [Column] public string SubwayStations { get; set; }
        [Column] public string SubwayLines { get; set; }
        [Column] public string BusStops { get; set; }

        [Association(Storage = "_Building", ThisKey = "BuildingId", OtherKey = "Id", IsForeignKey = true)]
        public Building Building { get { return _Building.Entity; } set { _Building.Entity = value; BuildingId = value == null ? (int?)null : value.Id; } }

        [Association(Storage = "_Lot", ThisKey = "LotId", OtherKey = "Id", IsForeignKey = true)]
        public Lot Lot { get { return _Lot.Entity; } set { _Lot.Entity = value; LotId = value == null ? (int?)null : value.Id; } }

        [Association(Storage = "_AreaTotal", ThisKey = "AreaTotalId", OtherKey = "Id", IsForeignKey = true)]
        public AreaTotal AreaTotal { get { return _AreaTotal.Entity; } set { _AreaTotal.Entity = value; AreaTotalId = value == null ? (int?)null : value.Id; } }

        [Association(Storage = "_Owner", ThisKey = "OwnerId", OtherKey = "Id", IsForeignKey = true)]
        public ContactablePerson Owner { get { return _Owner.Entity; } set { _Owner.Entity = value; OwnerId = value == null ? (int?)null : value.Id; } }

        [Association(Storage = "_Occupant", ThisKey = "OccupantId", OtherKey = "Id", IsForeignKey = true)]
        public ContactablePerson Occupant { get { return _Occupant.Entity; } set { _Occupant.Entity = value; OccupantId = value == null ? (int?)null : value.Id; } }

        /// <summary>
        /// The property's style (an Aux row).
        /// </summary>
        public PropertyStyle PropertyStyle
        {
            // Uses 'as', so a row of another Aux kind yields null rather than an exception; the
            // property is read-only, so changing the style means setting PropertyStyleId.
            get { return PropertyStyleId == null ? null : Aux.GetEntityById(PropertyStyleId.Value) as PropertyStyle; }
        }
    }
}
