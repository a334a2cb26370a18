using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The StreetSfx lookup values (Aux rows of type StreetSfx).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class StreetSfx : Aux
    {
    }
}
