/*
 * Maps an ItemDocument row, tying it to an item by ItemID and giving it an integer Weight; it has
 * no methods beyond its mapped properties.
 */
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A file attached to a link item.
    /// </summary>
    [Table(Name = "ItemDocument")]
    public partial class ItemDocument : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ItemID { get; set; }

        [Column]
        public int Weight { get; set; }
    }
}
