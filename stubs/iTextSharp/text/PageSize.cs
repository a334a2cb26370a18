// Stands in for iTextSharp.text.PageSize (iTextSharp's API as called is not served by any registry).
namespace iTextSharp.text
{
    /// <summary>
    /// Paper sizes, portrait, in points.
    /// </summary>
    public static class PageSize
    {
        public static readonly Rectangle A4 = new Rectangle(595, 842);
    }
}
