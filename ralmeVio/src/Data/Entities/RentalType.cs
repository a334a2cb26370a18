using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The RentalType lookup values (Aux rows of type RentalType).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class RentalType : Aux
    {
    }
}
