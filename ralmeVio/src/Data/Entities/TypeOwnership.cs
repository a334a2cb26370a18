using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The TypeOwnership lookup values (Aux rows of type TypeOwnership).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class TypeOwnership : Aux
    {
    }
}
