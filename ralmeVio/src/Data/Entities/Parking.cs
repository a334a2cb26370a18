/*
 * Maps one Parking row: a database-generated key and nullable garage and parking columns, with no
 * associations or queries of its own.
 */
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The parking of a lot: garage and parking spaces.
    /// </summary>
    [Table(Name = "Parking")]
    public partial class Parking : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// Nullable, so a stored null is kept apart from false.
        /// </summary>
        [Column] public bool? HasGarage { get; set; }
        [Column] public string GarageType { get; set; }
        [Column] public string ParkingFacilities { get; set; }
        [Column] public int? ParkingSpaceParkingSpaces { get; set; }
    }
}
