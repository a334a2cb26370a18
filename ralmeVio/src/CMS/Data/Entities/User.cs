using System;
using System.Data.Linq;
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
        private EntitySet<UserSite> _UserSites = new EntitySet<UserSite>();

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
            if (!DeleteUser(userSiteId, replaceWithUserSiteId, siteId, Factory<DataCMSDataContext>.Session))
                return false;
            foreach (var memberUser in Factory<calviNoDataContext>.GetEntities<MemberUser>(mu => mu.UserId == userSiteId && mu.SiteId == siteId))
                Factory<calviNoDataContext>.Remove(memberUser);
            Factory<calviNoDataContext>.SubmitChanges();
            return true;
        }

        /// <summary>
        /// As DeleteUser, through the given context (and its transaction, if any); the member link is left to the
        /// caller.
        /// </summary>
        public static bool DeleteUser(int userSiteId, int replaceWithUserSiteId, int siteId, DataCMSDataContext db)
        {
            var userSite = db.GetTable<UserSite>().FirstOrDefault(us => us.Id == userSiteId && us.SiteId == siteId);
            if (userSite == null)
                return false;
            foreach (var group in db.GetTable<UserGroup>().Where(ug => ug.UserSiteId == userSiteId).ToList())
                db.GetTable<UserGroup>().DeleteOnSubmit(group);
            foreach (var setting in db.GetTable<UserSetting>().Where(us => us.UserSiteId == userSiteId).ToList())
                db.GetTable<UserSetting>().DeleteOnSubmit(setting);
            foreach (var folder in db.GetTable<ResourceCategory>().Where(rc => rc.CreatedById == userSiteId))
                folder.CreatedById = replaceWithUserSiteId;
            db.GetTable<UserSite>().DeleteOnSubmit(userSite);
            db.SubmitChanges();
            return true;
        }

        [Column] public DateTime? InsertTimeStamp { get; set; }
        [Column] public DateTime? UpdateTimeStamp { get; set; }
        [Column] public DateTime? LastLogin { get; set; }
        [Column] public DateTime? LastLockoutDate { get; set; }
        [Column] public DateTime? LastPasswordChangedDate { get; set; }
        [Column] public DateTime? FailedPasswordAttemptWindowStart { get; set; }
        [Column] public DateTime? FailedPasswordAnswerAttemptWindowStart { get; set; }
        [Column] public bool IsActive { get; set; }
        [Column] public bool IsApproved { get; set; }

        [Association(Storage = "_UserSites", ThisKey = "Id", OtherKey = "UserId")]
        public EntitySet<UserSite> UserSites
        {
            get { return _UserSites; }
            set { _UserSites.Assign(value); }
        }

        /// <summary>
        /// The user of that name, or null; the second argument (an application name) is not used.
        /// </summary>
        public static User GetUserByUserName(string userName, string applicationName)
        {
            return Factory<DataCMSDataContext>.GetTable<User>().FirstOrDefault(u => u.UserName == userName);
        }

        public static void SaveUserForGenerator(User user)
        {
            user.Save();
        }
    }
}
