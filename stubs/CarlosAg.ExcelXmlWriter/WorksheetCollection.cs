// Stands in for CarlosAg.ExcelXmlWriter's WorksheetCollection (not served by any registry).
using System.Collections.ObjectModel;

namespace CarlosAg.ExcelXmlWriter
{
    /// <summary>
    /// The worksheets of a workbook.
    /// </summary>
    public class WorksheetCollection : Collection<Worksheet>
    {
        /// <summary>
        /// Adds an empty worksheet with the given tab name and returns it.
        /// </summary>
        public Worksheet Add(string name)
        {
            var sheet = new Worksheet(name);
            Add(sheet);
            return sheet;
        }
    }
}
