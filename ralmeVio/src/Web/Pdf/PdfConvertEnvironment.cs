/*
 * Holds settings for a conversion: a temporary folder, an executable path, a timeout and a debug
 * flag.
 */
namespace ralmeVio.Web.Pdf
{
    /// <summary>
    /// Pdf convert environment parameters
    /// </summary>
    public class PdfConvertEnvironment
    {
        public string TempFolderPath { get; set; }
        public string WkHtmlToPdfPath { get; set; }
        public int Timeout { get; set; }
        public bool Debug { get; set; }
    }
}
