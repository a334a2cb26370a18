/*
 * Maps one PropertySubType row, a named kind of property, and looks one up by id.
 */
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The finer kind of a property (Single Family, Condo, Retail, ...).
    /// </summary>
    [Table(Name = "PropertySubType")]
    public partial class PropertySubType : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        public static PropertySubType GetBySubTypeID(int id)
        {
            // FirstOrDefault returns null when no row has this id, so callers must handle a
            // missing sub type.
            return Factory<calviNoDataContext>.GetTable<PropertySubType>().FirstOrDefault(t => t.Id == id);
        }
    }
}
