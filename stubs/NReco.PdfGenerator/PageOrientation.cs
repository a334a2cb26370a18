// Stands in for NReco.PdfGenerator's PageOrientation (not served by any registry).
namespace NReco.PdfGenerator
{
    /// <summary>
    /// Page orientation of a generated PDF.
    /// </summary>
    public enum PageOrientation
    {
        Default,
        Portrait,
        Landscape
    }
}
