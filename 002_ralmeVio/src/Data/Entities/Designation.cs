using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A professional designation an agent may hold (e.g. "CRS").
    /// </summary>
    [Table(Name = "Designation")]
    public partial class Designation : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }
    }
}
