/*
 * Downloads an HTML email template from baseUrl in a blocking call and decodes it as UTF-8. It
 * then fills the MESSAGE and REPEATERCONTENT comment placeholders, and a null or empty value
 * removes its placeholder. An empty baseUrl or an empty page gives an empty string, and a failed
 * download gives the marker BASE_URL_ERROR.
 */
using System;
using System.Data.Linq;
using System.Text;
using System.Web;
using System.Net;

namespace ralmeVio.Notifications
{
    public class NotificationEmailUtilities
    {
        public static string EmailMainHtml(string baseUrl, string siteUrl, string message, string repeaterContent)
        {
            string strHTMLBody = string.Empty;
            if (String.IsNullOrEmpty(baseUrl))
            {
                return string.Empty;
            }

            byte[] html;
            try
            {
                WebClient client = new System.Net.WebClient();
                // The request names itself to the template server through this header.
                client.Headers.Add("User-Agent", "elreRel-EmailMainHtml");
                html = client.DownloadData($"{baseUrl}");
            }
            catch (Exception)
            {
                // Callers must test for this marker, because it is not empty and would otherwise
                // pass as HTML.
                return "BASE_URL_ERROR";
            }

            // The bytes are decoded as UTF-8, so non-ASCII characters in the template are kept.
            string file = Encoding.UTF8.GetString(html);

            if (!String.IsNullOrEmpty(message))
            {
                // Replace swaps every occurrence of the placeholder, not only the first.
                file = file.Replace("<!--MESSAGE-->", message);
            }
            else
            {
                file = file.Replace("<!--MESSAGE-->", string.Empty);
            }

            if (!String.IsNullOrEmpty(repeaterContent))
            {
                file = file.Replace("<!--REPEATERCONTENT-->", repeaterContent);
            }
            else
            {
                file = file.Replace("<!--REPEATERCONTENT-->", string.Empty);
            }

            if (!String.IsNullOrEmpty(file))
            {
                return file;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
