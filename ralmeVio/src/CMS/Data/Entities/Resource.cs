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

        // What the listing pictures' upload stores.
        [Column] public int Size { get; set; }
        [Column] public int UploadedById { get; set; }
        [Column] public int? ResourceCategoryId { get; set; }

        /// <summary>
        /// The folder (of the site's resource categories) the file is kept in. A new folder is stored with the
        /// site's other changes when it is given, so the file can name it.
        /// </summary>
        public ResourceCategory ResourceCategory
        {
            get { return ResourceCategoryId.HasValue ? Factory<DataCMSDataContext>.GetEntity<ResourceCategory, int>(ResourceCategoryId.Value) : null; }
            set
            {
                if (value != null && value.Id == 0)
                    Factory<DataCMSDataContext>.SubmitChanges();
                ResourceCategoryId = value == null ? (int?)null : value.Id;
            }
        }

        /// <summary>
        /// The kind of stored file a MIME type is (image/jpeg is a Jpeg, application/pdf a Document).
        /// </summary>
        public ContentType FileContentType(string mimeType)
        {
            string type = (mimeType ?? string.Empty).ToLowerInvariant();
            if (type.Contains("jpeg") || type.Contains("jpg") || type.Contains("png"))
                return ContentType.Jpeg;
            if (type.Contains("gif"))
                return ContentType.Gif;
            if (type.StartsWith("video/"))
                return ContentType.Video;
            if (type.Contains("pdf") || type.Contains("msword") || type.Contains("document") || type.StartsWith("text/"))
                return ContentType.Document;
            return ContentType.File;
        }

        public static Resource GetById(int id)
        {
            return Factory<FilesDataContext>.GetEntity<Resource, int>(id);
        }

        /// <summary>
        /// Removes a stored file.
        /// </summary>
        public static void DelResource(int id)
        {
            var resource = GetById(id);
            if (resource != null)
                resource.Delete();
        }

        public static Resource GetByFileName(string fileName)
        {
            return Factory<FilesDataContext>.GetTable<Resource>().FirstOrDefault(r => r.FileName == fileName);
        }
    }
}
