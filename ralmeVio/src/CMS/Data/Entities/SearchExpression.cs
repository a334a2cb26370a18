using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// Stored criteria text ("(Field@Operand@Value)...") that section settings name by id (DefaultCriteria,
    /// WebsiteListings, FeaturedListings, ...).
    /// </summary>
    [Table(Name = "SearchExpression")]
    public partial class SearchExpression : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Expression { get; set; }

        public static SearchExpression GetSearchExpressionById(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<SearchExpression, int>(id);
        }

        /// <summary>
        /// As GetSearchExpressionById(id); the store keeps no cache of expressions across requests.
        /// </summary>
        public static SearchExpression GetSearchExpressionByIdNoCache(int id)
        {
            return GetSearchExpressionById(id);
        }

        /// <summary>
        /// The expression whose id a setting holds; a value that is no id gives null.
        /// </summary>
        public static SearchExpression GetSearchExpressionById(string id)
        {
            int expressionId;
            return int.TryParse(id, out expressionId) ? GetSearchExpressionById(expressionId) : null;
        }

        /// <summary>
        /// As GetSearchExpressionById(id). ListingPage passes false here; the store keeps no cache of expressions
        /// across requests, so the flag changes nothing.
        /// </summary>
        public static SearchExpression GetSearchExpressionById(string id, bool useCache)
        {
            return GetSearchExpressionById(id);
        }

        /// <summary>
        /// As GetSearchExpressionById(id). ListingPage passes the listing-count dependency file for featured
        /// criteria; the store keeps no cache of expressions across requests, so flag and file change nothing.
        /// </summary>
        public static SearchExpression GetSearchExpressionById(string id, bool useCache, string dependencyFile)
        {
            return GetSearchExpressionById(id);
        }

        public static SearchExpression GetSearchExpressionByIdNoCache(string id)
        {
            return GetSearchExpressionById(id);
        }

        /// <summary>
        /// Saves the expression; isNew (an expression not stored yet) inserts it.
        /// </summary>
        public void Save(bool isNew)
        {
            Save();
        }
    }
}
