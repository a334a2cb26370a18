// Stands in for NReco.PdfGenerator's PageSize (not served by any registry).
namespace NReco.PdfGenerator
{
    /// <summary>
    /// Paper size of a generated PDF (the names wkhtmltopdf's --page-size takes).
    /// </summary>
    public enum PageSize
    {
        Default,
        Letter,
        A4
    }
}
