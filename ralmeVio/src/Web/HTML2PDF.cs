/*
 * Extension methods that render a page or an HTML string to PDF bytes through NReco's
 * HtmlToPdfConverter, which drives wkhtmltopdf. The Uri overload fetches the HTML with
 * HTMLExporter.Load and hands it to the string overload. The string overload sets Letter pages
 * with zero margins. When the HTML2PDF.EnableLog app setting is On, it also collects the
 * converter's log output and dumps it after generation.
 */
using System;
using System.Web.UI;
using NReco.PdfGenerator;
using System.Configuration;
using ralmeVio.DataCore;
using System.Text;

namespace ralmeVio.Web
{
    public static class HTML2PDF
    {
        public static byte[] AsPdf(this Uri pathToPage, PageOrientation pageOrientation = PageOrientation.Portrait)
        {
            var html = HTMLExporter.Load(pathToPage);
            return html.AsPdf(pageOrientation);
        }

        private static bool EnableLog
        {
            get
            {
                // Only the exact, case-sensitive value On enables logging, and the setting is read
                // again on each access.
                return "On".Equals(ConfigurationManager.AppSettings["HTML2PDF.EnableLog"]);
            }
        }

        private static string TempFilesPath
        {
            get
            {
                return ConfigurationManager.AppSettings["HtmlToPdfConverter.TempFilesPath"];
            }
        }

        public static byte[] AsPdf(this string html, PageOrientation pageOrientation = PageOrientation.Portrait)
        {
            var messages = new StringBuilder();
            var converter = new HtmlToPdfConverter
            {
                Grayscale = false,
                LowQuality = false,
                Orientation = pageOrientation,
                Size = PageSize.Letter,
                Margins = new PageMargins
                {
                    Left = 0,
                    Right = 0,
                    Top = 0,
                    Bottom = 0
                },
                Zoom = 0.96f
            };

            // Without a configured path, the converter keeps its own temp-file location.
            if (!string.IsNullOrEmpty(TempFilesPath))
                converter.TempFilesPath = TempFilesPath;

            if (EnableLog)
            {
                messages.Append(string.Format("{0} --> PdfToolPath:  {1}{2}", DateTime.Now, converter.PdfToolPath, Environment.NewLine));
                // Quiet is turned off so the tool emits output for the LogReceived handler to
                // capture.
                converter.Quiet = false;
                converter.LogReceived += (sender, args) =>
                {
                    messages.Append(string.Format("{0} --> {1}{2}", DateTime.Now, args.Data, Environment.NewLine));
                    System.Diagnostics.Debug.WriteLine(string.Format("{0} --> {1}", DateTime.Now, args.Data));
                };
            }

            // Passed straight to wkhtmltopdf: render at 72 dpi and do not shrink content to fit
            // the page.
            converter.CustomWkHtmlArgs = "--dpi 72 --disable-smart-shrinking";

            if (EnableLog)
            {
                messages.Append(string.Format("{0} --> Start generate PDF{1}", DateTime.Now, Environment.NewLine));
                System.Diagnostics.Debug.WriteLine(string.Format("{0} --> Start generate PDF", DateTime.Now));
            }
            var results = converter.GeneratePdf(html);
            if (EnableLog)
            {
                messages.Append(string.Format("{0} --> End generate PDF{1}", DateTime.Now, Environment.NewLine));
                System.Diagnostics.Debug.WriteLine(string.Format("{0} --> End generate PDF", DateTime.Now));
                // If GeneratePdf throws, the end message and this dump are skipped.
                ObjectDumper.Debug(messages.ToString());
            }

            return results;
        }
    }
}
