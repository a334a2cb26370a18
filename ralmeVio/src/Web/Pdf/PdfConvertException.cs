/*
 * Exception that carries only a message; it is the base type for conversion failures.
 */
using System;

namespace ralmeVio.Web.Pdf
{
    public class PdfConvertException : Exception
    {
        public PdfConvertException(string msg) : base(msg)
        {
        }
    }
}
