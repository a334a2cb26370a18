using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The PropertyTypeOther lookup values (Aux rows of type PropertyTypeOther).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class PropertyTypeOther : Aux
    {
    }
}
