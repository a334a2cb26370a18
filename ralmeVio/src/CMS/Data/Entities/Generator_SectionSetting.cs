using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A setting a generator section gets; with ValueInSearchExpression the value is a search expression's text.
    /// </summary>
    [Table(Name = "Generator_SectionSetting")]
    public partial class Generator_SectionSetting : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SectionId { get; set; }

        [Column]
        public string SettingsKey { get; set; }

        [Column]
        public string SettingsValue { get; set; }

        [Column]
        public bool ValueInSearchExpression { get; set; }
    }
}
