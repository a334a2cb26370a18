// Stands in for darrenjohnstone.net.FileUpload's file processor hook (the library is not served by any registry).
namespace darrenjohnstone.net.FileUpload
{
    /// <summary>
    /// Stores one posted file and returns the identifier the pages read back (the id of the stored record). The
    /// application names its processor in the appSetting "DJUploadController.FileProcessor" ("Type, Assembly").
    /// </summary>
    public interface IFileProcessor
    {
        object Store(string fileName, string contentType, byte[] contents);
    }
}
