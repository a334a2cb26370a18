using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A room of a building; its kind is an Aux row of type BuildingCategory (Bedroom, FullBath, Kitchen, ...).
    /// </summary>
    [Table(Name = "Room")]
    public partial class Room : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column] public int BuildingId { get; set; }
        [Column] public int CategoryId { get; set; }
        [Column] public string Description { get; set; }

        /// <summary>
        /// The room's kind (the Aux row its CategoryId names).
        /// </summary>
        public Aux RoomCategory
        {
            get { return Aux.GetEntityById(CategoryId); }
        }

        /// <summary>
        /// Removes the room from the store with the next SubmitChanges.
        /// </summary>
        public static void Remove(Room room)
        {
            Factory<calviNoDataContext>.Remove(room);
        }
    }
}
