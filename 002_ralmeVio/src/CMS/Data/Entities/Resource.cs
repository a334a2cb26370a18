using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;
using ralmeVio.Files.DataContext;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A stored file (picture, document, video) that the file handlers serve by its id or its name.
    /// </summary>
    [Table(Name = "Resource")]
    public partial class Resource : Entity<FilesDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string FileName { get; set; }

        [Column]
        public string MimeType { get; set; }

        [Column]
        public ContentType ContentType { get; set; }

        [Column]
        public Binary FileContent { get; set; }

        [Column]
        public DateTime Uploaded { get; set; }

        public static Resource GetById(int id)
        {
            return Factory<FilesDataContext>.GetEntity<Resource, int>(id);
        }

        public static Resource GetByFileName(string fileName)
        {
            return Factory<FilesDataContext>.GetTable<Resource>().FirstOrDefault(r => r.FileName == fileName);
        }

        [Column] public int Size { get; set; }
        [Column] public int UploadedById { get; set; }
        [Column] public int? ResourceCategoryId { get; set; }

        /// <summary>
        /// The folder the file is in (a row of the CMS store).
        /// </summary>
        public ResourceCategory ResourceCategory
        {
            get { return ResourceCategoryId == null ? null : Factory<DataCMSDataContext>.GetEntity<ResourceCategory, int>(ResourceCategoryId.Value); }
            set { ResourceCategoryId = value == null ? (int?)null : value.Id; }
        }
    }
}
