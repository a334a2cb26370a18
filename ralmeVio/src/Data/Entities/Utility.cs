/*
 * Maps the Utility table through LINQ to SQL on the calviNoDataContext: one row of a building's
 * appliance and service values, keyed by an id the store generates.
 */
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The appliances and services of a building.
    /// </summary>
    [Table(Name = "Utility")]
    public partial class Utility : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// These fields are free text rather than keys, so no lookup row backs them and any
        /// comparison is on text.
        /// </summary>
        [Column] public string CoolingType { get; set; }
        [Column] public string DishWasher { get; set; }
        [Column] public string Dryer { get; set; }
        [Column] public string Electric { get; set; }
        [Column] public string GarbageRemoval { get; set; }
        [Column] public string Gas { get; set; }
        [Column] public string GroundCare { get; set; }
        [Column] public string HeatingType { get; set; }
        [Column] public string HeatingTypeFuel { get; set; }
        [Column] public string PoolCare { get; set; }
        [Column] public string Refrigerator { get; set; }
        [Column] public string SeparateThermostate { get; set; }
        [Column] public string SepHwHeater { get; set; }
        [Column] public string Sewer { get; set; }
        [Column] public string Stove { get; set; }
        [Column] public string Washer { get; set; }
        [Column] public string Water { get; set; }
        [Column] public string Well { get; set; }
        /// <summary>
        /// HeatingZones is the only numeric column; null means no count was given.
        /// </summary>
        [Column] public int? HeatingZones { get; set; }
    }
}
