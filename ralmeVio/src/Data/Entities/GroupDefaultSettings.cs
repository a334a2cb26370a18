using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A setting an account gets when it joins a rights group; SettingsValueFormat is a site setting's name or a
    /// value with placeholders (AGENTS_TO_VIEW_RIGHTS, CURRENT_SITE_ID).
    /// </summary>
    [Table(Name = "GroupDefaultSettings")]
    public partial class GroupDefaultSettings : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int GroupId { get; set; }

        [Column]
        public string SettingsKey { get; set; }

        [Column]
        public string SettingsValueFormat { get; set; }
    }
}
