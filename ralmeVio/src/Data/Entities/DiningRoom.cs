using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The DiningRoom lookup values (Aux rows of type DiningRoom).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class DiningRoom : Aux
    {
    }
}
