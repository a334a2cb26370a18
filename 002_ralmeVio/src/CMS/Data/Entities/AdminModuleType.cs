using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A kind of administration section: the user control it loads (Path) and the Role whose permission level the
    /// module then asks for (0: none set).
    /// </summary>
    [Table(Name = "AdminModuleType")]
    public partial class AdminModuleType : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Path { get; set; }

        [Column]
        public int RoleId { get; set; }
    }
}
