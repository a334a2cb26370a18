using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The NrOfFamilies lookup values (Aux rows of type NrOfFamilies).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class NrOfFamilies : Aux
    {
    }
}
