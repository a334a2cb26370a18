using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The CoolingType lookup values (Aux rows of type CoolingType).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class CoolingType : Aux
    {
    }
}
