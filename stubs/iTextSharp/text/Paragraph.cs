// Stands in for iTextSharp.text.Paragraph (iTextSharp's API as called is not served by any registry).
using iTextSharp.text.pdf;

namespace iTextSharp.text
{
    /// <summary>
    /// A block of text in the default font (Helvetica, 12 points).
    /// </summary>
    public class Paragraph : Phrase
    {
        public Paragraph(string text)
            : base(text, new Font(BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false), 12, Font.NORMAL, BaseColor.BLACK))
        {
        }
    }
}
