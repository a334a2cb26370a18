// Stands in for iTextSharp.text.Phrase (iTextSharp's API as called is not served by any registry).
using iTextSharp.text.pdf;

namespace iTextSharp.text
{
    /// <summary>
    /// A text in one font.
    /// </summary>
    public class Phrase : IElement
    {
        public Phrase(string text, Font font)
        {
            Text = text ?? string.Empty;
            Font = font;
        }

        public string Text { get; private set; }

        public Font Font { get; private set; }

        /// <summary>
        /// Lays the text out across the page's width, as many lines as it takes.
        /// </summary>
        public void LayOut(PdfLayout layout)
        {
            layout.AddText(this);
        }
    }
}
