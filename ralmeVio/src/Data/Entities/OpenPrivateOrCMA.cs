using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The OpenPrivateOrCMA lookup values (Aux rows of type OpenPrivateOrCMA).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class OpenPrivateOrCMA : Aux
    {
    }
}
