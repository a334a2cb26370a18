using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A picture, video, tour or document. Its content is an uploaded file (ResourceId) or lives at MediaUrl;
    /// GetMedia.ashx serves pictures by id.
    /// </summary>
    [Table(Name = "Media")]
    public partial class Media : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public MediaType MediaType { get; set; }

        [Column]
        public MediaSource MediaSource { get; set; }

        [Column]
        public string MediaUrl { get; set; }

        [Column]
        public string MediaFileName { get; set; }

        [Column]
        public string MediaDescription { get; set; }

        [Column]
        public bool? IsMainPicture { get; set; }

        [Column]
        public int? ResourceId { get; set; }

        [Column]
        public int? SiteId { get; set; }

        public static Media GetMediaByID(int id)
        {
            return Factory<calviNoDataContext>.GetTable<Media>().FirstOrDefault(m => m.Id == id);
        }
    }
}
