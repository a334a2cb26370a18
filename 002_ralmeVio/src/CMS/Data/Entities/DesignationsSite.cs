using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A designation (agent title) a site offers.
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
