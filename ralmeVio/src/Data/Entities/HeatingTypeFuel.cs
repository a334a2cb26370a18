using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The HeatingTypeFuel lookup values (Aux rows of type HeatingTypeFuel).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class HeatingTypeFuel : Aux
    {
    }
}
