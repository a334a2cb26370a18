/*
 * Maps a Generator_OverviewTexts row, whose overview texts are keyed by an integer page type. It
 * finds the row of a page type through the calviNoDataContext table.
 */
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The overview texts the site generator offers for a page type.
    /// </summary>
    [Table(Name = "Generator_OverviewTexts")]
    public partial class Generator_OverviewTexts : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PageType { get; set; }

        [Column]
        public string Overviews { get; set; }

        [Column]
        public string OverviewText { get; set; }

        public static Generator_OverviewTexts GetOverviewByPageType(int pageType)
        {
            // Null when no row has that page type; with several, the first one the unordered query
            // returns.
            return Factory<calviNoDataContext>.GetTable<Generator_OverviewTexts>().FirstOrDefault(o => o.PageType == pageType);
        }
    }
}
