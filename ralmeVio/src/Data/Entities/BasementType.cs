using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The BasementType lookup values (Aux rows of type BasementType).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class BasementType : Aux
    {
    }
}
