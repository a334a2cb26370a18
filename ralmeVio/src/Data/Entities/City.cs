using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The City lookup values (Aux rows of type City).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class City : Aux
    {
    }
}
