// Stands in for iTextSharp.text.pdf.PdfWriter (iTextSharp's API as called is not served by any registry): writes
// the laid-out pages of a document to a stream as a PDF 1.4 file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace iTextSharp.text.pdf
{
    /// <summary>
    /// Writes a document to a stream when the document is closed.
    /// </summary>
    public class PdfWriter
    {
        private readonly Stream _stream;

        private PdfWriter(Stream stream)
        {
            _stream = stream;
            CloseStream = true;
        }

        /// <summary>
        /// Whether the stream is closed after the document is written (true unless set otherwise).
        /// </summary>
        public bool CloseStream { get; set; }

        /// <summary>
        /// A writer of the document to the stream.
        /// </summary>
        public static PdfWriter GetInstance(Document document, Stream os)
        {
            var writer = new PdfWriter(os);
            document.Writer = writer;
            return writer;
        }

        internal void Write(Document document, PdfLayout layout)
        {
            var objects = new List<string>();
            List<string> fonts = layout.FontNames;
            // Objects: 1 catalog, 2 page tree, 3 information, then the fonts, then each page and its content.
            int firstFont = 4;
            int firstPage = firstFont + fonts.Count;
            var kids = Enumerable.Range(0, layout.Pages.Count).Select(i => (firstPage + 2 * i) + " 0 R");
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add(string.Format("<< /Type /Pages /Kids [{0}] /Count {1} >>", string.Join(" ", kids), layout.Pages.Count));
            objects.Add("<< " + string.Join(" ", document.Info.Select(p => "/" + p.Key + " " + PdfLayout.PdfString(p.Value))) + " >>");
            foreach (string font in fonts)
                objects.Add(string.Format("<< /Type /Font /Subtype /Type1 /BaseFont /{0} /Encoding /WinAnsiEncoding >>", font));
            string fontResources = string.Join(" ", fonts.Select((f, i) => string.Format("/F{0} {1} 0 R", i + 1, firstFont + i)));
            for (int i = 0; i < layout.Pages.Count; i++)
            {
                string content = layout.Pages[i].ToString();
                objects.Add(string.Format("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /Font << {2} >> >> /Contents {3} 0 R >>",
                    PdfLayout.Number(layout.PageSize.Width), PdfLayout.Number(layout.PageSize.Height), fontResources, firstPage + 2 * i + 1));
                objects.Add(string.Format("<< /Length {0} >>\nstream\n{1}\nendstream", PdfLayout.Encode(content).Length, content));
            }

            var output = new MemoryStream();
            var offsets = new List<long>();
            Append(output, "%PDF-1.4\n");
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(output.Length);
                Append(output, string.Format("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]));
            }
            long xref = output.Length;
            var table = new StringBuilder();
            table.AppendFormat("xref\n0 {0}\n0000000000 65535 f \n", objects.Count + 1);
            foreach (long offset in offsets)
                table.AppendFormat("{0:D10} 00000 n \n", offset);
            table.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R /Info 3 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Count + 1, xref);
            Append(output, table.ToString());

            output.WriteTo(_stream);
            _stream.Flush();
            if (CloseStream)
                _stream.Close();
        }

        private static void Append(Stream output, string text)
        {
            byte[] bytes = PdfLayout.Encode(text);
            output.Write(bytes, 0, bytes.Length);
        }
    }
}
