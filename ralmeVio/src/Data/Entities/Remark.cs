using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A text in one language (a listing's description, an agent's biography, ...).
    /// </summary>
    [Table(Name = "Remark")]
    public partial class Remark : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Value { get; set; }

        [Column]
        public string Language { get; set; }

        [Column]
        public string TextFormat { get; set; }

        [Column]
        public bool? IsVisible { get; set; }
    }
}
