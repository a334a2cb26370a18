/*
 * A LINQ to SQL entity for the Building table that holds a property's construction, interior and
 * description columns. It links to one Utility row through UtilityId, and to its Room and Floor
 * rows through their BuildingId columns. The single link uses an EntityRef and the lists use
 * EntitySets, which the data context fills when it loads a building.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The building of a listed property: its construction, interior and description, its rooms and floors.
    /// </summary>
    [Table(Name = "Building")]
    public partial class Building : Entity<calviNoDataContext>, IIdentifier<int>
    {
        /// <summary>
        /// Backing store that LINQ to SQL fills for the Utility association; read and write it
        /// through the Utility property.
        /// </summary>
        private EntityRef<Utility> _Utility;
        /// <summary>
        /// Created here and never replaced, because the setters call Assign, so Rooms and Floors
        /// never return null, even on a new building.
        /// </summary>
        private EntitySet<Room> _Rooms = new EntitySet<Room>();
        private EntitySet<Floor> _Floors = new EntitySet<Floor>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// Foreign key to Utility.Id. The Utility setter keeps it in step with the object, and it
        /// is null when no utility is linked.
        /// </summary>
        [Column] public int? UtilityId { get; set; }
        [Column] public string Amenities { get; set; }
        [Column] public string Amps { get; set; }
        [Column] public string BuildingConstructionConstructionMaterials { get; set; }
        [Column] public string BuildingConstructionDeckDescription { get; set; }
        [Column] public string BuildingConstructionDevelopment { get; set; }
        [Column] public string BuildingConstructionPorchDescription { get; set; }
        [Column] public string BuildingDescriptionBuildingSize { get; set; }
        [Column] public string BuildingDescriptionElevator { get; set; }
        [Column] public string BuildingDescriptionExistingStructures { get; set; }
        [Column] public string BuildingDescriptionIngroundSprinklers { get; set; }
        [Column] public string BuildingDescriptionLoadingDock { get; set; }
        [Column] public string BuildingDescriptionPoolDescription { get; set; }
        [Column] public string BuildingDescriptionPropertyCondition { get; set; }
        [Column] public string BuildingDescriptionTennisCourtDescription { get; set; }
        [Column] public string BuildingDesignDisabilityFeatures { get; set; }
        [Column] public string BuildingDesignStyle { get; set; }
        [Column] public string BuildingName { get; set; }
        [Column] public string Bulkhead { get; set; }
        [Column] public string Cable { get; set; }
        [Column] public string FloorLoad { get; set; }
        [Column] public string InteriorCarpet { get; set; }
        [Column] public string InteriorFinishedBasement { get; set; }
        [Column] public string InteriorInteriorFeatures { get; set; }
        [Column] public string InteriorKitchenType { get; set; }
        [Column] public string InteriorSkylight { get; set; }
        [Column] public string InteriorWWCarpet { get; set; }
        [Column] public bool? BuildingDescriptionEatInKitchen { get; set; }
        [Column] public bool? BuildingDescriptionFurnished { get; set; }
        [Column] public bool? BuildingDescriptionNewConstruction { get; set; }
        [Column] public bool? BuildingDescriptionPrivateEntrance { get; set; }
        [Column] public bool? BuildingDescriptionWoodFloors { get; set; }
        [Column] public bool? BuildingDesignIsDisabilityAccessible { get; set; }
        [Column] public bool? InteriorSmoking { get; set; }
        [Column] public int? YearBuild { get; set; }
        [Column] public int? TaxUnitNumber { get; set; }
        [Column] public int? OfficePerc { get; set; }
        [Column] public int? VacancyPerc { get; set; }
        [Column] public int? BuildingDescriptionFloorsInBuilding { get; set; }
        [Column] public int? BuildingDescriptionUnitOnFloorNr { get; set; }
        [Column] public int? BuildingDescriptionFloorsInUnit { get; set; }
        [Column] public int? InteriorFireplaceNumber { get; set; }
        /// <summary>
        /// Decimal, so it can hold fractions such as 1.5 stories.
        /// </summary>
        [Column] public decimal? BuildingDescriptionStories { get; set; }
        [Column] public decimal? InteriorBuildingDescriptionCeilingHeight { get; set; }

        /// <summary>
        /// IsForeignKey marks this side as the one holding the key: UtilityId here points at
        /// Utility.Id.
        /// </summary>
        [Association(Storage = "_Utility", ThisKey = "UtilityId", OtherKey = "Id", IsForeignKey = true)]
        public Utility Utility
        {
            get { return _Utility.Entity; }
            // Setting the object also copies its Id into UtilityId. Setting null clears the key,
            // so the key and the object never disagree.
            set { _Utility.Entity = value; UtilityId = value == null ? (int?)null : value.Id; }
        }

        /// <summary>
        /// One-to-many: a room belongs to this building when its BuildingId equals this Id.
        /// </summary>
        [Association(Storage = "_Rooms", ThisKey = "Id", OtherKey = "BuildingId")]
        public EntitySet<Room> Rooms
        {
            get { return _Rooms; }
            // Assign copies the given rooms into the existing set instead of swapping the object,
            // so the set the data context tracks stays the same instance.
            set { _Rooms.Assign(value); }
        }

        /// <summary>
        /// Same shape as Rooms: a floor belongs to this building when its BuildingId equals this
        /// Id.
        /// </summary>
        [Association(Storage = "_Floors", ThisKey = "Id", OtherKey = "BuildingId")]
        public EntitySet<Floor> Floors
        {
            get { return _Floors; }
            set { _Floors.Assign(value); }
        }
    }
}
