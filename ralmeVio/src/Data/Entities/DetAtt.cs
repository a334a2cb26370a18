using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The DetAtt lookup values (Aux rows of type DetAtt).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class DetAtt : Aux
    {
    }
}
