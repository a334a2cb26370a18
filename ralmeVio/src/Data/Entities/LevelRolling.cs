using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The LevelRolling lookup values (Aux rows of type LevelRolling).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class LevelRolling : Aux
    {
    }
}
