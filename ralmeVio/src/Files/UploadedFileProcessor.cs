using darrenjohnstone.net.FileUpload;
using ralmeVio.Files.Data.Entities;

namespace ralmeVio.Files
{
    /// <summary>
    /// Keeps each file posted through a file upload field as an UploadedFile (named by the appSetting
    /// DJUploadController.FileProcessor); its id is the identifier the upload reports, which the pages read back
    /// with UploadedFile.GetById.
    /// </summary>
    public class UploadedFileProcessor : IFileProcessor
    {
        public object Store(string fileName, string contentType, byte[] contents)
        {
            var file = new UploadedFile { FileName = fileName, ContentType = contentType, FileContents = contents };
            file.Save();
            return file.Id;
        }
    }
}
