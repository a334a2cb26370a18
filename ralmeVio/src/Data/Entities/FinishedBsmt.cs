using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The FinishedBsmt lookup values (Aux rows of type FinishedBsmt).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class FinishedBsmt : Aux
    {
    }
}
