using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The GarageType lookup values (Aux rows of type GarageType).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class GarageType : Aux
    {
    }
}
