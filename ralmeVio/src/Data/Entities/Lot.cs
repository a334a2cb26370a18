/*
 * Maps the LINQ to SQL Lot row. Its size, improvement and water-feature values are plain nullable
 * columns, so any value can be left unset as null. It also has optional links to one Parking row
 * and one PlanarDimension row. Each association setter keeps its nullable key in step with the
 * assigned entity, and it writes null back when null is assigned.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The lot of a listed property: its size, improvements, water features and parking.
    /// </summary>
    [Table(Name = "Lot")]
    public partial class Lot : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Parking> _Parking;
        private EntityRef<PlanarDimension> _PlanarDimension;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// Both keys are nullable because a lot may have neither link. They change when the
        /// associations below are assigned, and they can also be set directly.
        /// </summary>
        [Column] public int? ParkingId { get; set; }
        [Column] public int? PlanarDimensionId { get; set; }
        [Column] public string Block { get; set; }
        [Column] public string LotNumber { get; set; }
        [Column] public string LotSizeMinimumPlotSize { get; set; }
        [Column] public string LotSizeRange { get; set; }
        [Column] public string LotImprovementDrivewayDecsription { get; set; }
        [Column] public string LotImprovementFence { get; set; }
        [Column] public string LotImprovementLevelRolling { get; set; }
        [Column] public string LotImprovementPatioStyle { get; set; }
        [Column] public string LotImprovementPavedUnpaved { get; set; }
        [Column] public string LotImprovementRoadDEscription { get; set; }
        [Column] public string LotImprovementWoodedCleared { get; set; }
        [Column] public string PossibleSubdivisions { get; set; }
        [Column] public string WaterFeatureWaterFrontDescription { get; set; }
        /// <summary>
        /// These size columns are whole numbers, so a fractional acreage or frontage in feet cannot
        /// be stored here. WaterFeatureWaterFrontage is the only decimal measure.
        /// </summary>
        [Column] public int? LotSizeAcres { get; set; }
        [Column] public int? LotSizeFrontageFeet { get; set; }
        [Column] public int? LotSizePlots { get; set; }
        [Column] public bool? LotImprovementCulDeSac { get; set; }
        [Column] public bool? WaterFeatureBeachRights { get; set; }
        [Column] public bool? WaterFeatureDockingRights { get; set; }
        [Column] public bool? WaterFeatureHasWaterAccess { get; set; }
        [Column] public bool? WaterFeatureHasWaterView { get; set; }
        [Column] public bool? WaterFeatureIsWaterfront { get; set; }
        [Column] public decimal? WaterFeatureWaterFrontage { get; set; }

        [Association(Storage = "_Parking", ThisKey = "ParkingId", OtherKey = "Id", IsForeignKey = true)]
        public Parking Parking
        {
            get { return _Parking.Entity; }
            // Unlike the listing and event links in the other entities, null is written through
            // here: assigning null sets ParkingId to null, so the lot is saved without a parking
            // link. A Parking whose generated Id is still 0 gives ParkingId 0, not null.
            set { _Parking.Entity = value; ParkingId = value == null ? (int?)null : value.Id; }
        }

        [Association(Storage = "_PlanarDimension", ThisKey = "PlanarDimensionId", OtherKey = "Id", IsForeignKey = true)]
        public PlanarDimension PlanarDimension
        {
            get { return _PlanarDimension.Entity; }
            // This follows the same rule as Parking: the key takes the entity's Id at assignment
            // time, or null when null is assigned.
            set { _PlanarDimension.Entity = value; PlanarDimensionId = value == null ? (int?)null : value.Id; }
        }
    }
}
