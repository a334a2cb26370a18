using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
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

        public static AdminModuleType GetAdminModuleTypeById(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<AdminModuleType, int>(id);
        }

        public static AdminModuleType GetByIdNoCache(int id)
        {
            return GetAdminModuleTypeById(id);
        }

        public static List<AdminModuleType> List()
        {
            return Factory<DataCMSDataContext>.GetTable<AdminModuleType>().ToList();
        }
    }
}
