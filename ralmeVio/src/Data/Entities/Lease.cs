using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The Lease lookup values (Aux rows of type Lease).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class Lease : Aux
    {
    }
}
