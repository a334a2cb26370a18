// Stands in for iTextSharp.text.IElement (iTextSharp's API as called is not served by any registry).
using iTextSharp.text.pdf;

namespace iTextSharp.text
{
    /// <summary>
    /// Something a document lays out on its pages.
    /// </summary>
    public interface IElement
    {
        void LayOut(PdfLayout layout);
    }
}
