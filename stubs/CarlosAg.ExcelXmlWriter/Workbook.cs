// Stands in for CarlosAg.ExcelXmlWriter's Workbook (not served by any registry): a workbook that saves itself as
// SpreadsheetML (the XML format spreadsheet programs open as .xls).
using System.IO;
using System.Text;
using System.Xml;

namespace CarlosAg.ExcelXmlWriter
{
    /// <summary>
    /// A workbook: its worksheets, written out as one SpreadsheetML document.
    /// </summary>
    public class Workbook
    {
        private const string SpreadsheetNamespace = "urn:schemas-microsoft-com:office:spreadsheet";

        private readonly WorksheetCollection _worksheets = new WorksheetCollection();

        /// <summary>
        /// The worksheets, in the order they are written.
        /// </summary>
        public WorksheetCollection Worksheets
        {
            get { return _worksheets; }
        }

        /// <summary>
        /// Writes the workbook to the stream as SpreadsheetML (UTF-8), leaving the stream open.
        /// </summary>
        public void Save(Stream stream)
        {
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, CloseOutput = false };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                writer.WriteStartElement("Workbook", SpreadsheetNamespace);
                writer.WriteAttributeString("xmlns", "ss", null, SpreadsheetNamespace);
                foreach (Worksheet sheet in _worksheets)
                {
                    writer.WriteStartElement("Worksheet", SpreadsheetNamespace);
                    writer.WriteAttributeString("ss", "Name", SpreadsheetNamespace, sheet.Name);
                    writer.WriteStartElement("Table", SpreadsheetNamespace);
                    foreach (WorksheetRow row in sheet.Table.Rows)
                    {
                        writer.WriteStartElement("Row", SpreadsheetNamespace);
                        foreach (WorksheetCell cell in row.Cells)
                        {
                            writer.WriteStartElement("Cell", SpreadsheetNamespace);
                            writer.WriteStartElement("Data", SpreadsheetNamespace);
                            writer.WriteAttributeString("ss", "Type", SpreadsheetNamespace, "String");
                            writer.WriteString(cell.Data ?? string.Empty);
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }
    }
}
