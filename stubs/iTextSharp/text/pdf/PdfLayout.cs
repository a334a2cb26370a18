// Part of the iTextSharp stand-in (iTextSharp's API as called is not served by any registry): lays text and tables
// out on pages, as PDF page content, from the top of the first page down.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace iTextSharp.text.pdf
{
    /// <summary>
    /// The pages of a document being laid out and the place where the next element goes.
    /// </summary>
    public class PdfLayout
    {
        private const float CellPadding = 2;

        private readonly float _margin;
        private float _y;

        internal PdfLayout(Rectangle pageSize, float margin)
        {
            PageSize = pageSize;
            _margin = margin;
            Pages = new List<StringBuilder>();
            FontNames = new List<string>();
            NewPage();
        }

        internal Rectangle PageSize { get; private set; }

        /// <summary>
        /// Each page's content stream.
        /// </summary>
        internal List<StringBuilder> Pages { get; private set; }

        /// <summary>
        /// The standard fonts used, in the order of their resource names F1, F2, ...
        /// </summary>
        internal List<string> FontNames { get; private set; }

        private float Width
        {
            get { return PageSize.Width - 2 * _margin; }
        }

        private StringBuilder Page
        {
            get { return Pages[Pages.Count - 1]; }
        }

        private bool AtPageTop
        {
            get { return _y >= PageSize.Height - _margin; }
        }

        internal void AddText(Phrase phrase)
        {
            float leading = phrase.Font.Size * 1.5f;
            foreach (string line in Wrap(phrase.Text, phrase.Font, Width))
            {
                if (_y - leading < _margin)
                    NewPage();
                _y -= leading;
                DrawText(line, phrase.Font, _margin, _y + leading - phrase.Font.Size);
            }
        }

        internal void AddTable(PdfPTable table)
        {
            float tableWidth = table.LockedWidth ? table.TotalWidth : Width * 0.8f;
            float left = _margin;
            if (table.HorizontalAlignment == Element.ALIGN_CENTER)
                left += (Width - tableWidth) / 2;
            else if (table.HorizontalAlignment == Element.ALIGN_RIGHT)
                left += Width - tableWidth;
            float total = table.RelativeWidths.Sum();
            float[] widths = table.RelativeWidths.Select(w => w / total * tableWidth).ToArray();

            List<PdfPCell[]> rows = table.Rows;
            List<PdfPCell[]> header = rows.Take(table.HeaderRows).ToList();
            if (!AtPageTop)
                _y -= table.SpacingBefore;
            for (int r = 0; r < rows.Count; r++)
            {
                float height = RowHeight(rows[r], widths);
                // A row too tall to fit even on a fresh page is drawn whole here, running past the
                // bottom margin, while iTextSharp splits such a row across pages.
                if (_y - height < _margin && !AtPageTop)
                {
                    NewPage();
                    if (r >= header.Count)
                        header.ForEach(h => DrawRow(h, widths, left));
                }
                DrawRow(rows[r], widths, left);
            }
            _y -= table.SpacingAfter;
        }

        private float RowHeight(PdfPCell[] row, float[] widths)
        {
            return row.Select((cell, i) =>
                Wrap(cell.Phrase.Text, cell.Phrase.Font, widths[i] - 2 * CellPadding).Count * cell.Phrase.Font.Size * 1.2f
                + 2 * CellPadding + cell.Phrase.Font.Size * 0.3f).Max();
        }

        private void DrawRow(PdfPCell[] row, float[] widths, float left)
        {
            float height = RowHeight(row, widths);
            float bottom = _y - height;
            float x = left;
            for (int i = 0; i < row.Length; i++)
            {
                PdfPCell cell = row[i];
                Font font = cell.Phrase.Font;
                if (cell.BackgroundColor != null)
                    Page.AppendFormat("{0} rg {1} {2} {3} {4} re f\n", Color(cell.BackgroundColor), Number(x), Number(bottom), Number(widths[i]), Number(height));
                Page.AppendFormat("0 0 0 RG 0.5 w {0} {1} {2} {3} re S\n", Number(x), Number(bottom), Number(widths[i]), Number(height));
                float baseline = _y - CellPadding - font.Size;
                foreach (string line in Wrap(cell.Phrase.Text, font, widths[i] - 2 * CellPadding))
                {
                    DrawText(line, font, x + CellPadding, baseline);
                    baseline -= font.Size * 1.2f;
                }
                x += widths[i];
            }
            _y = bottom;
        }

        private void DrawText(string text, Font font, float x, float baseline)
        {
            if (text.Length == 0)
                return;
            string name = font.PdfFontName;
            if (!FontNames.Contains(name))
                FontNames.Add(name);
            Page.AppendFormat("BT /F{0} {1} Tf {2} rg {3} {4} Td {5} Tj ET\n",
                FontNames.IndexOf(name) + 1, Number(font.Size), Color(font.Color), Number(x), Number(baseline), PdfString(text));
        }

        private void NewPage()
        {
            Pages.Add(new StringBuilder());
            _y = PageSize.Height - _margin;
        }

        /// <summary>
        /// The text broken into lines no wider than the width, at spaces where it can be (an empty text is one empty
        /// line).
        /// </summary>
        private static List<string> Wrap(string text, Font font, float width)
        {
            var lines = new List<string>();
            string fontName = font.PdfFontName;
            foreach (string paragraph in text.Replace("\r", string.Empty).Split('\n'))
            {
                string line = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (BaseFont.WidthOf(fontName, candidate, font.Size) <= width)
                    {
                        line = candidate;
                        continue;
                    }
                    if (line.Length > 0)
                        lines.Add(line);
                    line = word;
                    while (line.Length > 1 && BaseFont.WidthOf(fontName, line, font.Size) > width)
                    {
                        int fit = line.Length - 1;
                        while (fit > 1 && BaseFont.WidthOf(fontName, line.Substring(0, fit), font.Size) > width)
                            fit--;
                        lines.Add(line.Substring(0, fit));
                        line = line.Substring(fit);
                    }
                }
                lines.Add(line);
            }
            return lines;
        }

        private static string Color(BaseColor color)
        {
            return string.Format("{0} {1} {2}", Number(color.R / 255f), Number(color.G / 255f), Number(color.B / 255f));
        }

        internal static string Number(float value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A PDF literal string; characters outside cp1252's Latin range become '?'.
        /// </summary>
        internal static string PdfString(string text)
        {
            var result = new StringBuilder("(");
            foreach (char c in text ?? string.Empty)
            {
                if (c == '(' || c == ')' || c == '\\')
                    result.Append('\\').Append(c);
                else if (c < 32 || c > 255 || (c >= 127 && c < 160))
                    result.Append('?');
                else
                    result.Append(c);
            }
            return result.Append(')').ToString();
        }

        /// <summary>
        /// The bytes of PDF text: one byte a character (Latin-1, which cp1252 matches in the range written).
        /// </summary>
        internal static byte[] Encode(string text)
        {
            return text.Select(c => (byte)(c > 255 ? '?' : c)).ToArray();
        }
    }
}
