using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The WoodedCleared lookup values (Aux rows of type WoodedCleared).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class WoodedCleared : Aux
    {
    }
}
