using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A content area of an administration layout: the id of the master page's ContentPlaceHolder that sections go in.
    /// </summary>
    [Table(Name = "AdminPlaceHolder")]
    public partial class AdminPlaceHolder : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int AdminTemplateId { get; set; }

        [Column]
        public string ContentPlaceHolderId { get; set; }
    }
}
