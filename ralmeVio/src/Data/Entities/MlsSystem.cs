using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A multiple listing service whose listings the sites show.
    /// </summary>
    [Table(Name = "MlsSystem")]
    public partial class MlsSystem : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public bool? HasForecloseShortSale { get; set; }

        /// <summary>
        /// The MLS system with that id; siteId names the site asking.
        /// </summary>
        public static MlsSystem GetById(int id, int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<MlsSystem>().FirstOrDefault(m => m.Id == id);
        }

        public static List<MlsSystem> List()
        {
            return Factory<calviNoDataContext>.GetTable<MlsSystem>().OrderBy(m => m.Name).ToList();
        }
    }
}
