using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A rights group: the permission levels its accounts (UserGroup rows) hold.
    /// </summary>
    [Table(Name = "Group")]
    public partial class Group : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public PermissionLevel PermissionLevel { get; set; }
    }
}
