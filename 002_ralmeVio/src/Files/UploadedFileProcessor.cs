using System.Data.Linq;
using darrenjohnstone.net.FileUpload;
using ralmeVio.Files.Data.Entities;

namespace ralmeVio.Files
{
    /// <summary>
    /// Stores each file posted with a request as an UploadedFile row; its id is the upload's identifier, by which
    /// the pages (the generator's import, the contacts' import) read it back (web.config names this processor in
    /// DJUploadController.FileProcessor).
    /// </summary>
    public class UploadedFileProcessor : IFileProcessor
    {
        public object Store(string fileName, string contentType, byte[] contents)
        {
            var file = new UploadedFile { FileName = fileName, ContentType = contentType, FileContents = new Binary(contents) };
            file.Save();
            return file.Id;
        }
    }
}
