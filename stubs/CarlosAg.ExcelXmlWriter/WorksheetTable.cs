// Stands in for CarlosAg.ExcelXmlWriter's WorksheetTable (not served by any registry).
namespace CarlosAg.ExcelXmlWriter
{
    /// <summary>
    /// The table of a worksheet: its rows, top to bottom.
    /// </summary>
    public class WorksheetTable
    {
        private readonly WorksheetRowCollection _rows = new WorksheetRowCollection();

        public WorksheetRowCollection Rows
        {
            get { return _rows; }
        }
    }
}
