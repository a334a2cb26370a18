/*
 * Keeps one stored feed text per site and feed type, with the time it was last updated. Rows are
 * found by that pair through the shared Factory and stored through the Entity base Save.
 */
using System;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The last built text of a site's listing feed of one type.
    /// </summary>
    [Table(Name = "Feed")]
    public partial class Feed : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public FeedType FeedType { get; set; }

        [Column]
        public string FeedContent { get; set; }

        [Column]
        public DateTime? LastUpdatedOn { get; set; }

        public static Feed GetFeedBySiteIdFeedType(int siteId, FeedType feedType)
        {
            // Null when the site has no feed of that type; with several rows for the pair, the
            // first the unordered query yields comes back.
            return Factory<calviNoDataContext>.GetTable<Feed>().FirstOrDefault(f => f.SiteId == siteId && f.FeedType == feedType);
        }

        public void SaveOrUpdate()
        {
            Save();
        }
    }
}
