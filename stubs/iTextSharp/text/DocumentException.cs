// Stands in for iTextSharp.text.DocumentException (iTextSharp's API as called is not served by any registry).
using System;

namespace iTextSharp.text
{
    /// <summary>
    /// A document used against its rules (content added before it is opened or after it is closed).
    /// </summary>
    public class DocumentException : Exception
    {
        public DocumentException(string message)
            : base(message)
        {
        }
    }
}
