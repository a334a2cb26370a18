using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The Sewer lookup values (Aux rows of type Sewer).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class Sewer : Aux
    {
    }
}
