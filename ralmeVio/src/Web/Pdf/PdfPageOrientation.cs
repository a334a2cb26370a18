/*
 * PDF page orientation: Portrait (0) or Landscape (1).
 */
using System.Web;

namespace ralmeVio.Web.Pdf
{
    public enum PdfPageOrientation
    {
        Portrait,
        Landscape
    }
}
