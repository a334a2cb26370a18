// Stands in for iTextSharp.text.Element (iTextSharp's API as called is not served by any registry).
namespace iTextSharp.text
{
    /// <summary>
    /// Alignment constants.
    /// </summary>
    public static class Element
    {
        public const int ALIGN_LEFT = 0;
        public const int ALIGN_CENTER = 1;
        public const int ALIGN_RIGHT = 2;
    }
}
