/*
 * Master page that first renders its whole output into a string and removes every match of the
 * theme CSS pattern. It then writes the edited HTML to the real writer. Rewrite serves as the
 * match evaluator and always returns an empty string.
 */
#region

using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;

#endregion

namespace ralmeVio.Web
{
    public class syriVoNoThemesCssMasterBase : System.Web.UI.MasterPage
    {
        protected override void Render(HtmlTextWriter writer)
        {
            StringBuilder output = new StringBuilder(1024);
            StringWriter sw = new StringWriter();
            HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);

            // The base markup goes to the in-memory writer, so nothing reaches the client until
            // the full page has been captured and rewritten.
            base.Render(htmlWriter);

            string html = sw.ToString();

            htmlWriter.Close();
            sw.Close();

            writer.Write(RewriteHtml(html));
        }

        /// <summary>
        /// Rewrite the Css Link styles
        /// </summary>
        /// <returns></returns>
        public string Rewrite(Match match)
        {
            // Remove the css link, as we're using no-themes page header
            return string.Empty;
        }

        private string RewriteHtml(string htmlToRewrite)
        {
            // Each match is passed to Rewrite, which deletes it.
            htmlToRewrite = Regex.Replace(htmlToRewrite, global::RewriterRegexPattern.ThemeCssPattern, Rewrite);

            return htmlToRewrite;
        }
    }
}
