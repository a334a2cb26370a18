namespace ralmeVio.Web.Pdf
{
    /// <summary>
    /// One page to convert, given by Url or Html, with optional header and footer pages. State
    /// carries caller data.
    /// </summary>
    public class PdfDocument
    {
        /// <summary>
        /// Url of document
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Html of document
        /// </summary>
        public string Html { get; set; }

        /// <summary>
        /// Url of header document
        /// </summary>
        public string HeaderUrl { get; set; }

        /// <summary>
        /// Url of footer document
        /// </summary>
        public string FooterUrl { get; set; }

        /// <summary>
        /// Custom state, e.g. id of object
        /// </summary>
        public object State { get; set; }

        public PdfPageOrientation PageOrientation { get; set; }
    }
}
