using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The area of a lot in square feet.
    /// </summary>
    [Table(Name = "PlanarDimension")]
    public partial class PlanarDimension : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column] public decimal? Area { get; set; }
    }
}
