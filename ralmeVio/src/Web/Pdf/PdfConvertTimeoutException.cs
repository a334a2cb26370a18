/*
 * Conversion failure with a fixed message. Catching PdfConvertException also handles it along with
 * other failures.
 */
namespace ralmeVio.Web.Pdf
{
    public class PdfConvertTimeoutException : PdfConvertException
    {
        public PdfConvertTimeoutException()
            : base(string.Format("HTML to PDF conversion process has not finished in the given period."))
        {

        }
    }
}
