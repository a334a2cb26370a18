using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The SaleRent lookup values (Aux rows of type SaleRent).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class SaleRent : Aux
    {
    }
}
