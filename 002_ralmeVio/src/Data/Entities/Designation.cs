using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A professional designation an agent may hold (e.g. "CRS").
    /// </summary>
    [Table(Name = "Designation")]
    public partial class Designation : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        public static List<Designation> GetAvailableDesignations()
        {
            return Factory<calviNoDataContext>.GetTable<Designation>().ToList();
        }

        /// <summary>
        /// Whether the site offers the designation (a DesignationsSite row).
        /// </summary>
        public static bool IsDefinedOnSiteId(int designationId, int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<DesignationsSite>().Any(d => d.DesignationId == designationId && d.SiteId == siteId);
        }
    }
}
