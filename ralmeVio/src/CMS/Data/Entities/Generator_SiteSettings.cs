using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A site setting the generator offers a new site, with its default value (placeholders such as [SiteName],
    /// [SendEmailTo] are filled in) and the value used once the site runs online.
    /// </summary>
    [Table(Name = "Generator_SiteSettings")]
    public partial class Generator_SiteSettings : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string SettingsKey { get; set; }

        [Column]
        public string SettingsValue { get; set; }

        [Column]
        public string OnlineSettingsValue { get; set; }

        [Column]
        public bool IsOnlineSetting { get; set; }

        [Column]
        public bool ValueInSearchExpression { get; set; }

        [Column]
        public int Weight { get; set; }

        public static List<Generator_SiteSettings> List()
        {
            return Factory<DataCMSDataContext>.GetTable<Generator_SiteSettings>().ToList();
        }

        public static List<Generator_SiteSettings> List(string orderBy, OrderDirection direction)
        {
            return Factory<DataCMSDataContext>.GetTable<Generator_SiteSettings>().Sort(new List<OrderByStruct> { new OrderByStruct(orderBy, direction) }).ToList();
        }
    }
}
