using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The State lookup values (Aux rows of type State).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class State : Aux
    {
    }
}
