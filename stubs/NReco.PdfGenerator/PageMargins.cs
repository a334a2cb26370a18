// Stands in for NReco.PdfGenerator's PageMargins (not served by any registry).
namespace NReco.PdfGenerator
{
    /// <summary>
    /// Page margins in millimetres; an unset side keeps wkhtmltopdf's default.
    /// </summary>
    public class PageMargins
    {
        public float? Top { get; set; }

        public float? Bottom { get; set; }

        public float? Left { get; set; }

        public float? Right { get; set; }
    }
}
