using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The BankPrivate lookup values (Aux rows of type BankPrivate).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class BankPrivate : Aux
    {
    }
}
