using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The PavedUnpaved lookup values (Aux rows of type PavedUnpaved).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class PavedUnpaved : Aux
    {
    }
}
