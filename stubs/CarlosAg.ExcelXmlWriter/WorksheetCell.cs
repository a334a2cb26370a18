// Stands in for CarlosAg.ExcelXmlWriter's WorksheetCell (not served by any registry).
namespace CarlosAg.ExcelXmlWriter
{
    /// <summary>
    /// A cell holding a text value.
    /// </summary>
    public class WorksheetCell
    {
        public WorksheetCell(string text)
        {
            Data = text;
        }

        /// <summary>
        /// The cell's text, written as a String cell.
        /// </summary>
        public string Data { get; set; }
    }
}
