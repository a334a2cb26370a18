using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// An agent's title ("Agent", "Broker", ...); Weight orders the agent lists. A title with no SiteId (or MlsId)
    /// is offered on every site (or MLS).
    /// </summary>
    [Table(Name = "Title")]
    public partial class Title : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string TitleName { get; set; }

        [Column]
        public int Weight { get; set; }

        [Column]
        public int? SiteId { get; set; }

        [Column]
        public int? MlsId { get; set; }

        /// <summary>
        /// The names of the titles offered on the site for the MLS, by weight.
        /// </summary>
        public static List<string> ListNames(int siteId, int? mlsId)
        {
            return Factory<calviNoDataContext>.GetTable<Title>()
                .Where(t => (t.SiteId == null || t.SiteId == siteId) && (t.MlsId == null || t.MlsId == mlsId))
                .OrderBy(t => t.Weight)
                .Select(t => t.TitleName)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// The title of that name; a missing one is added unless createIfMissing is false (then null).
        /// </summary>
        public static Title GetTitleIdByName(string titleName, bool createIfMissing = true)
        {
            var title = Factory<calviNoDataContext>.GetTable<Title>().FirstOrDefault(t => t.TitleName == titleName);
            if (title == null && createIfMissing && !string.IsNullOrEmpty(titleName))
            {
                title = new Title { TitleName = titleName };
                title.Save();
            }
            return title;
        }
    }
}
