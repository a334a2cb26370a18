using System.Diagnostics;
using System.IO;
using ralmeVio.Web;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// The stand-ins of stubs/ doing their jobs through the program's callers.
    /// </summary>
    public class StubsTests
    {
        [Fact]
        public void HtmlTurnsIntoALetterPdfThroughWkhtmltopdf()
        {
            byte[] pdf = "<html><body><h1>Listing 4711</h1><p>3 bedrooms in Smithtown</p></body></html>".AsPdf();

            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, pdf);
                Assert.Contains("Listing 4711", Run("pdftotext", "\"" + file + "\" -"));
                Assert.Contains("612 x 792", Run("pdfinfo", "\"" + file + "\""));
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// What a Debian program prints for the arguments.
        /// </summary>
        static string Run(string program, string arguments)
        {
            var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
