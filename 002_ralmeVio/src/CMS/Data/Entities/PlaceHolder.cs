using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A content area of a template: ContentPlaceHolderId is the id of the master page's ContentPlaceHolder that
    /// the sections of this area are loaded into.
    /// </summary>
    [Table(Name = "PlaceHolder")]
    public partial class PlaceHolder : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int TemplateId { get; set; }

        [Column]
        public string ContentPlaceHolderId { get; set; }
    }
}
