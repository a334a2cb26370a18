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
    /// A value for a property of an administration section's control (Key is the property's name), for every site
    /// (SiteId null) or for one.
    /// </summary>
    [Table(Name = "AdminSetting")]
    public partial class AdminSetting : Entity<DataCMSDataContext>, IIdentifier<Guid>
    {
        private EntityRef<AdminSection> _AdminSection;

        [Column(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        [Column]
        public int SectionId { get; set; }

        [Column]
        public int? SiteId { get; set; }

        [Column]
        public string Key { get; set; }

        [Column]
        public string Value { get; set; }

        [Column] public bool LoadFromSettings { get; set; }

        /// <summary>
        /// The section the setting belongs to; setting it puts the setting in the section's AdminSettings, so
        /// saving the section saves it.
        /// </summary>
        [Association(Storage = "_AdminSection", ThisKey = "SectionId", OtherKey = "Id", IsForeignKey = true)]
        public AdminSection AdminSection
        {
            get { return _AdminSection.Entity; }
            set
            {
                _AdminSection.Entity = value;
                if (value == null)
                    return;
                SectionId = value.Id;
                if (!value.AdminSettings.Contains(this))
                    value.AdminSettings.Add(this);
            }
        }

        public static List<AdminSetting> SectionSettings(int sectionId)
        {
            return Factory<DataCMSDataContext>.GetEntities<AdminSetting>(s => s.SectionId == sectionId);
        }
    }
}
