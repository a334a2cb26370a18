using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The interior area of a property and its unit (SqFt).
    /// </summary>
    [Table(Name = "AreaTotal")]
    public partial class AreaTotal : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column] public decimal? Value { get; set; }
        [Column] public string MeasurementUnit { get; set; }
    }
}
