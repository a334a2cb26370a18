// Stands in for CarlosAg.ExcelXmlWriter's Worksheet (not served by any registry).
namespace CarlosAg.ExcelXmlWriter
{
    /// <summary>
    /// One tab of a workbook: a name and a table of rows.
    /// </summary>
    public class Worksheet
    {
        private readonly WorksheetTable _table = new WorksheetTable();

        public Worksheet(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The tab name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The sheet's rows.
        /// </summary>
        public WorksheetTable Table
        {
            get { return _table; }
        }
    }
}
