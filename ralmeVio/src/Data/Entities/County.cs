using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The County lookup values (Aux rows of type County).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class County : Aux
    {
    }
}
