using System;
using System.Data.Linq;
using System.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// An account on a site: what signs in there (CMSUser.Id is this row's id), with its rights groups and settings.
    /// </summary>
    [Table(Name = "UserSite")]
    public partial class UserSite : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<User> _User;
        private EntitySet<ralmeVio.Data.Entities.UserSetting> _UserSettings = new EntitySet<ralmeVio.Data.Entities.UserSetting>();
        private EntityRef<Site> _Site;
        private EntitySet<ralmeVio.Data.Entities.UserGroup> _UserGroups = new EntitySet<ralmeVio.Data.Entities.UserGroup>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int UserId { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Association(Storage = "_User", ThisKey = "UserId", OtherKey = "Id", IsForeignKey = true)]
        public User User
        {
            get { return _User.Entity; }
            set { _User.Entity = value; if (value != null) UserId = value.Id; }
        }

        [Association(Storage = "_UserSettings", ThisKey = "Id", OtherKey = "UserSiteId")]
        public EntitySet<ralmeVio.Data.Entities.UserSetting> UserSettings
        {
            get { return _UserSettings; }
            set { _UserSettings.Assign(value); }
        }

        /// <summary>
        /// The account signing in with that name, or null.
        /// </summary>
        public static User GetUserByUsername(string userName)
        {
            return Factory<DataCMSDataContext>.GetTable<User>().FirstOrDefault(u => u.UserName == userName);
        }

        /// <summary>
        /// Puts the account on the site (a new UserSite when userSiteId is 0) and gives its id; the rights the list
        /// holds are given by the caller's groups.
        /// </summary>
        public static int SaveChanges(int userSiteId, System.Web.UI.WebControls.DropDownList ddlRights, int siteId, int userId)
        {
            var userSite = Factory<DataCMSDataContext>.GetEntityOrNewNotForPersistence<UserSite, int>(userSiteId);
            userSite.SiteId = siteId;
            userSite.UserId = userId;
            userSite.Save();
            return userSite.Id;
        }

        public static UserSite GetUserSiteById(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<UserSite, int>(id);
        }

        /// <summary>
        /// The user's account on the site.
        /// </summary>
        public static UserSite GetUserSiteByUserId(int userId, int siteId)
        {
            return Factory<DataCMSDataContext>.GetTable<UserSite>().FirstOrDefault(us => us.UserId == userId && us.SiteId == siteId);
        }

        [Column] public bool IsActiveUser { get; set; }
        [Column] public DateTime? LastLogin { get; set; }

        [Association(Storage = "_Site", ThisKey = "SiteId", OtherKey = "Id", IsForeignKey = true)]
        public Site Site
        {
            get { return _Site.Entity; }
            set { _Site.Entity = value; if (value != null) SiteId = value.Id; }
        }

        [Association(Storage = "_UserGroups", ThisKey = "Id", OtherKey = "UserSiteId")]
        public EntitySet<ralmeVio.Data.Entities.UserGroup> UserGroups
        {
            get { return _UserGroups; }
            set { _UserGroups.Assign(value); }
        }
    }
}
