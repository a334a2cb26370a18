using System;
using System.IO;

namespace ralmeVio.Web.Pdf
{
    /// <summary>
    /// Destinations for a converted PDF: a file path, a stream, or a callback given the document
    /// and its bytes.
    /// </summary>
    public class PdfOutput
    {
        /// <summary>
        /// Path to output file
        /// </summary>
        public string OutputFilePath { get; set; }

        /// <summary>
        /// Output stream
        /// </summary>
        public Stream OutputStream { get; set; }

        /// <summary>
        /// Function called to return output stream
        /// </summary>
        public Action<PdfDocument, byte[]> OutputCallback { get; set; }
    }
}
