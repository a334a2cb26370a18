using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A query text stored for a site so that a SEO address carries it as a short "QS-{Id}" segment (site setting
    /// SEORewriteQS).
    /// </summary>
    [Table(Name = "QueryString")]
    public partial class QueryString : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public string Value { get; set; }

        public static QueryString GetQueryStringBySiteIdAndId(int siteId, int id)
        {
            return Factory<DataCMSDataContext>.GetTable<QueryString>().FirstOrDefault(q => q.SiteId == siteId && q.Id == id);
        }

        /// <summary>
        /// The site's stored query with this text, stored now when it is new.
        /// </summary>
        public static QueryString GetQueryStringOrAddNewBySiteIdAndValue(int siteId, string value)
        {
            var queryString = Factory<DataCMSDataContext>.GetTable<QueryString>().FirstOrDefault(q => q.SiteId == siteId && q.Value == value);
            if (queryString == null)
            {
                queryString = new QueryString { SiteId = siteId, Value = value };
                queryString.Save();
            }
            return queryString;
        }
    }
}
