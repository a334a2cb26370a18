/*
 * Declares the handler signature for events that carry HighlightSheetPrintEventArgs.
 */
using System.Web;

namespace ralmeVio
{
	namespace Web
	{
		public delegate void HighlightSheetPrintHandler(object sender, HighlightSheetPrintEventArgs e);
	}
}
