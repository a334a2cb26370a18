using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A layout of administration pages: its name ("PrintFlyer" pages take the site's popup master) and the master
    /// page it uses unless the site has its own (AdminSiteTemplate).
    /// </summary>
    [Table(Name = "AdminTemplate")]
    public partial class AdminTemplate : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string BasePath { get; set; }
    }
}
