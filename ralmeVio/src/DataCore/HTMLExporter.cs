using System;
using System.Net;
using System.Text;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// Fetches the HTML of a page (a print page of the site) to be turned into a PDF.
    /// </summary>
    public static class HTMLExporter
    {
        public static string Load(Uri pathToPage)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                return client.DownloadString(pathToPage);
        }
    }
}
