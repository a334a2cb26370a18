/*
 * Maps a Role row to the PermissionLevel it grants; GetRoleById loads one by primary key through
 * the CMS data context factory.
 */
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// The permission level an administration module type asks for (AdminModuleType.RoleId).
    /// </summary>
    [Table(Name = "Role")]
    public partial class Role : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public PermissionLevel PermissionLevel { get; set; }

        /// <summary>
        /// Returns the whole Role entity, and callers read PermissionLevel from it.
        /// </summary>
        public static Role GetRoleById(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<Role, int>(id);
        }
    }
}
