using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.DataCore;
using ralmeVio.Files.DataContext;

namespace ralmeVio.Files.Data.Entities
{
    /// <summary>
    /// A file posted with a request, kept until the page that took it stores it where it belongs and deletes it.
    /// </summary>
    [Table(Name = "UploadedFile")]
    public partial class UploadedFile : Entity<FilesDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string FileName { get; set; }

        [Column]
        public string ContentType { get; set; }

        [Column]
        public Binary FileContents { get; set; }

        public static UploadedFile GetById(int id)
        {
            return Factory<FilesDataContext>.GetEntity<UploadedFile, int>(id);
        }
    }
}
