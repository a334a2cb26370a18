// Stands in for iTextSharp.text.pdf.PdfPCell (iTextSharp's API as called is not served by any registry).
namespace iTextSharp.text.pdf
{
    /// <summary>
    /// A table cell: a phrase in a thin black border, on an optional background colour.
    /// </summary>
    public class PdfPCell
    {
        public PdfPCell(Phrase phrase)
        {
            Phrase = phrase;
        }

        public Phrase Phrase { get; private set; }

        public BaseColor BackgroundColor { get; set; }
    }
}
