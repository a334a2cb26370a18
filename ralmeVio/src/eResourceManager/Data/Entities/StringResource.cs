using System.Collections.Generic;
using System.Data.Linq.Mapping;
using ralmeVio.DataCore;
using ralmeVio.eResourceManager.DataContext;

namespace ralmeVio.eResourceManager.Data.Entities
{
    /// <summary>
    /// A text of the user interface: the value of ResourceKey in the resource set ResourceType, for a culture
    /// (CultureCode, empty for any) and a site (SiteId, 0 for every site).
    /// </summary>
    [Table(Name = "StringResource")]
    public partial class StringResource : Entity<ResourceManagerDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public string ResourceType { get; set; }

        [Column]
        public string ResourceKey { get; set; }

        [Column]
        public string CultureCode { get; set; }

        [Column]
        public string ResourceValue { get; set; }

        public static List<StringResource> ListBySiteId(int siteId)
        {
            return Factory<ResourceManagerDataContext>.GetEntities<StringResource>(r => r.SiteId == siteId);
        }

        /// <summary>
        /// Saves the resource; isNew (a resource not stored yet) inserts it.
        /// </summary>
        public void Save(bool isNew)
        {
            Save();
        }
    }
}
