using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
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
