using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The Water lookup values (Aux rows of type Water).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class Water : Aux
    {
    }
}
