using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The ElectricType lookup values (Aux rows of type ElectricType).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class ElectricType : Aux
    {
    }
}
