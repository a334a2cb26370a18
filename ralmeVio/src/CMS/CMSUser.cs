using System.Collections.Generic;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.CMS
{
    /// <summary>
    /// The signed-in administration account on a site: Id is its UserSite id, UserId the account's; its rights are
    /// the levels of its rights groups and its settings the UserSetting rows of the UserSite, both read again by
    /// ReinitializeRolesAndSettings on each request.
    /// </summary>
    public class CMSUser
    {
        private PermissionLevel levels;
        private Dictionary<string, string> settings = new Dictionary<string, string>();

        public CMSUser(UserSite userSite)
        {
            Id = userSite.Id;
            UserId = userSite.UserId;
            SiteId = userSite.SiteId;
            FirstName = userSite.User.FirstName;
            LastName = userSite.User.LastName;
            Email = userSite.User.Email;
            ReinitializeRolesAndSettings();
        }

        public int Id { get; private set; }

        public int UserId { get; private set; }

        public int SiteId { get; private set; }

        public string FirstName { get; private set; }

        public string LastName { get; private set; }

        public string Email { get; private set; }

        public string FullName
        {
            get { return string.Format("{0} {1}", FirstName, LastName).Trim(); }
        }

        /// <summary>
        /// Whether the account holds every flag of level; None is never held.
        /// </summary>
        public bool IsInRole(PermissionLevel level)
        {
            return level != PermissionLevel.None && (levels & level) == level;
        }

        /// <summary>
        /// The account's setting of that key on the site, or null.
        /// </summary>
        public string Setting(string key)
        {
            string value;
            return settings.TryGetValue(key, out value) ? value : null;
        }

        public void ReinitializeRolesAndSettings()
        {
            var groupIds = UserGroup.GetUserGroupByUserSite(Id).Select(ug => ug.GroupId).ToList();
            levels = PermissionLevel.None;
            foreach (var group in Factory<DataCMSDataContext>.GetEntities<Group>(g => groupIds.Contains(g.Id)))
                levels |= group.PermissionLevel;

            settings = new Dictionary<string, string>();
            foreach (UserSetting setting in (IEnumerable<UserSetting>)UserSetting.GetUserSettingByUserSite(Id).DataSource)
                settings[setting.SettingsKey] = setting.SettingsValue;
        }
    }
}
