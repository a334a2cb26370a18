using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The StreetDir lookup values (Aux rows of type StreetDir).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class StreetDir : Aux
    {
    }
}
