using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The BusinessType lookup values (Aux rows of type BusinessType).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class BusinessType : Aux
    {
    }
}
