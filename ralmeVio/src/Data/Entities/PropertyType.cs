using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The main kind of a property offer (ForSale, ForRent, Commercial, ...).
    /// </summary>
    [Table(Name = "PropertyType")]
    public partial class PropertyType : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        /// <summary>
        /// The types named in the comma-separated list, in its order; all types (by id) when the list is empty.
        /// </summary>
        public static List<PropertyType> List(string used)
        {
            var all = Factory<calviNoDataContext>.GetTable<PropertyType>().OrderBy(t => t.Id).ToList();
            if (string.IsNullOrEmpty(used))
                return all;
            return used.Split(',').Select(n => n.Trim())
                .Select(n => all.FirstOrDefault(t => string.Equals(t.Name, n, StringComparison.OrdinalIgnoreCase)))
                .Where(t => t != null).Distinct().ToList();
        }

        public static PropertyType GetByPropertyTypeId(int id)
        {
            return Factory<calviNoDataContext>.GetTable<PropertyType>().FirstOrDefault(t => t.Id == id);
        }
    }
}
