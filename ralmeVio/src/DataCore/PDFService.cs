using System;
using System.Net;
using System.Text;
using System.Web;
using NReco.PdfGenerator;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// Prints a page of the site to PDF: the page is read from the site as a visitor gets it and handed to the
    /// HTML to PDF converter.
    /// </summary>
    public static class PDFService
    {
        /// <summary>
        /// The PDF of the site's page at the address relative to the site's root ("printproperty/12345").
        /// </summary>
        public static byte[] PrintAsPdf(string relativeUrl, PageOrientation orientation)
        {
            var request = HttpContext.Current.Request;
            string root = request.Url.GetLeftPart(UriPartial.Authority) + request.ApplicationPath.TrimEnd('/') + "/";
            string html;
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                html = client.DownloadString(root + relativeUrl.TrimStart('/'));
            }
            // The page's own relative links (styles, pictures) are read from the site.
            html = html.Replace("<head>", "<head><base href=\"" + root + "\" />");
            var converter = new HtmlToPdfConverter { Orientation = orientation };
            return converter.GeneratePdf(html);
        }
    }
}
