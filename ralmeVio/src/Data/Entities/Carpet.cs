using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The Carpet lookup values (Aux rows of type Carpet).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class Carpet : Aux
    {
    }
}
