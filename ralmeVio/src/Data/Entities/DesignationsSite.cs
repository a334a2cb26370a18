/*
 * Maps which designations a site offers. Designation.GetDesignationsForSite and IsDefinedOnSiteId
 * read these rows by SiteId, and the first sorts the offered designations by name.
 */
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A designation a site offers its agents.
    /// </summary>
    [Table(Name = "DesignationsSite")]
    public partial class DesignationsSite : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int DesignationId { get; set; }

        [Column]
        public int SiteId { get; set; }
    }
}
