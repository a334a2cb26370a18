using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The Driveway lookup values (Aux rows of type Driveway).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class Driveway : Aux
    {
    }
}
