// Stands in for iTextSharp.text.Document (iTextSharp's API as called is not served by any registry): lays out
// what is added on pages and, when closed, has its writer write them as a PDF.
using System;
using System.Collections.Generic;
using iTextSharp.text.pdf;

namespace iTextSharp.text
{
    /// <summary>
    /// A document of pages of one size, with 36-point margins and a title, author and other properties.
    /// </summary>
    public class Document
    {
        private PdfLayout _layout;

        public Document(Rectangle pageSize)
        {
            PageSize = pageSize;
            Info = new Dictionary<string, string>();
        }

        public Rectangle PageSize { get; private set; }

        internal PdfWriter Writer { get; set; }

        /// <summary>
        /// The document's properties (Title, Author, ...), written into the PDF's information dictionary.
        /// </summary>
        internal Dictionary<string, string> Info { get; private set; }

        public void Open()
        {
            if (_layout == null)
                _layout = new PdfLayout(PageSize, 36);
        }

        public bool Add(IElement element)
        {
            if (_layout == null)
                throw new DocumentException("The document is not open.");
            element.LayOut(_layout);
            return true;
        }

        public bool AddAuthor(string author)
        {
            Info["Author"] = author;
            return true;
        }

        public bool AddCreator(string creator)
        {
            Info["Creator"] = creator;
            return true;
        }

        public bool AddTitle(string title)
        {
            Info["Title"] = title;
            return true;
        }

        public bool AddProducer()
        {
            Info["Producer"] = "ralmeVio stubs (iTextSharp stand-in)";
            return true;
        }

        public bool AddCreationDate()
        {
            Info["CreationDate"] = "D:" + DateTime.Now.ToString("yyyyMMddHHmmss");
            return true;
        }

        /// <summary>
        /// Ends the document: the writer writes the pages to its stream.
        /// </summary>
        public void Close()
        {
            if (_layout == null)
                return;
            if (Writer != null)
                Writer.Write(this, _layout);
            _layout = null;
        }
    }
}
