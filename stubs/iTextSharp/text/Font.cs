// Stands in for iTextSharp.text.Font (iTextSharp's API as called is not served by any registry).
using iTextSharp.text.pdf;

namespace iTextSharp.text
{
    /// <summary>
    /// A base font at a size, style and colour.
    /// </summary>
    public class Font
    {
        public const int NORMAL = 0;
        public const int BOLD = 1;

        public Font(BaseFont baseFont, float size, int style, BaseColor color)
        {
            BaseFont = baseFont;
            Size = size;
            Style = style;
            Color = color ?? BaseColor.BLACK;
        }

        public BaseFont BaseFont { get; private set; }

        public float Size { get; private set; }

        public int Style { get; private set; }

        public BaseColor Color { get; private set; }

        /// <summary>
        /// The PDF standard font that draws this font (its bold face when the style is bold).
        /// </summary>
        internal string PdfFontName
        {
            get { return (Style & BOLD) != 0 ? BaseFont.BoldName : BaseFont.Name; }
        }
    }
}
