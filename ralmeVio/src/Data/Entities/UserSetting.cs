using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A setting of a CMS account on a site (its UserSite), e.g. the agents it may see ("ViewAgents").
    /// </summary>
    [Table(Name = "UserSetting")]
    public partial class UserSetting : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int UserSiteId { get; set; }

        [Column]
        public string SettingsKey { get; set; }

        [Column]
        public string SettingsValue { get; set; }

        /// <summary>
        /// The account's settings; DataSource is an IQueryable&lt;UserSetting&gt;.
        /// </summary>
        public static CustomDataSource GetUserSettingByUserSite(int userSiteId)
        {
            var settings = Factory<DataCMSDataContext>.GetTable<UserSetting>().Where(us => us.UserSiteId == userSiteId).ToList();
            return new CustomDataSource(settings.AsQueryable(), settings.Count);
        }

        public static IQueryable<UserSetting> AllUserSetting()
        {
            return Factory<DataCMSDataContext>.GetTable<UserSetting>();
        }
    }
}
