using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The languages an agent may speak (Aux rows of type Languages).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class Languages : Aux
    {
    }
}
