/*
 * Maps one row of the Business table through LINQ to SQL: a database-generated integer key,
 * nullable whole-number columns for age, lease years and parking spaces, and text columns for the
 * rest. It has no behaviour of its own.
 */
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The business sold with a listing: its age, trade name, equipment, inventory and lease.
    /// </summary>
    [Table(Name = "Business")]
    public partial class Business : Entity<calviNoDataContext>, IIdentifier<int>
    {
        /// <summary>
        /// Set by the database on insert, so a new object keeps 0 until its row is saved.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// Nullable, so an unknown age stays null rather than 0.
        /// </summary>
        [Column] public int? BusinessAge { get; set; }
        [Column] public string DBA { get; set; }
        [Column] public string FixturesEquipment { get; set; }
        [Column] public string GrossProfit { get; set; }
        [Column] public string Inventory { get; set; }
        [Column] public string InventoryIncluded { get; set; }
        [Column] public string LeaseholdImprovements { get; set; }
        [Column] public int? LeaseYears { get; set; }
        [Column] public int? ParkingSpacesAtBuilding { get; set; }
        [Column] public string Seats { get; set; }
    }
}
