using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The Zoning lookup values (Aux rows of type Zoning).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class Zoning : Aux
    {
    }
}
