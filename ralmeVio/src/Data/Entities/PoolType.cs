using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The PoolType lookup values (Aux rows of type PoolType).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class PoolType : Aux
    {
    }
}
