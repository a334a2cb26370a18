using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The Zip lookup values (Aux rows of type Zip).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class Zip : Aux
    {
    }
}
