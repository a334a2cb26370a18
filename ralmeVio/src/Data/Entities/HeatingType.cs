using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The HeatingType lookup values (Aux rows of type HeatingType).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class HeatingType : Aux
    {
    }
}
