// Stands in for iTextSharp.text.pdf.PdfPTable (iTextSharp's API as called is not served by any registry).
using System.Collections.Generic;
using System.Linq;

namespace iTextSharp.text.pdf
{
    /// <summary>
    /// A table of a fixed number of columns, filled cell by cell, left to right; its header rows are repeated at
    /// the top of each page it runs onto.
    /// </summary>
    public class PdfPTable : IElement
    {
        private readonly List<PdfPCell> _cells = new List<PdfPCell>();

        public PdfPTable(int numColumns)
        {
            RelativeWidths = Enumerable.Repeat(1f, numColumns).ToArray();
            HorizontalAlignment = Element.ALIGN_CENTER;
        }

        public int HeaderRows { get; set; }

        public int HorizontalAlignment { get; set; }

        /// <summary>
        /// The table's width in points, kept when <see cref="LockedWidth"/> is set (else the table takes 80% of the
        /// page's width between its margins).
        /// </summary>
        public float TotalWidth { get; set; }

        public bool LockedWidth { get; set; }

        public float SpacingBefore { get; set; }

        public float SpacingAfter { get; set; }

        internal float[] RelativeWidths { get; private set; }

        /// <summary>
        /// Relative widths of the columns.
        /// </summary>
        public void SetWidths(float[] relativeWidths)
        {
            if (relativeWidths.Length != RelativeWidths.Length)
                throw new DocumentException("Wrong number of columns.");
            RelativeWidths = (float[])relativeWidths.Clone();
        }

        public void AddCell(PdfPCell cell)
        {
            _cells.Add(cell);
        }

        /// <summary>
        /// The cells, row by row (a last row that is not full is left out, as it is never drawn).
        /// </summary>
        internal List<PdfPCell[]> Rows
        {
            get
            {
                int columns = RelativeWidths.Length;
                return Enumerable.Range(0, _cells.Count / columns)
                    .Select(r => _cells.Skip(r * columns).Take(columns).ToArray())
                    .ToList();
            }
        }

        public void LayOut(PdfLayout layout)
        {
            layout.AddTable(this);
        }
    }
}
