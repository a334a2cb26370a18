// Stands in for CarlosAg.ExcelXmlWriter's WorksheetRow (not served by any registry).
using System.Collections.ObjectModel;

namespace CarlosAg.ExcelXmlWriter
{
    /// <summary>
    /// One row of a worksheet: its cells, left to right.
    /// </summary>
    public class WorksheetRow
    {
        private readonly Collection<WorksheetCell> _cells = new Collection<WorksheetCell>();

        public Collection<WorksheetCell> Cells
        {
            get { return _cells; }
        }
    }
}
