using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// An administration account: the name and password it signs in with (kept as typed, as the agent editor shows
    /// it back) and the person it is; UserSite rows put it on sites.
    /// </summary>
    [Table(Name = "User")]
    public partial class User : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string UserName { get; set; }

        [Column]
        public string Password { get; set; }

        [Column]
        public string FirstName { get; set; }

        [Column]
        public string LastName { get; set; }

        [Column]
        public string Email { get; set; }

        public void SaveUser()
        {
            Save();
        }

        /// <summary>
        /// Stores the account (a new one when id is 0) and gives its id; phone, active and approved are the agent
        /// editor's account details that this store's accounts do not keep.
        /// </summary>
        public static int SaveChanges(int id, string userName, string firstName, string lastName, string email, string password, string phone, bool isActive, bool isApproved)
        {
            var user = Factory<DataCMSDataContext>.GetEntityOrNewNotForPersistence<User, int>(id);
            user.UserName = userName;
            user.FirstName = firstName;
            user.LastName = lastName;
            user.Email = email;
            user.Password = password;
            user.Save();
            return user.Id;
        }

        /// <summary>
        /// Takes the account (its UserSite) off the site with its rights groups, settings and member link; the
        /// resource folders it created pass to replaceWithUserSiteId. False when it is not on the site.
        /// </summary>
        public static bool DeleteUser(int userSiteId, int replaceWithUserSiteId, int siteId)
        {
            var userSite = Factory<DataCMSDataContext>.GetTable<UserSite>().FirstOrDefault(us => us.Id == userSiteId && us.SiteId == siteId);
            if (userSite == null)
                return false;
            foreach (var group in UserGroup.GetUserGroupByUserSite(userSiteId))
                Factory<DataCMSDataContext>.Remove(group);
            foreach (var setting in Factory<DataCMSDataContext>.GetEntities<UserSetting>(us => us.UserSiteId == userSiteId))
                Factory<DataCMSDataContext>.Remove(setting);
            foreach (var folder in Factory<DataCMSDataContext>.GetEntities<ResourceCategory>(rc => rc.CreatedById == userSiteId))
                folder.CreatedById = replaceWithUserSiteId;
            Factory<DataCMSDataContext>.Remove(userSite);
            Factory<DataCMSDataContext>.SubmitChanges();
            foreach (var memberUser in Factory<calviNoDataContext>.GetEntities<MemberUser>(mu => mu.UserId == userSiteId && mu.SiteId == siteId))
                Factory<calviNoDataContext>.Remove(memberUser);
            Factory<calviNoDataContext>.SubmitChanges();
            return true;
        }
    }
}
