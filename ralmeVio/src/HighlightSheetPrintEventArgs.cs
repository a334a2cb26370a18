using System;
using NReco.PdfGenerator;

namespace ralmeVio
{
    /// <summary>
    /// A request to print a listing's highlight sheet: the listing, the sheet template, the agent the sheet shows
    /// and the page orientation.
    /// </summary>
    public class HighlightSheetPrintEventArgs : EventArgs
    {
        public HighlightSheetPrintEventArgs(string listing, string template, string agentPoc, PageOrientation pageOrientation)
        {
            Listing = listing;
            Template = template;
            AgentPoc = agentPoc;
            PageOrientation = pageOrientation;
        }

        public string Listing { get; private set; }

        public string Template { get; private set; }

        public string AgentPoc { get; private set; }

        public PageOrientation PageOrientation { get; private set; }
    }
}
