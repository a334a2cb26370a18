using System.Data.Linq.Mapping;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The SchoolDistrict lookup values (Aux rows of type SchoolDistrict).
    /// </summary>
    [Table(Name = "Aux")]
    public partial class SchoolDistrict : Aux
    {
    }
}
