using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A floor of a building (0 the basement or subfloor, 1 to 3 the floors above) and its description.
    /// </summary>
    [Table(Name = "Floor")]
    public partial class Floor : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column] public int BuildingId { get; set; }
        [Column] public int FloorNumber { get; set; }
        [Column] public string FloorDescription { get; set; }
    }
}
