// Stands in for NReco.PdfGenerator's HtmlToPdfConverter (not served by any registry): hands the HTML on to Debian's
// wkhtmltopdf program and returns the PDF it writes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace NReco.PdfGenerator
{
    /// <summary>
    /// Converts HTML to PDF by running wkhtmltopdf with the options set on it.
    /// </summary>
    public class HtmlToPdfConverter
    {
        private const string ToolName = "wkhtmltopdf";

        public HtmlToPdfConverter()
        {
            PdfToolPath = FindToolFolder();
            TempFilesPath = Path.GetTempPath();
            Quiet = true;
            Zoom = 1f;
            Margins = new PageMargins();
        }

        /// <summary>
        /// Folder that holds the wkhtmltopdf program (found on PATH by default).
        /// </summary>
        public string PdfToolPath { get; set; }

        /// <summary>
        /// Folder for the HTML handed to the program.
        /// </summary>
        public string TempFilesPath { get; set; }

        public bool Grayscale { get; set; }

        public bool LowQuality { get; set; }

        /// <summary>
        /// False lets the program report its progress through <see cref="LogReceived"/>.
        /// </summary>
        public bool Quiet { get; set; }

        public PageOrientation Orientation { get; set; }

        public PageSize Size { get; set; }

        public PageMargins Margins { get; set; }

        public float Zoom { get; set; }

        /// <summary>
        /// More command-line options, passed as written.
        /// </summary>
        public string CustomWkHtmlArgs { get; set; }

        /// <summary>
        /// Each line the program writes while it works.
        /// </summary>
        public event EventHandler<DataReceivedEventArgs> LogReceived;

        /// <summary>
        /// Renders the HTML page to PDF and returns the PDF's bytes.
        /// </summary>
        public byte[] GeneratePdf(string htmlContent)
        {
            string htmlFile = Path.Combine(TempFilesPath, "pdfgen-" + Guid.NewGuid().ToString("N") + ".html");
            string pdfFile = Path.ChangeExtension(htmlFile, ".pdf");
            File.WriteAllText(htmlFile, htmlContent ?? string.Empty, new UTF8Encoding(false));
            try
            {
                var errors = new StringBuilder();
                var start = new ProcessStartInfo(Path.Combine(PdfToolPath ?? string.Empty, ToolName), BuildArguments(htmlFile, pdfFile))
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                // Debian's build runs its Qt without a display only on the offscreen platform.
                if (!start.EnvironmentVariables.ContainsKey("QT_QPA_PLATFORM"))
                    start.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";

                using (var process = new Process { StartInfo = start })
                {
                    DataReceivedEventHandler onLine = (sender, args) =>
                    {
                        if (args.Data == null)
                            return;
                        lock (errors)
                            errors.AppendLine(args.Data);
                        LogReceived?.Invoke(this, args);
                    };
                    process.ErrorDataReceived += onLine;
                    process.OutputDataReceived += onLine;
                    process.Start();
                    process.BeginErrorReadLine();
                    process.BeginOutputReadLine();
                    process.WaitForExit();

                    // Exit code 1: a part of the page (a picture) did not load; the PDF it wrote is still the page.
                    if ((process.ExitCode != 0 && process.ExitCode != 1) || !File.Exists(pdfFile))
                        throw new Exception(string.Format("{0} exited with code {1}: {2}", ToolName, process.ExitCode, errors));
                }
                return File.ReadAllBytes(pdfFile);
            }
            finally
            {
                File.Delete(htmlFile);
                if (File.Exists(pdfFile))
                    File.Delete(pdfFile);
            }
        }

        private string BuildArguments(string htmlFile, string pdfFile)
        {
            var args = new List<string>();
            if (Quiet)
                args.Add("-q");
            if (Grayscale)
                args.Add("-g");
            if (LowQuality)
                args.Add("-l");
            if (Orientation != PageOrientation.Default)
                args.Add("-O " + Orientation);
            if (Size != PageSize.Default)
                args.Add("-s " + Size);
            if (Margins != null)
            {
                AddMargin(args, "-T", Margins.Top);
                AddMargin(args, "-B", Margins.Bottom);
                AddMargin(args, "-L", Margins.Left);
                AddMargin(args, "-R", Margins.Right);
            }
            if (!string.IsNullOrEmpty(CustomWkHtmlArgs))
                args.Add(CustomWkHtmlArgs);
            args.Add("--zoom " + Zoom.ToString(CultureInfo.InvariantCulture));
            args.Add(Quote(htmlFile));
            args.Add(Quote(pdfFile));
            return string.Join(" ", args);
        }

        private static void AddMargin(List<string> args, string option, float? millimetres)
        {
            if (millimetres.HasValue)
                args.Add(option + " " + millimetres.Value.ToString(CultureInfo.InvariantCulture) + "mm");
        }

        private static string Quote(string path)
        {
            return "\"" + path + "\"";
        }

        private static string FindToolFolder()
        {
            foreach (string folder in (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator))
            {
                if (folder.Length > 0 && File.Exists(Path.Combine(folder, ToolName)))
                    return folder;
            }
            return string.Empty;
        }
    }
}
