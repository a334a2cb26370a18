using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The TypeSale lookup values (Aux rows of type TypeSale).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class TypeSale : Aux
    {
    }
}
