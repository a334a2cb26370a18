using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The PropertyStyle lookup values (Aux rows of type PropertyStyle).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class PropertyStyle : Aux
    {
    }
}
