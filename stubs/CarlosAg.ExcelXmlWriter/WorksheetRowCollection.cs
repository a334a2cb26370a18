// Stands in for CarlosAg.ExcelXmlWriter's WorksheetRowCollection (not served by any registry).
using System.Collections.ObjectModel;

namespace CarlosAg.ExcelXmlWriter
{
    /// <summary>
    /// The rows of a worksheet table.
    /// </summary>
    public class WorksheetRowCollection : Collection<WorksheetRow>
    {
        /// <summary>
        /// Appends an empty row and returns it.
        /// </summary>
        public WorksheetRow Add()
        {
            var row = new WorksheetRow();
            Add(row);
            return row;
        }
    }
}
