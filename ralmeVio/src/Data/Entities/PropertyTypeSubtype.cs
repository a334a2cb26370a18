using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Which sub types an MLS system offers under a property type.
    /// </summary>
    [Table(Name = "PropertyTypeSubtype")]
    public partial class PropertyTypeSubtype : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<PropertyType> _PropertyType;
        private EntityRef<PropertySubType> _PropertySubType;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PropertyTypeId { get; set; }

        [Column]
        public int PropertySubTypeId { get; set; }

        [Column]
        public int? MlsId { get; set; }

        [Association(Storage = "_PropertyType", ThisKey = "PropertyTypeId", OtherKey = "Id", IsForeignKey = true)]
        public PropertyType PropertyType
        {
            get { return _PropertyType.Entity; }
            set { _PropertyType.Entity = value; if (value != null) PropertyTypeId = value.Id; }
        }

        [Association(Storage = "_PropertySubType", ThisKey = "PropertySubTypeId", OtherKey = "Id", IsForeignKey = true)]
        public PropertySubType PropertySubType
        {
            get { return _PropertySubType.Entity; }
            set { _PropertySubType.Entity = value; if (value != null) PropertySubTypeId = value.Id; }
        }

        /// <summary>
        /// All sub types, by name.
        /// </summary>
        public static IList<PropertySubType> List()
        {
            return Factory<calviNoDataContext>.GetTable<PropertySubType>().OrderBy(s => s.Name).ToList();
        }

        /// <summary>
        /// The sub types of a property type (all types when the name is empty) that the given MLS systems offer,
        /// limited to the comma-separated names a page allows (used); siteId names the site.
        /// </summary>
        public static IList<PropertySubType> List(string propertyTypeName, int siteId, string used, List<int> mlsIds)
        {
            var names = string.IsNullOrEmpty(used) ? null : used.Split(',').Select(n => n.Trim()).ToList();
            return Factory<calviNoDataContext>.GetTable<PropertyTypeSubtype>()
                .Where(l => string.IsNullOrEmpty(propertyTypeName) || (l.PropertyType != null && string.Equals(l.PropertyType.Name, propertyTypeName, StringComparison.OrdinalIgnoreCase)))
                .Where(l => l.MlsId == null || mlsIds == null || mlsIds.Count == 0 || mlsIds.Contains(l.MlsId.Value))
                .Select(l => l.PropertySubType)
                .Where(s => s != null && (names == null || names.Any(n => string.Equals(n, s.Name, StringComparison.OrdinalIgnoreCase))))
                .Distinct()
                .OrderBy(s => s.Name)
                .ToList();
        }
    }
}
