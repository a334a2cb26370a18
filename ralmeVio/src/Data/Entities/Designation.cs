using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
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

        /// <summary>
        /// The designations the site offers, by name.
        /// </summary>
        public static List<Designation> GetDesignationsForSite(int siteId)
        {
            var offered = Factory<calviNoDataContext>.GetTable<DesignationsSite>().Where(ds => ds.SiteId == siteId).Select(ds => ds.DesignationId).ToList();
            return Factory<calviNoDataContext>.GetTable<Designation>().Where(d => offered.Contains(d.Id)).OrderBy(d => d.Name).ToList();
        }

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
