using System.Collections;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A page of a site's administration, reached as /administration/{PageAlias}.
    /// </summary>
    [Table(Name = "AdminPage")]
    public partial class AdminPage : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public string PageAlias { get; set; }

        /// <summary>
        /// The site's administration page ids by upper-case alias ("DEFAULT.ASPX" is the start page).
        /// </summary>
        public static Hashtable AdminPagesAlias(int siteId)
        {
            var aliases = new Hashtable();
            foreach (var page in Factory<DataCMSDataContext>.GetTable<AdminPage>().Where(p => p.SiteId == siteId && !string.IsNullOrEmpty(p.PageAlias)))
                aliases[page.PageAlias.ToUpper()] = page.Id;
            return aliases;
        }
    }
}
