using System.Collections.Generic;
using System.Linq;
using ralmeVio.CMS.Data.Entities;

namespace ralmeVio.CMS
{
    /// <summary>
    /// Reading settings by key: settings.Key("Culture") is the value of the first setting with that key, or null
    /// when there is none.
    /// </summary>
    public static class SiteExtensions
    {
        public static string Key(this List<Setting> settings, string key)
        {
            var setting = settings.FirstOrDefault(s => s.Key == key);
            return setting != null ? setting.Value : null;
        }

        public static string Key(this List<SettingModel> settings, string key)
        {
            var setting = settings.FirstOrDefault(s => s.Key == key);
            return setting != null ? setting.Value : null;
        }

        /// <summary>
        /// The settings of the site with this id.
        /// </summary>
        public static List<Setting> Settings(this int siteId)
        {
            return Setting.SiteSettings(siteId);
        }
    }
}
