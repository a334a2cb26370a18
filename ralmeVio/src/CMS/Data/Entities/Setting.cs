using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A named value of a site (SiteId set) or of a section (SectionId set). Site settings configure the site
    /// (theme, culture, rewriting, scripts and styles); section settings set properties of the section's control.
    /// </summary>
    [Table(Name = "Setting")]
    public partial class Setting : Entity<DataCMSDataContext>, IIdentifier<Guid>
    {
        private EntityRef<Section> _Section;
        private EntityRef<Site> _Site;

        [Column(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        [Column]
        public int? SiteId { get; set; }

        [Column]
        public int? SectionId { get; set; }

        [Column]
        public string Key { get; set; }

        [Column]
        public string Value { get; set; }

        /// <summary>
        /// The row's version stamp; PageBase puts it in the address of the stylesheet a setting names.
        /// </summary>
        [Column(IsVersion = true)]
        public Binary LastUpdated { get; set; }

        [Association(Storage = "_Section", ThisKey = "SectionId", OtherKey = "Id", IsForeignKey = true)]
        public Section Section
        {
            get { return _Section.Entity; }
            set { _Section.Entity = value; if (value != null) SectionId = value.Id; }
        }

        public static List<Setting> AllSetting()
        {
            return Factory<DataCMSDataContext>.GetTable<Setting>().ToList();
        }

        public static List<Setting> SiteSettings(int siteId)
        {
            return Factory<DataCMSDataContext>.GetEntities<Setting>(s => s.SiteId == siteId);
        }

        /// <summary>
        /// The value of one setting of the site, or null when it has none.
        /// </summary>
        public static string SiteSettings(int siteId, string key)
        {
            return SiteSettings(siteId).Key(key);
        }

        /// <summary>
        /// The site's settings as key and value.
        /// </summary>
        public static List<SettingModel> GetSiteSettings(int siteId)
        {
            return SiteSettings(siteId).Select(s => new SettingModel { Key = s.Key, Value = s.Value }).ToList();
        }

        public static List<Setting> SectionSettings(int sectionId)
        {
            return Factory<DataCMSDataContext>.GetEntities<Setting>(s => s.SectionId == sectionId);
        }

        /// <summary>
        /// Stores the value in the row with this id, or in a new row when the id is empty; a site or section id that
        /// is empty or "0" stays unset (section "0" is the site level).
        /// </summary>
        public static void SaveOrUpdate(Guid id, string siteId, string sectionId, string key, string value)
        {
            var setting = (id != Guid.Empty ? Factory<DataCMSDataContext>.GetEntity<Setting, Guid>(id) : null) ?? new Setting();
            int number;
            setting.SiteId = int.TryParse(siteId, out number) && number != 0 ? number : (int?)null;
            setting.SectionId = int.TryParse(sectionId, out number) && number != 0 ? number : (int?)null;
            setting.Key = key;
            setting.Value = value;
            setting.Save();
        }

        public static Setting SelSettingBySiteIdSettingsKey(int siteId, string key)
        {
            return SiteSettings(siteId).FirstOrDefault(s => s.Key == key);
        }

        /// <summary>
        /// Whether the site's listing links go to the listing's property website ("RedirectDetailsLinkToPropertyWebsite"
        /// setting "true").
        /// </summary>
        public static bool RedirectDetailsLinkToPropertyWebsite(int siteId)
        {
            bool redirect;
            return bool.TryParse(SiteSettings(siteId).Key("RedirectDetailsLinkToPropertyWebsite"), out redirect) && redirect;
        }

        [Association(Storage = "_Site", ThisKey = "SiteId", OtherKey = "Id", IsForeignKey = true)]
        public Site Site
        {
            get { return _Site.Entity; }
            set { _Site.Entity = value; if (value != null) SiteId = value.Id; }
        }

        /// <summary>
        /// Saves the setting; isNew (a setting not stored yet) inserts it.
        /// </summary>
        public void Save(bool isNew)
        {
            Save();
        }

        public void SaveSettingForGenerator(bool isNew)
        {
            Save(isNew);
        }

        public static Setting GetSettingById(Guid id)
        {
            return Factory<DataCMSDataContext>.GetEntity<Setting, Guid>(id);
        }

        public static List<Setting> SiteSettingsNoCache(int siteId)
        {
            return SiteSettings(siteId);
        }

        public static List<Setting> GetSettingsBySiteId(int siteId)
        {
            return SiteSettings(siteId);
        }

        public static List<Setting> SectionSettingsNoCache(int sectionId)
        {
            return SectionSettings(sectionId);
        }

        /// <summary>
        /// The site's setting of that key, or a new one (not stored) for the site.
        /// </summary>
        public static Setting GetSettingOrNewBySiteIdAndKey(int siteId, string key)
        {
            return SelSettingBySiteIdSettingsKey(siteId, key) ?? new Setting { SiteId = siteId, Key = key };
        }

        public static void SaveOrUpdateBySiteIdAndKey(int siteId, string key, string value)
        {
            var setting = GetSettingOrNewBySiteIdAndKey(siteId, key);
            setting.Value = value;
            setting.Save();
        }
    }
}
