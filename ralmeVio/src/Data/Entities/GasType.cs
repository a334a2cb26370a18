using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The GasType lookup values (Aux rows of type GasType).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class GasType : Aux
    {
    }
}
